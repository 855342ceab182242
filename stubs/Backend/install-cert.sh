#!/usr/bin/env bash
# Makes the backend stand-in's certificate (127.0.0.1 only) and trusts it for Mono. Run as root.
set -euo pipefail
dir=/etc/alrador
crt=/usr/local/share/ca-certificates/alrador-backend.crt
if [ ! -f "$dir/backend.pfx" ] || [ ! -f "$crt" ]; then
    mkdir -p "$dir"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
        -keyout "$dir/backend.key" -out "$dir/backend.crt" \
        -addext "subjectAltName=IP:127.0.0.1" -addext "basicConstraints=critical,CA:FALSE" \
        -addext "extendedKeyUsage=serverAuth" 2>/dev/null
    openssl pkcs12 -export -in "$dir/backend.crt" -inkey "$dir/backend.key" -out "$dir/backend.pfx" \
        -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
    rm "$dir/backend.key"
    chmod 644 "$dir/backend.pfx"
    cp "$dir/backend.crt" "$crt"
    update-ca-certificates >/dev/null 2>&1
fi
cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
