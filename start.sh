#!/usr/bin/env bash
# Builds, then runs SC_ServiceLauncher under mono-service in the foreground, with the stand-ins of stubs/
# for its update server, OData server and client service. Ctrl-C (or kill $(cat run/lock)) stops it,
# and the stand-ins with it. All it lays out is in run/.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build VelmeNia.slnx
run=$PWD/run
rm -rf "$run"
mkdir -p "$run/updates" "$run/work"

# The update server's folder: UpdateConfig.xml with the built programs beside it.
cp stubs/update/UpdateConfig.xml src/bin/Debug/net48/VelmeNia.exe stubs/SC_CS/bin/Debug/net48/SC_CS.exe "$run/updates/"
# The client service where Updater looks for it: under Mono, C:\distr\SC_CS\SC_CS.exe is a file name in the work folder.
cp stubs/SC_CS/bin/Debug/net48/SC_CS.exe "$run/work/C:\\distr\\SC_CS\\SC_CS.exe"
# tech_config.xml where the service reads it: Application.StartupPath is mono-service's own folder.
cat > /usr/lib/mono/4.5/tech_config.xml <<CONFIG
<config>
  <UpdateConfigUrl>http://127.0.0.1:8019/UpdateConfig.xml</UpdateConfigUrl>
  <OdataUrl>http://127.0.0.1:1919/odata</OdataUrl>
</config>
CONFIG

pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
python3 -m http.server 8019 --bind 127.0.0.1 --directory "$run/updates" & pids+=($!)
python3 stubs/odata.py 1919 "$run/odata.log" & pids+=($!)
mono stubs/SC_CS/bin/Debug/net48/SC_CS.exe & pids+=($!)

echo "SC_ServiceLauncher runs; the update comes in 30 s. Work folder: $run/work"
mono-service --no-daemon -l:"$run/lock" -d:"$run/work" "$PWD/src/bin/Debug/net48/VelmeNia.exe"
