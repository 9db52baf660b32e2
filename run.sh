#!/usr/bin/env bash
# Starts the timing-server stand-in on this machine, then the phone stand-in against it; the app
# reads its commands from standard input (see README.md) and the server stops when it ends.
set -euo pipefail
cd "$(dirname "$0")"
port=${CALVITIX_PORT:-5080}
dotnet build calvitix.slnx --nologo -v q >&2
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
CALVITIX_BASE_URL="http://127.0.0.1:$port/" dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
