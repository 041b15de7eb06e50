#!/usr/bin/env bash
# Builds the solution and runs every test against a PostgreSQL database of the tests' own.
set -euo pipefail
cd "$(dirname "$0")"
bash scripts/postgres.sh
dotnet build SettlementRules.slnx
dotnet test SettlementRules.slnx --no-build
