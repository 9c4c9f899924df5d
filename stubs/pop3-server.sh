#!/bin/bash
# Starts Debian's dovecot-pop3d (the real POP3 server, not a stand-in) on 127.0.0.1 for the
# program, with a user "sample" (password "sample") whose mailbox holds the messages in
# stubs/sample-mail/. Run as root.
# Usage: pop3-server.sh start|stop|fill
#   start  writes the config, fills the mailbox and starts dovecot (restarts it if running)
#   stop   stops dovecot
#   fill   empties the mailbox and fills it again with the sample messages
# POP3_PORT (default 1110) and POP3_DIR (default /tmp/mailradar-pop3) override the port and the
# folder that holds config, state, log and mail.
set -e

PORT="${POP3_PORT:-1110}"
DIR="${POP3_DIR:-/tmp/mailradar-pop3}"
MAIL_SRC="$(cd "$(dirname "$0")" && pwd)/sample-mail"
CONF="$DIR/dovecot.conf"
MAILDIR="$DIR/mail/sample/Maildir"

write_config()
{
	mkdir -p "$DIR/run" "$DIR/state" "$DIR/mail"
	echo 'sample:{PLAIN}sample' > "$DIR/passwd"
	cat > "$CONF" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $DIR/run
state_dir = $DIR/state
log_path = $DIR/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
default_login_user = dovenull
default_internal_user = dovecot
first_valid_uid = 1
first_valid_gid = 1
mail_location = maildir:~/Maildir
passdb {
	driver = passwd-file
	args = scheme=PLAIN username_format=%u $DIR/passwd
}
userdb {
	driver = static
	args = uid=dovecot gid=dovecot home=$DIR/mail/%u
}
service pop3-login {
	inet_listener pop3 {
		port = $PORT
	}
}
CONF
}

fill()
{
	rm -rf "$DIR/mail/sample"
	mkdir -p "$MAILDIR/new" "$MAILDIR/cur" "$MAILDIR/tmp"
	n=0
	for f in "$MAIL_SRC"/*.eml; do
		n=$((n + 1))
		cp "$f" "$MAILDIR/new/$(date +%s).M${n}P$$.localhost"
	done
	chown -R dovecot:dovecot "$DIR/mail"
	echo "mailbox filled with $n messages"
}

stop()
{
	if [ -f "$CONF" ]; then
		dovecot -c "$CONF" stop 2>/dev/null || true
		while [ -f "$DIR/run/master.pid" ] && kill -0 "$(cat "$DIR/run/master.pid")" 2>/dev/null; do
			sleep 0.2
		done
	fi
}

case "$1" in
	start)
		stop
		write_config
		fill
		dovecot -c "$CONF"
		echo "dovecot POP3 on 127.0.0.1:$PORT, user sample, password sample (log: $DIR/dovecot.log)"
		;;
	stop)
		stop
		;;
	fill)
		fill
		;;
	*)
		echo "usage: $0 start|stop|fill" >&2
		exit 2
		;;
esac
