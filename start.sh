#!/usr/bin/env bash
# Starts the game here: builds the host and the stand-in server, runs the server in the background, the host in the foreground.
# Usage: ./start.sh [runMode] [< commands.txt]   console commands on stdin (README.md "Start"); runMode 0 develop, 1 4399, 2 SDK.
# Env: HTTP_PORT ACCOUNT_PORT GAME_PORT (default 0: free ports), UNITY_PLATFORM, UNITY_DATA_PATH, UNITY_PERSISTENT_PATH.
# Server operator commands during a session: echo "kill" > .server.in   (its output: .server.log; a second session
# at once gets .server.PID.in/.log, as printed at start)
set -euo pipefail
cd "$(dirname "$0")"
for p in host/Host.csproj stubs/GameServer/GameServer.csproj; do   # quiet unless it fails
  out=$(dotnet build $p -c Release -v q -nologo 2>&1) || { echo "$out" >&2; exit 1; }
done
io=.server; [ -p $io.in ] && io=.server.$$
rm -f $io.log && mkfifo $io.in
exec 3<>$io.in   # held open so the server never reads end-of-file between operator commands
mono stubs/GameServer/bin/Release/net48/GameServer.exe --http "${HTTP_PORT:-0}" --account "${ACCOUNT_PORT:-0}" \
  --game "${GAME_PORT:-0}" <$io.in >$io.log 2>&1 3>&- &
server=$!
trap 'kill $server 2>/dev/null; rm -f $io.in' EXIT
until port=$(sed -n 's/^http \([0-9]*\) .*/\1/p' $io.log 2>/dev/null) && [ -n "$port" ]; do   # its first line, once it listens
  kill -0 $server 2>/dev/null || { cat $io.log >&2; exit 1; }
  sleep 0.1
done
echo "stand-in server: $(head -1 $io.log); operator commands: echo CMD > $io.in; its output: $io.log" >&2
http_proxy="http://127.0.0.1:$port" mono host/bin/Release/net48/host.exe "$@" 3>&-
