#!/usr/bin/env bash
# Builds all parts, starts the stand-ins and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/env.sh
dotnet build ADSync.slnx
stubs/samba-dc.sh start
stubs/control-panel.sh start
# Every run starts from the settings of a machine that never ran the service.
csharp -e 'Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\LanleLin\ADSyncSvc", false);'
stubs/settings.sh
PATH="$PWD/stubs/bin:$PATH" MONO_PATH="$ADSYNC_WCF_CLIENT" dotnet test ADSync.slnx --no-build
