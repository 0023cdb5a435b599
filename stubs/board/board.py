#!/usr/bin/env python3
"""Stand-in for the cabinet's sensor board (touch-frame sensor + arcade keypad on a serial port).

It makes a pseudo-terminal that the program opens as its serial port (System.IO.Ports under Mono,
with ptyshim.so preloaded), answers the board commands the program writes ("Q\\n" version,
"S\\n" key, "X\\n" detection count) and sends touches, keys and shots on request.

Requests come as lines on a TCP control port on 127.0.0.1 (and, when no program is run, on
standard input); each line is answered with one line, "ok" or "error: ...":
    board touch X Y      {"T":"X,Y"}  X, Y in screen pixels from the top-left (1080 x 1920)
    board key KEYS       {"KEYS"}     e.g. U D L R S M SM SLR UD LR
    board shot MASK      {"E1":MASK}  MASK 0..15, bit i = sensor i+1 saw the shot
    board send RAW       RAW as is
    board setkey KEY     the key answered to "S"  ({"KEY":"KEY"})
    board setdev N       the version answered to "Q"  ({"DEV":"N"})
    board sethc N        the detection count answered to "X"  ({"HC":N,"EC":0}: detections, errors)
The leading word "board" may be left out. A line is sent only while the program has the port
open; "ok" comes once the program has read it (or --read-wait seconds have passed).

    board.py [options]               serve until killed or until standard input closes
    board.py [options] -- CMD ARGS   run CMD with BOARD_PORT and BOARD_CONTROL_PORT set,
                                     exit with its exit code
"""
import argparse
import fcntl
import os
import select
import signal
import socketserver
import struct
import subprocess
import sys
import termios
import threading
import time
import tty

SCREEN_W, SCREEN_H = 1080, 1920


def log(text):
    sys.stderr.write("[board] " + text + "\n")
    sys.stderr.flush()


