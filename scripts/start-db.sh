#!/usr/bin/env bash
# Starts the local PostgreSQL 15 cluster (installing it where it is missing) and gives the
# postgres user the password that appsettings.json names. The service creates its database
# itself when it applies its migration.
set -e
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update -q && apt-get install -y -q postgresql
fi
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
until pg_isready -h 127.0.0.1 -q; do sleep 1; done
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
