#!/usr/bin/env bash
# Builds the site into src/bin/ (with the DevExpress and Crystal stand-ins) and the SQL Server stand-in.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$ROOT/src/BackOffice.csproj" -nologo -v q
dotnet build "$ROOT/stubs/SqlServer" -nologo -v q
