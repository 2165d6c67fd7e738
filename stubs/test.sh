#!/usr/bin/env bash
# The README's test command: builds everything and runs the tests (under Mono, with a virtual display).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# line numbers in the stack traces of failing tests
export MONO_ENV_OPTIONS="--debug ${MONO_ENV_OPTIONS:-}"
dotnet build SimplePacking.slnx
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
  trap 'kill $! 2>/dev/null || true' EXIT
  export DISPLAY=:99
  # the windows of the tests need the display up
  for _ in $(seq 100); do [ -e /tmp/.X11-unix/X99 ] && break; sleep 0.1; done
fi
log=$(mktemp)
status=0
# one test assembly after another: they share the display and /home/user, and on two cores their windows' timers
# fell behind when all ran at once
for project in tests/*/*.Tests.csproj; do
  dotnet test "$project" --no-build 2>&1 | tee -a "$log" || status=$?
done
# one closing line for all test assemblies
awk '/^(Passed|Failed)!/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Failed:") f += $(i+1); if ($i == "Passed:") p += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' "$log"
rm -f "$log"
exit $status
