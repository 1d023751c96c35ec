#!/usr/bin/env bash
# Stand-in for the control panel's SyncDataService and UpdateService: runs stubs/ControlPanel
# (after the build) on Mono's own WCF at https://localhost:$ADSYNC_PANEL_PORT, answering from
# $ADSYNC_PANEL_DIR/data. Usage: stubs/control-panel.sh start|stop
set -euo pipefail
STUBS="$(cd "$(dirname "$0")" && pwd)"
. "$STUBS/env.sh"
PID="$ADSYNC_PANEL_DIR/server.pid"
case "${1:-start}" in
start)
  if [ -f "$PID" ] && kill -0 "$(cat "$PID")" 2>/dev/null; then exit 0; fi
  bash "$STUBS/certs.sh"
  mkdir -p "$ADSYNC_PANEL_DIR/data"
  (unset MONO_PATH; cd "$STUBS/ControlPanel/bin/Debug/net48" && exec mono ControlPanel.exe "$ADSYNC_PANEL_DIR/data" "$ADSYNC_PANEL_PORT" \
    "$ADSYNC_PANEL_USER" "$ADSYNC_PANEL_PASSWORD" >"$ADSYNC_PANEL_DIR/server.log" 2>&1) &
  echo $! >"$PID"
  for _ in $(seq 30); do
    grep -q listening "$ADSYNC_PANEL_DIR/server.log" 2>/dev/null && exit 0
    sleep 1
  done
  echo "control panel stand-in did not start; see $ADSYNC_PANEL_DIR/server.log" >&2; exit 1 ;;
stop)
  [ -f "$PID" ] && kill "$(cat "$PID")" 2>/dev/null || true
  rm -f "$PID" ;;
esac
