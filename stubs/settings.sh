#!/usr/bin/env bash
# Writes the registry settings (HKLM\SOFTWARE\LanleLin\ADSyncSvc, in Mono's registry) that point
# the service at the stand-ins: the control panel's SyncDataService and UpdateService, and the
# account it signs in with. Extra NAME=VALUE arguments are written too.
set -euo pipefail
. "$(cd "$(dirname "$0")" && pwd)/env.sh"
URL="https://localhost:$ADSYNC_PANEL_PORT/WebServices"
CODE='var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LanleLin\ADSyncSvc");'
for pair in "SyncDataService=$URL/ADSyncDataService/SyncDataService.svc" "UpdateService=$URL/UpdateServer/UpdateService.svc" \
            "AuthUserName=$ADSYNC_PANEL_USER" "AuthPassword=$ADSYNC_PANEL_PASSWORD" "$@"; do
  CODE="$CODE key.SetValue(\"${pair%%=*}\", \"${pair#*=}\");"
done
csharp -e "$CODE key.Close();" >/dev/null
