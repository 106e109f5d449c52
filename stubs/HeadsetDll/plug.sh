#!/usr/bin/env bash
# Puts a stand-in device on the USB bus folder $USB_DEVICES_DIR (see HeadsetDll.c):
#   plug.sh dongle|headset VID PID BLVID BLPID [VERSION [CXVER]]   an Avnera device in application mode
#   plug.sh cx|awdongle VID PID                                     a device that is only present
#   plug.sh -u ROLE                                                 unplug
set -e
d="${USB_DEVICES_DIR:?}/$2"
if [ "$1" = -u ]; then rm -rf "$d"; exit 0; fi
d="$USB_DEVICES_DIR/$1"; mkdir -p "$d.new"
echo "$2 $3 ${4:-$2} ${5:-$3}" > "$d.new/ids"
echo "$2" > "$d.new/idVendor"; echo "$3" > "$d.new/idProduct"
if [ -n "$6" ]; then printf '%s\0' "$6" > "$d.new/flash"; fi
if [ -n "$7" ]; then echo "$7" > "$d.new/cxver"; fi
rm -rf "$d"; mv "$d.new" "$d"
