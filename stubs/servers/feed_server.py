#!/usr/bin/env python3
# Stand-in feed server for the Rss and Atom tests (python3's http.server takes no POST, PUT or
# DELETE): HTTP/1.1 on 127.0.0.1 (port from argv[1]). GET serves the files of the directory in
# argv[2] (*.atom as application/atom+xml, *.opml as text/x-opml, other files as
# application/rss+xml). Any other path is an in-memory store, AtomPub-like: PUT stores the body
# there; POST to a collection path C adds an entry as C/<n>, giving it an id and an edit link, and
# answers 201 with its Location and the entry; GET C lists C's entries as an Atom feed; GET and
# DELETE of a stored path answer it or remove it. What is not there gets 404.
import http.server, os, re, sys, threading

ROOT = sys.argv[2]
ATOM = "application/atom+xml"
store = {}  # path -> (content type, body)
counter = [0]
lock = threading.Lock()

class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *args):
        pass

    def reply(self, code, body=b"", ctype="text/plain", extra=()):
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        for k, v in extra:
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(body)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length", 0)))

    def do_GET(self):
        path = self.path.split("?")[0]
        name = os.path.join(ROOT, os.path.basename(path))
        with lock:
            if path in store:
                return self.reply(200, store[path][1], store[path][0])
            entries = [(p, v) for p, v in sorted(store.items()) if p.rsplit("/", 1)[0] == path.rstrip("/") and v[0] == ATOM]
        if entries:
            feed = '<?xml version="1.0" encoding="utf-8"?>\n<feed xmlns="http://www.w3.org/2005/Atom"><title>%s</title><id>%s</id>' % (path, path)
            for p, v in entries:
                feed += re.sub(r"^<\?xml[^>]*\?>\s*", "", v[1].decode())
            return self.reply(200, (feed + "</feed>").encode(), ATOM)
        if path.count("/") == 1 and os.path.isfile(name):
            with open(name, "rb") as f:
                data = f.read()
            ctype = ATOM if name.endswith(".atom") else "text/x-opml" if name.endswith(".opml") else "application/rss+xml"
            return self.reply(200, data, ctype)
        self.reply(404, b"Not Found")

    def do_PUT(self):
        data, path = self.body(), self.path
        with lock:
            code = 200 if path in store else 201
            store[path] = (self.headers.get("Content-Type", ""), data)
        self.reply(code, data, self.headers.get("Content-Type", "text/plain"))

    def do_POST(self):
        data, path = self.body(), self.path.rstrip("/")
        with lock:
            counter[0] += 1
            where = "%s/%d" % (path, counter[0])
            ctype = self.headers.get("Content-Type", "")
            if ctype == ATOM:
                text = data.decode()
                add = "<id>urn:entry:%d</id><link rel=\"edit\" href=\"%s\"/>" % (counter[0], where)
                text = re.sub(r"<id>.*?</id>", "", text, flags=re.S)
                text = re.sub(r"(<(?:\w+:)?entry\b[^>]*?)(/?)>", lambda m: m.group(1) + ">" + add + ("</entry>" if m.group(2) else ""), text, count=1)
                data = text.encode()
            store[where] = (ctype, data)
        self.reply(201, data, ctype or "text/plain", [("Location", where)])

    def do_DELETE(self):
        with lock:
            found = store.pop(self.path, None)
        self.reply(200 if found else 404, b"" if found else b"Not Found")

http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
