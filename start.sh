#!/usr/bin/env bash
# Starts the app on this machine (README "Start"): azurite (blob storage), the ApiServer (with a seeded account) and
# the ObdAdapter in the background, then the AndroidHost (the phone) in the foreground, reading commands on standard
# input. Stops what it started when the host ends. Every port and setting below can be overridden from the environment.
set -euo pipefail
cd "$(dirname "$0")"
API_PORT=${VELLATIA_API_PORT:-5080}
BLOB_PORT=${VELLATIA_BLOB_PORT:-10000}
ELM_PORT=${VELLATIA_ELM_PORT:-35000}
SA_PORT=${VELLATIA_SA_PORT:-35001}
SEED_USER=${VELLATIA_USER:-driver@example.com:secret-1}
MIN_VERSION=${VELLATIA_MIN_VERSION:-1.0}
RUN=${VELLATIA_RUN_DIR:-$(mktemp -d /tmp/vellatia-run.XXXXXX)}
mkdir -p "$RUN"

for project in AndroidHost ApiServer ObdAdapter; do
  out=$(dotnet build "stubs/$project/$project.csproj" -v q -nologo) || { echo "$out" >&2; exit 1; }
done
[ -d stubs/azurite/node_modules/azurite ] || npm ci --prefix stubs/azurite --no-audit --no-fund >&2

PIDS=()
# azurite says it closed on SIGTERM but its node process stays: what is left after 3 s gets SIGKILL.
stop() {
  kill "${PIDS[@]}" 2>/dev/null || true
  for _ in $(seq 30); do kill -0 "${PIDS[@]}" 2>/dev/null || return 0; sleep 0.1; done
  kill -9 "${PIDS[@]}" 2>/dev/null || true
}
trap stop EXIT
# start NAME READY-TEXT COMMAND...: runs the command in the background, its output in $RUN/NAME.log, until READY-TEXT shows.
start() {
  local name=$1 ready=$2; shift 2
  "$@" >"$RUN/$name.log" 2>&1 &
  PIDS+=($!)
  for _ in $(seq 600); do
    grep -q "$ready" "$RUN/$name.log" && return 0
    kill -0 "${PIDS[-1]}" 2>/dev/null || break
    sleep 0.1
  done
  echo "$name did not start:" >&2; cat "$RUN/$name.log" >&2; exit 1
}
mkdir -p "$RUN/blobs"
start azurite "successfully listens" node stubs/azurite/node_modules/azurite/dist/src/blob/main.js \
  --blobHost 127.0.0.1 --blobPort "$BLOB_PORT" --skipApiVersionCheck --location "$RUN/blobs"
start api "ApiServer listening" dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll --urls "http://127.0.0.1:$API_PORT" \
  --blob-port "$BLOB_PORT" --user "$SEED_USER" --min-version "$MIN_VERSION" --data "$RUN/api.json"
start obd "ObdAdapter ready" dotnet stubs/ObdAdapter/bin/Debug/net10.0/ObdAdapter.dll --elm "$ELM_PORT" --sa "$SA_PORT" \
  --dtc P0133 --start 52.2297,21.0122
echo "stand-ins: ApiServer http://127.0.0.1:$API_PORT, azurite $BLOB_PORT, ELM327 $ELM_PORT, smart adapter $SA_PORT; logs in $RUN" >&2

export VELLATIA_API_URL="http://127.0.0.1:$API_PORT/"
export ANDROID_BONDED_DEVICES=${ANDROID_BONDED_DEVICES:-OBDII=127.0.0.1:$ELM_PORT;SmartAdapter=127.0.0.1:$SA_PORT}
export ANDROID_DATA_DIR=${ANDROID_DATA_DIR:-$RUN/phone}
export ANDROID_CONTACTS=${ANDROID_CONTACTS:-$PWD/stubs/AndroidHost/contacts.txt}
mkdir -p "$ANDROID_DATA_DIR"
dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll
