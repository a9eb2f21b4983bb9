#!/usr/bin/env bash
# Proxy peers for the Firewall tests, on 127.0.0.1. Idempotent. Both connect onwards from 127.0.0.2,
# so a peer sees who came through them, and take the test user proxyuser (password proxypass):
#   tinyproxy on 18480: HTTP CONNECT to any port, Basic authorization required.
#   danted on 18481: SOCKS5 with the username method (system users, so proxyuser is one) and
#   SOCKS4 (no authentication).
running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }
listening() { ss -H -ln "$1" "sport = :$2" | grep -q .; }

id proxyuser >/dev/null 2>&1 || { useradd -M -s /usr/sbin/nologin proxyuser && echo proxyuser:proxypass | chpasswd; } || exit 1

pid=/tmp/ipworks-tinyproxy.pid
if ! running $pid; then
  cat >/tmp/ipworks-tinyproxy.conf <<CONF
User nobody
Group nogroup
Port 18480
Listen 127.0.0.1
Bind 127.0.0.2
Timeout 60
PidFile "$pid"
LogFile "/tmp/ipworks-tinyproxy.log"
MaxClients 20
Allow 127.0.0.1
BasicAuth proxyuser proxypass
CONF
  tinyproxy -c /tmp/ipworks-tinyproxy.conf || exit 1
fi

pid=/tmp/ipworks-danted.pid
if ! running $pid; then
  cat >/tmp/ipworks-danted.conf <<'CONF'
logoutput: /tmp/ipworks-danted.log
internal: 127.0.0.1 port = 18481
external: 127.0.0.2
socksmethod: username none
user.privileged: root
user.unprivileged: nobody
client pass { from: 127.0.0.0/8 to: 0.0.0.0/0 }
socks pass {
  from: 127.0.0.0/8 to: 127.0.0.0/8
  proxyprotocol: socks_v5
  socksmethod: username
}
socks pass {
  from: 127.0.0.0/8 to: 127.0.0.0/8
  proxyprotocol: socks_v4
}
CONF
  danted -D -f /tmp/ipworks-danted.conf -p $pid || exit 1
fi

for i in $(seq 50); do
  listening -t 18480 && listening -t 18481 && exit 0
  sleep 0.1
done
exit 1
