#!/usr/bin/env bash
# Stands in for the SQL Server databases (HealthCare, HealthRecord, HealthResource, DataWarehouse)
# and the Informix databases (IPD, HL): `db.sh start` starts a fresh PostgreSQL 15 on
# 127.0.0.1:15432, creates one database per file in db/ (named as the file) with the dialect
# stand-in stubs/dialect.sql and that schema, and starts stubs/dbproxy.py on 127.0.0.1:15433,
# where the clients connect. `db.sh stop` stops both. State stays in stubs/.run/.
set -euo pipefail
cd "$(dirname "$0")"
bin=/usr/lib/postgresql/15/bin
run=$PWD/.run
pg() { runuser -u postgres -- "$@"; }
stop() {
  if [ -f "$run/proxy.pid" ]; then kill "$(cat "$run/proxy.pid")" 2>/dev/null || true; rm -f "$run/proxy.pid"; fi
  if [ -f "$run/pg/postmaster.pid" ]; then pg "$bin/pg_ctl" -D "$run/pg" -m fast -w stop > /dev/null || true; fi
}

case "${1:-}" in
start)
  stop
  rm -rf "$run/pg" "$run"/*.log && mkdir -p "$run/sock"
  chown postgres "$run" "$run/sock"
  pg "$bin/initdb" -D "$run/pg" -U postgres -A trust -E UTF8 --locale=C.UTF-8 -N > "$run/initdb.log"
  pg "$bin/pg_ctl" -D "$run/pg" -l "$run/pg.log" -w \
     -o "-c listen_addresses=127.0.0.1 -p 15432 -k $run/sock -c fsync=off -c max_connections=1000 -c datestyle='ISO, MDY'" start > /dev/null
  psql=(pg "$bin/psql" -X -q -v ON_ERROR_STOP=1 -h "$run/sock" -p 15432 -U postgres)
  "${psql[@]}" -d template1 < dialect.sql
  for f in ../db/*.sql; do
    name=$(basename "$f" .sql)
    "${psql[@]}" -d postgres -c "CREATE DATABASE $name"
    "${psql[@]}" -d "$name" < "$f"
  done
  setsid python3 dbproxy.py 15433 15432 >> "$run/proxy.log" 2>&1 < /dev/null &
  echo $! > "$run/proxy.pid"
  for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/15433) 2>/dev/null && break; sleep 0.1; done
  ;;
stop) stop ;;
*) echo "usage: db.sh start|stop" >&2; exit 2 ;;
esac