class Board:
    def __init__(self, key, dev, hc, read_wait):
        self.key, self.dev, self.hc = key, dev, hc
        self.read_wait = read_wait
        self.master, slave = os.openpty()
        tty.setraw(slave)
        self.path = os.ttyname(slave)
        os.close(slave)  # only the program holds the slave; no holder = port closed
        self.is_open = False
        self.lock = threading.Lock()
        threading.Thread(target=self.reader, daemon=True).start()

    # --- the program's side of the line -------------------------------------------------
    def port_open(self):
        """True while the program holds the port (a pty master sees a hang-up otherwise)."""
        poll = select.poll()
        poll.register(self.master, select.POLLIN)
        return not any(ev & select.POLLHUP for _, ev in poll.poll(0))

    def reader(self):
        buf = b""
        while True:
            ready, _, _ = select.select([self.master], [], [], 0.05)
            data = b""
            if ready:
                try:
                    data = os.read(self.master, 4096)
                except OSError:     # EIO: nobody has the port open
                    pass
            self.set_open(self.port_open())
            if not data:
                if not self.is_open:
                    buf = b""
                    time.sleep(0.05)
                continue
            buf += data
            while b"\n" in buf:
                line, buf = buf.split(b"\n", 1)
                self.received(line.decode("utf-8", "replace").strip("\r"))

    def set_open(self, is_open):
        if is_open != self.is_open:
            self.is_open = is_open
            log("port opened" if is_open else "port closed")
            if not is_open:         # a real port loses what nobody read
                self.flush_unread()

    def received(self, line):
        log("<- " + line)
        answer = {"Q": '{"DEV":"%s"}' % self.dev,
                  "S": '{"KEY":"%s"}' % self.key,
                  "X": '{"HC":%s,"EC":0}' % self.hc}.get(line)
        if answer is not None:
            self.write(answer)

    def write(self, line):
        with self.lock:
            os.write(self.master, (line + "\n").encode())
            termios.tcdrain(self.master)
            log("-> " + line)

    # --- what the program has not read yet (the slave's input queue) ---------------------
    def unread(self, fd):
        return struct.unpack("i", fcntl.ioctl(fd, termios.FIONREAD, b"\0" * 4))[0]

    def flush_unread(self):
        try:
            fd = os.open(self.path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        except OSError:
            return
        try:
            termios.tcflush(fd, termios.TCIFLUSH)
        finally:
            os.close(fd)

    def send(self, line):
        """Send a line to the program; returns the answer for the control connection."""
        if not self.port_open():
            return "error: the program has not opened the port"
        self.write(line)
        try:
            fd = os.open(self.path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        except OSError:
            return "ok"
        try:
            end = time.time() + self.read_wait
            while self.unread(fd) and time.time() < end:
                time.sleep(0.005)
            if self.unread(fd):
                log("(not read by the program yet)")
        finally:
            os.close(fd)
        return "ok"

    # --- control commands ---------------------------------------------------------------
    def command(self, text):
        text = text.strip()
        if text.split()[:1] == ["board"]:
            text = text[len("board"):].strip()
        if not text:
            return "error: empty command"
        words = text.split()
        cmd, args = words[0], words[1:]
        try:
            if cmd == "touch" and len(args) == 2:
                x, y = int(args[0]), int(args[1])
                if not (0 <= x < SCREEN_W and 0 <= y < SCREEN_H):
                    return "error: touch outside the %dx%d screen" % (SCREEN_W, SCREEN_H)
                return self.send('{"T":"%d,%d"}' % (x, y))
            if cmd == "key" and len(args) == 1:
                return self.send('{"%s"}' % args[0])
            if cmd == "shot" and len(args) == 1:
                mask = int(args[0])
                if not 0 <= mask <= 15:
                    return "error: shot mask must be 0..15"
                return self.send('{"E1":%d}' % mask)
            if cmd == "send" and args:
                return self.send(text.split(None, 1)[1])
            if cmd == "setkey" and len(args) == 1:
                self.key = args[0]
                return "ok"
            if cmd == "setdev" and len(args) == 1:
                self.dev = args[0]
                return "ok"
            if cmd == "sethc" and len(args) == 1:
                self.hc = int(args[0])
                return "ok"
        except ValueError:
            return "error: not a number: " + " ".join(args)
        return "error: unknown command: " + text


class Control(socketserver.StreamRequestHandler):
    def handle(self):
        for raw in self.rfile:
            text = raw.decode("utf-8", "replace").rstrip("\r\n")
            answer = self.server.board.command(text)
            self.wfile.write((answer + "\n").encode())
            self.wfile.flush()


class ControlServer(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    argv = sys.argv[1:]
    child = []
    if "--" in argv:
        i = argv.index("--")
        argv, child = argv[:i], argv[i + 1:]
    p = argparse.ArgumentParser(description="sensor board stand-in",
                                usage="board.py [options] [-- CMD ARGS...]")
    p.add_argument("--control-port", type=int, default=0, help="TCP port on 127.0.0.1 (0 = any)")
    p.add_argument("--key", default="0000000000000000", help='answer to "S" (board key)')
    p.add_argument("--dev", default="500", help='answer to "Q" (board version)')
    p.add_argument("--hc", type=int, default=0, help='answer to "X" (detection count)')
    p.add_argument("--read-wait", type=float, default=1.0,
                   help="seconds to wait for the program to read a sent line (default 1)")
    opt = p.parse_args(argv)

    board = Board(opt.key, opt.dev, opt.hc, opt.read_wait)
    server = ControlServer(("127.0.0.1", opt.control_port), Control)
    server.board = board
    control_port = server.server_address[1]
    threading.Thread(target=server.serve_forever, daemon=True).start()

    print("board: port " + board.path)
    print("board: control %d" % control_port)
    sys.stdout.flush()

    code = 0
    try:
        if child:
            env = dict(os.environ, BOARD_PORT=board.path, BOARD_CONTROL_PORT=str(control_port))
            try:
                proc = subprocess.Popen(child, env=env)
            except OSError as e:
                log("cannot start %s: %s" % (child[0], e))
                return 127
            signal.signal(signal.SIGTERM, lambda *_: proc.terminate())
            while True:
                try:
                    code = proc.wait()
                    break
                except KeyboardInterrupt:  # the child got it too; let it finish
                    pass
            code = 128 - code if code < 0 else code
        else:
            signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
            for raw in sys.stdin:  # a person types control commands
                if raw.strip():
                    print(board.command(raw.strip()))
                    sys.stdout.flush()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()
    return code


if __name__ == "__main__":
    sys.exit(main())
