#!/usr/bin/env bash
# Lays out on this machine what the printer has and this machine lacks (the printer's data folder,
# its native libraries and programs as tiny stand-ins built from stubs/native), and starts the local servers.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p /home/user/apps

# The printer's native libraries and programs that the code opens by absolute path: tiny stand-ins built from
# stubs/native, and the printer's libdl by its old name linked to this machine's libdl.
mkdir -p /system/usr/lib /system/usr/bin /system/etc
gcc -shared -fPIC -O2 -o /system/usr/lib/libwebsupport.so.0.0.0 native/libwebsupport.c
ln -sf libwebsupport.so.0.0.0 /system/usr/lib/libwebsupport.so
gcc -shared -fPIC -O2 -o /system/usr/lib/libimage.so.0.0.0 native/libimage.c
gcc -shared -fPIC -O2 -o /system/usr/lib/libidlprinter.so native/libidlprinter.c
gcc -O2 -o /system/usr/bin/pwauth native/pwauth.c
# the printer's accounts that the program switches between (TimeServer.cs)
printf 'itadmin:pass\nuser:\n' > /system/etc/pwauth.users
# the admin's password as the program reads it: the setting AdminPassword in its settings file
f=/home/user/.sp_settings.xml
[ -s "$f" ] || printf '<?xml version="1.0" encoding="utf-8"?>\n<Settings>\n</Settings>' > "$f"
grep -q '<AdminPassword>' "$f" || sed -i 's|<Settings */>|<Settings></Settings>|; s|</Settings>|  <AdminPassword>pass</AdminPassword>\n</Settings>|' "$f"
# a machine with a real beep keeps it
[ -e /usr/bin/beep ] || gcc -O2 -o /usr/bin/beep native/beep.c
ln -sf "$(readlink -f "$(gcc -print-file-name=libdl.so.2)")" /lib/libdl-2.10.1.so
bash HonestSignServer/make-cert.sh

# The FTP server the printer exchanges projects and logs with: vsftpd on 127.0.0.1, with the account FTP.cs logs in as.
id sp >/dev/null 2>&1 || useradd -m -d /srv/ftp-sp -s /bin/bash sp
echo 'sp:<ftp-password>' | chpasswd
mkdir -p /var/run/vsftpd/empty
# (started unless something already answers on 127.0.0.1:21)
(exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null || vsftpd "$PWD/ftp/vsftpd.conf"
