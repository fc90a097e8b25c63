#!/usr/bin/env bash
# Starts the workbook in the host example (stubs/ExcelHost), which plays Excel: type click <ribbon control>,
# doubleclick <row>, show or quit. Arguments are passed on as Excel's own (the dashboard's chart, title, pid).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:$HOME/.secRMM/eventlog}"
host=stubs/ExcelHost/bin/Debug/net48/ExcelHost.exe
[ -f "$host" ] || dotnet build secRMM.slnx -nologo -v quiet
if [ -n "${DISPLAY:-}" ]; then exec mono "$host" "$@"; else exec xvfb-run -a mono "$host" "$@"; fi
