#!/usr/bin/env python3
"""Stand-in for the maker's web server that the launcher talks to (no such server exists here).

    python3 stubs/server/server.py [--port N] [--port-file F] [--content DIR]
    python3 stubs/server/server.py [--content DIR] --install GAMES NAME[=VER]...

Listens on 127.0.0.1 (port 0 = any free port; prints "server: port <n>" and writes it to F).
The engine stand-in sends every request here whatever host the code names, so requests are
routed on the path alone. Every answer is computed from the content folder (default: content/
beside this file); zips, PNGs and the stand-in game programs are built at request time.

It is a licence and purchase server too: registration and serial checks always fail, the ID
check answers "Fail" and ProductRegistration_Check an empty body. BuyCheck lists nothing: nothing
was bought, and only the base contents may be installed.

The second form serves nothing: it writes the named contents into the folder GAMES as the launcher
installs them (run.sh so fills an empty Games folder with the contents a cabinet leaves the factory
with); NAME=VER writes an older or newer copy.
"""
import argparse, io, json, os, re, struct, sys, threading, zipfile, zlib
from email import policy
from email.parser import BytesParser
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


# ---------------------------------------------------------------- content folder
LOG_LOCK = threading.Lock()


def log(line):
    """One whole line to stderr at a time: the handler threads share it."""
    with LOG_LOCK:
        sys.stderr.write(line + "\n")
        sys.stderr.flush()


class Content:
    def __init__(self, folder):
        self.dir = folder
        rd = lambda f: open(os.path.join(folder, f), encoding="utf-8").read()
        self.items = json.loads(rd("packages.json"))["contents"]
        for c in self.items:
            # the launcher cuts a zip's file name at the first '.' and '_' to get the name
            if re.search(r"[._/\\ ]", c["name"]):
                sys.exit(f"server: content name {c['name']!r} must not hold '.', '_', '/', '\\' or spaces")
            c.setdefault("install", True)
        self.launcher_ver = json.loads(rd("launcher.json"))["ver"]
        self.newmath_ver = rd("newmath.txt").strip()
        self.notice_count = int(rd("notice_count.txt").strip())
        self.notice_path = os.path.join(folder, "Notice.txt")
        self.icon_names = self.icons()

    def find(self, key):
        """A content by short name, full name, or full name without spaces (InstallCheck strips them)."""
        for c in self.items:
            if key in (c["name"], c["fullname"], c["fullname"].replace(" ", "")):
                return c
        return None

    def icons(self):
        """Every image name the launcher may ask for under /img/apkicons/ (' ' -> '_', as the code does)."""
        names = set()
        for c in self.items:
            full = c["fullname"]
            names.add(full)
            if "(MASTER)" in full or "(SLAVE)" in full:
                names.add(full + " NET")                                   # command-post icon
                pair = full.replace("(MASTER)", "").replace("(SLAVE)", "")
                names.update({pair + " Title", pair + " Network"})         # network-game images
        return {n.replace(" ", "_") for n in names}


# ---------------------------------------------------------------- generated binaries
def png(seed, w=8, h=8):
    """A tiny valid PNG of one flat colour, derived from the name."""
    r, g, b = (zlib.crc32(seed.encode()) >> s & 0xFF for s in (0, 8, 16))
    raw = b"".join(b"\0" + bytes((r, g, b)) * w for _ in range(h))
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def _pad4(b):
    return b + b"\0" * (-len(b) % 4)


def _vblock(key, value=b"", vtype=1, vlen=0, children=()):
    body = _pad4(struct.pack("<HHH", 0, vlen, vtype) + (key + "\0").encode("utf-16le")) + value
    for c in children:
        body = _pad4(body) + c
    return struct.pack("<H", len(body)) + body[2:]


