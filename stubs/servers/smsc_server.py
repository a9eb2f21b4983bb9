#!/usr/bin/env python3
# Stand-in SMSC for the Smpp tests (no Debian package is an SMSC): python3 standard library only,
# on 127.0.0.1. argv: SMPP port, CIMD2 port, log file.
# SMPP 3.3/3.4/5.0: bind_transmitter/receiver/transceiver with the test account smppuser/secret
# (a wrong password answers ESME_RINVPASWD, an unknown system_id ESME_RINVSYSID), submit_sm and
# submit_multi (a generated message id; an address that is not all digits is refused with
# ESME_RINVDSTADR, a distribution list name is accepted), query_sm, cancel_sm and replace_sm
# from the kept messages' state (a message with a schedule_delivery_time stays ENROUTE and can be
# cancelled or replaced; one without is DELIVERED at once), enquire_link, unbind, generic_nack for
# an unknown command. A message to 999 on a transceiver bind comes back as deliver_sm
# "echo: <text>"; one to 998 comes back in two parts (sar_* parameters).
# CIMD2: login (01, same account; error 100 when wrong), submit (03, answered with 021 and the
# 060 timestamp as the message id), alive (40) and logout (02).
# Each accepted message is logged as "id|source|dest|data_coding|hex(text)"; a replace as
# "replace|id|hex(text)"; each deliver_sm_resp status as "deliver_resp|source|dest|status".
import socketserver, struct, sys, threading, time

USER, PASSWORD = "smppuser", "secret"
LOG = sys.argv[3]
lock = threading.Lock()
messages = {}
counter = [0]
NAMES = {0x80000000: "generic_nack", 1: "bind_receiver", 2: "bind_transmitter", 3: "query_sm", 4: "submit_sm",
         5: "deliver_sm", 6: "unbind", 7: "replace_sm", 8: "cancel_sm", 9: "bind_transceiver", 0x15: "enquire_link", 0x21: "submit_multi"}


def log(line):
    with lock, open(LOG, "a") as f:
        f.write(line + "\n")


def now():
    return time.strftime("%y%m%d%H%M%S", time.gmtime())


class Reader:
    def __init__(self, data):
        self.d, self.p = data, 0

    def c(self):
        e = self.d.index(b"\0", self.p)
        s, self.p = self.d[self.p:e].decode("latin-1"), e + 1
        return s

    def b(self):
        self.p += 1
        return self.d[self.p - 1]

    def n(self, size):
        self.p += size
        return int.from_bytes(self.d[self.p - size:self.p], "big")

    def raw(self, size):
        self.p += size
        return self.d[self.p - size:self.p]

    def tlvs(self):
        t = {}
        while self.p + 4 <= len(self.d):
            tag, size = self.n(2), self.n(2)
            t[tag] = self.raw(size)
        return t


def cstr(s):
    return s.encode("latin-1") + b"\0"


