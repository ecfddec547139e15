#!/usr/bin/env bash
# Builds the panel and its tests, then runs the tests under Xvfb with a window manager (Mono's
# SendKeys, which the Enter key uses, needs an active window, and a window manager gives one).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/ControlPanel.Tests.csproj -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a sh -c "openbox >/dev/null 2>&1 & sleep 1; mono '$runner' tests/bin/Debug/net48/ControlPanel.Tests.dll -noshadow"
