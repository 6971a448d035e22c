#!/usr/bin/env bash
# Installs and starts PostgreSQL, creates the role and database of src/datastores.cfg and loads src/schema.sql.
set -e
cd "$(dirname "$0")"
dpkg -s postgresql >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
as_postgres( ) { runuser -u postgres -- "$@"; }
as_postgres psql -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'graf01'" | grep -q 1 || as_postgres psql -c "CREATE ROLE graf01 LOGIN PASSWORD 'graf01'"
as_postgres psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'graf01'" | grep -q 1 || as_postgres createdb -O graf01 graf01
PGPASSWORD=graf01 PGOPTIONS="-c client_min_messages=warning" psql -q -h 127.0.0.1 -U graf01 -d graf01 -v ON_ERROR_STOP=1 -f src/schema.sql
