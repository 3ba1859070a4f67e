#!/usr/bin/env bash
# Starts the lock stand-in (stubs/StarLock) in the background and the app on the Android host stand-in
# (stubs/Android/Launcher) in the foreground, on this terminal's input; the lock stops when the app ends.
# Needs root: the lock serves HTTP on port 80, and the cloud broker's name is mapped to 127.0.0.1 in /etc/hosts.
# Arguments go to the lock: [--id UNIQUEID] [--serial SERIALNUMBER] [--ap]
set -euo pipefail
cd "$(dirname "$0")/.."
grep -q broker.cloud-mqtt.example /etc/hosts || echo "127.0.0.1 broker.cloud-mqtt.example" >> /etc/hosts
export SSDP_SEARCH_ADDRESS=127.0.0.1:1900
dotnet build SyveNo.sln -nologo -v q >/dev/null
fifo=/tmp/starlock.in
rm -f "$fifo" && mkfifo "$fifo" && exec 3<>"$fifo"
dotnet stubs/StarLock/bin/Debug/net10.0/StarLock.dll "$@" <"$fifo" &
lock=$!
trap 'kill $lock 2>/dev/null; rm -f "$fifo"' EXIT
for i in $(seq 50); do (echo >/dev/tcp/127.0.0.1/1883) 2>/dev/null && break; sleep 0.2; done
echo "The lock takes its commands from $fifo, for example: echo 'alert Door open' > $fifo"
dotnet stubs/Android/Launcher/bin/Debug/net10.0/Launcher.dll
