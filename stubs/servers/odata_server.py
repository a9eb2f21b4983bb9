#!/usr/bin/env python3
# Stand-in OData service (v2, Atom/XML) for the Odata tests; no Debian package serves OData.
# python3 standard library only; HTTP/1.1 on 127.0.0.1 (port argv[1], data file argv[2]).
# The first path segment names a service: each one gets its own in-memory copy of the data file's
# entity sets on first use, so tests do not see each other's changes. Below it:
#   $metadata            the schema (EDMX: entity types, complex types, associations, sets)
#   Set                  a feed; $filter ("P op v [and ...]", op eq ne gt ge lt le), $orderby
#                        ("P [desc]"), $skip, $top, $select, and pagesize=N with a next link
#                        carrying $skiptoken (the last key sent)
#   Set(k)               an entry; Set(k)/Nav follows a navigation; Set(k)/Prop a property
#   POST Set, PUT/MERGE Set(k) (If-Match checked against the ETag), PUT Set(k)/Prop, DELETE Set(k)
#   Broken               a 200 answer that is not well-formed; Fail a 500 with an error document
# What is not there gets 404 with an error document.
import copy, http.server, json, re, sys, threading, urllib.parse
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape, quoteattr

ATOM = "http://www.w3.org/2005/Atom"
D = "http://schemas.microsoft.com/ado/2007/08/dataservices"
M = D + "/metadata"
DATA = json.load(open(sys.argv[2]))
NS = DATA["namespace"]
services = {}
lock = threading.Lock()


class Err(Exception):
    def __init__(self, code, text):
        self.code, self.text = code, text


def metadata():
    x = ['<?xml version="1.0" encoding="utf-8"?><edmx:Edmx Version="1.0" xmlns:edmx="http://schemas.microsoft.com/ado/2007/06/edmx">'
         '<edmx:DataServices xmlns:m="%s" m:DataServiceVersion="2.0"><Schema Namespace="%s" xmlns="http://schemas.microsoft.com/ado/2008/09/edm">' % (M, NS)]
    for name, t in DATA["types"].items():
        x.append('<EntityType Name="%s"><Key><PropertyRef Name="%s"/></Key>' % (name, t["key"]))
        for p, typ, nullable in t["properties"]:
            x.append('<Property Name="%s" Type="%s" Nullable="%s"/>' % (p, typ, str(nullable).lower()))
        for n, nav in t["navigation"].items():
            x.append('<NavigationProperty Name="%s" Relationship="%s.%s" FromRole="%s" ToRole="%s"/>' % (n, NS, nav["rel"], nav["from"], nav["to"]))
        x.append('</EntityType>')
    for name, props in DATA["complexTypes"].items():
        x.append('<ComplexType Name="%s">%s</ComplexType>' % (name, "".join('<Property Name="%s" Type="%s"/>' % tuple(p) for p in props)))
    for name, ends in DATA["associations"].items():
        x.append('<Association Name="%s">' % name)
        for role, typ, mult, delete in ends:
            x.append('<End Role="%s" Type="%s.%s" Multiplicity="%s">%s</End>' % (role, NS, typ, mult, '<OnDelete Action="%s"/>' % delete if delete else ""))
        x.append('</Association>')
    x.append('<EntityContainer Name="Service" m:IsDefaultEntityContainer="true">')
    for s, t in DATA["sets"].items():
        x.append('<EntitySet Name="%s" EntityType="%s.%s"/>' % (s, NS, t))
    x.append('</EntityContainer></Schema></edmx:DataServices></edmx:Edmx>')
    return "".join(x)


def props_xml(typ, e, select):
    out = []
    for p, ptyp, _ in DATA["types"][typ]["properties"]:
        if select and p not in select:
            continue
        v = e.get(p)
        if v is None:
            out.append('<d:%s m:null="true"/>' % p)
        elif isinstance(v, dict):
            out.append('<d:%s m:type="%s">%s</d:%s>' % (p, ptyp, "".join('<d:%s>%s</d:%s>' % (k, escape(x), k) for k, x in v.items()), p))
        else:
            out.append('<d:%s m:type="%s">%s</d:%s>' % (p, ptyp, escape(v), p))
    return "".join(out)


def entry_xml(base, sname, e, select=None, root=False):
    typ = DATA["sets"][sname]
    t = DATA["types"][typ]
    path = "%s(%s)" % (sname, e[t["key"]])
    x = ['<entry m:etag=%s' % quoteattr(etag(e))]
    if root:
        x.append(' xml:base="%s" xmlns="%s" xmlns:d="%s" xmlns:m="%s"' % (base, ATOM, D, M))
    x.append('><id>%s%s</id><title type="text">%s</title><updated>2024-01-01T00:00:00Z</updated><author><name/></author>' % (base, path, escape(e.get("Name") or "")))
    x.append('<link rel="edit" title="%s" href="%s"/>' % (typ, path))
    for n, nav in t["navigation"].items():
        x.append('<link rel="%s/related/%s" type="application/atom+xml;type=%s" title="%s" href="%s/%s"/>' % (D, n, "feed" if nav["many"] else "entry", n, path, n))
    x.append('<category term="%s.%s" scheme="%s/scheme"/>' % (NS, typ, D))
    x.append('<content type="application/xml"><m:properties>%s</m:properties></content></entry>' % props_xml(typ, e, select))
    return "".join(x)