def version_info(ver, strings):
    """A VS_VERSION_INFO block: fixed file info plus a StringFileInfo table (040904B0)."""
    p = [int(x) if x.isdigit() else 0 for x in (ver.split(".") + ["0"] * 4)[:4]]
    ms, ls = (p[0] << 16) | p[1], (p[2] << 16) | p[3]
    fixed = struct.pack("<13I", 0xFEEF04BD, 0x10000, ms, ls, ms, ls, 0x3F, 0, 0x40004, 1, 0, 0, 0)
    strs = [_vblock(k, (v + "\0").encode("utf-16le"), 1, len(v) + 1) for k, v in strings.items()]
    sfi = _vblock("StringFileInfo", children=[_vblock("040904B0", children=strs)])
    vfi = _vblock("VarFileInfo", children=[_vblock("Translation", struct.pack("<HH", 0x409, 0x4B0), 0, 4)])
    return _vblock("VS_VERSION_INFO", fixed, 0, len(fixed), [sfi, vfi])


def pe_program(ver, strings, dll=False, min_size=0):
    """A minimal PE32 (no .NET) program: .text returns at once, .rsrc holds the version resource."""
    blob = version_info(ver, strings)
    rva = 0x2000
    ent = lambda n: struct.pack("<IIHHHH", 0, 0, 0, 0, 0, n)          # resource directory, n id entries
    rsrc = (ent(1) + struct.pack("<II", 16, 0x80000018)               # type RT_VERSION
            + ent(1) + struct.pack("<II", 1, 0x80000030)              # id 1
            + ent(1) + struct.pack("<II", 0x409, 0x48)                # language en-US -> data entry
            + struct.pack("<IIII", rva + 0x58, len(blob), 0, 0) + blob)
    rsrc_raw = rsrc + b"\0" * (-len(rsrc) % 0x200)
    code = b"\xb8\x01\0\0\0\xc2\x0c\0" if dll else b"\x31\xc0\xc3"    # DllMain: return TRUE / exe: return 0
    coff = struct.pack("<HHIIIHH", 0x14C, 2, 0, 0, 0, 224, 0x0102 | (0x2000 if dll else 0))
    opt = struct.pack("<HBBIIIIIIIIIHHHHHHIIIIHHIIIIII", 0x10B, 1, 0, 0x200, len(rsrc_raw), 0,
                      0x1000, 0x1000, rva, 0x10000000 if dll else 0x400000, 0x1000, 0x200,
                      4, 0, 0, 0, 4, 0, 0, rva + ((len(rsrc) + 0xFFF) & ~0xFFF), 0x200, 0,
                      2, 0, 0x100000, 0x1000, 0x100000, 0x1000, 0, 16)
    opt += b"".join(struct.pack("<II", *((rva, len(rsrc)) if i == 2 else (0, 0))) for i in range(16))
    sec = (struct.pack("<8sIIIIIIHHI", b".text", len(code), 0x1000, 0x200, 0x200, 0, 0, 0, 0, 0x60000020)
           + struct.pack("<8sIIIIIIHHI", b".rsrc", len(rsrc), rva, len(rsrc_raw), 0x400, 0, 0, 0, 0, 0x40000040))
    hdr = b"MZ" + b"\0" * 58 + struct.pack("<I", 0x40) + b"PE\0\0" + coff + opt + sec
    out = hdr + b"\0" * (0x200 - len(hdr)) + code + b"\0" * (0x200 - len(code)) + rsrc_raw
    return out + b"\0" * max(0, min_size - len(out))


def zipped(files):
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, "w", zipfile.ZIP_DEFLATED) as z:
        for name, data in files:
            z.writestr(name, data)
    return buf.getvalue()


def game_exe(c):
    return pe_program(c["ver"], {"FileDescription": c["fullname"] + " (stand-in)", "FileVersion": c["ver"],
                                 "ProductName": c["fullname"], "ProductVersion": c["ver"],
                                 "InternalName": c["name"], "OriginalFilename": c["name"] + ".exe"})


def game_zip(c):
    """A content zip: <name>.exe at the top (PackageZip unzips it into Patches\\<name>, then
    Games\\<name>\\<name>, giving Games\\<name>\\<name>\\<name>.exe)."""
    return zipped([(c["name"] + ".exe", game_exe(c))])


