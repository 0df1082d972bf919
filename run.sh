#!/bin/bash
# ./run.sh test   install what is missing, build, start MariaDB and the site, load db/schema.sql,
#                 run all tests, stop what it started
# ./run.sh start  the same up to a running site at http://127.0.0.1:8080/, left serving
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/.run
PORT=8080

install() {
    local pkgs="mono-devel mono-fastcgi-server4 libgdiplus nginx-light mariadb-server gcc curl"
    if ! dpkg -s $pkgs >/dev/null 2>&1; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y $pkgs
    fi
}

build() {
    gcc -shared -fPIC -O2 -o stubs/kernel32/libkernel32.so stubs/kernel32/kernel32.c
    dotnet build Site.csproj -c Release -nologo -v q
    # ASP.NET compiles App_Code at the first request; compile it here too so that an error fails the build
    mcs -target:library -nowarn:618,612,168,219,162,414,169,649 -out:"$RUN/App_Code.dll" \
        -r:System.Web -r:System.Data -r:System.Drawing -r:System.Configuration -r:WindowsBase \
        $(for f in web/Bin/*.dll; do echo "-r:$f"; done) -recurse:'web/App_Code/*.cs'
}

start_db() {
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    mariadb-admin ping >/dev/null 2>&1 || (service mariadb start || service mysql start) < /dev/null > /dev/null 2>&1
    for i in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
    local fresh=$1
    mariadb -e "$([ -n "$fresh" ] && echo 'DROP DATABASE IF EXISTS erp;')
        CREATE DATABASE IF NOT EXISTS erp CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'erp'@'127.0.0.1' IDENTIFIED BY 'erp';
        CREATE USER IF NOT EXISTS 'erp'@'localhost' IDENTIFIED BY 'erp';
        GRANT ALL ON erp.* TO 'erp'@'127.0.0.1'; GRANT ALL ON erp.* TO 'erp'@'localhost';"
    mariadb erp < db/schema.sql
}

start_site() {
    stop_site
    mkdir -p "$RUN"
    cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_max_body_size 50m;
    client_body_temp_path $RUN/body;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/web;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    (cd web && MONO_IOMAP=all LD_LIBRARY_PATH="$ROOT/stubs/kernel32" exec setsid \
        fastcgi-mono-server4 /applications=/:"$ROOT/web/" /socket=tcp:127.0.0.1:9000) < /dev/null > "$RUN/mono.log" 2>&1 &
    echo $! > "$RUN/mono.pid"
    nginx -c "$RUN/nginx.conf" -p "$RUN" < /dev/null > /dev/null 2>&1
    # the first request compiles the site
    for i in $(seq 120); do
        curl -s -m 120 -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Login.aspx" 2>/dev/null | grep -q '^[1-4]' && return 0
        sleep 1
    done
    echo "site did not start; see $RUN/mono.log" >&2
    return 1
}

stop_site() {
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    if [ -f "$RUN/mono.pid" ]; then
        local pid; pid=$(cat "$RUN/mono.pid")
        kill -- -"$pid" 2>/dev/null || true
        for i in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        kill -9 -- -"$pid" 2>/dev/null || true
    fi
    rm -f "$RUN/nginx.pid" "$RUN/mono.pid"
}

case "$1" in
    start)
        install; mkdir -p "$RUN"; build; start_db; start_site
        echo "site serving at http://127.0.0.1:$PORT/" ;;
    test)
        install; mkdir -p "$RUN"; build; start_db fresh; start_site
        trap 'stop_site; service mariadb stop >/dev/null 2>&1 || true' EXIT
        set -o pipefail
        SITE_URL="http://127.0.0.1:$PORT/" SITE_ROOT="$ROOT/web" dotnet test tests/Site.Tests -nologo | tee "$RUN/test.log"
        sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$RUN/test.log" ;;
    stop)
        stop_site; service mariadb stop ;;
    *)
        echo "usage: $0 test|start|stop" >&2; exit 2 ;;
esac
