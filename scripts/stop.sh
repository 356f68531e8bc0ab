#!/usr/bin/env bash
# Stops what scripts/start.sh started, by process id.
RUN=/tmp/backoffice-run
for name in fastcgi sqlserver; do
    [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null; rm -f "$RUN/$name.pid"
done
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
if [ -f "$RUN/pg/postmaster.pid" ]; then
    if [ "$(id -u)" = 0 ]; then su postgres -s /bin/sh -c "$PGBIN/pg_ctl -D $RUN/pg -m fast stop" >/dev/null
    else "$PGBIN/pg_ctl" -D "$RUN/pg" -m fast stop >/dev/null; fi
fi
exit 0
