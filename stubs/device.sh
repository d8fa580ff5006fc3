#!/bin/bash
# Stand-in for the real THS transmitter (which these machines lack), for testing and trying UI01.
# device.sh start|stop: a pty pair (socat) with the simulated unit on /tmp/ui01-tty1; the app
# opens /tmp/ui01-tty0. Pids in /tmp/ui01-{socat,sim}.pid, simulator log in /tmp/ui01-sim.log.
cd "$(dirname "$0")" || exit 1
S=$PWD
EXE=$S/DeviceSim/bin/Release/net48/DeviceSim.exe

stop() {
	for n in sim socat; do
		f=/tmp/ui01-$n.pid
		p=$(cat "$f" 2>/dev/null)
		if [ -n "$p" ] && grep -qa ui01-tty "/proc/$p/cmdline" 2>/dev/null; then
			kill "$p"
			for _ in $(seq 50); do kill -0 "$p" 2>/dev/null || break; sleep 0.1; done
		fi
		rm -f "$f"
	done
}

start() {
	stop
	[ ptymodem.so -nt ptymodem.c ] || gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl || return 1
	if [ ! "$EXE" -nt DeviceSim/DeviceSim.cs ]; then
		dotnet build -c Release DeviceSim >/tmp/ui01-sim-build.log 2>&1 || { tail -20 /tmp/ui01-sim-build.log; return 1; }
	fi
	rm -f /tmp/ui01-tty0 /tmp/ui01-tty1
	nohup socat pty,raw,echo=0,link=/tmp/ui01-tty0 pty,raw,echo=0,link=/tmp/ui01-tty1 >/tmp/ui01-socat.log 2>&1 &
	echo $! >/tmp/ui01-socat.pid
	for _ in $(seq 50); do [ -e /tmp/ui01-tty0 ] && [ -e /tmp/ui01-tty1 ] && break; sleep 0.1; done
	[ -e /tmp/ui01-tty1 ] || { echo "socat gave no pty pair"; stop; return 1; }
	LD_PRELOAD=$S/ptymodem.so nohup mono "$EXE" /tmp/ui01-tty1 >/tmp/ui01-sim.log 2>&1 &
	echo $! >/tmp/ui01-sim.pid
	for _ in $(seq 100); do grep -q "stand-in on" /tmp/ui01-sim.log && return 0; sleep 0.1; done
	cat /tmp/ui01-sim.log; stop; return 1
}

case "$1" in
	start) start ;;
	stop) stop ;;
	*) echo "usage: $0 start|stop"; exit 2 ;;
esac
