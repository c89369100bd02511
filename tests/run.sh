#!/usr/bin/env bash
# Builds everything and runs the tests under Mono with xunit's console runner.
set -e
root="$(cd "$(dirname "$0")/.." && pwd)"
dotnet build "$root/ingIOLib.slnx" -nologo -v q
out="$root/tests/bin/Debug/net48"
cd "$out" && mono xunit.console.exe ingIOLib.Tests.dll -noshadow "$@"
