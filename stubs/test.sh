#!/usr/bin/env bash
# The README's test command: builds everything and runs the tests (under Mono, with a virtual display).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build SimplePacking.slnx
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  trap 'kill $! 2>/dev/null || true' EXIT
  export DISPLAY=:99
fi
log=$(mktemp)
status=0
dotnet test SimplePacking.slnx --no-build 2>&1 | tee "$log" || status=$?
# one closing line for all test assemblies
awk '/^(Passed|Failed)!/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Failed:") f += $(i+1); if ($i == "Passed:") p += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' "$log"
rm -f "$log"
exit $status
