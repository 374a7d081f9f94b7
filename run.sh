#!/usr/bin/env bash
# Readies this machine (Debian's packages, PostgreSQL with the role and the two databases),
# builds, then:
#   ./run.sh test            runs the tests, the web one through the ASP.NET host
#   ./run.sh example NAME... runs the desktop example
#   ./run.sh web             serves the web example on http://127.0.0.1:8088/
set -euo pipefail
cd "$(dirname "$0")"
here=$(pwd)
port=8088
fastcgi_port=9088

ready() {
    local need="" p
    for p in mono-complete postgresql mono-fastcgi-server4 nginx curl; do
        dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
    done
    if [ -n "$need" ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y $need
    fi
    pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
    (cd /tmp && runuser -u postgres -- psql -q -v ON_ERROR_STOP=1) <<'SQL'
SELECT 'CREATE ROLE nhhelper LOGIN PASSWORD ''nhhelper''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'nhhelper') \gexec
SELECT 'CREATE DATABASE ' || d || ' OWNER nhhelper' FROM unnest(ARRAY['nhhelper', 'nhhelper_corp']) d WHERE d NOT IN (SELECT datname FROM pg_database) \gexec
SQL
}

schema() {
    local db
    for db in nhhelper nhhelper_corp; do
        PGPASSWORD=nhhelper PGOPTIONS="-c client_min_messages=warning" psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U nhhelper -d "$db" -f "$1"
    done
}

# Lays out the web application in build/web (its bin/ from the desktop example's output) and
# starts fastcgi-mono-server4 behind nginx on 127.0.0.1:$port.
serve() {
    rm -rf build/web build/nginx
    mkdir -p build/web/bin build/nginx
    cp example/Web/* "$@" build/web/
    cp example/Desktop/bin/Debug/net48/*.dll build/web/bin/
    cat > build/nginx/nginx.conf <<CONF
pid $here/build/nginx/nginx.pid;
error_log $here/build/nginx/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $here/build/nginx/body;
    fastcgi_temp_path $here/build/nginx/fastcgi;
    proxy_temp_path $here/build/nginx/proxy;
    uwsgi_temp_path $here/build/nginx/uwsgi;
    scgi_temp_path $here/build/nginx/scgi;
    server {
        listen 127.0.0.1:$port;
        root $here/build/web;
        location / {
            fastcgi_pass 127.0.0.1:$fastcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    fastcgi-mono-server4 /applications=/:"$here/build/web" /socket=tcp:127.0.0.1:$fastcgi_port \
        > build/nginx/fastcgi.log 2>&1 &
    host_pid=$!
    nginx -c "$here/build/nginx/nginx.conf"
    trap 'kill $host_pid; nginx -c "$here/build/nginx/nginx.conf" -s stop' EXIT
    trap 'exit 130' INT TERM
    until (exec 3<>/dev/tcp/127.0.0.1/$fastcgi_port) 2>/dev/null; do sleep 0.2; done
}

ready
schema example/schema.sql
dotnet build example/Desktop -v q -nologo
case "${1:-}" in
    test)
        schema tests/schema.sql
        dotnet build tests -v q -nologo
        serve tests/SessionCheck.ashx
        mono tests/bin/Debug/net48/NHHelper.Tests.exe
        ;;
    example)
        shift
        mono example/Desktop/bin/Debug/net48/Desktop.exe "$@"
        ;;
    web)
        serve
        echo "Serving on http://127.0.0.1:$port/ ; try: curl 'http://127.0.0.1:$port/Customers.ashx?name=Ann' (Ctrl-C stops)"
        wait $host_pid
        ;;
    *)
        echo "usage: ./run.sh test | example NAME... | web" >&2
        exit 2
        ;;
esac
