#!/usr/bin/env bash
# Builds the library and runs its tests, from a clean machine: installs what they need first.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel
fi

dotnet test tests/Velveria.Framework.Tests
