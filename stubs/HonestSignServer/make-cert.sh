#!/usr/bin/env bash
# Stands in for the user's qualified signature certificate that HonestSign signs with: makes a self-signed test
# certificate with its private key and puts it in Mono's CurrentUser My store (once). Prints its serial number,
# the value HonestSign's Settings.Certificate names (HonestSignServer --configure-client writes it there).
set -euo pipefail
subject="SimplePacking HonestSign test"
store="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/certs/My"

stored_serial() {
  for f in "$store"/*.cer; do
    [ -e "$f" ] || continue
    if openssl x509 -inform DER -in "$f" -noout -subject | grep -q "CN *= *$subject\$"; then
      openssl x509 -inform DER -in "$f" -noout -serial | cut -d= -f2
      return
    fi
  done
}

if [ -z "$(stored_serial)" ]; then
  dir=$(mktemp -d)
  trap 'rm -rf "$dir"' EXIT
  # The first hex digit is 1-7, so the serial needs no leading zero byte and reads the same everywhere.
  serial="$(( RANDOM % 7 + 1 ))$(openssl rand -hex 9 | cut -c2-)"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$subject" -set_serial "0x$serial" \
    -keyout "$dir/key.pem" -out "$dir/cert.pem" 2>/dev/null
  openssl pkcs12 -export -legacy -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/cert.pfx" -passout pass:test
  certmgr -add -c -p test My "$dir/cert.pfx" >/dev/null
fi
stored_serial
