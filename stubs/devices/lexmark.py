#!/usr/bin/env python3
"""Stand-in for a printer's embedded-apps web services (vendors 7 and 8), HTTPS on 127.0.0.1 only.

Usage: lexmark.py PORT LOGIN PASSWORD CERT_FILE KEY_FILE

Under /webservices: POST /auth/session (form grant_type=password, username, password) gives a bearer
token, DELETE /auth/session ends it; every /esf request needs a live token. GET /esf/apps lists the apps,
POST /esf/apps installs the package sent as multipart part NAME.fls as app NAME (with the setting
esf.version.NAME and esf.NAME.settings.title "Scan to server"), DELETE /esf/apps/NAME removes it,
GET and POST /esf/apps/NAME/settings read and replace its settings as text lines "key value" (the POST
answers with an empty text body). Errors are {"error": {code, message, reason}}; every other reply is
JSON too, except the settings text. Prints "listening" once it listens and then its state
as one JSON line after every change.
"""
import email.parser
import email.policy
import json
import sys
import uuid
from urllib.parse import parse_qs
import device

port, login, password, cert, key = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4], sys.argv[5]
state = {"apps": {}, "sessions": 0}
tokens = set()


def show():
    print(json.dumps(state, sort_keys=True), flush=True)


def error(status, message, reason):
    return status, {"error": {"code": status, "message": message, "reason": reason}}


def parse_settings(text):
    settings = {}
    for line in text.splitlines():
        name, _, value = line.strip().partition(" ")
        if name:
            settings[name] = value
    return settings


class Handler(device.Handler):
    def do_GET(self):
        self.dispatch("GET")

    def do_POST(self):
        self.dispatch("POST")

    def do_DELETE(self):
        self.dispatch("DELETE")

    def dispatch(self, method):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        path = self.path.split("?")[0].rstrip("/")
        if not path.startswith("/webservices/"):
            return self.answer(*error(404, "Not found", path))
        parts = path[len("/webservices/"):].split("/")
        token = self.headers.get("Authorization", "")[len("Bearer "):]
        if parts == ["auth", "session"] and method == "POST":
            form = {k: v[0] for k, v in parse_qs(body.decode("utf-8")).items()}
            if form.get("grant_type") != "password" or form.get("username") != login or form.get("password") != password:
                return self.answer(*error(401, "Invalid username or password", "authentication failed"))
            token = uuid.uuid4().hex
            tokens.add(token)
            state["sessions"] = len(tokens)
            show()
            return self.answer(200, {"access_token": token, "expire_in": 3600, "token_type": "Bearer"})
        if token not in tokens:
            return self.answer(*error(401, "Not authorized", "no valid session"))
        if parts == ["auth", "session"] and method == "DELETE":
            tokens.discard(token)
            state["sessions"] = len(tokens)
            show()
            return self.answer(200, {})
        if parts[:2] != ["esf", "apps"]:
            return self.answer(*error(404, "Not found", path))
        apps = state["apps"]
        if len(parts) == 2 and method == "GET":
            return self.answer(200, {"apps": [{"id": name, "name": name, "state": "running"} for name in apps]})
        if len(parts) == 2 and method == "POST":
            return self.answer(*self.install(body))
        if len(parts) < 3 or parts[2] not in apps:
            return self.answer(*error(404, "App not found", "/".join(parts[2:])))
        name = parts[2]
        if len(parts) == 3 and method == "DELETE":
            del apps[name]
            show()
            return self.answer(200, {})
        if parts[3:] == ["settings"] and method == "GET":
            text = "".join("%s %s\n" % item for item in apps[name].items())
            return self.answer(200, text, "text/plain")
        if parts[3:] == ["settings"] and method == "POST":
            settings = parse_settings(body.decode("utf-8"))
            version = "esf.version." + name
            if settings.get(version) != apps[name][version]:
                return self.answer(*error(400, "Settings do not match the app", version))
            apps[name] = settings
            show()
            return self.answer(200, "", "text/plain")
        return self.answer(*error(405, "Method not allowed", method))

    def install(self, body):
        head = b"Content-Type: " + self.headers.get("Content-Type", "").encode("latin-1") + b"\r\n\r\n"
        message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head + body)
        if not message.is_multipart():
            return error(400, "Expected a multipart package", message.get_content_type())
        for part in message.iter_parts():
            field = part.get_param("name", header="content-disposition") or ""
            if field.endswith(".fls"):
                name = field[:-len(".fls")]
                state["apps"][name] = {"esf.version." + name: "1.0.0", "esf.%s.settings.title" % name: '"Scan to server"'}
                show()
                return 200, {"app": {"id": name, "name": name, "state": "running"}}
        return error(400, "No application package", "no .fls part")


device.serve(Handler, ("127.0.0.1", port), cert, key)
