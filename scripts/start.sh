#!/usr/bin/env bash
# Starts PostgreSQL, then the service on http://127.0.0.1:5080 (it applies its migration and
# seeds on start).
set -e
cd "$(dirname "$0")/.."
bash scripts/start-db.sh
dotnet run --project 002_Lanvolio/src
