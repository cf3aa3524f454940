#!/usr/bin/env bash
# Installs what is missing, makes the synodex database afresh, builds every project and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
bash setup.sh --reload
dotnet build ECookBook.sln
xvfb-run -a dotnet test ECookBook.sln --no-build
