#!/bin/sh
# Start script for Register.exe under Mono, with the regasm stand-in in place of the Windows
# regasm. Register starts C:\Windows\Microsoft.NET\Framework\v2.0.50727\regasm; Mono runs it when
# the working directory holds a file of exactly that name and the same path as folders under C:.
# Both are laid out in a scratch working directory, which is removed afterwards.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
register=${1:-$root/Register/bin/Debug/net48/Register.exe}
scratch=$(mktemp -d)
trap 'rm -rf "$scratch"' EXIT
mkdir -p "$scratch/C:/Windows/Microsoft.NET/Framework/v2.0.50727"
cp "$root/stubs/regasm/regasm" "$scratch/C:/Windows/Microsoft.NET/Framework/v2.0.50727/regasm"
cp "$root/stubs/regasm/regasm" "$scratch/C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\regasm"
cd "$scratch"
mono "$register"
# Register does not wait for every regasm it starts.
sleep 1
