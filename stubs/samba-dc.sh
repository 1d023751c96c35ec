#!/usr/bin/env bash
# Stand-in for Active Directory: a throw-away Samba 4 AD domain controller on 127.0.0.1.
# Usage: stubs/samba-dc.sh start|stop   (folder: $ADSYNC_DC_DIR, default /tmp/adsync-dc)
# Realm ADSYNC.TEST, domain ADSYNC, Administrator's password $ADSYNC_DC_PASSWORD.
# Samba runs stubs/password-filter.sh as its check password script (the DC's password filter).
set -euo pipefail
STUBS="$(cd "$(dirname "$0")" && pwd)"
DIR="${ADSYNC_DC_DIR:-/tmp/adsync-dc}"
PASS="${ADSYNC_DC_PASSWORD:-Adsync-Passw0rd}"
CONF="$DIR/etc/smb.conf"

case "${1:-start}" in
start)
  if [ ! -f "$CONF" ]; then
    mkdir -p "$DIR"
    samba-tool domain provision --targetdir="$DIR" --realm=ADSYNC.TEST --domain=ADSYNC \
      --adminpass="$PASS" --server-role=dc --dns-backend=NONE --host-name=dc1 \
      --option="interfaces = lo" --option="bind interfaces only = yes" \
      --option="pid directory = $DIR/pid" --option="ncalrpc dir = $DIR/ncalrpc" \
      --option="winbindd socket directory = $DIR/winbindd" \
      --option="ntp signd socket directory = $DIR/ntp_signd" >"$DIR/provision.log" 2>&1
    sed -i "/^\[global\]/a\\	ldap server require strong auth = no\\n	check password script = $STUBS/password-filter.sh" "$CONF"
  fi
  if [ -f "$DIR/samba.pid" ] && kill -0 "$(cat "$DIR/samba.pid")" 2>/dev/null; then exit 0; fi
  samba -F --no-process-group -s "$CONF" >"$DIR/samba.log" 2>&1 &
  echo $! >"$DIR/samba.pid"
  for _ in $(seq 60); do
    ldapsearch -x -H ldap://127.0.0.1 -D "Administrator@ADSYNC.TEST" -w "$PASS" -b "" -s base defaultNamingContext >/dev/null 2>&1 && exit 0
    sleep 1
  done
  echo "samba did not answer; see $DIR/samba.log" >&2; exit 1 ;;
stop)
  [ -f "$DIR/samba.pid" ] && kill "$(cat "$DIR/samba.pid")" 2>/dev/null || true
  rm -f "$DIR/samba.pid" ;;
esac
