#!/usr/bin/env bash
# Starts the game: builds it, starts the servers' stand-in on a free loopback port, points the
# game's web requests at it, and runs the host, which reads the player's commands.
set -euo pipefail
cd "$(dirname "$0")"
build=$(dotnet build Game.slnx -v q --nologo 2>&1) || { echo "$build"; exit 1; }
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --port "$port" --data server-data --settings stubs/Servers/2048.setting.txt > >(sed -u 's/^/[server] /') &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for attempt in $(seq 100); do
    (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done
export GAME_SERVER_ADDRESS="127.0.0.1:$port"
dotnet host/bin/Debug/net10.0/Host.dll "$@"