def etag(e):
    return 'W/"%d"' % e["_v"]


def literal(v):
    v = v.strip()
    return v[1:-1].replace("''", "'") if v.startswith("'") else v


def compare(a, op, b):
    if a is None or b == "null":
        a, b = (a is None), (b == "null")
    else:
        try:
            a, b = float(a), float(b)
        except ValueError:
            pass
    return {"eq": a == b, "ne": a != b, "gt": a > b, "ge": a >= b, "lt": a < b, "le": a <= b}[op]


def apply_query(rows, q, key):
    if "$filter" in q:
        for cond in re.split(r"\s+and\s+", q["$filter"]):
            m = re.match(r"\s*(\w+)\s+(eq|ne|gt|ge|lt|le)\s+(.+)$", cond)
            if not m:
                raise Err(400, "Syntax error in $filter: " + cond)
            rows = [r for r in rows if compare(r.get(m.group(1)), m.group(2), literal(m.group(3)))]
    if "$orderby" in q:
        for part in reversed(q["$orderby"].split(",")):
            f = part.split()
            num = all(re.match(r"^-?[\d.]+$", r.get(f[0]) or "0") for r in rows)
            rows = sorted(rows, key=lambda r: (float(r.get(f[0]) or 0) if num else (r.get(f[0]) or "")), reverse=len(f) > 1 and f[1] == "desc")
    if "$skiptoken" in q:
        rows = [r for r in rows if float(r[key]) > float(q["$skiptoken"])]
    rows = rows[int(q.get("$skip", 0)):]
    if "$top" in q:
        rows = rows[:int(q["$top"])]
    return rows


