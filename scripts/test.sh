#!/usr/bin/env bash
# Builds the solution and runs its tests against the local PostgreSQL, which it starts first.
set -e
cd "$(dirname "$0")/.."
bash scripts/start-db.sh
dotnet test Lanvolio.sln
