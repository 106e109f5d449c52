#!/usr/bin/env bash
# Builds the HeadsetDll.dll stand-in (libHeadsetDll.so) and puts it beside the programs that load it.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -o libHeadsetDll.so HeadsetDll.c -lpthread
for d in ../../002_BarracudaXCFU/bin/Debug/net48 ../../tests/bin/Debug/net48; do
  [ -d "$d" ] && cp libHeadsetDll.so "$d/"
done
exit 0
