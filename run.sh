#!/usr/bin/env bash
# The site's commands (as root, on Debian):
#   bash run.sh start   install what is missing, build, serve http://127.0.0.1:8080/ until Ctrl-C
#   bash run.sh test    the same, then run the tests in tests/ against it, and stop
# Beside the site it starts PostgreSQL (127.0.0.1:5433, database drarevik, made anew from
# src/App_Data/schema.sql), the mail sink (127.0.0.1:2525, mail printed to $RUN/mail.log),
# fastcgi-mono-server4 (127.0.0.1:9000) and nginx; it stops them all when it ends.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
SITE=$ROOT/src
RUN=${RUN:-/tmp/drarevik}
PG=/usr/lib/postgresql/15/bin
PIDS=()

install() {
    if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null \
        || ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || [ ! -x $PG/initdb ]; then
        apt-get update -q
        DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete ca-certificates-mono mono-fastcgi-server4 \
            nginx-light python3-aiosmtpd postgresql-15
    fi
}

stop() {
    for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
    [ -f $RUN/db/postmaster.pid ] && su postgres -c "$PG/pg_ctl -D $RUN/db -m fast stop" >/dev/null || true
}

start() {
    dotnet build "$SITE/DrareVik.csproj" -c Release -nologo -v q
    rm -rf $RUN && mkdir -p $RUN/db $RUN/sock && chown postgres: $RUN/db $RUN/sock
    trap stop EXIT
    su postgres -c "$PG/initdb -D $RUN/db -U postgres --auth=trust -E UTF8 --locale=C.UTF-8" >/dev/null
    su postgres -c "$PG/pg_ctl -D $RUN/db -l $RUN/db/pg.log -o '-p 5433 -k $RUN/sock -c listen_addresses=127.0.0.1' -w start" >/dev/null
    psql -h 127.0.0.1 -p 5433 -U postgres -qc 'create database drarevik'
    psql -h 127.0.0.1 -p 5433 -U postgres -d drarevik -q -v ON_ERROR_STOP=1 -f "$SITE/App_Data/schema.sql"

    PYTHONUNBUFFERED=1 /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 >$RUN/mail.log 2>&1 &
    PIDS+=($!)
    fastcgi-mono-server4 /applications=/:"$SITE"/ /socket=tcp:127.0.0.1:9000 >$RUN/fastcgi.log 2>&1 &
    PIDS+=($!)
    cat >$RUN/nginx.conf <<CONF
daemon off;
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    nginx -c $RUN/nginx.conf &
    PIDS+=($!)
    for i in $(seq 1 120); do
        [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/login.aspx)" = 200 ] && return 0
        sleep 2
    done
    echo "the site did not answer; see $RUN/fastcgi.log" >&2
    return 1
}

install
case "${1:-}" in
    start)
        start
        echo "serving http://127.0.0.1:8080/login.aspx (admin: http://127.0.0.1:8080/Admin/admin/login.aspx); Ctrl-C stops"
        wait
        ;;
    test)
        start
        MAIL_LOG=$RUN/mail.log dotnet test "$ROOT/tests" -nologo
        ;;
    *)
        echo "usage: bash run.sh start|test" >&2
        exit 2
        ;;
esac
