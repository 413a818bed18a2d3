#!/usr/bin/env python3
"""Stand-in for a printer's open-platform configuration web API (vendor 1), HTTPS on 127.0.0.1 only.

Usage: epson.py PORT ADMIN_PASSWORD CERT_FILE KEY_FILE

Answers POST /epsonhello/configure?admin_password=...&no_reboot=true|false whose body is the configuration
as JSON. The settings sent are merged into the kept configuration; the reply is JSON {access_token,
config_tag, no_reboot} with the kept DeviceConfigTag, or {error, reason} for a wrong admin password or a
body that is not a JSON object. Prints "listening" once it listens and then its state as one JSON line
after every change.
"""
import json
import sys
import uuid
from urllib.parse import parse_qs, urlsplit
import device

port, password, cert, key = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
state = {"config": {}, "reboots": 0}


def show():
    print(json.dumps(state, sort_keys=True), flush=True)


def merge(target, settings):
    for name, value in settings.items():
        if isinstance(value, dict) and isinstance(target.get(name), dict):
            merge(target[name], value)
        else:
            target[name] = value


class Handler(device.Handler):
    def do_POST(self):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if url.path != "/epsonhello/configure":
            return self.answer(404, {"error": "not_found", "reason": url.path})
        if query.get("admin_password") != password:
            return self.answer(200, {"error": "invalid_admin_password", "reason": "admin_password does not match"})
        try:
            settings = json.loads(body.decode("utf-8"))
        except ValueError:
            settings = None
        if not isinstance(settings, dict):
            return self.answer(200, {"error": "invalid_parameter", "reason": "body is not a JSON object"})
        merge(state["config"], settings)
        no_reboot = query.get("no_reboot") == "true"
        if not no_reboot:
            state["reboots"] += 1
        show()
        tag = state["config"].get("OpenPlatformSettings", {}).get("ServerConnection", {}).get("DeviceConfigTag", "")
        self.answer(200, {"access_token": uuid.uuid4().hex, "config_tag": tag, "no_reboot": str(no_reboot).lower()})


device.serve(Handler, ("127.0.0.1", port), cert, key)
