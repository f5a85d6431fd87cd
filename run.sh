#!/usr/bin/env bash
# bash run.sh test            install what is missing, restore, build, run every test
# bash run.sh activator       start the activation dialog with the licence-server stand-in
# bash run.sh example DIR     start the example program on a folder of images
# bash run.sh sample DIR      start the overview sample on a folder of images
set -euo pipefail
cd "$(dirname "$0")"
missing=()
for package in mono-devel libmono-system-windows-forms4.0-cil libmono-system-xml-linq4.0-cil libgdiplus xvfb xauth; do
  dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi
build() { dotnet build "$1" -c Release -nologo -v q -clp:NoSummary; }
out() { echo "$(dirname "$1")/bin/Release/net48/$2"; }
case "${1:-test}" in
  test)
    for project in Activator/Activator.csproj Example/Example.csproj stubs/LicenseServer/LicenseServer.csproj tests/Tests.csproj; do build "$project"; done
    packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
    set +e
    xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" "$(out tests/Tests.csproj Tests.dll)" -noshadow | tee /tmp/xunit.out
    status=${PIPESTATUS[0]}
    set -e
    summary=$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' /tmp/xunit.out | tail -1)
    total=$(echo "$summary" | sed -E 's/Total: ([0-9]+).*/\1/'); failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+)/\1/')
    [ -n "$summary" ] && echo "$((total - failed)) passed, $failed failed"
    exit "$status";;
  activator)
    build Activator/Activator.csproj; build stubs/LicenseServer/LicenseServer.csproj
    mono "$(out stubs/LicenseServer/LicenseServer.csproj LicenseServer.exe)" & server=$!
    trap 'kill $server' EXIT
    mono "$(out Activator/Activator.csproj Activator.exe)";;
  example)
    build Example/Example.csproj
    mono "$(out Example/Example.csproj Example.exe)" "${2:-.}";;
  sample)
    build Sample/Sample.csproj
    mono "$(out Sample/Sample.csproj OverviewSample.exe)" "${2:-.}";;
esac
