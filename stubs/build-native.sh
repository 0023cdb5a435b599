#!/bin/sh
# Builds the native stand-ins (not committed, see .gitignore): stubs/board/ptyshim.so (LD_PRELOAD,
# lets Mono's SerialPort open the board's pty) and stubs/windows/libuser32.so (user32.dll).
# Each is rebuilt only when its .c is newer.
set -e
cd "$(dirname "$0")"
build() { # build OUT SRC LIBS...
    out=$1 src=$2; shift 2
    if [ ! -f "$out" ] || [ "$src" -nt "$out" ]; then
        echo "build-native: $out"
        gcc -Wall -O2 -shared -fPIC -o "$out" "$src" "$@"
    fi
}
build board/ptyshim.so board/ptyshim.c -ldl
build windows/libuser32.so windows/user32.c
