#!/usr/bin/env python3
# Stand-in NNTP server for the Nntp tests, on 127.0.0.1 (port from argv[1]). Why not a package:
# inn2's post-install script fails unless the host has a fully qualified domain name (it pulls in an
# MTA and cron too), and leafnode 1.x has no local groups (a group only exists once fetched from an
# upstream server) and no XPAT. An RFC 977/2980 subset held in memory: AUTHINFO USER/PASS (tester,
# secret), LIST, NEWGROUPS, GROUP, ARTICLE, HEAD, BODY, XOVER, XPAT, POST and QUIT with the RFC's
# reply codes. Groups: local.test (posting allowed, created 1999, article 1 seeded), local.readonly
# (no posting, created 1999) and local.new (created when the server starts).
import datetime, email.utils, fnmatch, socketserver, sys, threading

lock = threading.Lock()
old = datetime.datetime(1999, 1, 1)
groups = {"local.test": ["y", old, {}], "local.readonly": ["n", old, {}],
          "local.new": ["y", datetime.datetime.utcnow(), {}]}
articles = {}  # message id -> (headers [(name, value)], body lines)


def store(head, body):
    mid = dict((n.lower(), v) for n, v in head)["message-id"]
    articles[mid] = (head, body)
    for g in dict((n.lower(), v) for n, v in head)["newsgroups"].split(","):
        g = g.strip()
        if g in groups:
            arts = groups[g][2]
            arts[max(arts, default=0) + 1] = mid


store([("From", "Seed <seed@example.test>"), ("Newsgroups", "local.test"),
       ("Subject", "Seed article"), ("Date", "Mon, 01 Jan 2001 00:00:00 +0000"),
       ("Message-ID", "<seed@example.test>"),
       ("X-Long", "first part\r\n\tsecond part")],
      ["Line one", ".Starts with a dot", "Line three"])


def header(head, name):
    for n, v in head:
        if n.lower() == name.lower():
            return v.replace("\r\n", "")
    return ""


