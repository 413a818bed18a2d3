#!/usr/bin/env python3
"""Stand-in for a network printer's settings store (vendor 5), as the setting tool stand-in
(stubs/settingcmd) reaches it, on 127.0.0.1 only.

Usage: brother.py PORT PASSWORD

POST /retrieve {"password"} answers {"files": {name: text}}: Setting.json and one ca_certificate<id>.bin
(PEM) per filled CA slot. POST /apply {"password", "files"} takes a changed Setting.json (and the files its
CA entries name) and keeps it. A wrong password gets 401, a CA file that is no PEM certificate 400.
Starts with a free application menu slot and free CA slots; prints "listening" once it listens and then
its state as one JSON line after every change (CA files by SHA-1 thumbprint).
"""
import hashlib
import json
import ssl
import sys
import device

port, password = int(sys.argv[1]), sys.argv[2]
empty_app = {"application_id": "", "display_name": "", "url": "", "argument": ""}
settings = {"settings": {
    "administrator": {"solutions": {"solutions_enabled": False,
                                    "solutions_application_entry": {"menu": [dict(empty_app), dict(empty_app)]}}},
    "network": {"certificate": {"ca_certificate": [{"certificate_id": i, "content_file": ""} for i in (1, 2, 3)]}}}}
ca_files = {}
applied = 0


def show():
    thumbprints = {name: hashlib.sha1(ssl.PEM_cert_to_DER_cert(pem)).hexdigest().upper() for name, pem in ca_files.items()}
    print(json.dumps({"applied": applied, "settings": settings["settings"], "ca_files": thumbprints}), flush=True)


class Handler(device.Handler):
    def do_POST(self):
        global settings, applied
        request = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
        if request.get("password") != password:
            return self.answer(401, {"error": "wrong password"})
        if self.path == "/retrieve":
            return self.answer(200, {"files": dict(ca_files, **{"Setting.json": json.dumps(settings)})})
        if self.path != "/apply":
            return self.answer(404, {"error": "unknown"})
        files = request["files"]
        changed = json.loads(files["Setting.json"])
        kept = {}
        try:
            for entry in changed["settings"]["network"]["certificate"]["ca_certificate"]:
                if not entry or not entry.get("content_file"):
                    continue
                name = "ca_certificate%d.bin" % entry["certificate_id"]
                pem = files.get(entry["content_file"]) or ca_files[entry["content_file"]]
                ssl.PEM_cert_to_DER_cert(pem)
                kept[name] = pem
                entry["content_file"] = name
        except (KeyError, ValueError) as e:
            return self.answer(400, {"error": "invalid file %s" % e})
        settings = changed
        ca_files.clear()
        ca_files.update(kept)
        applied += 1
        show()
        self.answer(200, {})


device.serve(Handler, ("127.0.0.1", port))
