#!/usr/bin/python3
# SMTP server for the mail tests: aiosmtpd (Debian python3-aiosmtpd) on 127.0.0.1:12525 with a
# handler that saves each message as <n>.eml in /tmp/ipworks-smtp (the envelope first, as
# X-Env-Verb (the command that began it: MAIL, SEND, SOML or SAML), X-Env-From and X-Env-To lines)
# and rejects recipients whose local part is "reject" with 550.
# AUTH PLAIN/LOGIN accepts user "user" with password "secret" (no TLS needed); others get 535.
# VRFY knows user@example.test (250 with the address), others get 550; EXPN of list@example.test
# answers its members one per 250 line, others get 550. aiosmtpd has no EXPN, SEND, SOML or SAML,
# so a subclass of its SMTP class adds them; SEND/SOML/SAML run as MAIL FROM.
import os, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import SMTP, AuthResult

DIR = "/tmp/ipworks-smtp"
USERS = {"user@example.test": "Mail User <user@example.test>"}
LISTS = {"list@example.test": ["Ann <ann@example.test>", "Bob <bob@example.test>"]}

class Handler:
    async def handle_VRFY(self, server, session, envelope, address):
        return "250 " + USERS[address] if address in USERS else "550 5.1.1 No such user"

    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        if address.split("@")[0] == "reject":
            return "550 5.1.1 No such user"
        envelope.rcpt_tos.append(address)
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        os.makedirs(DIR, exist_ok=True)
        name = os.path.join(DIR, "%d.eml" % time.time_ns())
        with open(name + ".tmp", "wb") as f:
            f.write(("X-Env-Verb: %s\r\n" % getattr(envelope, "verb", "MAIL")).encode())
            f.write(("X-Env-From: %s\r\n" % envelope.mail_from).encode())
            for r in envelope.rcpt_tos:
                f.write(("X-Env-To: %s\r\n" % r).encode())
            f.write(envelope.original_content)
        os.rename(name + ".tmp", name)
        return "250 Message accepted"

class Server(SMTP):
    async def smtp_EXPN(self, arg):
        address, _ = self._getaddr(arg or "")
        members = LISTS.get(address)
        if not members:
            return await self.push("550 5.1.1 No such list")
        await self.push("\r\n".join("250%s%s" % ("-" if i < len(members) - 1 else " ", m) for i, m in enumerate(members)))

    async def mail_as(self, verb, arg):
        await self.smtp_MAIL(arg)
        if self.envelope.mail_from:
            self.envelope.verb = verb

    async def smtp_SEND(self, arg):
        await self.mail_as("SEND", arg)

    async def smtp_SOML(self, arg):
        await self.mail_as("SOML", arg)

    async def smtp_SAML(self, arg):
        await self.mail_as("SAML", arg)

class Control(Controller):
    def factory(self):
        return Server(self.handler, **self.SMTP_kwargs)

# handled=False lets aiosmtpd answer a failed login with 535 (the default handled=True sends nothing).
def auth(server, session, envelope, mechanism, data):
    return AuthResult(success=data.login == b"user" and data.password == b"secret", handled=False)

c = Control(Handler(), hostname="127.0.0.1", port=12525, authenticator=auth, auth_require_tls=False)
c.start()
while True:
    time.sleep(3600)
