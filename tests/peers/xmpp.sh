#!/usr/bin/env bash
# XMPP server for the Xmpp tests: prosody with a config of its own, c2s on 127.0.0.1:18322 only
# (no s2s, no HTTP), VirtualHost "localhost", plain passwords, no TLS, in-band registration open.
# Data, log and pid live in /tmp/ipworks-xmpp. Users alice/alicepw and bob/bobpw. Debian's own
# prosody service is stopped so it binds nothing. Idempotent.
port=18322
dir=/tmp/ipworks-xmpp
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
service prosody stop >/dev/null 2>&1 || prosodyctl stop >/dev/null 2>&1 || true
mkdir -p $dir/data
cat > $dir/prosody.cfg.lua <<CFG
pidfile = "$dir/prosody.pid"
data_path = "$dir/data"
log = { info = "$dir/prosody.log" }
certificates = "$dir"
run_as_root = true
interfaces = { "127.0.0.1" }
c2s_ports = { $port }
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
allow_registration = true
min_seconds_between_registrations = 0
authentication = "internal_plain"
modules_enabled = { "roster", "saslauth", "legacyauth", "disco", "ping", "register", "presence", "message", "iq", "posix" }
modules_disabled = { "s2s", "http", "tls", "offline", "admin_shell" }
VirtualHost "localhost"
CFG
cfg="--config $dir/prosody.cfg.lua"
prosodyctl $cfg register alice localhost alicepw >/dev/null 2>&1
prosodyctl $cfg register bob localhost bobpw >/dev/null 2>&1
prosody $cfg -D >/dev/null 2>&1 || exit 1
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
