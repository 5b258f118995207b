#!/usr/bin/env bash
# Builds the solution and runs every test; installs what the tests need on a clean machine.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build SELMETRA.sln
dotnet test tests/JALRAREL.Tests --no-build
