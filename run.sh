#!/bin/sh
# Builds the configurator and the stand-ins it talks to, starts the cloud directory stand-in and the
# controller stand-in in the background, then the configurator (NORSAVANConfig.exe) under Mono; with
# no DISPLAY it runs in Xvfb. The stand-ins stop when the configurator closes.
#   CLOUD_PORT (49876), CONTROLLER_PORT (8090), CONTROLLER_DATA (~/.local/share/norsavan-controller),
#   CONTROLLER_PASSWORD (admin, password of user "admin" in a new controller tree), CONTROLLER_VERSION (the
#   version the controller reports; a newer one than the configurator's offers its update) can be set.
set -e
cd "$(dirname "$0")"

CLOUD_PORT=${CLOUD_PORT:-49876}
CONTROLLER_PORT=${CONTROLLER_PORT:-8090}
CONTROLLER_DATA=${CONTROLLER_DATA:-${XDG_DATA_HOME:-$HOME/.local/share}/norsavan-controller}
CONTROLLER_PASSWORD=${CONTROLLER_PASSWORD:-admin}
export NORSAVAN_CLOUD_URL="http://127.0.0.1:$CLOUD_PORT/"

for project in stubs/Cloud/Cloud.csproj stubs/Controller/Controller.csproj NORSAVANConfig/NORSAVANConfig.csproj; do
    dotnet build "$project" -nologo -v quiet -clp:ErrorsOnly
done

# Output folder of a project (HELPER_OUT moves all outputs, see Directory.Build.props).
out() { if [ -n "$HELPER_OUT" ]; then echo "$HELPER_OUT/bin/$2/Debug/net48"; else echo "$1/bin/Debug/net48"; fi; }

log=$(mktemp -d)
pids=""
trap 'kill $pids 2>/dev/null; rm -rf "$log"' EXIT INT TERM

# Starts a stand-in in the background and waits until it says it is serving.
start() {
    name=$1; shift
    mono "$@" >"$log/$name.log" 2>&1 &
    pids="$pids $!"
    i=0
    until grep -qs "serving" "$log/$name.log"; do
        i=$((i + 1))
        if [ $i -gt 150 ] || ! kill -0 $! 2>/dev/null; then cat "$log/$name.log"; echo "$name did not start" >&2; exit 1; fi
        sleep 0.2
    done
    grep -m 1 "serving" "$log/$name.log"
}

start cloud "$(out stubs/Cloud Cloud)/NORSAVANCloud.exe" --port "$CLOUD_PORT"
start controller "$(out stubs/Controller Controller)/NORSAVANController.exe" "$CONTROLLER_PORT" "$CONTROLLER_DATA" --password "$CONTROLLER_PASSWORD" ${CONTROLLER_VERSION:+--version "$CONTROLLER_VERSION"}

program="$(out NORSAVANConfig NORSAVANConfig)/NORSAVANConfig.exe"
if [ -n "$DISPLAY" ]; then
    mono "$program"
else
    xvfb-run -a -s "-screen 0 1280x800x24" mono "$program"
fi
