#!/usr/bin/env bash
# Brings up the local PostgreSQL server that stands in for the app's external database: installs
# Debian's postgresql when missing, starts its cluster, makes the role and database "analitico",
# loads the schema (src/Database/External.sql) and the seed rows (stubs/db/seed.sql), and makes the
# platform databases IC_Desarrollo and IG_Desarrollo that the vendor's API stand-in reads
# (stubs/db/platforms.sql).
# Run as root. Prints the connection string to give the app as ANALITICO_EXTERNAL_DB.
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main >/dev/null
pg_lsclusters -h | grep -q "^$version main .* online" || pg_ctlcluster "$version" main start

as_postgres() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtA $*"; }
[ "$(as_postgres "-c \"SELECT 1 FROM pg_roles WHERE rolname = 'analitico'\"")" = 1 ] \
    || as_postgres "-c \"CREATE ROLE analitico LOGIN PASSWORD 'analitico'\""
[ "$(as_postgres "-c \"SELECT 1 FROM pg_database WHERE datname = 'analitico'\"")" = 1 ] \
    || su postgres -c "createdb -O analitico analitico"

export PGPASSWORD=analitico PGOPTIONS="-c client_min_messages=warning"
psql -h 127.0.0.1 -U analitico -d analitico -v ON_ERROR_STOP=1 -q \
    -f "$root/src/Database/External.sql" -f "$root/stubs/db/seed.sql" >/dev/null
for platform in IC_Desarrollo:731904 IG_Desarrollo:582036; do
    name=${platform%%:*}
    [ "$(as_postgres "-c \"SELECT 1 FROM pg_database WHERE datname = '$name'\"")" = 1 ] \
        || su postgres -c "createdb -O analitico $name"
    psql -h 127.0.0.1 -U analitico -d "$name" -v ON_ERROR_STOP=1 -q -v key="${platform##*:}" \
        -f "$root/stubs/db/platforms.sql" >/dev/null
done
echo "Host=127.0.0.1;Port=5432;Username=analitico;Password=analitico;Database=analitico"
