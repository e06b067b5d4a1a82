#!/usr/bin/env bash
# Builds, then starts the stand-ins and the web host in the background; writes their pids and logs to $RUN_DIR.
# Settings (environment): HTTP_PORT (8080), FASTCGI_PORT (9000), SQL_PORT (1433), SQL_DATA (run/sqldata),
# PAYMENT_PORT (5081), REMOTEME_PORT (5082), IPINFO_PORT (5083): the outside services' stand-in.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
HTTP_PORT=${HTTP_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
RUN_DIR=${RUN_DIR:-$ROOT/run}
mkdir -p "$RUN_DIR"
export MONO_IOMAP=all
"$ROOT/scripts/build.sh"

wait_port() { # port, name
  for _ in $(seq 1 120); do
    (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0
    sleep 0.5
  done
  echo "$2 did not open port $1" >&2; return 1
}

# the SQL Server stand-in: TDS on 127.0.0.1, one SQLite file per database in SQL_DATA
SQL_PORT=${SQL_PORT:-1433}
SQL_DATA=${SQL_DATA:-$RUN_DIR/sqldata}
mkdir -p "$SQL_DATA"
dotnet "$ROOT/stubs/sqlserver/bin/out/sqlserver.dll" --port "$SQL_PORT" --data "$SQL_DATA" \
  --schema "$ROOT/src/App_Data/schema.sql" > "$RUN_DIR/sqlserver.log" 2> "$RUN_DIR/sqlserver.err" &
echo $! > "$RUN_DIR/sqlserver.pid"
wait_port "$SQL_PORT" "SQL Server stand-in"

# the outside services' stand-in: payment, remote variable, IP location (src/Web.config points at them)
dotnet "$ROOT/stubs/outside/bin/out/outside.dll" --payment_port=${PAYMENT_PORT:-5081} \
  --remoteme_port=${REMOTEME_PORT:-5082} --ipinfo_port=${IPINFO_PORT:-5083} > "$RUN_DIR/outside.log" 2>&1 &
echo $! > "$RUN_DIR/outside.pid"
wait_port "${PAYMENT_PORT:-5081}" "outside stand-in"

cat > "$RUN_DIR/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN_DIR/nginx-access.log;
  client_body_temp_path $RUN_DIR/nginx-body;
  fastcgi_temp_path $RUN_DIR/nginx-fastcgi;
  proxy_temp_path $RUN_DIR/nginx-proxy;
  uwsgi_temp_path $RUN_DIR/nginx-uwsgi;
  scgi_temp_path $RUN_DIR/nginx-scgi;
  fastcgi_read_timeout 600s;
  server {
    listen 127.0.0.1:$HTTP_PORT;
    root $ROOT/src;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF

(cd "$ROOT/src" && exec fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
  > "$RUN_DIR/fastcgi.log" 2>&1) &
echo $! > "$RUN_DIR/fastcgi.pid"
nginx -c "$RUN_DIR/nginx.conf" > "$RUN_DIR/nginx.log" 2>&1 &
echo $! > "$RUN_DIR/nginx.run.pid"
wait_port "$FASTCGI_PORT" fastcgi-mono-server4
wait_port "$HTTP_PORT" nginx
echo "host on http://127.0.0.1:$HTTP_PORT (logs in $RUN_DIR)"
