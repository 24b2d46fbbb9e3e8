#!/usr/bin/env bash
# Builds, then starts the card dispenser service here under mono-service in the foreground, with the
# SK-AD3 stand-in (card image build/service/card.bin, COM port 1) and the settings in
# stubs/registry. Ctrl+C stops it.
set -euo pipefail
cd "$(dirname "$0")"
./build.sh --no-tests
mkdir -p build/service
export LD_LIBRARY_PATH="$PWD/build/native" MONO_REGISTRY_PATH="$PWD/stubs/registry"
export AD3_CARD="${AD3_CARD:-$PWD/build/service/card.bin}" AD3_COM_PORT="${AD3_COM_PORT:-1}"
exec mono-service --no-daemon -l:"$PWD/build/service/service.lock" -d:"$PWD/build/service" \
  "$PWD/001_CardDispenserServiceCore/src/CardDispenserService/bin/Debug/net48/CardDispenserService.exe"
