#!/usr/bin/env python3
"""Stand-in for SendGrid's mail API, which cannot be reached here.

Takes POST /v3/mail/send, keeps each mail as one JSON file in the outbox folder and answers
202 as SendGrid does. Usage: sendgrid_stub.py PORT OUTBOX_DIR
"""
import json
import os
import sys
import time
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PORT = int(sys.argv[1])
OUTBOX = sys.argv[2]


class MailHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.rstrip("/") != "/v3/mail/send":
            self.send_response(404)
            self.end_headers()
            return
        mail = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        name = "%d-%s.json" % (time.time_ns(), uuid.uuid4().hex)
        with open(os.path.join(OUTBOX, name + ".part"), "w") as out:
            json.dump(mail, out)
        os.rename(os.path.join(OUTBOX, name + ".part"), os.path.join(OUTBOX, name))
        self.send_response(202)
        self.end_headers()

    def log_message(self, *args):
        pass


os.makedirs(OUTBOX, exist_ok=True)
ThreadingHTTPServer(("127.0.0.1", PORT), MailHandler).serve_forever()
