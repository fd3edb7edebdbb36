#!/usr/bin/env bash
# Builds everything, starts the stand-ins and runs each test in a process of its own under one Xvfb
# (the forms keep static state), then prints "N passed, N failed". An argument keeps only the
# tests whose names contain it.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
project=tests/RennoDor.Tests
dotnet build "$project" -nologo -v q || exit 1
bash stubs/standins.sh start "$project/bin/Debug/net48" || exit 1
# -displayfd: Xvfb names a free display once ready; -noreset: else it resets, refusing clients, as each test ends.
shown=/tmp/rennodor-xvfb.display
Xvfb -displayfd 3 -noreset -screen 0 1400x900x24 -nolisten tcp 3> "$shown" > /dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2>/dev/null; bash stubs/standins.sh stop' EXIT
for _ in $(seq 300); do
  if [ -s "$shown" ] || ! kill -0 $xvfb 2>/dev/null; then break; fi
  sleep 0.1
done
[ -s "$shown" ] || { echo "Xvfb did not start"; exit 1; }
export DISPLAY=":$(cat "$shown")"
names=$(dotnet test "$project" --no-build --list-tests 2>/dev/null | sed -n 's/^    \(RennoDor\.Tests\.[^ (]*\).*/\1/p' | sort -u | grep -F -- "${1:-.}")
passed=0; failed=0
for name in $names; do
  kill -0 $xvfb 2>/dev/null || { echo "Xvfb has died"; exit 1; }
  if dotnet test "$project" --no-build --filter "FullyQualifiedName=$name" > /tmp/rennodor-test.log 2>&1; then
    passed=$((passed + 1)); echo "PASS $name"
  else
    failed=$((failed + 1)); echo "FAIL $name"; grep -vE '^\s*$' /tmp/rennodor-test.log | tail -40
  fi
done
echo "tests: $passed passed, $failed failed"
[ "$failed" = 0 ] && [ "$passed" -gt 0 ]
