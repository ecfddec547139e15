#!/usr/bin/env bash
# Builds the panel and starts it in its run folder (run/), which is its working directory.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/ControlPanel.csproj -nologo -v q
cd run
exec mono ControlPanel.exe
