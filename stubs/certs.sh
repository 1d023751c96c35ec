#!/usr/bin/env bash
# TLS for the control panel stand-in: a private CA and a server certificate for localhost, made
# once in $ADSYNC_PANEL_DIR/certs; Mono trusts the CA (cert-sync --user) and its HttpListener
# takes the certificate and key for the port from ~/.config/.mono/httplistener.
set -euo pipefail
DIR="${ADSYNC_PANEL_DIR:-/tmp/adsync-panel}/certs"
PORT="${ADSYNC_PANEL_PORT:-44380}"
mkdir -p "$DIR"
cd "$DIR"
if [ ! -f server.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=ADSync stand-in CA" -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
  printf 'subjectAltName=DNS:localhost,DNS:127.0.0.1,IP:127.0.0.1\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' > server.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile server.ext -out server.crt 2>/dev/null
fi
cert-sync --quiet --user ca.crt >/dev/null
LISTENER="$HOME/.config/.mono/httplistener"
mkdir -p "$LISTENER"
openssl x509 -in server.crt -outform DER -out "$LISTENER/$PORT.cer"
openssl rsa -in server.key -outform PVK -pvk-none -out "$LISTENER/$PORT.pvk" 2>/dev/null
