#!/usr/bin/env bash
# Installs what is missing (as root, with apt-get), builds every project and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
need=""
for p in mono-complete libsqlite3-dev; do dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need
fi
dotnet build ECookBook.sln
dotnet test ECookBook.sln --no-build
