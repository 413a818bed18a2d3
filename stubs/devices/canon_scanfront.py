#!/usr/bin/env python3
"""Stand-in for a network scanner's web API (the ScanFront kind, vendor 3), on 127.0.0.1 only.

Usage: canon_scanfront.py PORT PASSWORD

Answers GET /connect (a tempid, then a connection id for pwid = MD5(MD5(password) + tempid), upper-case
hex), /disconnect, /v2/jsonp/setbaseinfo and /v2/jsonp/rebootdevice with JSON {"Result": n}. Keeps its
settings; prints "listening" once it listens and then its state as one JSON line after every change.
"""
import hashlib
import json
import sys
import uuid
from urllib.parse import parse_qs, urlsplit
import device

SUCCESS, ILLEGAL_ACCESS, INVALID_CONNECTION_ID, INVALID_API = 0, 1, 2, 8

port, password = int(sys.argv[1]), sys.argv[2]
state = {"settings": {"externalserver": "0", "serverurl": ""}, "reboots": 0}
tempids, connections = set(), set()


def md5(text):
    return hashlib.md5(text.encode("utf-8")).hexdigest().upper()


def show():
    print(json.dumps(state, sort_keys=True), flush=True)


class Handler(device.Handler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        self.answer(200, self.handle_api(url.path.strip("/"), query))

    def handle_api(self, api, query):
        if api == "connect":
            if "pwid" not in query:
                tempid = uuid.uuid4().hex
                tempids.add(tempid)
                return {"Result": SUCCESS, "tempid": tempid}
            for tempid in tempids:
                if query["pwid"].upper() == md5(md5(password) + tempid):
                    tempids.discard(tempid)
                    connection = uuid.uuid4().hex
                    connections.add(connection)
                    return {"Result": SUCCESS, "connectionId": connection}
            return {"Result": ILLEGAL_ACCESS}
        connection = query.pop("connectionid", None)
        query.pop("callback", None)
        if connection not in connections:
            return {"Result": INVALID_CONNECTION_ID}
        if api == "disconnect":
            connections.discard(connection)
        elif api == "v2/jsonp/setbaseinfo":
            state["settings"].update(query)
            show()
        elif api == "v2/jsonp/rebootdevice":
            connections.clear()
            state["reboots"] += 1
            show()
        else:
            return {"Result": INVALID_API}
        return {"Result": SUCCESS}


device.serve(Handler, ("127.0.0.1", port))
