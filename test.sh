#!/usr/bin/env bash
# Builds the library and runs its tests, from a clean machine: installs what they need, starts MariaDB
# with fresh databases from db/ and the SQL Server stand-in, and stops what it started.
set -euo pipefail
cd "$(dirname "$0")"
source ./services.sh

install_packages
trap stop_services EXIT
start_mariadb
load_databases
start_standin

dotnet test tests/Velveria.Framework.Tests
