#!/usr/bin/env bash
# Builds the "YST USB Image HID Downloader.exe" stand-in and puts it beside the programs that run it.
set -e
cd "$(dirname "$0")"
mcs -nologo -out:"YST USB Image HID Downloader.exe" Downloader.cs
for d in ../../002_BarracudaXCFU/bin/Debug/net48 ../../tests/bin/Debug/net48; do
  [ -d "$d" ] && cp "YST USB Image HID Downloader.exe" "$d/"
done
exit 0
