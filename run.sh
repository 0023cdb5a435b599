#!/bin/sh
# Starts one program of src/ under the engine stand-in, with the board and Windows stand-ins:
#   ./run.sh target|game|launcher [COMMANDS-FILE]
# Commands come from the file or from standard input (see README.md). The program runs in the
# folder $RUN_DIR (default run/), which stands in for the cabinet's drive C:.
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)
PROGRAM=$1
shift || true
# a commands file is read from the run folder: make its path absolute
if [ -n "$1" ]; then set -- "$(cd "$(dirname "$1")" && pwd)/$(basename "$1")"; fi
EXE="$ROOT/example/bin/Release/net48/Example.exe"
[ -f "$EXE" ] || dotnet build "$ROOT/example/Example.csproj" -c Release -v q -nologo >&2
sh "$ROOT/stubs/build-native.sh"

RUN_DIR=${RUN_DIR:-"$ROOT/run"}
mkdir -p "$RUN_DIR/C:/FentaDor/Fentador/Launcher/Output" "$RUN_DIR/C:/FentaDor/Fentador/Games"
# Windows ignores case; the code spells the product's folder several ways.
[ -e "$RUN_DIR/C:/Fentador" ] || ln -s FentaDor "$RUN_DIR/C:/Fentador"
[ -e "$RUN_DIR/C:/FentaDor/FentaDor" ] || ln -s Fentador "$RUN_DIR/C:/FentaDor/FentaDor"
# an installed cabinet: the launcher's output marks a serial (sensor board) cabinet, and the
# contents it leaves the factory with (base contents and a network pair) fill an empty Games folder
touch "$RUN_DIR/C:/FentaDor/Fentador/Launcher/Output/serial.txt"
GAMES="$RUN_DIR/C:/FentaDor/Fentador/Games"
[ -n "$(ls -A "$GAMES")" ] || python3 "$ROOT/stubs/server/server.py" --install "$GAMES" ZEROING TARGET TRAINING2M TRAINING2S

export MONO_IOMAP=all
export LD_PRELOAD="$ROOT/stubs/board/ptyshim.so"
export LD_LIBRARY_PATH="$ROOT/stubs/windows${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$ROOT/stubs/windows:$PATH"
cd "$RUN_DIR"
if [ "$PROGRAM" = launcher ] && [ -z "$UNITY_WEB_HOST" ]; then
    # the maker's web server's stand-in; every web request goes to it
    rm -f server.port
    python3 "$ROOT/stubs/server/server.py" --port 0 --port-file server.port 2>>server.log >/dev/null &
    SERVER=$!
    trap 'kill $SERVER 2>/dev/null' EXIT
    while [ ! -s server.port ]; do sleep 0.1; done
    export UNITY_WEB_HOST="127.0.0.1:$(cat server.port)"
fi
python3 "$ROOT/stubs/board/board.py" -- mono "$EXE" "$PROGRAM" "$@"