def install(content, games, names):
    """Writes contents as the launcher installs them: <games>/<name>/<name>/<name>.exe; NAME=VER
    writes that version instead of the server's (an older copy)."""
    for n in names:
        n, _, ver = n.partition("=")
        c = content.find(n) or sys.exit(f"server: no content {n!r}")
        c = dict(c, ver=ver or c["ver"])
        os.makedirs(os.path.join(games, c["name"], c["name"]), exist_ok=True)
        with open(os.path.join(games, c["name"], c["name"], c["name"] + ".exe"), "wb") as fh:
            fh.write(game_exe(c))


def launcher_zip(ver):
    exe = pe_program(ver, {"FileDescription": "Launcher (stand-in)", "FileVersion": ver,
                           "ProductVersion": ver, "OriginalFilename": "Launcher.exe"})
    return zipped([("Launcher.exe", exe)])


def newmath_zip(ver):
    # the launcher deletes a NewMath.dll under 50 KB and downloads it again, so the placeholder is 64 KB
    dll = pe_program(ver, {"FileDescription": "NewMath (stand-in)", "FileVersion": ver, "ProductVersion": ver,
                           "OriginalFilename": "NewMath.dll"}, dll=True, min_size=64 * 1024)
    return zipped([("DllVer.txt", ver), ("NewMath.dll", dll)])


# ---------------------------------------------------------------- HTTP
class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "StandInServer/1"

    def log_message(self, fmt, *args):
        pass

    def do_GET(self):
        self.handle_any()

    def do_POST(self):
        self.handle_any()

    def fields(self):
        """Query fields plus multipart/form-data or urlencoded body fields; and the raw body."""
        f = dict(parse_qsl(urlsplit(self.path).query, keep_blank_values=True))
        n = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(n) if n else b""
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                body += self.rfile.read(size)
                self.rfile.readline()
                if size == 0:
                    break
        ctype = self.headers.get("Content-Type", "")
        if body and ctype.startswith("multipart/"):
            msg = BytesParser(policy=policy.HTTP).parsebytes(b"Content-Type: " + ctype.encode() + b"\r\n\r\n" + body)
            for part in msg.iter_parts():
                name = part.get_param("name", header="content-disposition")
                if name is not None:
                    f[name] = (part.get_payload(decode=True) or b"").decode("utf-8", "replace")
        elif body and "urlencoded" in ctype:
            f.update(parse_qsl(body.decode("utf-8", "replace"), keep_blank_values=True))
        return f, body

    def send(self, body, ctype="text/plain; charset=utf-8", code=200):
        if isinstance(body, (dict, list)):
            body, ctype = json.dumps(body, ensure_ascii=False), "application/json; charset=utf-8"
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def handle_any(self):
        path = unquote(urlsplit(self.path).path)
        f, body = self.fields()
        shown = " ".join(f"{k}={v if len(v) < 300 else v[:300] + '...'}" for k, v in f.items())
        log(f"[server] {self.command} {path} {shown}".rstrip())
        try:
            answer = route(self.server, self.command, path, f, body)
        except Exception as e:  # a bug here must not look like a network error to the launcher
            log(f"[server] error: {e!r}")
            answer = ("server error", "text/plain; charset=utf-8", 500)
        if answer is None:
            answer = ("not found", "text/plain; charset=utf-8", 404)
        if not isinstance(answer, tuple):
            answer = (answer,)
        self.send(*answer)


ZIP, PNG = "application/zip", "image/png"
PHP = re.compile(r"^/smt/(?:device|core)/(?:test/|3\.0_Test/)?(?:SMT\.)?(\w+?)(?:Test)?\.php$")


def item(base, c):
    return {"name": c["name"], "fullname": c["fullname"], "ver": c["ver"],
            "uri": f"{base}/smt/contents/{c['name']}_{c['ver']}.zip", "install": c["install"]}


