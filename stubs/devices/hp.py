#!/usr/bin/env python3
"""Stand-in for a network printer's OXPd web services (vendor 2), over HTTPS on 127.0.0.3:443 only.

Usage: hp.py PASSWORD CERT.pem KEY.pem

The protocol is the one of stubs/OXPd: GET /oxpd/discovery lists the services; POST /oxpd/<service>/<operation>
with a JSON body, as "admin" with PASSWORD (HTTP Basic), answers JSON or an error status with {"error": ...}.
UIConfiguration: GetUIProfile (the button icon size), RegisterTopLevelButton, UnregisterTopLevelButton {"id"};
CertificateManagement: ImportCertificate, RemoveCertificate {"certificate": base64 of a PEM certificate}.
Keeps its buttons and certificates (by SHA-1 thumbprint); prints "listening" once it listens and then its
state as one JSON line after every change.
"""
import base64
import hashlib
import json
import ssl
import struct
import sys
import device

ADDRESS = ("127.0.0.3", 443)
ICON_WIDTH, ICON_HEIGHT = 72, 72

password, cert, key = sys.argv[1:4]
state = {"buttons": {}, "certificates": [], "changes": 0}


class Fault(Exception):
    def __init__(self, status, message):
        super().__init__(message)
        self.status = status


def show():
    state["changes"] += 1
    print(json.dumps(state, sort_keys=True), flush=True)


def thumbprint(request):
    try:
        pem = base64.b64decode(request["certificate"]).decode("ascii")
        return hashlib.sha1(ssl.PEM_cert_to_DER_cert(pem)).hexdigest().upper()
    except (KeyError, TypeError, ValueError):
        raise Fault(400, "Not a PEM certificate")


def icon_size(icon):
    png = base64.b64decode(icon or "")
    if png[:8] != b"\x89PNG\r\n\x1a\n" or png[12:16] != b"IHDR":
        raise Fault(400, "The button icon is not a PNG image")
    return "%dx%d" % struct.unpack(">II", png[16:24])


def ui_configuration(operation, request):
    if operation == "GetUIProfile":
        return {"buttonIconWidth": ICON_WIDTH, "buttonIconHeight": ICON_HEIGHT}
    if operation == "RegisterTopLevelButton":
        if not request.get("id") or not request.get("title"):
            raise Fault(400, "A button needs an id and a title")
        target = request.get("browserTarget") or {}
        state["buttons"][request["id"]] = {
            "title": request["title"][0]["value"],
            "uri": (target.get("webApplication") or {}).get("uri"),
            "postQuery": target.get("initialPostQueryFormatString"),
            "position": request.get("requestedPosition"),
            "icon": icon_size(request.get("icon")),
        }
    elif operation == "UnregisterTopLevelButton":
        if state["buttons"].pop(request.get("id"), None) is None:
            raise Fault(404, "No button with id %s" % request.get("id"))
    else:
        raise Fault(404, "Unknown operation " + operation)
    show()
    return {}


def certificate_management(operation, request):
    thumb = thumbprint(request)
    if operation == "ImportCertificate":
        if thumb not in state["certificates"]:
            state["certificates"].append(thumb)
    elif operation == "RemoveCertificate":
        if thumb not in state["certificates"]:
            raise Fault(404, "No certificate " + thumb)
        state["certificates"].remove(thumb)
    else:
        raise Fault(404, "Unknown operation " + operation)
    show()
    return {}


SERVICES = {"UIConfiguration": ui_configuration, "CertificateManagement": certificate_management}


class Handler(device.Handler):
    def do_GET(self):
        if self.path != "/oxpd/discovery":
            return self.answer(404, {"error": "Not found"})
        base = "https://%s:%d/oxpd/" % ADDRESS
        self.answer(200, {"services": [{"name": name, "uri": base + name} for name in SERVICES]})

    def do_POST(self):
        try:
            parts = self.path.strip("/").split("/")
            if len(parts) != 3 or parts[0] != "oxpd" or parts[1] not in SERVICES:
                raise Fault(404, "Not found")
            expected = "Basic " + base64.b64encode(("admin:" + password).encode("utf-8")).decode("ascii")
            if self.headers.get("Authorization") != expected:
                raise Fault(401, "Wrong administrator password")
            length = int(self.headers.get("Content-Length") or 0)
            request = json.loads(self.rfile.read(length) or b"{}")
            self.answer(200, SERVICES[parts[1]](parts[2], request))
        except Fault as fault:
            self.answer(fault.status, {"error": str(fault)})


device.serve(Handler, ADDRESS, cert, key)
