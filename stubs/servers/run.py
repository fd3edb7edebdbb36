# Starts every stand-in of this folder in one process (see ../standins.sh) and serves a control
# API on 127.0.0.1:8100 for tests and tries:
#   GET /state                       what the printer, the backend and the order server received
#   POST /printer {faults...}        set the virtual printer (errors, warnings, ink, busy, state, cancel...)
#   POST /backend {...}              set the backend (version, pcinit fields, works)
#   POST /ws {...}                   set the order server (orders, ack)
#   POST /ws/push {event, data}      send a command to the connected terminal
#   POST /ws/drop                    close the terminal's connection
#   POST /reset                      back to the defaults
import asyncio
import json
import os
import ssl
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
import backend as backend_module  # noqa: E402
import virtual_printer  # noqa: E402
import ws_server  # noqa: E402


class ControlHandler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def reply(self, data):
        body = json.dumps(data, ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        with virtual_printer.lock, backend_module.lock, ws_server.server.lock:
            self.reply({"printer": virtual_printer.printer.snapshot(), "ws": ws_server.server.snapshot(),
                        "backend": {"requests": backend_module.backend.requests}})

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        data = json.loads(self.rfile.read(length).decode("utf-8") or "{}")
        if self.path == "/ws/push":
            ws_server.server.push(data)
        elif self.path == "/ws/drop":
            ws_server.server.drop()
        elif self.path == "/reset":
            with virtual_printer.lock, backend_module.lock, ws_server.server.lock:
                virtual_printer.printer.reset()
                backend_module.backend.reset()
                ws_server.server.reset()
                virtual_printer.printer.configure(data)
        else:
            target = {"/printer": (virtual_printer.lock, virtual_printer.printer),
                      "/backend": (backend_module.lock, backend_module.backend),
                      "/ws": (ws_server.server.lock, ws_server.server)}[self.path]
            with target[0]:
                target[1].configure(data)
        self.reply({"code": 0})


def serve(port, handler, host="127.0.0.1", context=None):
    httpd = ThreadingHTTPServer((host, port), handler)
    if context:
        httpd.socket = context.wrap_socket(httpd.socket, server_side=True)
    threading.Thread(target=httpd.serve_forever, daemon=True).start()


def main():
    cert_dir = sys.argv[1]
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(cert_dir, "server.crt"), os.path.join(cert_dir, "server.key"))
    serve(7999, virtual_printer.Board1Handler)
    serve(8899, virtual_printer.Board2Handler)
    serve(443, backend_module.BackendHandler, context=context)
    serve(80, backend_module.BackendHandler)
    serve(8100, ControlHandler)
    asyncio.run(ws_server.server.serve(backend_module.backend.ws_port))


if __name__ == "__main__":
    main()
