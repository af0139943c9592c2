#!/usr/bin/env bash
# The README's start command: brings up what the app needs here (the local PostgreSQL database with
# its seed rows, the stand-in for the vendor's API and the directions service) and starts the
# platform stand-in, which reads the user's touches from standard input.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export ANALITICO_EXTERNAL_DB=$(bash "$root/stubs/db/setup.sh")
export ANALITICO_API_URL=http://127.0.0.1:5080/ ANALITICO_MAPS_API_URL=http://127.0.0.1:5080/
dotnet build -v q -nologo "$root/stubs/Host" >/dev/null
dotnet build -v q -nologo "$root/stubs/Api" >/dev/null
dotnet "$root/stubs/Api/bin/Debug/net10.0/Api.dll" "$ANALITICO_API_URL" "$ANALITICO_EXTERNAL_DB" >/dev/null &
api=$!
trap 'kill $api' EXIT
dotnet "$root/stubs/Host/bin/Debug/net10.0/Host.dll"
