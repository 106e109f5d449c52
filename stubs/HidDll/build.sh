#!/usr/bin/env bash
# Builds the native HID stand-ins: libhid.so, libsetupapi.so and libKernel32.so (one source).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libhid.so hidshim.c
cp bin/libhid.so bin/libsetupapi.so
cp bin/libhid.so bin/libKernel32.so
