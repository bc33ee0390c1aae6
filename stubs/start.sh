#!/usr/bin/env bash
# Starts the program with what it needs from stubs/: the port COM1 is a socat pseudo-terminal pair
# with the station stand-in on its other end (arguments after the unit count go to the stand-in),
# COM2 is a pair with nothing behind it, and a CUPS printer stand-in is the default printer.
# Use: stubs/start.sh [UNITS] [--tips L[,R]] [--fault UNIT:Left|Right:STATE] [--cycle SECONDS]
set -euo pipefail
cd "$(dirname "$0")/.."
units=${1:-2}
shift || true
dotnet build src/JaldaTix.csproj -v q -nologo
dotnet build stubs/StationSim/StationSim.csproj -v q -nologo

# Printer stand-in: a cups-pdf queue; printed pages land as PDF files in ~/PDF.
if ! pgrep -x cupsd >/dev/null; then mkdir -p /run/cups; /usr/sbin/cupsd; fi
until lpstat -r | grep -q "is running"; do sleep 0.2; done
lpadmin -p PDF -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -E
lpadmin -d PDF

sim=$PWD/stubs/StationSim/bin/Debug/net48/StationSim.exe
cd src/bin/Debug/net48
socat PTY,link=COM1,raw,echo=0 PTY,link=.station1,raw,echo=0 & socat1=$!
socat PTY,link=COM2,raw,echo=0 PTY,link=.nothing2,raw,echo=0 & socat2=$!
trap 'kill $socat1 $socat2 $station 2>/dev/null' EXIT
sleep 1
mono "$sim" .station1 "$units" "$@" & station=$!
MONO_IOMAP=all mono JaldaTix.exe
