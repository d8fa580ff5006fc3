#!/usr/bin/env bash
# Starts the device stand-in and the program; connect with Config, port /tmp/ui01-tty0, OK.
set -u
cd "$(dirname "$0")"
[ -f src/bin/Release/net48/UI01.exe ] || dotnet build -c Release src || exit 1
stubs/device.sh start || exit 1
LD_PRELOAD="$PWD/stubs/ptymodem.so" mono src/bin/Release/net48/UI01.exe
