#!/usr/bin/env bash
# Starts the game's server stand-in (stubs/GameServer) on 127.0.0.1 and the player (stubs/UnityPlayer)
# against it; the player then reads its commands from standard input. PORT picks the port, SEED the
# server's seed (stubs/GameServer/data/SEED.json, default player).
set -euo pipefail
cd "$(dirname "$0")/.."
PORT=${PORT:-18080}
SEED=${SEED:-player}
dotnet build stubs/GameServer -nologo -v q >&2
dotnet build stubs/UnityPlayer -nologo -v q >&2
# The last run's log goes first, so the wait below reads only this server's "listening".
rm -f /tmp/gameserver-$PORT.log
dotnet run --no-build --project stubs/GameServer -- "$PORT" --root "$PWD" --seed "$SEED" > /tmp/gameserver-$PORT.log 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
# The player starts once the server listens.
for i in $(seq 100); do grep -q "listening" /tmp/gameserver-$PORT.log 2>/dev/null && break; sleep 0.2; done
dotnet run --no-build --project stubs/UnityPlayer -- --server "http://127.0.0.1:$PORT/api/"
