#!/usr/bin/env bash
# Peers for the Telnet, Whois and Netclock tests, all on 127.0.0.1. Idempotent.
# - xinetd: telnetd (inetutils) on TCP 17023 with /bin/login, test user twuser/twpass; and the
#   internal RFC 868 time service on UDP 17037.
# - chronyd -x (never touches this machine's clock) serving SNTP on UDP 17123 from its local clock.
# - the stand-in stubs/servers/whois_server.py on TCP 17043.
dir=$(cd "$(dirname "$0")" && pwd)
running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
listening() { ss -H -ln "$1" "sport = :$2" | grep -q .; }

id twuser >/dev/null 2>&1 || { useradd -m -d /tmp/ipworks-twuser -s /bin/sh twuser && echo twuser:twpass | chpasswd; } || exit 1

pid=/tmp/ipworks-xinetd.pid
if ! running $pid; then
  cat >/tmp/ipworks-xinetd.conf <<'CONF'
defaults
{
}
service ipworks-telnet
{
	type		= UNLISTED
	socket_type	= stream
	protocol	= tcp
	wait		= no
	user		= root
	server		= /usr/sbin/telnetd
	bind		= 127.0.0.1
	port		= 17023
}
service time
{
	type		= INTERNAL UNLISTED
	id		= time-dgram
	socket_type	= dgram
	protocol	= udp
	user		= root
	wait		= yes
	bind		= 127.0.0.1
	port		= 17037
}
CONF
  xinetd -f /tmp/ipworks-xinetd.conf -pidfile $pid || exit 1
fi

pid=/tmp/ipworks-chronyd.pid
if ! running $pid; then
  cat >/tmp/ipworks-chrony.conf <<CONF
port 17123
bindaddress 127.0.0.1
allow 127.0.0.1
local stratum 10
cmdport 0
pidfile $pid
CONF
  chronyd -x -f /tmp/ipworks-chrony.conf || exit 1
fi

pid=/tmp/ipworks-whois.pid
if ! running $pid; then
  nohup /usr/bin/python3 "$dir/../../stubs/servers/whois_server.py" 17043 >/dev/null 2>&1 &
  echo $! >$pid
fi

for i in $(seq 50); do
  listening -t 17023 && listening -u 17037 && listening -u 17123 && listening -t 17043 && exit 0
  sleep 0.1
done
exit 1
