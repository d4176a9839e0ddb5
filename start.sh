#!/usr/bin/env bash
# Serves a site on 127.0.0.1 with fastcgi-mono-server4 behind nginx until this script is stopped.
# Usage: bash start.sh [SITE_DIR PORT]   (no arguments: builds LordaVia.NET into site/bin and serves site/ on port 8080)
set -euo pipefail
cd "$(dirname "$0")"
if [ $# -eq 0 ]; then
    dotnet build LordaVia.NET/LordaVia.NET.csproj -nologo -v q -o site/bin
fi
site=$(realpath "${1:-site}")
port=${2:-8080}
fcgi=$((port + 1))
run=$(mktemp -d)
sed -e "s|@RUN@|$run|g" -e "s|@SITE@|$site|g" -e "s|@PORT@|$port|g" -e "s|@FCGI@|$fcgi|g" host/nginx.conf > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi &
nginx -p "$run" -c "$run/nginx.conf" &
echo "Serving $site on http://127.0.0.1:$port/"
wait
