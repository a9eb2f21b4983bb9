#!/usr/bin/env python3
# Stand-in whois servers (TCP) for the Whois tests; no Debian package serves whois.
# Usage: whois_server.py PORT. Reads one query line, answers from whois_records.txt beside it and
# closes, as whois servers do. On 127.0.0.1:PORT it is the registry: "domain NAME" gets NAME's
# registry record, whose "Registrar WHOIS Server:" line names the registrar, 127.0.0.2; on
# 127.0.0.2:PORT it is that registrar: "NAME" gets its fuller record. A name either one does not
# hold gets 'No match for "NAME".'
import os, socketserver, sys, threading

records, key = {}, None
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'whois_records.txt')) as f:
    for line in f.read().splitlines():
        if line.startswith('[') and line.endswith(']'):
            key = tuple(line[1:-1].lower().split())
            records[key] = []
        elif key:
            records[key].append(line)

class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        q = self.rfile.readline().decode('ascii', 'replace').strip()
        role = 'registry' if self.server.server_address[0] == '127.0.0.1' else 'registrar'
        name = q[7:].strip() if role == 'registry' and q.lower().startswith('domain ') else q
        text = '\r\n'.join(records.get((role, name.lower()), ['No match for "%s".' % name.upper()])).rstrip()
        self.wfile.write((text + '\r\n').encode('ascii'))

class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

port = int(sys.argv[1])
threading.Thread(target=Server(('127.0.0.2', port), Handler).serve_forever, daemon=True).start()
Server(('127.0.0.1', port), Handler).serve_forever()
