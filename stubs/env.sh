# Sourced by stubs/test.sh and stubs/start.sh: what the project needs from its stand-ins under Mono.
# The directory stand-in's bind account stands in for the service account's Windows login.
export ADSYNC_BIND_USER="Administrator@ADSYNC.TEST"
export ADSYNC_BIND_PASSWORD="${ADSYNC_DC_PASSWORD:-Adsync-Passw0rd}"
# The control panel stand-in (stubs/control-panel.sh) and the account the service signs in with.
export ADSYNC_PANEL_DIR="${ADSYNC_PANEL_DIR:-/tmp/adsync-panel}"
export ADSYNC_PANEL_PORT="${ADSYNC_PANEL_PORT:-44380}"
export ADSYNC_PANEL_USER="${ADSYNC_PANEL_USER:-adsync-client}"
export ADSYNC_PANEL_PASSWORD="${ADSYNC_PANEL_PASSWORD:-Client-Passw0rd}"
# The WCF client libraries (stubs/WcfClient) for the service and the tests only, never the stand-in server.
export ADSYNC_WCF_CLIENT="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)/WcfClient/bin/wcf"
export MONO_EVENTLOG_TYPE="local:${ADSYNC_EVENTLOG_DIR:-/tmp/adsync-eventlog}"
