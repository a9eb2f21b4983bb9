#!/usr/bin/env python3
# Stand-in whois server (TCP) for the Whois tests; no Debian package serves whois.
# Usage: whois_server.py PORT. Listens on 127.0.0.1, reads one query line and answers with a
# canned record, then closes, as whois servers do:
#   "domain NAME"  -> a registry answer whose "Whois Server:" line refers to 127.0.0.1
#                     (none when NAME ends in .noref)
#   "NAME"         -> the registrar record of NAME
import socketserver, sys

class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        q = self.rfile.readline().decode('ascii', 'replace').strip()
        if q.lower().startswith('domain '):
            d = q[7:].strip().upper()
            lines = ['', '   Domain Name: ' + d, '   Registrar: Example Registrar, Inc.',
                     '   Whois Server: 127.0.0.1', '   Name Server: NS1.' + d, '',
                     '>>> Last update of whois database <<<']
            if d.endswith('.NOREF'):
                del lines[3]
        else:
            lines = ['Domain Name: ' + q, 'Registrant Name: Test Owner',
                     'Registrant Email: owner@' + q, 'Creation Date: 2001-02-03']
        self.wfile.write(('\r\n'.join(lines) + '\r\n').encode('ascii'))

class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

Server(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
