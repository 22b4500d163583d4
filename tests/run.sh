#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/D2000GUI.Tests.csproj -nologo -v q -clp:ErrorsOnly
out=tests/bin/Debug/net48
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
mono "$runner" "$out/D2000GUI.Tests.dll" -noshadow | tee /tmp/d2000gui-tests.log
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/d2000gui-tests.log |
  { read -r total errors failed skipped; echo "Tests: $((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; }
exit "$rc"
