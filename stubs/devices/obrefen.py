#!/usr/bin/env python3
"""Stand-in for an Obrefen multifunction device's SOAP web services (vendor 0), on 127.0.0.1 only.

Usage: obrefen.py PORT USER PASSWORD [BROWSER ...]

SOAP 1.1 over plain HTTP:
- /webservices/office/cuiregistration/1: ListRegistrations, PutRegistration, DeleteRegistration (data in
  http://www.obrefen.com/webservices/office/cuiregistration/1); keeps its registrations with checksums.
- /webservices/office/deviceconfiguration/1: GetDeviceInformation, an XML document in a string that names
  the supported EIP browsers (the BROWSER arguments, by default firstGenEIPBrowser secondGenEIPBrowser).
Every call but ListRegistrations (whose contract names no authentication fault) must carry a WS-Security
UsernameToken for USER whose PasswordDigest is Base64(SHA1(nonce + created + PASSWORD)); otherwise the
answer is a SOAP fault. Prints "listening" once it
listens and then its registrations as one JSON line after every change.
"""
import base64
import hashlib
import json
import sys
import threading
import zlib
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape
import device

SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
REG = "http://www.obrefen.com/webservices/office/cuiregistration/1"
CONF = "http://www.obrefen.com/webservices/office/deviceconfiguration/1"
INFO = "http://schemas.obrefen.com/office/cui/deviceinformation/1"
WSSE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"
WSU = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"
FIELDS = ["Name", "Description", "VendorName", "Url", "SmallIconUrl", "ToolsIconUrl", "DescriptionUrl"]

port, user, password = int(sys.argv[1]), sys.argv[2], sys.argv[3]
browsers = sys.argv[4:] or ["firstGenEIPBrowser", "secondGenEIPBrowser"]
registrations = {}
lock = threading.Lock()


class Fault(Exception):
    def __init__(self, detail, text):
        super().__init__(text)
        self.detail = detail


def show():
    print(json.dumps({"registrations": registrations}, sort_keys=True), flush=True)


def check_token(header):
    token = header.find(f"{{{WSSE}}}Security/{{{WSSE}}}UsernameToken") if header is not None else None
    if token is None:
        raise Fault("FailedNoAuthenticationProvided", "No authentication provided")
    nonce = token.findtext(f"{{{WSSE}}}Nonce") or ""
    created = token.findtext(f"{{{WSU}}}Created") or ""
    digest = base64.b64encode(hashlib.sha1(base64.b64decode(nonce) + (created + password).encode("utf-8")).digest())
    pw = token.find(f"{{{WSSE}}}Password")
    if (token.findtext(f"{{{WSSE}}}Username") != user or pw is None or not pw.get("Type", "").endswith("#PasswordDigest")
            or (pw.text or "").encode("ascii") != digest):
        raise Fault("FailedAuthentication", "Authentication failed")


def registration_op(op, request):
    if op == "ListRegistrationsRequest":
        items = "".join(f"<element><name>{escape(n)}</name><checksum>{r['checksum']}</checksum></element>"
                        for n, r in registrations.items())
        return f'<ListRegistrationsResponse xmlns="{REG}">{items}</ListRegistrationsResponse>'
    if op == "PutRegistrationRequest":
        entry = request.find(f"{{{REG}}}entry")
        reg = {f: entry.findtext(f"{{{REG}}}{f}") for f in FIELDS} if entry is not None else {}
        reg["BrowserType"] = request.findtext(f"{{{REG}}}BrowserType")
        if not reg.get("Name") or not reg.get("Url"):
            raise Fault("InvalidArgumentException", "Name and Url are required")
        if reg["Name"] in registrations:
            raise Fault("RegistrationExistsException", "Registration exists")
        if reg["BrowserType"] not in browsers:
            raise Fault("BrowserNotSupportedException", "Browser not supported")
        reg["checksum"] = zlib.crc32(json.dumps(reg, sort_keys=True).encode("utf-8")) & 0x7FFFFFFF
        registrations[reg["Name"]] = reg
        show()
        return f'<ChecksumResponse xmlns="{REG}"><Checksum>{reg["checksum"]}</Checksum></ChecksumResponse>'
    if op == "DeleteRegistrationRequest":
        name = request.findtext(f"{{{REG}}}name")
        if name not in registrations:
            raise Fault("RegistrationNotFoundException", "Registration not found")
        if request.findtext(f"{{{REG}}}checksum") != str(registrations[name]["checksum"]):
            raise Fault("InvalidChecksumException", "Invalid checksum")
        del registrations[name]
        show()
        return f'<VoidResponse xmlns="{REG}"/>'
    raise Fault("InvalidArgumentException", "Unknown operation " + op)


def configuration_op(op, request):
    if op != "GetDeviceInformationRequest":
        raise Fault("InvalidArgumentException", "Unknown operation " + op)
    supported = "".join(f"<Browser>{b}</Browser>" for b in browsers)
    info = f'<DeviceInformation xmlns="{INFO}"><EIP><EIPBrowsers><EIPBrowsersSupported>{supported}' \
           f'</EIPBrowsersSupported></EIPBrowsers></EIP></DeviceInformation>'
    return f'<GetDeviceInformationResponse xmlns="{CONF}"><Information>{escape(info)}</Information></GetDeviceInformationResponse>'


SERVICES = {"/webservices/office/cuiregistration/1": (REG, registration_op),
            "/webservices/office/deviceconfiguration/1": (CONF, configuration_op)}


class Handler(device.Handler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path not in SERVICES:
            return self.answer(404, "")
        ns, handle = SERVICES[self.path]
        try:
            envelope = ET.fromstring(body)
            request = envelope.find(f"{{{SOAP}}}Body/*")
            if request is None or not request.tag.startswith(f"{{{ns}}}"):
                raise Fault("InvalidArgumentException", "No request in " + ns)
            with lock:
                op = request.tag.split("}")[1]
                if op != "ListRegistrationsRequest":
                    check_token(envelope.find(f"{{{SOAP}}}Header"))
                reply = handle(op, request)
            self.answer(200, reply)
        except Fault as f:
            self.answer(500, f'<s:Fault><faultcode>s:Client</faultcode><faultstring>{escape(str(f))}</faultstring>'
                             f'<detail><{f.detail} xmlns="{ns}"/></detail></s:Fault>')

    def answer(self, status, body):
        data = f'<s:Envelope xmlns:s="{SOAP}"><s:Body>{body}</s:Body></s:Envelope>'.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


device.serve(Handler, ("127.0.0.1", port))
