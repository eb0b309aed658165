#!/usr/bin/python3
"""Stand-in for the robot controller's FTP(S) server: Debian's pyftpdlib on 127.0.0.1.

usage: /usr/bin/python3 stubs/ftpserver.py PORT ROOT USER PASSWORD [CERTFILE [TLSv1]]
PORT 0 takes a free port and prints it once the server listens.
A CERTFILE (key and certificate in one PEM, as stubs/certs.sh makes them) turns on explicit FTPS;
TLSv1 makes it an old controller that speaks TLS 1.0 alone.
"""
import sys

from OpenSSL import SSL

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler, TLS_FTPHandler
from pyftpdlib.servers import FTPServer

port, root, user, password = sys.argv[1:5]
handler = FTPHandler
if len(sys.argv) > 5:
    handler = TLS_FTPHandler
    handler.certfile = sys.argv[5]
    handler.tls_control_required = handler.tls_data_required = True
    if sys.argv[6:] == ["TLSv1"]:
        context = handler.get_ssl_context()
        context.set_cipher_list(b"DEFAULT@SECLEVEL=0")
        context.set_min_proto_version(SSL.TLS1_VERSION)
        context.set_max_proto_version(SSL.TLS1_VERSION)
handler.authorizer = DummyAuthorizer()
handler.authorizer.add_user(user, password, root, perm="elradfmwMT")
server = FTPServer(("127.0.0.1", int(port)), handler)
print(server.address[1], flush=True)
server.serve_forever()
