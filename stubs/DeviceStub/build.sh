#!/usr/bin/env bash
# Builds the device stand-in (DeviceStub.exe) and the ioctl shim the tests preload.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -warn:0 -out:bin/DeviceStub.exe -r:Mono.Posix.dll *.cs
gcc -shared -fPIC -o bin/libioctlshim.so ioctlshim.c -ldl
