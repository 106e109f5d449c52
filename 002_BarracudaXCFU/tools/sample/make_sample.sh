#!/usr/bin/env bash
# Sample images and DeviceUpdater.resources: make_sample.sh OUTDIR
# Avnera images are 1 KB with their version text at offset 0 (where the HeadsetDll stand-in reads
# it); the CX image starts with its version, 300, little endian; the USB-chip image (0x6000 bytes,
# the MXIC size) carries its version where the downloader stand-in reads it.
set -e
here="$(cd "$(dirname "$0")" && pwd)"; out="$(mkdir -p "$1" && cd "$1" && pwd)"; cd "$out"
img() { { printf '%s\0' "$2"; head -c $(( $3 - ${#2} - 1 )) /dev/zero | tr '\0' '\252'; } > "$1"; }
img dongle.bin 1.10 1024
img headset.bin 1.10 1024
{ printf '\054\001'; head -c 510 /dev/zero; } > cx.sfs
# AudioWise receiver and headset images: one MCU code image each (48-byte header, optional data
# item 7 = customer version 3.1.5.1, CRC-32/MPEG-2 low 16 bits as body and header sums).
awimg() { python3 - "$1" <<'PY'
import struct, sys
def crc(b, c=0xFFFFFFFF):
    for x in b:
        c ^= x << 24
        for _ in range(8):
            c = ((c << 1) ^ 0x04C11DB7 if c & 0x80000000 else c << 1) & 0xFFFFFFFF
    return c & 0xFFFF
body = bytes((i * 7 + 5) & 0xFF for i in range(2000))
h = bytearray(b"PXAT" + struct.pack("<IH", 48, 5) + bytes(6) + b"NORMAL\0\0" + b"MC"
              + bytes([3, 1, 0, 0, 0, 0]) + struct.pack("<III", 0, 16, len(body)) + bytes(4)
              + bytes([7, 4, 3, 1, 5, 1]) + bytes(10))
h[46:48] = struct.pack("<H", crc(body))
h[14:16] = struct.pack("<H", crc(bytes(h[16:64])))
open(sys.argv[1], "wb").write(bytes(h) + body)
PY
}
awimg awdongle.img
awimg awheadset.img
img awusb.img "AWUSB 1.2.0" 24576
# The MXIC image class (VELROVIO.AW_MXIC_Image) checks three block sums, each the folded sum of
# little-endian words stored high byte first: 0-0x1EFD at 0x1EFE, 0x1F00-0x1FFD at 0x1FFE,
# 0x2000-0x5FFD at 0x5FFE.
python3 - awusb.img <<'PY'
import sys
b = bytearray(open(sys.argv[1], "rb").read())
for start, end in ((0, 0x1EFE), (0x1F00, 0x1FFE), (0x2000, 0x5FFE)):
    s = sum(b[i] | b[i + 1] << 8 for i in range(start, end, 2))
    while s > 0xFFFF:
        s = (s >> 16) + (s & 0xFFFF)
    b[end:end + 2] = bytes([s >> 8, s & 0xFF])
open(sys.argv[1], "wb").write(b)
PY
cp "$here/settings.txt" .
python3 "$here/../make_resources.py" settings.txt DeviceUpdater.resources
