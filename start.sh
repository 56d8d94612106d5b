#!/usr/bin/env bash
# Starts the game here: builds the host and the stand-in server, runs the server in the background, the host in the foreground.
# Usage: ./start.sh [runMode] [< commands.txt]   console commands on stdin (DESIGN.md "Console"); runMode 0 develop, 1 4399, 2 SDK.
# Env: HTTP_PORT ACCOUNT_PORT GAME_PORT (default 18080 18081 18082), UNITY_PLATFORM, UNITY_DATA_PATH, UNITY_PERSISTENT_PATH.
# Server operator commands during a session: echo "CMD ..." > .server.in   (server output: .server.log)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build host/Host.csproj -c Release -v q -nologo >&2
dotnet build stubs/GameServer/GameServer.csproj -c Release -v q -nologo >&2
: "${HTTP_PORT:=18080}" "${ACCOUNT_PORT:=18081}" "${GAME_PORT:=18082}"
rm -f .server.in && mkfifo .server.in
exec 3<>.server.in   # held open so the server never reads end-of-file between operator commands
mono stubs/GameServer/bin/Release/net48/GameServer.exe --http "$HTTP_PORT" --account "$ACCOUNT_PORT" --game "$GAME_PORT" \
  <.server.in >.server.log 2>&1 3>&- &
server=$!
trap 'kill $server 2>/dev/null; rm -f .server.in' EXIT
for i in $(seq 100); do
  (exec 4<>"/dev/tcp/127.0.0.1/$HTTP_PORT") 2>/dev/null && break
  kill -0 $server 2>/dev/null || { echo "stand-in server failed, see .server.log" >&2; exit 1; }
  sleep 0.1
done
http_proxy="http://127.0.0.1:$HTTP_PORT" mono host/bin/Release/net48/host.exe "$@" 3>&-
