#!/usr/bin/env python3
# Stand-in SNPP server for the Snpp tests (no Debian package serves SNPP): an RFC 1861 level 1/2
# subset on 127.0.0.1 (port from argv[1]). Answers 220 on connect, then PAGE, MESS, DATA, CALL,
# LOGI, SEND, RESE, HELP and QUIT with the RFC's reply codes. A pager id that is not all digits
# gets "550". Each page sent is appended as "pager|caller|message" to the file in argv[2].
import socketserver, sys

LOG = sys.argv[2]

class Session(socketserver.StreamRequestHandler):
    def say(self, text):
        self.wfile.write((text + "\r\n").encode())

    def handle(self):
        pager, caller, mess = "", "", None
        self.say("220 SNPP (V3) Gateway Ready")
        while True:
            line = self.rfile.readline()
            if not line:
                return
            line = line.decode("utf-8", "replace").rstrip("\r\n")
            cmd, _, arg = line.partition(" ")
            cmd = cmd[:4].upper()
            if cmd == "PAGE":
                if arg.isdigit():
                    pager = arg
                    self.say("250 Pager ID Accepted")
                else:
                    self.say("550 Error, Invalid Pager ID")
            elif cmd == "MESS":
                if mess is not None:
                    self.say("503 Error, Message Already Entered")
                else:
                    mess = arg
                    self.say("250 Message OK")
            elif cmd == "DATA":
                self.say("354 Begin Input; End with <CRLF>'.'<CRLF>")
                lines = []
                while True:
                    l = self.rfile.readline()
                    if not l:
                        return
                    l = l.decode("utf-8", "replace").rstrip("\r\n")
                    if l == ".":
                        break
                    lines.append(l)
                mess = "\n".join(lines)
                self.say("250 Message OK")
            elif cmd == "CALL":
                caller = arg
                self.say("250 Caller ID Accepted")
            elif cmd == "LOGI":
                self.say("250 Login Accepted")
            elif cmd == "SEND":
                if not pager or mess is None:
                    self.say("503 Error, Pager ID or Message Incomplete")
                else:
                    with open(LOG, "a") as f:
                        f.write("%s|%s|%s\n" % (pager, caller, mess.replace("\n", "\\n")))
                    pager, mess = "", None
                    self.say("250 Message Sent Successfully")
            elif cmd == "RESE":
                pager, caller, mess = "", "", None
                self.say("250 RESET OK")
            elif cmd == "HELP":
                self.say("214 PAGE <Pager ID>")
                self.say("214 MESS <Alpha or Numeric Message>")
                self.say("214 SEND, RESE, QUIT, HELP")
                self.say("250 End of Help Information")
            elif cmd == "QUIT":
                self.say("221 OK, Goodbye")
                return
            else:
                self.say("500 Command Not Implemented, Try Again")

class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True

Server(("127.0.0.1", int(sys.argv[1])), Session).serve_forever()
