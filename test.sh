#!/bin/sh
# Builds every part and runs all tests under Mono; the last line reads "N passed, N failed".
cd "$(dirname "$0")"
make -s -C stubs/msi || { echo "0 passed, 1 failed"; exit 1; }
dotnet build Alvovio.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" tests/bin/Debug/net48/Alvovio.Tests.dll -noshadow -parallel none | tee /tmp/alvovio-tests.log
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' /tmp/alvovio-tests.log | tail -1)
set -- $(echo "$summary" | tr -dc '0-9 ') 0 1 0 0
echo "$(($1 - $3 - $4)) passed, $(($2 + $3)) failed"
[ "$2" = 0 ] && [ "$3" = 0 ]
