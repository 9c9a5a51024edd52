#!/usr/bin/env bash
# Builds and starts the service on http://127.0.0.1:8080/CatalogService.asmx, behind it the SQL
# Server stand-in, fastcgi-mono-server4 and nginx. Given a command (./start.sh CMD ...), it runs
# that command against the started service, stops all that it started and exits with its status.
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
mkdir -p stubs/bin
mcs -nologo -r:System.Data -r:Mono.Data.Sqlite -out:stubs/bin/SqlServer.exe stubs/SqlServer.cs
trap 'kill $pids 2>/dev/null' EXIT
mono stubs/bin/SqlServer.exe src/App_Data/Music.sql & pids=$!
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 & pids="$pids $!"
nginx -p "$PWD" -c nginx.conf & pids="$pids $!"
curl -sf --retry 60 --retry-delay 1 --retry-connrefused -o /dev/null "http://127.0.0.1:8080/CatalogService.asmx?wsdl"
echo "CatalogService is at http://127.0.0.1:8080/CatalogService.asmx"
if [ $# -gt 0 ]; then "$@" && exit 0 || exit $?; fi
wait
