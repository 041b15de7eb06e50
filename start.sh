#!/usr/bin/env bash
# Starts PostgreSQL, then the web program on http://127.0.0.1:5000.
set -euo pipefail
cd "$(dirname "$0")"
bash scripts/postgres.sh
ASPNETCORE_ENVIRONMENT=Development dotnet run --project 003_SettlementRules/src/SettlementRules
