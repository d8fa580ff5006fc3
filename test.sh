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
# Xvfb picks a free display itself and writes its number once it takes connections.
rm -f /tmp/ui01-xvfb.num
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>/tmp/ui01-xvfb.num 2>/tmp/ui01-xvfb.log &
trap "kill $! 2>/dev/null" EXIT
for _ in $(seq 100); do [ -s /tmp/ui01-xvfb.num ] && break; sleep 0.1; done
[ -s /tmp/ui01-xvfb.num ] || { cat /tmp/ui01-xvfb.log; exit 1; }
stubs/device.sh start || exit 1
DISPLAY=":$(cat /tmp/ui01-xvfb.num)" LD_PRELOAD="$PWD/stubs/ptymodem.so" timeout 1200 \
    mono "$runner" tests/UI01.Tests/bin/Release/net48/UI01.Tests.dll -parallel none
rc=$?
stubs/device.sh stop
exit $rc
