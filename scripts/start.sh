#!/usr/bin/env bash
# Starts the site on loopback: PostgreSQL with db/ loaded afresh, the SQL Server stand-in,
# fastcgi-mono-server4 and nginx. Run scripts/build.sh first. Stop with scripts/stop.sh.
set -euo pipefail
# The servers started here keep no descriptor the caller left open (such as a lock held around this script).
for fd in 3 4 5 6 7 8 9; do eval "exec $fd>&-"; done
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=/tmp/backoffice-run
PG_PORT=55432 FCGI_PORT=9010 HTTP_PORT=8088
mkdir -p "$RUN" "$RUN/SaveCSVsql/Reports" "$ROOT/src/Documents/SaveCSV" "$ROOT/src/Documents/ClientInfo" "$ROOT/src/ExportFiles/ServerDebugging"
chmod 1777 "$RUN" "$RUN/SaveCSVsql" "$RUN/SaveCSVsql/Reports"
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
"$ROOT/scripts/stop.sh"

# PostgreSQL refuses to run as root: run it as the postgres user there.
as_pg() { if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$*"; else sh -c "$*"; fi; }
if [ ! -d "$RUN/pg" ]; then
    mkdir -p "$RUN/pg"; [ "$(id -u)" = 0 ] && chown postgres "$RUN/pg"
    as_pg "$PGBIN/initdb -D $RUN/pg -U postgres -A trust >/dev/null"
fi
as_pg "$PGBIN/pg_ctl -D $RUN/pg -l $RUN/pg.log -w -o '-p $PG_PORT -k /tmp -c listen_addresses=127.0.0.1' start >/dev/null"
PSQL="env PGOPTIONS=-cclient_min_messages=warning psql -q -X -v ON_ERROR_STOP=1 -h 127.0.0.1 -p $PG_PORT -U postgres"
$PSQL -d postgres -c "drop database if exists backoffice" -c "create database backoffice" >/dev/null
for f in "$ROOT/db/schema.sql" "$ROOT/stubs/SqlServer/tsql.sql" $(ls "$ROOT"/db/*.sql | grep -v -e /schema.sql -e /seed.sql) "$ROOT/db/seed.sql"; do
    [ -f "$f" ] && $PSQL -d backoffice -f "$f" >/dev/null
done

cd "$ROOT"
nohup dotnet stubs/SqlServer/bin/SqlServerStandIn.dll stubs/SqlServer/settings.json > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
sed -e "s#@RUN@#$RUN#g" -e "s#@SITE@#$ROOT/src#g" -e "s#@HTTP_PORT@#$HTTP_PORT#g" -e "s#@FCGI_PORT@#$FCGI_PORT#g" scripts/nginx.conf > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -g 'daemon on;' 2>/dev/null || nginx -c "$RUN/nginx.conf"

URL="http://127.0.0.1:$HTTP_PORT/Login.aspx"
for i in $(seq 1 90); do
    curl -s -o /dev/null -f "$URL" && { echo "Sign in at $URL"; exit 0; }
    sleep 1
done
echo "The site did not answer at $URL; see $RUN/*.log" >&2; exit 1
