#!/usr/bin/env bash
# Plugs the stand-in speaker into the USB bus folder: plug.sh BUSDIR FWVERSION CMVERSION SERIAL [rom]
# (e.g. plug.sh /tmp/usb 1.6.05 0405 SN-0001); run the program with USB_DEVICES_DIR=BUSDIR.
# Its ids are the data file's VID/PID (1209:EE05); with "rom", its ROMVID/ROMPID (1209:EE06) until a CM update.
set -euo pipefail
d="$1/evvetix-stub"
mkdir -p "$d"
echo "$2" > "$d/fwversion"; echo "$3" > "$d/cmversion"; echo "$4" > "$d/serial"
if [ "${5:-}" = rom ]; then echo 1209 > "$d/normalVendor"; echo ee05 > "$d/normalProduct"; pid=ee06
else rm -f "$d/normalVendor" "$d/normalProduct"; pid=ee05; fi
echo 1209 > "$d/idVendor"; echo $pid > "$d/idProduct"
