#!/usr/bin/env bash
# Starts the backend stand-in on 127.0.0.1 and the program against it, with a data folder:
#   ./start.sh [seconds=20] [data folder=./data] [port=5080]
set -euo pipefail
cd "$(dirname "$0")"
seconds=${1:-20}; data=${2:-data}; port=${3:-5080}
dotnet build Start/Start.csproj -nologo -v q -clp:ErrorsOnly
dotnet build stubs/AppServer/AppServer.csproj -nologo -v q -clp:ErrorsOnly
mkdir -p "$data"
dotnet stubs/AppServer/bin/Debug/net10.0/AppServer.dll "$port" "" "$data/accounts.json" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.1; done
UNITY_BACKEND="http://127.0.0.1:$port" UNITY_DATA_PATH="$data" dotnet Start/bin/Debug/net10.0/Start.dll "$seconds"
