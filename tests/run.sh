#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/D2000GUI.Tests.csproj -nologo -v q -clp:ErrorsOnly
out=tests/bin/Debug/net48
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
set +e
# Mono's runner has been seen to hang at shutdown after its summary: the summary decides.
timeout -k 10 1200 mono "$runner" "$out/D2000GUI.Tests.dll" -noshadow | tee "$log"
rc=${PIPESTATUS[0]}
set -e
counts=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log")
rm -f "$log"
if [ -z "$counts" ]; then
  echo "Tests: no summary (runner exit $rc)"
  exit 1
fi
read -r total errors failed skipped <<< "$counts"
echo "Tests: $((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
[ "$total" -gt 0 ] && [ "$((failed + errors))" -eq 0 ]
