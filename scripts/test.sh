#!/usr/bin/env bash
# Builds everything, starts the site, runs the tests in tests/ and stops the site.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
"$ROOT/scripts/build.sh" || exit 1
"$ROOT/scripts/stop.sh"
"$ROOT/scripts/start.sh" || { "$ROOT/scripts/stop.sh"; exit 1; }
dotnet test "$ROOT/tests" -nologo
status=$?
"$ROOT/scripts/stop.sh"
exit $status
