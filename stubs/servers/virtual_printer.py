# Stand-in for the printer's local control services (a device's software): one virtual printer
# behind mainboard 1 (http://localhost:7999/api/app_print, form-encoded in and out) and
# mainboard 2 (http://localhost:8899/, JSON out). Tests and tries set its faults and read what it
# received and printed through the control API in run.py.
import json
import os
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler

lock = threading.Lock()


class VirtualPrinter:
    def __init__(self):
        self.reset()

    def reset(self):
        self.terminal_dir = os.environ.get("TERMINAL_DIR", os.getcwd())
        self.errors = []        # [[code, message]] hardware errors
        self.warnings = []      # [[code, message]] warnings (3002/3004/3006 are ignored by the terminal)
        self.ink = "0"          # "0"/"1" or per colour such as "c1k0m0y0w0v0"
        self.busy = False       # print answers "busy"
        self.down = False       # the control service does not answer
        self.state = None       # forced device state: "0" idle, "3" printing, "6" cleaning, other = fault
        self.state_msg = ""
        self.finish_after = 2   # status queries until a job is done
        self.clean_queries = 2  # state queries that report cleaning after a head clean
        self.cancel = False     # the running job reports cancelled
        self.job = None
        self.jobs = []
        self.settings = []
        self.requests = []
        self.print_code = "0"
        self.cleaning_left = 0

    def configure(self, data):
        for key, value in data.items():
            setattr(self, key, value)

    def snapshot(self):
        return {"jobs": self.jobs, "settings": self.settings, "requests": self.requests,
                "printing": self.job is not None}

    def local_path(self, img_url):
        # A Windows path such as C:\printer\images\a.tif lies under the terminal's folder.
        return os.path.join(self.terminal_dir, img_url.replace("\\", "/"))

    def set(self, settings):
        self.settings.append(settings)
        if "HEAD_CLEAN" in settings or "clean" in settings:
            self.cleaning_left = self.clean_queries

    def print_job(self, task_id, img_url, width, height, left, top):
        if self.busy:
            return "01", "printer busy"
        path = self.local_path(img_url)
        if not os.path.isfile(path):
            return "02", "image not found: " + img_url
        self.job = {"task_id": task_id, "file": img_url, "size": os.path.getsize(path), "width": width,
                    "height": height, "x_left": left, "y_top": top, "left": self.finish_after}
        self.jobs.append(dict(self.job))
        self.print_code = "0"
        return "0", "ok"

    def device_state(self):
        if self.state is not None:
            return self.state, self.state_msg
        if self.cleaning_left > 0:
            self.cleaning_left -= 1
            return "6", "cleaning"
        return ("3", "printing") if self.job else ("0", "idle")

    def print_state(self):
        """0 printing, 1 done, 2 cancelled (mainboard 1 codes)."""
        if self.job:
            if self.cancel:
                self.job, self.print_code = None, "2"
            else:
                self.job["left"] -= 1
                if self.job["left"] <= 0:
                    self.job, self.print_code = None, "1"
        return self.print_code

    @staticmethod
    def joined(items, index):
        return "," + ",".join(item[index] for item in items) + "," if items else "0"


printer = VirtualPrinter()


class BoardHandler(BaseHTTPRequestHandler):
    """Both mainboards take form-encoded requests; each subclass answers and encodes its own way."""
    board = ""
    content_type = ""

    def log_message(self, *args):
        pass

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        req = dict(urllib.parse.parse_qsl(body, keep_blank_values=True))
        if printer.down:
            return self.send_error(503)
        with lock:
            printer.requests.append(dict(req, board=self.board))
            data = self.encode(self.answer(req)).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", self.content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


class Board1Handler(BoardHandler):
    """Mainboard 1: form-encoded KEY=VALUE answers."""
    board = "1"
    content_type = "application/x-www-form-urlencoded"
    encode = staticmethod(urllib.parse.urlencode)

    def answer(self, req):
        p = printer
        cmd = req.get("CMD_ID")
        if cmd == "01":
            code, desc = p.print_job(req.get("TASK_ID"), req.get("IMG_URL", ""), req.get("WIDTH"), req.get("HEIGHT"),
                                     req.get("X_LEFT"), req.get("Y_TOP"))
            return {"ERR_CODE": code, "DESC": desc}
        if cmd == "02":
            p.set({k: v for k, v in req.items() if k not in ("VER_ID", "TASK_ID", "CMD_ID")})
            return {"ERR_CODE": "0", "DESC": "ok"}
        if cmd == "03":
            return {"ERR_CODE": "0", "DESC": "ok"}
        kind = req.get("TYPE")
        if kind == "00":
            return {"INFO0": p.ink}
        if kind == "03":
            code = p.print_state()
            return {"INFO0": code, "INFO1": "", "INFO5": code, "INFO6": ""}
        if kind == "04":
            return {"INFO1": p.joined(p.errors, 0), "INFO2": p.joined(p.errors, 1),
                    "INFO3": p.joined(p.warnings, 0), "INFO4": p.joined(p.warnings, 1)}
        if kind == "05":
            state, msg = p.device_state()
            return {"INFO2": state, "INFO3": msg}
        return {"ERR_CODE": "99", "DESC": "unknown command"}


class Board2Handler(BoardHandler):
    """Mainboard 2: JSON answers, lower-case keys."""
    board = "2"
    content_type = "application/json"

    @staticmethod
    def encode(answer):
        return json.dumps(answer, ensure_ascii=False)

    def answer(self, req):
        p = printer
        task = req.get("task")
        if task == "print":
            code, desc = p.print_job(req.get("taskid"), req.get("file", ""), req.get("width"), req.get("height"),
                                     req.get("left"), req.get("top"))
            return {"code": "1" if code == "01" else code, "message": desc}
        if task == "set":
            p.set({k: v for k, v in req.items() if k not in ("taskid", "task")})
            return {"code": "0", "message": "ok"}
        if task == "heartbeat":
            return {"code": "0", "message": "ok"}
        mode = req.get("mode")
        if mode == "all":
            items = p.errors + [w for w in p.warnings if w[0] not in ("3002", "3004", "3006")]
            return {"error_code": "1" if items else "0", "msg": ";".join(i[1] for i in items)}
        if mode == "device":
            state, msg = p.device_state()
            return {"device_code": {"3": "1", "6": "3"}.get(state, state), "device_msg": msg}
        if mode == "ink":
            return {"ink_code": p.ink}
        if mode == "print":
            return {"print_code": str(int(p.print_state()) + 1), "print_msg": ""}
        return {"code": "99", "message": "unknown task"}
