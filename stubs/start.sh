#!/usr/bin/env bash
# The README's start command: brings up what the app needs here (the local PostgreSQL database with
# its seed rows) and starts the platform stand-in, which reads the user's touches from standard input.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export ANALITICO_EXTERNAL_DB=$(bash "$root/stubs/db/setup.sh")
exec dotnet run --project "$root/stubs/Host"
