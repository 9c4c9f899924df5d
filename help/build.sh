#!/bin/sh
# Rebuilds MailRadar.chm from MailRadar.hhp and MailRadar.html (needs chmcmd, Debian package fp-utils-3.2.2).
cd "$(dirname "$0")" && chmcmd MailRadar.hhp
