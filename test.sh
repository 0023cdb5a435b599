#!/bin/sh
# Builds everything and runs the tests (the README's test command).
set -e
cd "$(dirname "$0")"
dotnet build example/Example.csproj -c Release -v q -nologo
sh stubs/build-native.sh
dotnet test tests/Tests.csproj -c Release -v q -nologo --logger "console;verbosity=normal"
