#!/usr/bin/env bash
# Builds MelneZo and starts it under Mono on an Xvfb display (its monitor made primary) with trayer as
# the system tray. settings.json, static/ and jobs/ land in the working folder run/.
set -e
cd "$(dirname "$0")"
dotnet build src -c Release -v q -nologo
export DISPLAY=${DISPLAY:-:99}
if ! xrandr >/dev/null 2>&1; then
    Xvfb "$DISPLAY" -screen 0 1280x800x24 -noreset & sleep 2
fi
xrandr --output screen --primary
pgrep -x trayer >/dev/null || { trayer --edge bottom --align right --SetDockType false & }
mkdir -p run && cd run
MONO_IOMAP=all exec mono ../src/bin/Release/net48/MelneZo.exe
