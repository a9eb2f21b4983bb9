#!/usr/bin/env python3
"""Stand-in HTTP server for the Soap, Webform and Webupload tests (python3 standard library only).

Usage: http_server.py PORT   (listens on 127.0.0.1)
  GET/POST /echo      answers "METHOD path", then one "name=value" line per form field it parsed
                      (query string, urlencoded or multipart body) and "file name filename size
                      content" for each uploaded file
  POST /soap          SOAP 1.1, parsed as XML: method Add in urn:calc returns Result = a + b;
                      a body that is not XML, a method in another namespace or any other method
                      is a Client fault
  GET/POST /redirect  302 to /echo;  /redirect307 is a 307 to /soap
  /auth/...           401 with a Basic challenge unless the user is user:secret, then as the
                      rest of the path says (/auth/soap is /soap; anything else echoes)
  /digest/...         the same with an MD5 Digest challenge (qop=auth): the response hash is
                      checked against user:secret and a nonce this server issued
  /cookie             sets two cookies (/echo shows a Cookie header sent as "cookie=...")
  anything else       404
"""
import re
import sys
import base64
import hashlib
import os
import urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from email.parser import BytesParser
from email.policy import HTTP

NONCES = set()


def md5(text):
    return hashlib.md5(text.encode("utf-8")).hexdigest()


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *args):
        pass

    def reply(self, code, body, ctype="text/plain", headers=()):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        for k, v in headers:
            self.send_header(k, v)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)

    def body(self):
        n = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(n) if n else b""

    def fields(self, data):
        url = urllib.parse.urlsplit(self.path)
        out = [(k, v) for k, v in urllib.parse.parse_qsl(url.query, keep_blank_values=True)]
        files = []
        ctype = self.headers.get("Content-Type") or ""
        if ctype.startswith("application/x-www-form-urlencoded"):
            out += urllib.parse.parse_qsl(data.decode("utf-8"), keep_blank_values=True)
        elif ctype.startswith("multipart/form-data"):
            msg = BytesParser(policy=HTTP).parsebytes(b"Content-Type: " + ctype.encode() + b"\r\n\r\n" + data)
            for part in msg.iter_parts():
                name = part.get_param("name", header="content-disposition")
                filename = part.get_filename()
                content = part.get_payload(decode=True) or b""
                if filename is None:
                    out.append((name, content.decode("utf-8")))
                else:
                    files.append((name, filename, content))
        return out, files

    def echo(self, data):
        out, files = self.fields(data)
        lines = ["%s %s" % (self.command, urllib.parse.urlsplit(self.path).path)]
        lines += ["%s=%s" % kv for kv in out]
        lines += ["file %s %s %d %s" % (n, f, len(c), c.decode("utf-8", "replace")) for n, f, c in files]
        if self.headers.get("Cookie"):
            lines.append("cookie=" + self.headers["Cookie"])
        self.reply(200, "\n".join(lines) + "\n")

    def soap(self, data):
        env = "http://schemas.xmlsoap.org/soap/envelope/"
        try:
            body = ET.fromstring(data).find("{%s}Body" % env)
        except ET.ParseError as e:
            return self.fault("Client", "Not XML: %s" % e, env)
        call = body[0] if body is not None and len(body) else None
        if call is None or not call.tag.startswith("{urn:calc}"):
            return self.fault("Client", "No method in urn:calc", env)
        method = call.tag[len("{urn:calc}"):]
        if method == "Add":
            args = {c.tag.split("}")[-1]: c.text or "" for c in call}
            try:
                result = int(args.get("a", "")) + int(args.get("b", ""))
            except ValueError:
                return self.fault("Client", "a and b must be integers", env)
            body = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>'
                    '<m:AddResponse xmlns:m="urn:calc"><Result>%d</Result><Echo>%s</Echo></m:AddResponse>'
                    '</soap:Body></soap:Envelope>' % (env, result, self.headers.get("SOAPAction", "")))
            return self.reply(200, body, "text/xml; charset=utf-8")
        self.fault("Client", "Unknown method %s" % method, env)

    def fault(self, code, text, env):
        body = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body><soap:Fault>'
                '<faultcode>soap:%s</faultcode><faultstring>%s</faultstring><faultactor>urn:calc</faultactor>'
                '</soap:Fault></soap:Body></soap:Envelope>' % (env, code, text))
        self.reply(500, body, "text/xml; charset=utf-8")

    def digest_ok(self):
        auth = self.headers.get("Authorization") or ""
        if not auth.startswith("Digest "):
            return False
        p = {k: a or b for k, a, b in re.findall(r'(\w+)=(?:"([^"]*)"|([^,\s]*))', auth[7:])}
        if p.get("nonce") not in NONCES or p.get("uri") != self.path or p.get("qop") != "auth":
            return False
        ha1 = md5("user:test:secret")
        ha2 = md5("%s:%s" % (self.command, p["uri"]))
        return p.get("username") == "user" and p.get("response") == md5(
            ":".join([ha1, p["nonce"], p.get("nc", ""), p.get("cnonce", ""), "auth", ha2]))

    def handle_any(self):
        data = self.body()
        path = urllib.parse.urlsplit(self.path).path
        if path == "/echo":
            return self.echo(data)
        if path == "/soap":
            return self.soap(data)
        if path == "/redirect":
            return self.reply(302, "moved", headers=[("Location", "/echo")])
        if path == "/redirect307":
            return self.reply(307, "moved", headers=[("Location", "/soap")])
        if path.startswith("/auth/"):
            if self.headers.get("Authorization") != "Basic " + base64.b64encode(b"user:secret").decode():
                return self.reply(401, "denied", headers=[("WWW-Authenticate", 'Basic realm="test"')])
            return self.soap(data) if path == "/auth/soap" else self.echo(data)
        if path.startswith("/digest/"):
            if not self.digest_ok():
                nonce = os.urandom(16).hex()
                NONCES.add(nonce)
                return self.reply(401, "denied", headers=[("WWW-Authenticate",
                                  'Digest realm="test", qop="auth", algorithm=MD5, nonce="%s", opaque="x1"' % nonce)])
            return self.soap(data) if path == "/digest/soap" else self.echo(data)
        if path == "/cookie":
            self.send_response(200)
            self.send_header("Set-Cookie", "session=abc123; Path=/; Domain=127.0.0.1")
            self.send_header("Set-Cookie", "theme=dark; Expires=Wed, 01 Jan 2031 00:00:00 GMT; Secure")
            body = b"cookies set\n"
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            return self.wfile.write(body)
        self.reply(404, "not found")

    do_GET = do_POST = do_PUT = do_HEAD = handle_any


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
