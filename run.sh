#!/bin/bash
# Starts the program: the licence stand-in, the sound and help settings, then the program under Mono
# (under xvfb-run when no DISPLAY is set). Builds it first when it has not been built.
here=$(cd "$(dirname "$0")" && pwd)
exe="$here/src/bin/Debug/MailRadar.exe"
[ -f "$exe" ] || dotnet build "$here/src/MailRadar.csproj" -v q >/dev/null || exit 1
python3 "$here/stubs/licence_server.py" 8731 &
licence=$!
trap 'kill $licence 2>/dev/null' EXIT
export http_proxy=http://127.0.0.1:8731
export ALSA_CONFIG_PATH="$here/stubs/asound-null.conf"
export MONO_HELP_VIEWER=xchm
if [ -z "$DISPLAY" ]; then
	xvfb-run -a mono "$exe" "$@"
else
	mono "$exe" "$@"
fi
