#!/usr/bin/env bash
# Starts the example licensing host under Mono against the IngIO stand-in and its sample chassis list.
# Usage: example/run.sh [<chassis id> <license file>]
set -e
root="$(cd "$(dirname "$0")/.." && pwd)"
[ $# -eq 2 ] && license="$(cd "$(dirname "$2")" && pwd)/$(basename "$2")" && set -- "$1" "$license"
dotnet build "$root/example/example.csproj" -nologo -v q >/dev/null
out="$root/example/bin/Debug/net48"

# The build's own Mono registry: IngotLibraryPath points at the IngIO stand-in.
export MONO_REGISTRY_PATH="$out/registry"
key="$MONO_REGISTRY_PATH/LocalMachine/software/keysight/remotepxi/usbpxi/currentversion"
mkdir -p "$key"
printf '<values>\n<value name="IngotLibraryPath" type="string">%s</value>\n</values>\n' "$out/IngIO.dll" > "$key/values.xml"

# The attached chassis: the sample list, copied into the build so that their flash files stay there.
[ -f "$out/chassis.txt" ] || cp "$root/stubs/IngIO/chassis.txt" "$out/chassis.txt"
export INGIO_CHASSIS_LIST="$out/chassis.txt"

cd "$out" && exec mono example.exe "$@"
