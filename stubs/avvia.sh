#!/bin/bash
# Starts MilleFlow with what it needs from stubs/: the stand-in host database, freshly loaded and set
# to the region given first (CAM, PIE, TOS or any other code), and the Cyvinia regional service
# replacement on 127.0.0.1:8765. The other arguments go to the program, e.g.
#   bash stubs/avvia.sh CAM /urossi /arossi1
#   bash stubs/avvia.sh PIE /uferrero /p6665727265726f31 /tMilleFlow_Piemonte /mVisualizza
# Needs a display: under Xvfb, run it through xvfb-run -a.
set -e
cd "$(dirname "$0")/.."
regione=${1:?regione: CAM, PIE o TOS}
shift
[ -f MilleFlow/bin/Debug/net48/MilleFlow.exe ] || dotnet build MilleFlow.sln
bash stubs/db/prepara.sh
echo "UPDATE pratica SET codice_regione = :'regione'" | PGPASSWORD=milleflow psql -q -h localhost -U milleflow -d milleps -v regione="$regione"
python3 stubs/cyvinia/servizio.py 8765 &
servizio=$!
trap 'kill $servizio' EXIT
# Mono hands the program's full path to it as its first argument, and a path that begins with /t,
# /u, /p, /a or /m reads as an option: the program runs from a copy in /var/tmp/milleflow.
rm -rf /var/tmp/milleflow
cp -r MilleFlow/bin/Debug/net48 /var/tmp/milleflow
cd /var/tmp/milleflow
MONO_IOMAP=all mono MilleFlow.exe "$@"
