#!/usr/bin/env bash
# Starts PostgreSQL, the Bank3D stand-in on http://127.0.0.1:5005, then the web program on http://127.0.0.1:5000.
set -euo pipefail
cd "$(dirname "$0")"
bash scripts/postgres.sh
dotnet build SettlementRules.slnx
dotnet run --no-build --project stubs/Bank3D &
trap 'kill $! 2>/dev/null' EXIT
ASPNETCORE_ENVIRONMENT=Development dotnet run --no-build --project src/SettlementRules
