#!/usr/bin/env bash
# Builds all parts, starts the stand-ins and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/env.sh
stubs/samba-dc.sh start
dotnet build ADSync.slnx
dotnet test ADSync.slnx
