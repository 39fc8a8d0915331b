#!/usr/bin/env bash
# Starts every stand-in the tests and the example need (each line below names one); stop.sh ends them.
set -euo pipefail
cd "$(dirname "$0")"
bash db.sh start    # PostgreSQL + dialect proxy for the SQL Server and Informix databases (db/)
