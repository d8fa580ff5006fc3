#!/usr/bin/env bash
# Builds the program, the device stand-in and the tests, then runs the tests against the stand-in.
set -u
cd "$(dirname "$0")"
pkgs="mono-devel libgdiplus xvfb xauth socat gcc"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs || exit 1
fi
for p in src stubs/DeviceSim tests/UI01.Tests; do
    dotnet build -c Release "$p" || exit 1
done
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
stubs/device.sh start || exit 1
timeout 1200 xvfb-run -a -s "-screen 0 1280x1024x24" env LD_PRELOAD="$PWD/stubs/ptymodem.so" \
    mono "$runner" tests/UI01.Tests/bin/Release/net48/UI01.Tests.dll -parallel none
rc=$?
stubs/device.sh stop
exit $rc
