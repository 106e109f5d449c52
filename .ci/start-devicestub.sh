#!/usr/bin/env bash
# Starts the device stand-in (stubs/DeviceStub) once; returns when it says ready (ports linked, hid.sock up).
set -euo pipefail
cd "$(dirname "$0")/.."
dir="${DEVICE_STUB_DIR:-/tmp/devicestub}"
pidfile="$dir/stub.pid"
mkdir -p "$dir"
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
rm -f "$dir"/tty* "$dir/stub.log"
nohup mono stubs/DeviceStub/bin/DeviceStub.exe >"$dir/stub.log" 2>&1 &
echo $! >"$pidfile"
for i in $(seq 100); do grep -q "^ready" "$dir/stub.log" 2>/dev/null && exit 0; sleep 0.1; done
echo "device stand-in did not start" >&2; exit 1
