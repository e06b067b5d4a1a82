#!/usr/bin/env bash
# Builds the web application into src/bin/ and the stand-ins.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$ROOT/src/ws_otomat_uygulama.csproj" -nologo -v q
for stub in outside sqlserver; do
  dotnet build "$ROOT/stubs/$stub/$stub.csproj" -nologo -v q -o "$ROOT/stubs/$stub/bin/out"
done
