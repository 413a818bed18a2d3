#!/usr/bin/env python3
"""Stand-in for a multifunction printer's web pages (the OSA kind, vendor 9), served over HTTPS on
127.0.0.2:443 only.

Usage: sharp.py CERT.pem KEY.pem USER PASSWORD

Serves the pages the vendor service uses: login.html (user and password, session cookie MFPSESSIONID,
then a redirect to /main.html; a wrong login gets the login page again), the CA certificate list and
import (security_cert_ca_info.html, security_cert_ca_import.html), the clone file export and import
(device_cloning_export.html, sysmgt_devicecloning.html, applied by the reboot on storagebackup_reboot.html)
and the application list with its delete button (osa_app_std.html). Every form carries hidden token1/token2
that its post must return. Keeps the clone XML, which holds the application list, the display slots and the
application images; prints "listening" once it listens and then, after every change, the change's name and
the state as JSON on one line.
"""
import email
import html
import json
import secrets
import subprocess
import sys
import xml.etree.ElementTree as ET
from http.cookies import SimpleCookie
from urllib.parse import parse_qs, urlsplit
import device

cert_file, key_file, user, password = sys.argv[1:5]

SLOTS = 6
clone = ET.fromstring(
    "<device-cloning><admin-setting><osa><application-list><application>"
    "<id><data><value>1</value></data></id><display-name><data><value>Kopia</value></data></display-name>"
    "<ui-address><data><value>https://10.0.0.5/kopia</value></data></ui-address>"
    "</application></application-list><display-order><order1><data><value>1</value></data></order1>"
    + "".join(f"<order{n}><data><value>none</value></data></order{n}>" for n in range(2, SLOTS + 1))
    + "</display-order></osa><autoLoginPassword><data encodingMethod=\"encrypted2\"><value>QVVUT0xPR0lO</value>"
    "</data></autoLoginPassword></admin-setting><images><osa>"
    + "".join(f"<application{n}><filename/><image-data/></application{n}>" for n in range(1, SLOTS + 1))
    + "</osa></images></device-cloning>")
pending = None
cas = []
sessions = {}  # session id -> (token1, token2)
login_tokens = set()


def value(element, name):
    return element.findtext(f"{name}/data/value", "")


def applications():
    return clone.find(".//application-list").findall("application")


def show(change):
    apps = [{"id": value(a, "id"), "name": value(a, "display-name"), "url": value(a, "ui-address"),
             "bundle": value(a, "bundle-id"),
             "image": clone.findtext(f".//images/osa/application{value(a, 'id')}/filename/data/value", "")}
            for a in applications()]
    order = [o.findtext("data/value") for o in clone.find(".//display-order")]
    print(change, json.dumps({"apps": apps, "order": order, "cas": len(cas)}, sort_keys=True), flush=True)


def page(body, tokens=None):
    hidden = "".join(f'<input type="hidden" name="token{n}" value="{t}">'
                     for n, t in zip((1, 2), tokens)) if tokens else ""
    return f"<html><body><form method=\"post\">{hidden}{body}</form></body></html>"


def login_page():
    token = secrets.token_hex(8)
    login_tokens.add(token)
    return ('<html><body><form name="login" method="post" action="login.html">'
            f'<input type="hidden" name="token2" value="{token}">'
            '<input type="text" name="ggt_textbox(10002)"><input type="password" name="ggt_textbox(10003)">'
            '<input type="hidden" name="ggt_hidden(10008)" value="4">'
            '<input type="submit" name="loginbtn" value="Login"></form></body></html>')


def certificate_text(pem):
    run = subprocess.run(["openssl", "x509", "-noout", "-text"], input=pem, capture_output=True)
    return run.stdout.decode() if run.returncode == 0 else None


def app_list_page(tokens):
    rows = "".join(f'<tr><td><input type="radio" name="ggt_table(1,0)" value="{i}"></td>'
                   f'<td>{html.escape(value(a, "display-name"))}</td><td>{value(a, "id")}</td></tr>'
                   for i, a in enumerate(applications()))
    return (f'<html><body><form name="APP_Osa_App_List" method="post">'
            f'<input type="hidden" name="token1" value="{tokens[0]}"><input type="hidden" name="token2" '
            f'value="{tokens[1]}"><table><tr><th></th><th>Name</th><th>No.</th></tr>{rows}</table>'
            '<input type="submit" name="deletebtn"></form></body></html>')


def delete_application(index):
    app = applications()[index]
    app_id = value(app, "id")
    clone.find(".//application-list").remove(app)
    taken = [o.find("data/value").text for o in clone.find(".//display-order")]
    taken = [v for v in taken if v not in ("none", app_id)]
    for n, slot in enumerate(clone.find(".//display-order")):
        slot.find("data/value").text = taken[n] if n < len(taken) else "none"
    image = clone.find(f".//images/osa/application{app_id}")
    if image is not None:
        image.clear()
        ET.SubElement(image, "filename")
        ET.SubElement(image, "image-data")


