#!/usr/bin/env bash
# Stops what start.sh started.
cd "$(dirname "$0")"
bash db.sh stop
