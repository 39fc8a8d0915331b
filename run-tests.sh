#!/usr/bin/env bash
# Builds the library, the tests and the example, starts the stand-ins the tests need, runs every
# test under Mono and stops what it started. Exits non-zero when a step or a test fails.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$PWD/tests/bin/eventlog"

dotnet build BRARARIO.Common.slnx -nologo -v q
trap 'bash stubs/stop.sh' EXIT
bash stubs/start.sh

runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3" -name xunit.console.exe -path '*net48*' | head -1)
set +e
LOCPATH=$PWD/stubs/.run/locale LANG=zh_TW.BIG5 mono "$runner" tests/bin/Debug/net48/BRARARIO.Common.Tests.dll -noshadow | tee tests/bin/xunit.log
status=${PIPESTATUS[0]}
set -e
total=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' tests/bin/xunit.log | tail -1 | tr -dc '0-9,' )
IFS=, read -r all errors failed <<< "$total"
echo "tests: $((all - failed)) passed, $((failed + errors)) failed"
exit "$status"
