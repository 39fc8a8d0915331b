#!/usr/bin/env bash
# Starts every stand-in the tests and the example need (each line below names one); stop.sh ends them.
set -euo pipefail
cd "$(dirname "$0")"
# HIS integration platform (WCF): HisPlatform/, answering from HisPlatform/HisPlatform.xml on 127.0.0.1:57790.
mkdir -p .run
mono HisPlatform/bin/Debug/net48/HisPlatform.exe http://127.0.0.1:57790/HisPlatform.svc HisPlatform/HisPlatform.xml > .run/his-platform.log 2>&1 &
echo $! > .run/his-platform.pid
for i in $(seq 100); do (exec 3<> /dev/tcp/127.0.0.1/57790) 2> /dev/null && break; sleep 0.1; done