def route(srv, method, path, f, body=b""):
    content, base = srv.content, srv.base
    m = PHP.match(path)
    name = m.group(1) if m else None

    if name == "Netcheck":
        return "web check ok"
    if path == "/smt/core/NewmathDllVer.php":
        v = content.newmath_ver
        return {"NewmathDllVer": v, "DownloadURL": f"{base}/smt/core/NewMath_{v}.zip"}
    if name == "GetPackages":
        return {"appName": {c["name"]: c["fullname"] for c in content.items}}
    if name == "LauncherCheck":
        v = content.launcher_ver
        return {"ver": v, "uri": f"{base}/smt/launcher/launcher_{v}.zip", "icon": base}
    if name == "BaseCheck":
        return {"package": [item(base, c) for c in content.items if c["base"]]}
    if name == "BuyCheck":
        return {"package": []}
    if name == "InstallCheck":
        try:
            data = json.loads(f.get("mb_item", ""))
            assert isinstance(data.get("item"), list)
        except Exception:
            return ({"result": False, "txt": "mb_item is not install data"}, None, 400)
        return {"result": True, "count": len(data["item"])}
    if name == "GetInstallItem":
        c = content.find(f.get("mb_game", ""))
        if not c or not c["base"]:
            return ("no such content for this device", "text/plain; charset=utf-8", 404)
        return item(base, c)
    if name == "ProductRegistration_Check":
        return ""
    if name == "SerialCheck":
        return {"result": False, "txt": "THIS PRODUCT IS NOT REGISTERED.", "code": 101}
    if name in ("GetSerialCheck", "Get424SerialCheck"):
        return {"result": False, "txt": "THE SERIAL NUMBER IS NOT VALID."}
    if name == "GetProductConnect_ID":
        return "Fail : no member is connected to this product"
    if name == "GetShortSerial":
        return {"ShortSerial": re.sub(r"[^0-9A-Za-z]", "", f.get("pcbSerial", "")).upper()[-8:]}
    if path == "/bbs/product_reg_ins.php":
        return "ok"
    if path.rstrip("/") == "/json":                                     # ip-api.com public IP look-up
        return {"status": "success", "query": "127.0.0.1"}

    # downloads
    m = re.match(r"^/smt/contents/([^/_.]+)_([^/]+)\.zip$", path)
    if m:
        c = content.find(m.group(1))
        return (game_zip(c), ZIP) if c and c["name"] == m.group(1) and c["ver"] == m.group(2) else None
    if path == f"/smt/launcher/launcher_{content.launcher_ver}.zip":
        return launcher_zip(content.launcher_ver), ZIP
    if path == f"/smt/core/NewMath_{content.newmath_ver}.zip":
        return newmath_zip(content.newmath_ver), ZIP

    # images and notices
    m = re.match(r"^/img/apkicons/(?:thumbnail/)?([^/]+)\.png$", path)
    if m:
        return (png(m.group(1)), PNG) if m.group(1) in content.icon_names else None
    if path == "/smt/notice/Notice.txt":
        return open(content.notice_path, "rb").read()
    m = re.match(r"^/smt/notice/Notice(\d+)\.png$", path)
    if m:
        return (png("Notice" + m.group(1), 54, 96), PNG) if int(m.group(1)) < content.notice_count else None
    return None


def main():
    ap = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--port-file")
    ap.add_argument("--content", default=os.path.join(HERE, "content"))
    ap.add_argument("--install", nargs="+", metavar="GAMES NAME", help="write these contents into GAMES and exit")
    a = ap.parse_args()
    if a.install:
        return install(Content(a.content), a.install[0], a.install[1:])
    srv = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    srv.daemon_threads = True
    port = srv.server_address[1]
    srv.content = Content(a.content)
    srv.base = f"http://127.0.0.1:{port}"
    if a.port_file:
        with open(a.port_file + ".tmp", "w") as fh:
            fh.write(f"{port}\n")
        os.replace(a.port_file + ".tmp", a.port_file)
    print(f"server: port {port}", flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
