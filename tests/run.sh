#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under mono (in a virtual X display for the forms).
# Ends with the line "N passed, N failed"; exits non-zero when the build or a test fails.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Dravelin.sln -nologo -v:q -clp:ErrorsOnly || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
rm -f tests/xunit.xml tests/stderr.txt
timeout 1800 xvfb-run -a mono --debug "$runner" tests/bin/Debug/net48/Dravelin.Tests.dll -noshadow -nologo -xml tests/xunit.xml "$@" 2> tests/stderr.txt
rc=$?
grep -v "ALSA lib" tests/stderr.txt >&2
[ -f tests/xunit.xml ] || { echo "0 passed, 1 failed"; exit 1; }
grep -o '<assembly [^>]*' tests/xunit.xml | sed -E 's/.* passed="([0-9]+)" failed="([0-9]+)".*/\1 \2/' \
  | awk '{p+=$1; f+=$2} END {printf "%d passed, %d failed\n", p, f}'
exit $rc
