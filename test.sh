#!/usr/bin/env bash
# Builds all three parts and runs both test projects; exits non-zero on any failure.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BrilaVio/BrilaVio.csproj
dotnet build tests/quaneTia.Tests/quaneTia.Tests.csproj
# The managed MQTT client test needs a broker on 127.0.0.1:1883.
pgrep -x mosquitto >/dev/null || mosquitto -d
dotnet test tests/GarvaRia.Tests/GarvaRia.Tests.csproj
MONO_IOMAP=all xvfb-run -a mono tests/quaneTia.Tests/bin/Debug/net48/xunit.console.exe tests/quaneTia.Tests/bin/Debug/net48/quaneTia.Tests.dll
