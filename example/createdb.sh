#!/usr/bin/env bash
# Prepares the example's three databases on the local PostgreSQL: the schema and the sample data of branch HQ.
set -euo pipefail
export PGHOST="${PGHOST:-localhost}" PGPORT="${PGPORT:-5432}" PGUSER="${PGUSER:-postgres}"
schema="$(dirname "$0")/../src/FinLib/schema"
for db in finance finmaster workmaster; do
  dropdb --if-exists "finlib_$db"
  createdb "finlib_$db"
  psql -q -v ON_ERROR_STOP=1 -d "finlib_$db" -f "$schema/$db.sql" -f "$schema/${db}_sample.sql"
done
echo "finlib_finance, finlib_finmaster and finlib_workmaster are ready."
