#!/usr/bin/env bash
# Builds the codec stand-in and copies it under the three names AudioUtil starts (bin/encoder.exe,
# bin/decoder.exe, bin/ToneGenDecoder.exe); point AudioUtil._tempPath at bin/ (the program's AP folder).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
mcs -nologo -out:bin/encoder.exe Codec.cs
cp bin/encoder.exe bin/decoder.exe
cp bin/encoder.exe bin/ToneGenDecoder.exe
