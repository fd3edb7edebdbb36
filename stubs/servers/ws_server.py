# Stand-in for the vendor's WebSocket order server (a server that commands the terminals): acks
# every msg_id, sends the order queue when a terminal connects, answers inputedGoods with print,
# drops orders on finish or cancelQueue. Tests and tries push commands and read every message
# the terminal sent through run.py.
import asyncio
import json
import threading

import websockets


def order(queue_id, works_id, image, **extra):
    item = {"id": str(queue_id), "order_id": "O" + str(queue_id), "works_id": str(works_id), "works_image": image,
            "copies": "1", "printed_copies": "0", "customize_size_id": "0", "status": "1",
            "goods_name": "手机壳", "goods_specs": "iPhone", "print_width": "70", "print_height": "150",
            "create_time": "2026-12-01 10:20:30", "goods_type": "0", "size": "M", "size_code": "M1", "dpi": 158.75}
    item.update(extra)
    return item


class OrderServer:
    def __init__(self):
        self.loop = None
        self.lock = threading.Lock()
        self.reset()

    def reset(self):
        self.orders = [order(501, 9001, "http://img.printshop.example/works/works_9001.png"),
                       order(502, 9002, "http://img.printshop.example/works/works_9002.png", goods_type="1",
                             goods_name="T恤", copies="2")]
        self.received = []
        self.connections = set()
        self.ack = True

    def configure(self, data):
        for key, value in data.items():
            setattr(self, key, value)

    def snapshot(self):
        return {"received": self.received, "connected": len(self.connections)}

    def print_command(self, item):
        data = {"order_id": item["order_id"], "works_id": item["works_id"], "order_queue_id": item["id"],
                "size": item["size"], "size_code": item["size_code"], "print_type": "1",
                "print_width": item["print_width"], "print_height": item["print_height"], "image": item["works_image"],
                "goods_type": item["goods_type"], "customize_size_id": item["customize_size_id"], "dpi": item["dpi"]}
        for key in ("used_applets", "render_cove_width", "render_cove_height", "render_left", "render_top"):
            if key in item:
                data[key] = item[key]
        return {"event": "print", "data": data}

    async def send_all(self, message):
        for ws in list(self.connections):
            try:
                await ws.send(json.dumps(message, ensure_ascii=False))
            except websockets.ConnectionClosed:
                pass

    async def close_all(self):
        for ws in list(self.connections):
            await ws.close()

    def drop(self):
        """Called from another thread: close every terminal connection."""
        asyncio.run_coroutine_threadsafe(self.close_all(), self.loop).result(10)

    def push(self, message):
        """Called from another thread: send one command to every connected terminal."""
        asyncio.run_coroutine_threadsafe(self.send_all(message), self.loop).result(10)

    async def handle(self, ws, path=None):
        self.connections.add(ws)
        try:
            await ws.send(json.dumps({"event": "updateQueue", "data": self.orders}, ensure_ascii=False))
            async for text in ws:
                replies = self.on_message(text)
                for reply in replies:
                    await ws.send(json.dumps(reply, ensure_ascii=False))
        except websockets.ConnectionClosed:
            pass
        finally:
            self.connections.discard(ws)

    def on_message(self, text):
        with self.lock:
            try:
                msg = json.loads(text)
            except ValueError:
                return []
            self.received.append(msg)
            data = msg.get("data") or {}
            replies = []
            if self.ack and "msg_id" in data:
                replies.append({"event": "receivedMessage", "data": {"msg_id": data["msg_id"]}})
            event = msg.get("event")
            if event == "inputedGoods":
                for item in self.orders:
                    if item["id"] == data.get("order_queue_id"):
                        replies.append(self.print_command(item))
            elif event in ("finish", "cancelQueue"):
                if data.get("cancelType") == "batch":
                    self.orders = []
                else:
                    self.orders = [o for o in self.orders if o["id"] != data.get("order_queue_id")]
                replies.append({"event": "updateQueue", "data": self.orders})
            return replies

    async def serve(self, port):
        self.loop = asyncio.get_running_loop()
        async with websockets.serve(self.handle, "127.0.0.1", port):
            await asyncio.Future()


server = OrderServer()
