#!/usr/bin/env bash
# Starts the news site stand-in and the phone host, with the app's HTTP proxy pointed at the site.
set -e
cd "$(dirname "$0")"
dotnet build HackerNewsReader.sln -v q -nologo < /dev/null > /dev/null
port=${PORT:-8080}
dotnet stubs/NewsSite/bin/Debug/net10.0/NewsSite.dll "$port" < /dev/null > /dev/null &
site=$!
trap 'kill $site' EXIT
for i in $(seq 100); do (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null && break; sleep 0.1; done
http_proxy=http://127.0.0.1:$port dotnet stubs/PhoneHost/bin/Debug/net10.0/PhoneHost.dll
