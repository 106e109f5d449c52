#!/usr/bin/env bash
# Builds the stand-in for 005_EvveTix's native updater DLL and puts it beside EvveTix.exe and Tests.dll.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -o bin/libDeviceUpdaterDll.so DeviceUpdaterDll.c -lpthread
for d in ../../005_EvveTix/bin/Debug/net48 ../../tests/bin/Debug/net48; do
  [ -d "$d" ] && cp bin/libDeviceUpdaterDll.so "$d/"
done
true
