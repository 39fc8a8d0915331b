#!/usr/bin/env bash
# Stops what start.sh started.
cd "$(dirname "$0")"
[ -f .run/his-platform.pid ] && kill "$(cat .run/his-platform.pid)" 2> /dev/null; rm -f .run/his-platform.pid
