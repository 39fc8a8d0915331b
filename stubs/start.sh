#!/usr/bin/env bash
# Starts every stand-in the tests and the example need (each line below names one); stop.sh ends them.
set -euo pipefail
cd "$(dirname "$0")"
bash db.sh start    # PostgreSQL + dialect proxy for the SQL Server and Informix databases (db/)

# SMTP server for Mail: Debian's aiosmtpd on 127.0.0.1:25, storing each message it receives in
# stubs/.run/mail (a Maildir the tests read).
rm -rf .run/mail; mkdir -p .run
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox "$PWD/.run/mail" > .run/smtp.log 2>&1 &
echo $! > .run/smtp.pid
# Mail.Send(Subject, Message[, To]) sends through the fixed host mail.example: point it at this machine.
grep -q '^127.0.0.1 mail.example$' /etc/hosts || echo '127.0.0.1 mail.example' >> /etc/hosts
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 0.1; done
# HIS integration platform (WCF): HisPlatform/, answering from HisPlatform/HisPlatform.xml on 127.0.0.1:17790.
mkdir -p .run
mono HisPlatform/bin/Debug/net48/HisPlatform.exe http://127.0.0.1:17790/HisPlatform.svc HisPlatform/HisPlatform.xml > .run/his-platform.log 2>&1 &
echo $! > .run/his-platform.pid
for i in $(seq 100); do (exec 3<> /dev/tcp/127.0.0.1/17790) 2> /dev/null && break; sleep 0.1; done
# Big5 locale (code page 950, the library's hosts' Encoding.Default) for mono with LOCPATH=stubs/.run/locale LANG=zh_TW.BIG5.
mkdir -p .run/locale && localedef -i zh_TW -f BIG5 .run/locale/zh_TW.BIG5
