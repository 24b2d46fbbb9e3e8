#!/usr/bin/env bash
# Builds every part: the native stand-ins in stubs/ (gcc, into build/native) and Security.slnx
# (dotnet). Then runs all tests under Mono, unless --no-tests is given.
set -euo pipefail
cd "$(dirname "$0")"

mkdir -p build/native
gcc -Wall -shared -fPIC -O2 -o build/native/libAD3_API.so stubs/ad3_api.c stubs/card_image.c
gcc -Wall -shared -fPIC -O2 -o build/native/libdcrf32.so stubs/dcrf32.c stubs/card_image.c
gcc -Wall -shared -fPIC -O2 -o build/native/liborbitacards.so stubs/orbitacards.c

dotnet build Security.slnx -nologo -v quiet
[ "${1:-}" = "--no-tests" ] && exit 0

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe"
registry=$(mktemp -d)
trap 'rm -rf "$registry"' EXIT
status=0
rm -f build/tests.xml
LD_LIBRARY_PATH="$PWD/build/native" MONO_REGISTRY_PATH="$registry" \
  mono "$runner" tests/Security.Tests/bin/Debug/net48/Security.Tests.dll -noappdomain -xml build/tests.xml || status=$?
# The plain closing line: counts from the runner's report.
grep -o '<assembly [^>]*>' build/tests.xml | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)".*/\1 passed, \2 failed/'
exit "$status"
