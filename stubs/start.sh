#!/usr/bin/env bash
# Builds the project, brings up the stand-ins (directory, control panel), points the service at
# them, installs it as the service ADSync (HKLM\SYSTEM\CurrentControlSet\Services\ADSync, whose
# ImagePath runs it under mono-service; stubs/ServiceController reads it) and starts it, with its
# work folder (SyncState.bin, UpdateState.bin, ADSyncService.log) in $ADSYNC_WORK_DIR.
# Usage: stubs/start.sh [start|stop]
set -euo pipefail
cd "$(dirname "$0")/.."
. stubs/env.sh
WORK="${ADSYNC_WORK_DIR:-/tmp/adsync-service}"
LOCK="$WORK/service.lock"
case "${1:-start}" in
start)
  dotnet build ADSync.slnx -v q -nologo >/dev/null
  stubs/samba-dc.sh start
  stubs/control-panel.sh start
  stubs/settings.sh
  mkdir -p "$WORK"
  IMAGE="env MONO_PATH=$ADSYNC_WCF_CLIENT MONO_EVENTLOG_TYPE=$MONO_EVENTLOG_TYPE ADSYNC_BIND_USER=$ADSYNC_BIND_USER"
  IMAGE="$IMAGE ADSYNC_BIND_PASSWORD=$ADSYNC_BIND_PASSWORD mono-service -l:$LOCK -d:$WORK $PWD/ADSyncService/bin/Debug/net48/ADSyncService.exe"
  csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\ADSync\", \"ImagePath\", @\"$IMAGE\");"
  if [ -f "$LOCK" ] && ! kill -0 "$(cat "$LOCK")" 2>/dev/null; then rm -f "$LOCK"; fi
  sh -c "$IMAGE"
  echo "ADSync service started; log: $WORK/ADSyncService.log, events: ${MONO_EVENTLOG_TYPE#local:}" ;;
stop)
  if [ -f "$LOCK" ]; then
    PID="$(cat "$LOCK")"
    kill "$PID" 2>/dev/null || true
    # mono-service removes the lock file once OnStop has returned.
    while [ -f "$LOCK" ] && kill -0 "$PID" 2>/dev/null; do sleep 1; done
    # Mono's shutdown after that can hang on thread aborts: end what is left.
    sleep 5; kill -9 "$PID" 2>/dev/null || true
  fi
  echo "ADSync service stopped" ;;
esac
