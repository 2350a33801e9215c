#!/usr/bin/env bash
# Builds everything and runs the tests: starts PostgreSQL and prepares the placeholder fonts first.
set -e
cd "$(dirname "$0")/.."
bash scripts/start-postgres.sh
bash stubs/fonts/make-fonts.sh host/fonts
dotnet test Zaltavan.School.sln "$@"
