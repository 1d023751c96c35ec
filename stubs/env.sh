# Sourced by stubs/test.sh and stubs/start.sh: what the project needs from its stand-ins under Mono.
# The directory stand-in's bind account stands in for the service account's Windows login.
export ADSYNC_BIND_USER="Administrator@ADSYNC.TEST"
export ADSYNC_BIND_PASSWORD="${ADSYNC_DC_PASSWORD:-Adsync-Passw0rd}"
