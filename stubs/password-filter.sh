#!/usr/bin/env bash
# Stand-in for the domain controller's password filter: Samba runs this as its check password
# script with the password on stdin and the account in SAMBA_CPS_ACCOUNT_NAME. It hands both to
# the ADSync service's password intake (the "ADSyncPasswordSync" named pipe, on Mono the Unix
# socket below) and always exits 0, so a password change never waits on or fails for the service.
{ printf '%s\n' "$SAMBA_CPS_ACCOUNT_NAME"; cat; } | timeout 5 socat - UNIX-CONNECT:/tmp/CoreFxPipe_ADSyncPasswordSync >/dev/null 2>&1
exit 0
