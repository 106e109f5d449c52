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
img awdongle.img "AWDONGLE 2.1.0" 5000
img awheadset.img "AWHEADSET 2.1.0" 5000
img awusb.img "AWUSB 1.2.0" 24576
cp "$here/settings.txt" .
python3 "$here/../make_resources.py" settings.txt DeviceUpdater.resources
