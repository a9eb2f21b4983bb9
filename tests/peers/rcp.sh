#!/usr/bin/env bash
# Peer for the Rcp tests, on 127.0.0.1. Idempotent. An own xinetd instance runs in.rexecd on TCP
# 19012 and in.rshd on TCP 19014; the remote commands run rsh-client's rcp as the test user
# rcpuser (password rcppass, home /tmp/ipworks-rcpuser), whose .rhosts lets root on localhost in.
# update-inetd is listed because rsh-server's install script calls it and xinetd (which
# conflicts with openbsd-inetd) does not bring it.
running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
listening() { ss -H -ln "$1" "sport = :$2" | grep -q .; }

home=/tmp/ipworks-rcpuser
id rcpuser >/dev/null 2>&1 || { useradd -d $home -s /bin/sh rcpuser && echo rcpuser:rcppass | chpasswd; } || exit 1
mkdir -p $home
printf 'localhost root\n127.0.0.1 root\n' >$home/.rhosts
chown -R rcpuser: $home && chmod 700 $home && chmod 600 $home/.rhosts

pid=/tmp/ipworks-rcp-xinetd.pid
if ! running $pid; then
  cat >/tmp/ipworks-rcp-xinetd.conf <<'CONF'
defaults
{
}
service ipworks-rexec
{
	type		= UNLISTED
	socket_type	= stream
	protocol	= tcp
	wait		= no
	user		= root
	server		= /usr/sbin/in.rexecd
	bind		= 127.0.0.1
	port		= 19012
}
service ipworks-rsh
{
	type		= UNLISTED
	socket_type	= stream
	protocol	= tcp
	wait		= no
	user		= root
	server		= /usr/sbin/in.rshd
	bind		= 127.0.0.1
	port		= 19014
}
CONF
  /usr/sbin/xinetd -f /tmp/ipworks-rcp-xinetd.conf -pidfile $pid || exit 1
fi

for i in $(seq 50); do
  listening -t 19012 && listening -t 19014 && exit 0
  sleep 0.1
done
exit 1
