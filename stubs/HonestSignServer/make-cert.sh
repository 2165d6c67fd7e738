#!/usr/bin/env bash
# Stands in for the user's qualified signature certificate that HonestSign signs with: makes a self-signed test
# certificate with its private key and puts it in Mono's CurrentUser My store (once). Prints its serial number,
# the value HonestSign's Settings.Certificate names (HonestSignServer --configure-client writes it there).
set -euo pipefail
subject="SimplePacking HonestSign test"
store="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs/My"

stored_file() {
  for f in "$store"/*.cer; do
    [ -e "$f" ] || continue
    if openssl x509 -inform DER -in "$f" -noout -subject | grep -q "CN *= *$subject\$"; then
      echo "$f"
      return
    fi
  done
}

stored_serial() {
  local f
  f=$(stored_file)
  [ -z "$f" ] || openssl x509 -inform DER -in "$f" -noout -serial | cut -d= -f2
}

# Mono's X509Store does not give some imported keys (about 1 in 30) back with their certificate; such a certificate
# is made again.
has_key() {
  csharp -e 'var s = new System.Security.Cryptography.X509Certificates.X509Store("My"); s.Open(0);
    foreach (var c in s.Certificates) if (c.Subject == "CN='"$subject"'") print(c.HasPrivateKey);' 2>/dev/null
}

for _ in 1 2 3 4 5; do
  f=$(stored_file)
  [ -n "$f" ] && [ "$(has_key)" = True ] && break
  [ -z "$f" ] || rm -f "$f"
  dir=$(mktemp -d)
  # The first hex digit is 1-7, so the serial needs no leading zero byte and reads the same everywhere.
  serial="$(( RANDOM % 7 + 1 ))$(openssl rand -hex 9 | cut -c2-)"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$subject" -set_serial "0x$serial" \
    -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
  openssl pkcs12 -export -legacy -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/cert.pfx" -passout pass:test
  certmgr -add -c -p test My "$dir/cert.pfx" >/dev/null
  rm -rf "$dir"
done
stored_serial
