#!/usr/bin/env bash
# Builds everything and runs all tests under Mono (WinForms dialogs under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build secRMM.slnx -nologo -v quiet
export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$(mktemp -d)"
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/secRMM.Tests/bin/Debug/net48/secRMM.Tests.dll -parallel none -noshadow
