# Stand-in for the vendor's backend (a server that commands the terminals): HTTPS for the update
# host, the licence/binding API, pcInit and the works service, plain HTTP for work images, QR
# images and update zips. Its data lives here; tests and tries change it through run.py.
import io
import json
import os
import struct
import threading
import urllib.parse
import zipfile
import zlib
from http.server import BaseHTTPRequestHandler

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.dirname(os.path.dirname(HERE))


def png(width, height, pixel):
    """A PNG whose pixel(x, y) gives (r, g, b, a)."""
    raw = b"".join(b"\x00" + b"".join(bytes(pixel(x, y)) for x in range(width)) for y in range(height))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


def framed(x, y, w, h):
    """White picture with a blue block in the middle."""
    if w // 4 <= x < w * 3 // 4 and h // 4 <= y < h * 3 // 4:
        return (30, 90, 200, 255)
    return (255, 255, 255, 255)


class Backend:
    def __init__(self):
        self.reset()

    def reset(self):
        self.version = "1.0.0.0"
        self.ws_port = int(os.environ.get("WS_PORT", "9503"))
        self.pcinit = {
            "ws_host": {"host": "ws.printshop.example", "port": self.ws_port},
            "edition": "standard", "mark": "standard", "expire_time": "2027-12-31",
            "is_package": 1, "all_quota": 100, "used_quota": 10, "remain_quota": 90,
            "min_code": "http://img.printshop.example/qr/machine_qr.png",
            "partner_min_code": "http://img.printshop.example/qr/partner_qr.png",
            "bind_pc_mac": "00-11-22-33-44-55", "used_applets": 0,
        }
        self.works = {"1001": {"platform_width": 30, "platform_height": 40, "real_width": 10, "real_height": 12,
                               "x_start": 2, "y_start": 3, "row_num": 2, "col_num": 3, "row_space": 1, "col_space": 0.5}}
        self.requests = []
        self.pcinit_down = False
        self.pcinit_code = 0

    def configure(self, data):
        for key, value in data.items():
            if key == "pcinit":
                self.pcinit.update(value)
            else:
                setattr(self, key, value)

    def update_zip(self):
        buffer = io.BytesIO()
        with zipfile.ZipFile(buffer, "w") as z:
            z.writestr("update_marker.txt", "version " + self.version)
        return buffer.getvalue()

    def image(self, name):
        if name.startswith("phone"):
            return png(240, 400, lambda x, y: (200, 40, 40, 255))
        if name.endswith("_qr.png"):
            return png(60, 60, lambda x, y: (0, 0, 0, 255) if (x // 6 + y // 6) % 2 else (255, 255, 255, 255))
        return png(120, 90, lambda x, y: framed(x, y, 120, 90))


backend = Backend()
lock = threading.Lock()


class BackendHandler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def reply(self, data, kind="application/json"):
        if isinstance(data, (dict, list)):
            data = json.dumps(data, ensure_ascii=False)
        if isinstance(data, str):
            data = data.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urllib.parse.urlparse(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        path = urllib.parse.unquote(url.path)
        with lock:
            backend.requests.append({"method": "GET", "host": self.headers.get("Host", ""), "path": path, "query": query})
            b = backend
            if path == "/updater/app/AutoUpdater.exe":
                with open(os.path.join(HERE, "..", "AutoUpdater", "bin", "AutoUpdater.exe"), "rb") as f:
                    return self.reply(f.read(), "application/octet-stream")
            if path.startswith("/updater/app/languages/"):
                with open(os.path.join(ROOT, "src", "languages", os.path.basename(path)), "rb") as f:
                    return self.reply(f.read(), "text/xml")
            if path == "/updater/app/update.xml":
                return self.reply('<?xml version="1.0" encoding="utf-8"?><Update><Soft Name="RennoDor"><Verson>%s</Verson>'
                                  '<DownLoad>http://img.vendor-updates.example/update/RennoDor.zip</DownLoad></Soft></Update>'
                                  % b.version, "text/xml")
            if path == "/api/Works/getWorksCanvasSize":
                works = b.works.get(query.get("works_id", ""))
                return self.reply({"code": 0, "msg": "ok", "data": works} if works else {"code": 1, "msg": "works not found", "data": []})
            if path.startswith("/update/") and path.endswith(".zip"):
                return self.reply(b.update_zip(), "application/zip")
            if path.endswith(".png"):
                return self.reply(b.image(os.path.basename(path)), "image/png")
        self.send_error(404)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        form = dict(urllib.parse.parse_qsl(body, keep_blank_values=True))
        path = urllib.parse.urlparse(self.path).path
        with lock:
            backend.requests.append({"method": "POST", "host": self.headers.get("Host", ""), "path": path, "form": form,
                                     "token": self.headers.get("token", "")})
            if path == "/api/machine/bindPc":
                # The licence server: this stand-in always refuses.
                return self.reply({"code": 1, "msg": "该机器码未授权", "data": []})
            if path == "/api/machine/pcInit" and not backend.pcinit_down:
                return self.reply({"code": backend.pcinit_code, "msg": "ok", "data": backend.pcinit})
        self.send_error(404)
