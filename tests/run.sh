#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under mono (in a virtual X display for the forms),
# each test method in a process of its own, since the client and server keep process-wide
# singletons, and with no app domain of the runner's, whose unloading waits for the threads that
# play the message boxes' sounds. Arguments, if any, are handed to one runner process instead
# (e.g. -class NAME).
# Ends with the line "N passed, N failed"; exits non-zero when the build or a test fails.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
if [ -z "${DRAVELIN_TESTS_DISPLAY:-}" ]; then
  dotnet build Dravelin.sln -nologo -v:q -clp:ErrorsOnly || exit 1
  rm -rf tests/xml tests/stderr.txt
  DRAVELIN_TESTS_DISPLAY=1 timeout 3600 xvfb-run -a bash "$0" "$@"
  exit $?
fi
mkdir -p tests/xml
# The runner's report is shown only when a test fails.
run() {
  timeout 300 mono --debug "$runner" tests/bin/Debug/net48/Dravelin.Tests.dll -noshadow -nologo -appdomains denied -xml "tests/xml/$1.xml" "${@:2}" \
    > "tests/xml/$1.out" 2>> tests/stderr.txt || { rc=1; cat "tests/xml/$1.out"; }
}
rc=0
if [ $# -gt 0 ]; then
  run all "$@"
else
  # Every [Fact] or [Theory] method of the test sources, as Namespace.Class.Method.
  methods=$(find tests -name '*.cs' -not -path '*/obj/*' -not -path '*/bin/*' | sort | xargs awk '
    FNR == 1 { want = 0 }
    /^namespace / { ns = $2 }
    /^ *(public|internal) (sealed |abstract )?class / { for (i = 1; i <= NF; i++) if ($i == "class") cls = $(i + 1) }
    /\[(Fact|Theory)/ { want = 1; next }
    want && / void / { match($0, /void [A-Za-z0-9_]+/); print ns "." cls "." substr($0, RSTART + 5, RLENGTH - 5); want = 0 }')
  for method in $methods; do
    run "$method" -method "$method"
    [ -f "tests/xml/$method.xml" ] || { echo "$method: no result (timed out or crashed)"; echo "0 0 1" > "tests/xml/$method.lost"; }
  done
fi
grep -v "ALSA lib" tests/stderr.txt >&2
{ cat tests/xml/*.xml 2>/dev/null | grep -o '<assembly [^>]*' | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)".*/\1 \2/'; cat tests/xml/*.lost 2>/dev/null | cut -d' ' -f2-; } \
  | awk '{p += $1; f += $2} END {printf "%d passed, %d failed\n", p, f; if (p + f == 0) exit 1}' || rc=1
exit $rc
