#!/bin/bash
# Builds the program and its tests and runs the tests under Xvfb, with the sample POP3 server
# (Debian's dovecot, stubs/pop3-server.sh) running on 127.0.0.1:1110. Run as root.
here=$(cd "$(dirname "$0")" && pwd)
bash "$here/stubs/pop3-server.sh" start || exit 1
export ALSA_CONFIG_PATH="$here/stubs/asound-null.conf"
xvfb-run -a dotnet test "$here/MailRadar.slnx"
status=$?
bash "$here/stubs/pop3-server.sh" stop
exit $status
