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
display=97
while [ -e "/tmp/.X$display-lock" ]; do display=$((display + 1)); done
Xvfb ":$display" -screen 0 1400x900x24 -nolisten tcp > /dev/null 2>&1 &
xvfb=$!
export DISPLAY=":$display"
trap 'kill $xvfb; bash stubs/standins.sh stop' EXIT
sleep 1
names=$(dotnet test "$project" --no-build --list-tests 2>/dev/null | sed -n 's/^    \(RennoDor\.Tests\.[^ (]*\).*/\1/p' | sort -u | grep -F -- "${1:-.}")
passed=0; failed=0
for name in $names; do
  if dotnet test "$project" --no-build --filter "FullyQualifiedName=$name" > /tmp/rennodor-test.log 2>&1; then
    passed=$((passed + 1)); echo "PASS $name"
  else
    failed=$((failed + 1)); echo "FAIL $name"; grep -vE '^\s*$' /tmp/rennodor-test.log | tail -40
  fi
done
echo "tests: $passed passed, $failed failed"
[ "$failed" = 0 ] && [ "$passed" -gt 0 ]