class Session(socketserver.StreamRequestHandler):
    def say(self, text):
        self.wfile.write((text + "\r\n").encode("utf-8"))

    def lines(self, rows):
        for r in rows:
            self.say("." + r if r.startswith(".") else r)
        self.say(".")

    def find(self, arg):
        """(number, message id) of arg (number, <id> or "" current), or an error reply."""
        if arg.startswith("<"):
            return (0, arg) if arg in articles else "430 No such article"
        if self.group is None:
            return "412 No newsgroup selected"
        arts = groups[self.group][2]
        n = self.current if arg == "" else int(arg) if arg.isdigit() else -1
        if arg == "" and n is None:
            return "420 No current article selected"
        if n not in arts:
            return "423 No article with that number"
        self.current = n
        return (n, arts[n])

    def handle(self):
        self.group, self.current, user = None, None, ""
        self.say("200 stand-in news server ready, posting allowed")
        while True:
            line = self.rfile.readline()
            if not line:
                return
            cmd, _, arg = line.decode("utf-8", "replace").rstrip("\r\n").partition(" ")
            cmd, arg = cmd.upper(), arg.strip()
            with lock:
                if cmd == "QUIT":
                    self.say("205 closing connection")
                    return
                elif cmd == "AUTHINFO":
                    kind, _, value = arg.partition(" ")
                    if kind.upper() == "USER":
                        user = value
                        self.say("381 Password required")
                    elif user == "tester" and value == "secret":
                        self.say("281 Authentication accepted")
                    else:
                        self.say("481 Authentication rejected")
                elif cmd in ("LIST", "NEWGROUPS"):
                    since = None
                    if cmd == "NEWGROUPS":
                        try:
                            d = arg.split()
                            since = datetime.datetime.strptime(d[0][-6:] + d[1], "%y%m%d%H%M%S")
                        except (ValueError, IndexError):
                            self.say("501 Syntax: NEWGROUPS yymmdd hhmmss")
                            continue
                        self.say("231 List of new newsgroups follows")
                    else:
                        self.say("215 Newsgroups in form \"group high low flags\"")
                    rows = []
                    for name, (flag, created, arts) in sorted(groups.items()):
                        if since is None or created >= since:
                            rows.append("%s %d %d %s" % (name, max(arts, default=0), min(arts, default=1), flag))
                    self.lines(rows)
                elif cmd == "GROUP":
                    if arg not in groups:
                        self.say("411 No such newsgroup")
                        continue
                    self.group, arts = arg, groups[arg][2]
                    self.current = min(arts) if arts else None
                    self.say("211 %d %d %d %s" % (len(arts), min(arts, default=1), max(arts, default=0), arg))
                elif cmd in ("ARTICLE", "HEAD", "BODY"):
                    found = self.find(arg)
                    if isinstance(found, str):
                        self.say(found)
                        continue
                    n, mid = found
                    head, body = articles[mid]
                    code = {"ARTICLE": 220, "HEAD": 221, "BODY": 222}[cmd]
                    self.say("%d %d %s" % (code, n, mid))
                    rows = []
                    if cmd != "BODY":
                        rows = "\r\n".join("%s: %s" % (h, v) for h, v in head).split("\r\n")
                    if cmd == "ARTICLE":
                        rows.append("")
                    if cmd != "HEAD":
                        rows += body
                    self.lines(rows)
                elif cmd in ("XOVER", "XPAT"):
                    if self.group is None:
                        self.say("412 No newsgroup selected")
                        continue
                    if cmd == "XPAT":
                        parts = arg.split(" ", 2)
                        if len(parts) < 3:
                            self.say("501 Syntax: XPAT header range pattern")
                            continue
                        name, arg, pattern = parts
                    first, _, last = arg.partition("-")
                    arts = groups[self.group][2]
                    lo = int(first) if first.isdigit() else 0
                    hi = int(last) if last.isdigit() else (lo if arg.isdigit() else max(arts, default=0))
                    self.say("224 Overview information follows" if cmd == "XOVER" else "221 Header follows")
                    rows = []
                    for n in sorted(arts):
                        if lo <= n <= hi:
                            head, body = articles[arts[n]]
                            if cmd == "XPAT":
                                value = header(head, name)
                                if fnmatch.fnmatchcase(value, pattern):
                                    rows.append("%d %s" % (n, value))
                                continue
                            size = sum(len(r) + 2 for r in body)
                            rows.append("\t".join([str(n), header(head, "Subject"), header(head, "From"),
                                                   header(head, "Date"), arts[n], header(head, "References"),
                                                   str(size), str(len(body)), "Xref: stand-in %s:%d" % (self.group, n)]))
                    self.lines(rows)
                elif cmd == "POST":
                    self.say("340 Send article to be posted")
                    rows = []
                    while True:
                        row = self.rfile.readline()
                        if not row:
                            return
                        row = row.decode("utf-8", "replace").rstrip("\r\n")
                        if row == ".":
                            break
                        rows.append(row[1:] if row.startswith("..") else row)
                    blank = rows.index("") if "" in rows else len(rows)
                    head = []
                    for r in rows[:blank]:
                        if r[:1] in (" ", "\t") and head:
                            head[-1] = (head[-1][0], head[-1][1] + "\r\n" + r)
                        elif ":" in r:
                            n, _, v = r.partition(":")
                            head.append((n, v.strip()))
                    targets = [g.strip() for g in header(head, "Newsgroups").split(",") if g.strip()]
                    if not header(head, "From") or not header(head, "Subject") or not targets:
                        self.say("441 Required header missing")
                    elif any(g not in groups or groups[g][0] != "y" for g in targets):
                        self.say("441 Posting not allowed to " + ",".join(targets))
                    else:
                        if not header(head, "Message-ID"):
                            head.append(("Message-ID", email.utils.make_msgid(domain="stand-in.test")))
                        if not header(head, "Date"):
                            head.append(("Date", email.utils.formatdate()))
                        store(head, rows[blank + 1:])
                        self.say("240 Article posted")
                else:
                    self.say("500 Command not recognized")


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


Server(("127.0.0.1", int(sys.argv[1])), Session).serve_forever()
