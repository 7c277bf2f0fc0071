#!/usr/bin/env bash
# Builds the library into the site's bin/ and serves the site on http://127.0.0.1:PORT/ through
# Mono's fastcgi-mono-server4 behind nginx. Usage: example/serve.sh [PORT]  (default 8080)
# FASTCGI_PORT (default PORT+1) sets the loopback port between the two; SITE sets the site folder
# (default: this folder). Ctrl-C or a TERM stops both servers.
set -euo pipefail
PORT=${1:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1))}
SITE=$(cd "${SITE:-$(dirname "$0")}" && pwd)
ROOT=$(cd "$(dirname "$0")/.." && pwd)

dotnet build "$ROOT/src/OBDELIA.Web.UI.WebControls.csproj" -c Release -o "$SITE/bin" -nologo -v quiet

TMP=$(mktemp -d)
chmod 755 "$TMP"
cat > "$TMP/nginx.conf" <<CONF
daemon off;
pid $TMP/nginx.pid;
error_log $TMP/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $TMP/body;
    fastcgi_temp_path $TMP/fastcgi;
    proxy_temp_path $TMP/proxy;
    scgi_temp_path $TMP/scgi;
    uwsgi_temp_path $TMP/uwsgi;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF

pids=()
stop()
{
    kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
    rm -rf "$TMP"
}
trap stop EXIT
trap 'exit 0' INT TERM

fastcgi-mono-server4 /applications=/:"$SITE"/ /socket=tcp:127.0.0.1:"$FASTCGI_PORT" &
pids+=($!)
nginx -c "$TMP/nginx.conf" &
pids+=($!)
echo "Serving $SITE on http://127.0.0.1:$PORT/"
wait -n
