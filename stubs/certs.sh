#!/bin/sh
# Certificates for the FTPS stand-in (stubs/ftpserver.py), made once in the folder DIR:
# server.pem, signed by a throwaway CA that Mono is told to trust (cert-sync --user), and
# untrusted.pem, self-signed. Mono matches an IP host against a DNS entry, so both name
# 127.0.0.1 as subjectAltName DNS. Each CA gets its own name, so that an older one with the same
# name in the store is not taken for it.
# usage: sh stubs/certs.sh DIR
set -e
mkdir -p "$1"
cd "$1"
[ -f server.pem ] && exit 0
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=ftps-stand-in-ca $(date +%s%N)" -keyout ca.key -out ca.pem
openssl req -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -keyout server.key -out server.csr
echo "subjectAltName=DNS:127.0.0.1" > san.ext
openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 3650 -extfile san.ext -out server.crt
cat server.key server.crt > server.pem
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 -addext subjectAltName=DNS:127.0.0.1 -keyout untrusted.key -out untrusted.crt
cat untrusted.key untrusted.crt > untrusted.pem
cert-sync --user ca.pem