def parse_entry(body, typ):
    try:
        root = ET.fromstring(body)
    except ET.ParseError as e:
        raise Err(400, "Bad entry: %s" % e)
    props = root.find("{%s}content/{%s}properties" % (ATOM, M))
    if props is None:
        props = root.find("{%s}properties" % M)
    if props is None:
        props = root if root.tag == "{%s}properties" % M else None
    values = {}
    for el in (props if props is not None else []):
        name = el.tag.split("}")[-1]
        if el.get("{%s}null" % M) == "true":
            values[name] = None
        elif len(el):
            values[name] = {c.tag.split("}")[-1]: c.text or "" for c in el}
        else:
            values[name] = el.text or ""
    known = [p[0] for p in DATA["types"][typ]["properties"]]
    return {k: v for k, v in values.items() if k in known}


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *args):
        pass

    def reply(self, code, body="", ctype="application/atom+xml;charset=utf-8", extra=()):
        data = body.encode("utf-8")
        self.send_response(code)
        if code != 204:
            self.send_header("Content-Type", ctype)
            self.send_header("Content-Length", str(len(data)))
        self.send_header("DataServiceVersion", "2.0")
        for k, v in extra:
            self.send_header(k, v)
        self.end_headers()
        if code != 204:
            self.wfile.write(data)

    def error(self, code, text):
        self.reply(code, '<?xml version="1.0" encoding="utf-8"?><m:error xmlns:m="%s"><m:code>%s</m:code><m:message xml:lang="en-US">%s</m:message></m:error>'
                   % (M, code, escape(text)), "application/xml")

    def handle_any(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        method = self.headers.get("X-HTTP-Method") or self.command
        url = urllib.parse.urlsplit(self.path)
        q = dict(urllib.parse.parse_qsl(url.query))
        parts = urllib.parse.unquote(url.path).split("/", 2)
        if len(parts) < 3:
            raise Err(404, "No service.")
        with lock:
            if parts[1] not in services:
                services[parts[1]] = {s: [dict(r, _v=1) for r in copy.deepcopy(rows)] for s, rows in DATA["data"].items()}
            svc = services[parts[1]]
            self.serve(method, svc, "http://%s/%s/" % (self.headers.get("Host"), parts[1]), parts[2], q, body)

    def serve(self, method, svc, base, path, q, body):
        if path == "$metadata":
            return self.reply(200, metadata(), "application/xml")
        if path == "Broken":
            return self.reply(200, '<feed xmlns="%s"><entry><title>Bread</feed>' % ATOM)
        if path == "Fail":
            return self.error(500, "The service failed.")
        m = re.match(r"^(\w+)(?:\((?:'([^']*)'|([^)]*))\))?(?:/(\w+))?$", path)
        if not m or m.group(1) not in DATA["sets"]:
            raise Err(404, "Resource not found for the segment '%s'." % path)
        sname, key, sub = m.group(1), m.group(2) or m.group(3), m.group(4)
        typ = DATA["sets"][sname]
        t = DATA["types"][typ]
        rows = svc[sname]
        select = q["$select"].split(",") if "$select" in q else None
        if key is None:
            if method == "POST":
                values = parse_entry(body, typ)
                e = dict({p[0]: None for p in t["properties"]}, **values)
                if e.get(t["key"]) in (None, "") or any(r[t["key"]] == e[t["key"]] for r in rows):
                    e[t["key"]] = str(max([int(r[t["key"]]) for r in rows] + [0]) + 1)
                e["_v"] = 1
                rows.append(e)
                loc = "%s%s(%s)" % (base, sname, e[t["key"]])
                return self.reply(201, '<?xml version="1.0" encoding="utf-8"?>' + entry_xml(base, sname, e, root=True), extra=(("Location", loc), ("ETag", etag(e))))
            if method != "GET":
                raise Err(405, "Method not allowed on an entity set.")
            return self.feed(base, sname, rows, q, select)
        e = next((r for r in rows if r[t["key"]] == key), None)
        if e is None:
            raise Err(404, "Resource not found for the segment '%s(%s)'." % (sname, key))
        if sub in t["navigation"]:
            nav = t["navigation"][sub]
            other = DATA["types"][DATA["sets"][nav["set"]]]
            if nav["many"]:
                return self.feed(base, nav["set"], [r for r in svc[nav["set"]] if r.get(nav["fk"]) == key], q, select)
            target = next((r for r in svc[nav["set"]] if r[other["key"]] == e.get(nav["fk"])), None)
            if target is None:
                raise Err(404, "No related entry for '%s'." % path)
            return self.entry(base, nav["set"], target, select)
        if sub is not None:
            if sub not in e:
                raise Err(404, "Resource not found for the segment '%s'." % sub)
            if method == "PUT":
                self.check(e)
                try:
                    el = ET.fromstring(body)
                except ET.ParseError as x:
                    raise Err(400, "Bad property: %s" % x)
                e[sub] = None if el.get("{%s}null" % M) == "true" else (el.text or "")
                e["_v"] += 1
                return self.reply(204, extra=(("ETag", etag(e)),))
            v = e[sub]
            return self.reply(200, '<?xml version="1.0" encoding="utf-8"?><d:%s xmlns:d="%s" xmlns:m="%s"%s>%s</d:%s>'
                              % (sub, D, M, ' m:null="true"' if v is None else "", escape(v or ""), sub), "application/xml")
        if method == "GET":
            return self.entry(base, sname, e, select)
        if method in ("PUT", "MERGE"):
            self.check(e)
            values = parse_entry(body, typ)
            values[t["key"]] = key
            if method == "PUT":
                e.update({p[0]: None for p in t["properties"]})
            e.update(values)
            e["_v"] += 1
            return self.reply(204, extra=(("ETag", etag(e)),))
        if method == "DELETE":
            self.check(e)
            rows.remove(e)
            return self.reply(204)
        raise Err(405, "Method not allowed on an entry.")

    def check(self, e):
        match = self.headers.get("If-Match")
        if match and match != "*" and match != etag(e):
            raise Err(412, "The etag value in the request header does not match the current etag value of the object.")

    def entry(self, base, sname, e, select):
        self.reply(200, '<?xml version="1.0" encoding="utf-8"?>' + entry_xml(base, sname, e, select, True), extra=(("ETag", etag(e)),))

    def feed(self, base, sname, rows, q, select):
        key = DATA["types"][DATA["sets"][sname]]["key"]
        rows = apply_query(rows, q, key)
        more = False
        if "pagesize" in q and len(rows) > int(q["pagesize"]):
            rows, more = rows[:int(q["pagesize"])], True
        x = ['<?xml version="1.0" encoding="utf-8"?><feed xml:base="%s" xmlns="%s" xmlns:d="%s" xmlns:m="%s">' % (base, ATOM, D, M)]
        x.append('<id>%s%s</id><title type="text">%s</title><updated>2024-01-01T00:00:00Z</updated><link rel="self" title="%s" href="%s"/>' % (base, sname, sname, sname, sname))
        x.extend(entry_xml(base, sname, e, select) for e in rows)
        if more:
            x.append('<link rel="next" href="%s%s?pagesize=%s&amp;$skiptoken=%s"/>' % (base, sname, q["pagesize"], rows[-1][key]))
        x.append('</feed>')
        self.reply(200, "".join(x))

    def run(self):
        try:
            self.handle_any()
        except Err as e:
            self.error(e.code, e.text)
        except Exception as e:
            self.error(500, repr(e))

    do_GET = do_POST = do_PUT = do_MERGE = do_DELETE = run


http.server.ThreadingHTTPServer.daemon_threads = True
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
