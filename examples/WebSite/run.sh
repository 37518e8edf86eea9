#!/usr/bin/env bash
# Builds the solution, fills bin/ and serves this site at http://127.0.0.1:8080/Default.aspx with
# fastcgi-mono-server4 behind nginx; Ctrl+C (or ending this script) stops both.
set -e
site=$(cd "$(dirname "$0")" && pwd)
dotnet build "$site/../../DalvaRix.sln" -v q -nologo
mkdir -p "$site/bin"
cp "$site"/../../002_DalvaRixWebControls/bin/Debug/net48/DalvaRix.Web.Controls.dll "$site/bin/"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 &
mono_pid=$!
nginx -p "$site" -c "$site/nginx.conf" &
nginx_pid=$!
trap 'kill $nginx_pid $mono_pid 2>/dev/null' EXIT INT TERM
echo "Open http://127.0.0.1:8080/Default.aspx"
wait
