#!/usr/bin/python3
# SMTP server for the mail tests: aiosmtpd (Debian python3-aiosmtpd) on 127.0.0.1:12525 with a
# handler that saves each message as <n>.eml in /tmp/ipworks-smtp (the envelope as X-Env-From /
# X-Env-To lines first) and rejects recipients whose local part is "reject" with 550.
# AUTH PLAIN/LOGIN accepts user "user" with password "secret" (no TLS needed); a failed AUTH gets
# no reply from this aiosmtpd version, so tests use only the right password.
import os, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult

DIR = "/tmp/ipworks-smtp"

class Handler:
    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        if address.split("@")[0] == "reject":
            return "550 5.1.1 No such user"
        envelope.rcpt_tos.append(address)
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        os.makedirs(DIR, exist_ok=True)
        name = os.path.join(DIR, "%d.eml" % time.time_ns())
        with open(name + ".tmp", "wb") as f:
            f.write(("X-Env-From: %s\r\n" % envelope.mail_from).encode())
            for r in envelope.rcpt_tos:
                f.write(("X-Env-To: %s\r\n" % r).encode())
            f.write(envelope.original_content)
        os.rename(name + ".tmp", name)
        return "250 Message accepted"

def auth(server, session, envelope, mechanism, data):
    return AuthResult(success=data.login == b"user" and data.password == b"secret")

c = Controller(Handler(), hostname="127.0.0.1", port=12525, authenticator=auth, auth_require_tls=False)
c.start()
while True:
    time.sleep(3600)
