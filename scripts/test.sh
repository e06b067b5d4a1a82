#!/usr/bin/env bash
# Installs what is missing, builds, starts the stand-ins and the host, runs the tests, stops them.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx
fi
export RUN_DIR=${RUN_DIR:-$ROOT/run}
trap 'scripts/stop.sh' EXIT
rm -rf "$RUN_DIR/sqldata"   # every run starts from empty databases made from src/App_Data/schema.sql
scripts/start.sh
status=0
dotnet test tests/tests.csproj 2>&1 | tee "$RUN_DIR/test.log" || status=$?
# the plain closing line: 'N passed, N failed'
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$RUN_DIR/test.log" | tail -1
exit $status
