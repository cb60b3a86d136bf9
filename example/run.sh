#!/usr/bin/env bash
# Runs one request through the example application and prints the response:
#   ./example/run.sh Default.aspx "os_type=ios"
# Builds the library into example/bin and makes sure MariaDB and the SQL Server stand-in run.
set -euo pipefail
cd "$(dirname "$0")/.."
source ./services.sh

install_packages
trap stop_services EXIT
start_mariadb
mariadb -e "USE Account" 2>/dev/null || load_databases
start_standin

dotnet build src -o example/bin -v q -nologo >/dev/null
mcs -nologo -r:System.Web -out:example/bin/Host.exe example/Host.cs
cd example
mono bin/Host.exe "${1:-Default.aspx}" "${2:-}"
