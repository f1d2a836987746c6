# SMTP submission server for the mail test: aiosmtpd on 127.0.0.1:587 with STARTTLS
# (required) and AUTH for one user, storing each message in a maildir.
# Usage: smtp_server.py MAILDIR USER PASSWORD CERT KEY
import ssl
import sys
import time

from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

maildir, user, password, cert, key = sys.argv[1:6]

context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)
# Mono's TLS client fails the handshake against the stricter defaults.
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT@SECLEVEL=0")


def authenticate(server, session, envelope, mechanism, auth_data):
    ok = auth_data.login.decode() == user and auth_data.password.decode() == password
    return AuthResult(success=ok, handled=False)


controller = Controller(Mailbox(maildir), hostname="127.0.0.1", port=587, tls_context=context,
                        require_starttls=True, authenticator=authenticate, auth_require_tls=True)
controller.start()
print("ready", flush=True)
try:
    while True:
        time.sleep(60)
finally:
    controller.stop()
