#!/usr/bin/env bash
# Installs PostgreSQL where missing, starts its cluster on 127.0.0.1:5432 and creates the
# settlement role (allowed to create the tests' database) and the program's database.
set -euo pipefail
if ! command -v pg_lsclusters >/dev/null 2>&1; then
  apt-get update && apt-get install -y postgresql
fi
if [ -z "$(pg_lsclusters -h)" ]; then
  pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main
fi
read -r version cluster port status _ < <(pg_lsclusters -h | head -n 1)
if [[ $status == down* ]]; then
  # A socket lock left by a server that was killed keeps a new one from starting.
  rm -f "/var/run/postgresql/.s.PGSQL.$port.lock"
  pg_ctlcluster "$version" "$cluster" start
fi
for _ in $(seq 60); do pg_isready -h 127.0.0.1 -p 5432 -q && break; sleep 1; done
pg_isready -h 127.0.0.1 -p 5432
psql_postgres() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
[ "$(psql_postgres "SELECT 1 FROM pg_roles WHERE rolname='settlement'")" = 1 ] ||
  psql_postgres "CREATE ROLE settlement LOGIN CREATEDB PASSWORD 'settlement'"
[ "$(psql_postgres "SELECT 1 FROM pg_database WHERE datname='settlementrules'")" = 1 ] ||
  psql_postgres "CREATE DATABASE settlementrules OWNER settlement"
