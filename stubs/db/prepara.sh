#!/bin/bash
# Starts this machine's PostgreSQL cluster and loads the stand-in host database: database milleps,
# owner milleflow (password milleflow), schema and sample data from stubs/db/milleps.sql. Run as root
# or as a user that may run commands as postgres.
set -e
cd "$(dirname "$0")"
cluster=$(pg_lsclusters -h | head -1 | awk '{print $1, $2}')
if [ -z "$cluster" ]; then
    echo "no PostgreSQL cluster on this machine" >&2
    exit 1
fi
pg_ctlcluster $cluster start >/dev/null 2>&1 || true
come_postgres() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi; }
come_postgres psql -q -d postgres -c "DO \$\$ BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'milleflow') THEN CREATE ROLE milleflow LOGIN PASSWORD 'milleflow'; END IF; END \$\$;"
if ! come_postgres psql -tAq -d postgres -c "SELECT 1 FROM pg_database WHERE datname = 'milleps'" | grep -q 1; then
    come_postgres createdb -O milleflow milleps
fi
PGPASSWORD=milleflow psql -q -h localhost -U milleflow -d milleps -v ON_ERROR_STOP=1 -f milleps.sql 2>&1 | grep -v NOTICE || true
