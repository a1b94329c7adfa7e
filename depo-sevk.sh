#!/usr/bin/env bash
# Starts DepoSevk for a user id (and an optional POS slip id) as a user here runs it: builds if
# needed, starts the SQL Server stand-in on 127.0.0.1:14330 where it is not running (its data in
# .veri/), puts the point-of-sale config from stubs/ beside the exe and runs the program under Mono
# on the current DISPLAY.
#   ./depo-sevk.sh USERID [POSGECICIID]
set -euo pipefail
cd "$(dirname "$0")"
port=14330
dotnet build DepoSevk.sln -v q -nologo >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
  mkdir -p .veri
  nohup dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port $port --data .veri >.veri/sunucu.log 2>&1 &
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
fi
cp stubs/P_POS.exe.config src/bin/Debug/net48/
cd src/bin/Debug/net48
mkdir -p 'D:'  # ReportExport writes D:\fastExport<ID>.frx; under Mono that is this folder's D: folder
MONO_IOMAP=all exec mono DepoSevk.exe "$@"
