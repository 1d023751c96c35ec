#!/usr/bin/env bash
# Builds the project, brings up the stand-ins (directory, control panel), points the service at
# them and runs the ADSync service under mono-service, with its work folder (SyncState.bin,
# UpdateState.bin, ADSyncService.log) in $ADSYNC_WORK_DIR. Usage: stubs/start.sh [start|stop]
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
  if [ -f "$LOCK" ] && ! kill -0 "$(cat "$LOCK")" 2>/dev/null; then rm -f "$LOCK"; fi
  MONO_PATH="$ADSYNC_WCF_CLIENT" mono-service -l:"$LOCK" -d:"$WORK" "$PWD/002_ADSyncService/bin/Debug/net48/ADSyncService.exe"
  echo "ADSync service started; log: $WORK/ADSyncService.log, events: ${MONO_EVENTLOG_TYPE#local:}" ;;
stop)
  if [ -f "$LOCK" ]; then
    PID="$(cat "$LOCK")"
    kill "$PID" 2>/dev/null || true
    while kill -0 "$PID" 2>/dev/null; do sleep 1; done
  fi
  echo "ADSync service stopped" ;;
esac
