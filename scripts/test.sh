#!/usr/bin/env bash
# Builds everything, starts the site, runs the tests in tests/ and stops the site.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
"$ROOT/scripts/build.sh" || exit 1
"$ROOT/scripts/stop.sh"
"$ROOT/scripts/start.sh" || { "$ROOT/scripts/stop.sh"; exit 1; }
dotnet test "$ROOT/tests" -nologo | tee /tmp/backoffice-run/test.log
status=${PIPESTATUS[0]}
# The plain closing line: N passed, N failed.
sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/\2 passed, \1 failed/p' /tmp/backoffice-run/test.log | tail -1
"$ROOT/scripts/stop.sh"
exit $status