class Smpp(socketserver.BaseRequestHandler):
    def send(self, cid, status, seq, body=b""):
        with self.wlock:
            self.request.sendall(struct.pack(">IIII", 16 + len(body), cid, status, seq) + body)

    def read(self, n):
        buf = b""
        while len(buf) < n:
            part = self.request.recv(n - len(buf))
            if not part:
                raise EOFError
            buf += part
        return buf

    def handle(self):
        self.wlock, self.bound, self.seq = threading.Lock(), None, 0
        try:
            while True:
                length, cid, status, seq = struct.unpack(">IIII", self.read(16))
                if length < 16 or length > 65536:
                    self.send(0x80000000, 0x02, seq)
                    return
                body = self.read(length - 16)
                if cid & 0x80000000:
                    if cid == 0x80000005:
                        log("deliver_resp|%s|%d" % (self.pending.pop(seq, ""), status))
                    continue
                if not self.command(cid, seq, Reader(body)):
                    return
        except (EOFError, ConnectionError):
            pass

    def command(self, cid, seq, r):
        resp = cid | 0x80000000
        if cid in (1, 2, 9):
            system_id, password = r.c(), r.c()
            r.c()
            version = r.b()
            if self.bound:
                return self.send(resp, 0x05, seq) or True
            if system_id != USER:
                return self.send(resp, 0x0F, seq) or True
            if password != PASSWORD:
                return self.send(resp, 0x0E, seq) or True
            self.bound, self.version, self.pending = cid, version, {}
            tlv = struct.pack(">HHB", 0x0210, 1, 0x34) if version >= 0x34 else b""
            return self.send(resp, 0, seq, cstr("SMSC") + tlv) or True
        if cid == 0x15:
            return self.send(resp, 0, seq) or True
        if cid == 6:
            self.send(resp, 0, seq)
            return False
        if cid not in NAMES or cid == 5:
            return self.send(0x80000000, 0x03, seq) or True
        if not self.bound:
            return self.send(resp, 0x04, seq) or True
        if cid in (4, 0x21):
            return self.submit(cid, seq, r)
        if cid == 3:
            mid = r.c()
            m = messages.get(mid)
            if not m:
                return self.send(resp, 0x67, seq) or True
            return self.send(resp, 0, seq, cstr(mid) + cstr(m["final"]) + bytes([m["state"], 0])) or True
        if cid == 8:
            r.c()
            m = messages.get(r.c())
            if not m or m["state"] != 1:
                return self.send(resp, 0x11, seq) or True
            m["state"], m["final"] = 4, now()
            return self.send(resp, 0, seq) or True
        if cid == 7:
            mid = r.c()
            r.b(), r.b(), r.c(), r.c(), r.c(), r.b(), r.b()
            text = r.raw(r.b())
            m = messages.get(mid)
            if not m or m["state"] != 1:
                return self.send(resp, 0x13, seq) or True
            log("replace|%s|%s" % (mid, text.hex()))
            return self.send(resp, 0, seq) or True
        return self.send(0x80000000, 0x03, seq) or True

    def submit(self, cid, seq, r):
        r.c()
        r.b(), r.b()
        source = r.c()
        dests, failed = [], b""
        if cid == 4:
            r.b(), r.b()
            dests.append(r.c())
        else:
            for _ in range(r.b()):
                if r.b() == 1:
                    r.b(), r.b()
                    a = r.c()
                    if a.isdigit():
                        dests.append(a)
                    else:
                        failed += bytes([0, 0]) + cstr(a) + struct.pack(">I", 0x0B)
                else:
                    dests.append("dl:" + r.c())
        r.b(), r.b(), r.b()
        schedule = r.c()
        r.c(), r.b(), r.b()
        coding = r.b()
        r.b()
        text = r.raw(r.b())
        text = r.tlvs().get(0x0424, text)
        if cid == 4 and not dests[0].isdigit():
            return self.send(cid | 0x80000000, 0x0B, seq) or True
        if not dests:
            return self.send(cid | 0x80000000, 0x45, seq) or True
        with lock:
            counter[0] += 1
            mid = "%08X" % counter[0]
        messages[mid] = {"state": 1 if schedule else 2, "final": "" if schedule else now()}
        log("%s|%s|%s|%d|%s" % (mid, source, ",".join(dests), coding, text.hex()))
        body = cstr(mid)
        if cid == 0x21:
            body += bytes([failed.count(struct.pack(">I", 0x0B))]) + failed
        self.send(cid | 0x80000000, 0, seq, body)
        if self.bound == 9 and dests[0] in ("999", "998"):
            echo = b"echo: " + text
            parts = [echo] if dests[0] == "999" else [echo[:len(echo) // 2], echo[len(echo) // 2:]]
            for i, part in enumerate(parts):
                tlv = b"" if len(parts) == 1 else struct.pack(">HHHHHBHHB", 0x020C, 2, 77, 0x020E, 1, 2, 0x020F, 1, i + 1)
                self.seq += 1
                self.pending[self.seq] = dests[0] + "|" + source
                self.send(5, 0, self.seq, cstr("") + bytes([0, 0]) + cstr(dests[0]) + bytes([0, 0]) + cstr(source)
                          + bytes([0, 0, 0]) + cstr("") + cstr("") + bytes([0, 0, coding, 0, len(part)]) + part + tlv)
        return True


class Cimd(socketserver.BaseRequestHandler):
    def reply(self, op, seq, fields=()):
        text = "\x02%02d:%03d\t" % (op + 50, seq) + "".join("%03d:%s\t" % f for f in fields)
        data = text.encode("latin-1")
        self.request.sendall(data + ("%02x" % (sum(data) & 255)).encode() + b"\x03")

    def handle(self):
        buf, user = b"", None
        while True:
            part = self.request.recv(4096)
            if not part:
                return
            buf += part
            while b"\x03" in buf:
                msg, buf = buf[:buf.index(b"\x03")], buf[buf.index(b"\x03") + 1:]
                msg = msg[msg.find(b"\x02"):]
                body = msg[:msg.rindex(b"\t") + 1]
                tail = msg[len(body):]
                op, seq = int(body[1:3]), int(body[4:7])
                if tail and tail.decode().lower() != "%02x" % (sum(body) & 255):
                    self.reply(49, seq, [(900, 2)])  # 99 Nack
                    continue
                fields = dict((int(f[:3]), f[4:].decode("latin-1")) for f in body[8:].split(b"\t") if f)
                if op == 1:
                    ok = fields.get(10) == USER and fields.get(11) == PASSWORD
                    user = USER if ok else None
                    self.reply(op, seq, [] if ok else [(900, 100)])
                elif op == 40:
                    self.reply(op, seq)
                elif op == 2:
                    self.reply(op, seq)
                    return
                elif not user:
                    self.reply(op, seq, [(900, 1)])
                elif op == 3:
                    with lock:
                        counter[0] += 1
                        scts = now()[:8] + "%04d" % (counter[0] % 10000)
                    data = fields.get(33, "").encode("latin-1") if 33 in fields else bytes.fromhex(fields.get(34, ""))
                    log("%s|%s|%s|%d|%s" % (scts, fields.get(23, ""), fields.get(21, ""), 0 if 33 in fields else 4, data.hex()))
                    self.reply(op, seq, [(21, fields.get(21, "")), (60, scts)])
                else:
                    self.reply(48, seq, [(900, 1)])  # 98 General error


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    smpp = Server(("127.0.0.1", int(sys.argv[1])), Smpp)
    cimd = Server(("127.0.0.1", int(sys.argv[2])), Cimd)
    threading.Thread(target=cimd.serve_forever, daemon=True).start()
    smpp.serve_forever()
