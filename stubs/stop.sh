#!/usr/bin/env bash
# Stops what start.sh started.
cd "$(dirname "$0")"
# SMTP server (aiosmtpd)
if [ -f .run/smtp.pid ]; then kill "$(cat .run/smtp.pid)" 2>/dev/null; rm -f .run/smtp.pid; fi
[ -f .run/his-platform.pid ] && kill "$(cat .run/his-platform.pid)" 2> /dev/null; rm -f .run/his-platform.pid
bash db.sh stop
