#!/usr/bin/env bash
# Builds the solution and runs every test under mono (with a virtual display for the WinForms parts).
# Ends with the line "N passed, N failed"; exits non-zero when the build or a test fails.
cd "$(dirname "$0")"
dotnet build Accelerator.sln -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
log=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/Accelerator.Tests/bin/Debug/Accelerator.Tests.dll -noshadow -parallel none 2>&1 | tee "$log"
status=${PIPESTATUS[0]}
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -1)
rm -f "$log"
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
count() { echo "$summary" | sed -E "s/.*$1: ([0-9]+).*/\1/"; }
total=$(count Total); errors=$(count Errors); failed=$(count Failed); skipped=$(count Skipped)
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$status" -eq 0 ] && [ "$((failed + errors))" -eq 0 ]
