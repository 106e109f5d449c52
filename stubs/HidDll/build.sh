#!/usr/bin/env bash
# Builds the native HID stand-ins: libhid.so, libsetupapi.so and libKernel32.so (one source).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/libhid.so hidshim.c
# Links, not copies: the three names load as one library, whose handle table all the calls share.
ln -sf libhid.so bin/libsetupapi.so
ln -sf libhid.so bin/libKernel32.so