class Handler(device.Handler):
    def session(self):
        cookie = SimpleCookie(self.headers.get("Cookie", ""))
        sid = cookie["MFPSESSIONID"].value if "MFPSESSIONID" in cookie else None
        return sid if sid in sessions else None

    def do_GET(self):
        url = urlsplit(self.path)
        name = url.path.strip("/")
        query = url.query
        if name == "login.html":
            return self.answer(login_page())
        sid = self.session()
        if sid is None:
            return self.redirect("/login.html")
        tokens = sessions[sid]
        if name == "main.html":
            self.answer(page("<p>Status</p>"))
        elif name == "security_cert_ca_info.html":
            n = int(parse_qs(query).get("certID", ["0"])[0])
            if 1 <= n <= len(cas):
                self.answer(page(f"<pre>{html.escape(certificate_text(cas[n - 1]))}</pre>"))
            else:
                self.answer(page('<p id="err_msg">The certificate does not exist.</p>'))
        elif name in ("security_cert_ca_import.html", "sysmgt_devicecloning.html", "storagebackup_reboot.html"):
            self.answer(page('<input type="file" name="upload"><input type="submit">', tokens))
        elif name == "device_cloning_export.html":
            self.answer(ET.tostring(clone, encoding="utf-8", xml_declaration=True), "application/octet-stream")
        elif name == "osa_app_std.html":
            self.answer(app_list_page(tokens))
        else:
            self.send_error(404)

    def do_POST(self):
        global clone, pending
        name = urlsplit(self.path).path.strip("/")
        form = self.form()
        if name == "login.html":
            if (form.get("action") == "loginbtn" and form.get("token2") in login_tokens
                    and form.get("ggt_textbox(10002)") == user and form.get("ggt_textbox(10003)") == password):
                login_tokens.discard(form["token2"])
                sid = secrets.token_hex(16)
                sessions[sid] = (secrets.token_hex(8), secrets.token_hex(8))
                return self.redirect("/main.html", f"MFPSESSIONID={sid}; path=/; secure")
            return self.answer(login_page())
        sid = self.session()
        if sid is None:
            return self.redirect("/login.html")
        if (form.get("token1"), form.get("token2")) != sessions[sid]:
            return self.answer(page('<p id="err_msg">Invalid request.</p>'), status=400)
        action = form.get("action")
        if name == "security_cert_ca_import.html" and action == "submitbtn":
            pem = form.get("certUpload", b"")
            if certificate_text(pem) is None:
                return self.answer(page('<p id="err_msg">Invalid certificate.</p>'))
            cas.append(pem)
            show("ca-import")
            self.answer(page("<p>OK</p>"))
        elif name == "sysmgt_devicecloning.html" and action == "import_setting":
            try:
                pending = ET.fromstring(form.get("importUpload", b""))
            except ET.ParseError:
                return self.answer(page('<p id="err_msg">Invalid file.</p>'))
            self.redirect("/storagebackup_reboot.html")
        elif name == "storagebackup_reboot.html" and action == "rebootBtn":
            if pending is not None:
                clone, pending = pending, None
            sessions.clear()
            show("reboot")
            self.answer(page("<p>Rebooting</p>"))
        elif name == "osa_app_std.html" and action == "deletebtn":
            index = int(form.get("ggt_table(1,0)", "-1"))
            if not 0 <= index < len(applications()):
                return self.answer(page('<p id="err_msg">No application selected.</p>'))
            delete_application(index)
            show("delete")
            self.answer(app_list_page(sessions[sid]))
        else:
            self.send_error(404)

    def form(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        kind = self.headers.get("Content-Type", "")
        if kind.startswith("multipart/form-data"):
            message = email.message_from_bytes(b"Content-Type: " + kind.encode() + b"\r\n\r\n" + body)
            return {part.get_param("name", header="Content-Disposition"):
                    part.get_payload(decode=True) if part.get_filename() else part.get_payload(decode=True).decode()
                    for part in message.get_payload()}
        return {k: v[0] for k, v in parse_qs(body.decode(), keep_blank_values=True).items()}

    def redirect(self, location, cookie=None):
        self.send_response(302)
        self.send_header("Location", location)
        if cookie:
            self.send_header("Set-Cookie", cookie)
        self.send_header("Content-Length", "0")
        self.end_headers()

    def answer(self, body, kind="text/html; charset=utf-8", status=200):
        body = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


device.serve(Handler, ("127.0.0.2", 443), cert_file, key_file)
