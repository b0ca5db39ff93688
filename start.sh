#!/usr/bin/env bash
# Starts the program: builds the frame stand-in (with both DTMs), the EV-200 stand-in and the pty shim, starts the
# EV-200 stand-in on one end of a pty pair (socat) and the frame stand-in on the other end, both with the shim
# preloaded. The frame catalogs both DTMs, takes the device DTM online through the comm DTM, goes offline and
# releases them; then the EV-200 stand-in and socat are stopped. Exits with the frame's exit code.
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build stubs/Frame/Frame.csproj -nologo -v q || exit 1
dotnet build stubs/Device/Device.csproj -nologo -v q || exit 1
mkdir -p stubs/PtyShim/bin && gcc -shared -fPIC -O2 -o stubs/PtyShim/bin/libptyshim.so stubs/PtyShim/ptyshim.c -ldl || exit 1
shim="$PWD/stubs/PtyShim/bin/libptyshim.so"

line=$(mktemp -d /tmp/ev200-line.XXXXXX)
socat pty,raw,echo=0,link="$line/host" pty,raw,echo=0,link="$line/device" &
socat_pid=$!
for _ in $(seq 100); do [ -e "$line/host" ] && [ -e "$line/device" ] && break; sleep 0.1; done
LD_PRELOAD="$shim" mono stubs/Device/bin/Debug/Device.exe "$line/device" >"$line/device.log" 2>&1 &
device_pid=$!
stop() {
  kill "$device_pid" "$socat_pid" 2>/dev/null
  wait "$device_pid" "$socat_pid" 2>/dev/null
  echo "EV-200 stand-in's log:"
  sed 's/^/  /' "$line/device.log"
  rm -rf "$line"
}
trap stop EXIT
for _ in $(seq 300); do
  grep -q "EV-200 stand-in on" "$line/device.log" 2>/dev/null && break
  kill -0 "$device_pid" 2>/dev/null || break
  sleep 0.1
done

LD_PRELOAD="$shim" mono stubs/Frame/bin/Debug/Frame.exe "$line/host"
