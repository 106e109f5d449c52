#!/usr/bin/env bash
# A second device stand-in (stubs/DeviceStub) for 005's wizard tests: its headset is the paired
# Bluetooth speaker they update, kept apart from the one the other tests read. Returns when ready.
set -euo pipefail
cd "$(dirname "$0")/.."
export DEVICE_STUB_DIR=/tmp/evvetix-devicestub
pidfile="$DEVICE_STUB_DIR/stub.pid"
mkdir -p "$DEVICE_STUB_DIR"
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
rm -f "$DEVICE_STUB_DIR"/tty*
nohup mono stubs/DeviceStub/bin/DeviceStub.exe >"$DEVICE_STUB_DIR/stub.log" 2>&1 &
echo $! >"$pidfile"
for i in $(seq 50); do [ -e "$DEVICE_STUB_DIR/ttyHeadset" ] && exit 0; sleep 0.1; done
echo "device stand-in for EvveTix did not start" >&2; exit 1
