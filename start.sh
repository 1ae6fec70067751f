#!/bin/bash
# Builds and starts the People site: the SQL Server stand-in on 127.0.0.1:14330 (database
# data/People.db), fastcgi-mono-server4 serving 004_WebUI on 127.0.0.1:9000, and nginx
# (nginx.conf) in front of it on 127.0.0.1:8080. Run again, it restarts them.
set -e
cd "$(dirname "$0")"
dotnet build Backend.slnx -nologo -v q
mkdir -p data
pkill -f 'SqlServer.exe|fastcgi-mono-server|nginx -p .* -c nginx.conf' || true
sleep 1
nohup mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe data/People.db > data/sqlserver.log 2>&1 &
nohup fastcgi-mono-server4 /applications=/:"$PWD/004_WebUI" /socket=tcp:127.0.0.1:9000 > data/fastcgi.log 2>&1 &
nginx -p "$PWD/" -c nginx.conf
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/PersonList.aspx && break
    sleep 2
done
curl -sf -o /dev/null http://127.0.0.1:8080/PersonList.aspx
echo "People site: http://127.0.0.1:8080/PersonList.aspx"
