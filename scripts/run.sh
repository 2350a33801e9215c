#!/usr/bin/env bash
# Starts the program: PostgreSQL and the placeholder fonts first, then the host until Ctrl+C.
set -e
cd "$(dirname "$0")/.."
bash scripts/start-postgres.sh
bash stubs/fonts/make-fonts.sh host/fonts
exec dotnet run --project host
