#!/usr/bin/env bash
# Builds the web application into src/bin/ and the stand-ins.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$ROOT/src/ws_otomat_uygulama.csproj" -nologo -v q
