#!/usr/bin/env bash
# XMPP server offering SASL DIGEST-MD5 for the Xmpp tests (prosody has none): ejabberd with a config
# of its own, c2s on 127.0.0.1:18323 only, VirtualHost "localhost", plain-stored passwords, no TLS.
# Run as a bare Erlang node (no distribution, so no epmd or other port). Data and log live in
# /tmp/ipworks-xmpp-digest. Users alice/alicepw and bob/bobpw. Debian's own ejabberd (and the epmd
# systemd starts for it) is stopped so it binds nothing.
port=18323
dir=/tmp/ipworks-xmpp-digest
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
if [ -d /run/systemd/system ]; then systemctl stop ejabberd epmd.service epmd.socket >/dev/null 2>&1
elif [ -f /run/ejabberd/ejabberd.pid ]; then service ejabberd stop >/dev/null 2>&1; fi
mkdir -p $dir
rm -f $dir/ready
cat > $dir/ejabberd.yml <<CFG
hosts: [localhost]
loglevel: info
log_rotate_count: 0
certfiles: []
acme:
  auto: false
listen:
  -
    port: $port
    ip: "127.0.0.1"
    module: ejabberd_c2s
    starttls_required: false
auth_method: internal
auth_password_format: plain
disable_sasl_mechanisms: []
modules:
  mod_roster: {}
  mod_disco: {}
  mod_ping: {}
CFG
export ERL_LIBS=$(sed -n "s/^ERL_LIBS='\(.*\)'$/\1/p" /usr/sbin/ejabberdctl)
export EJABBERD_CONFIG_PATH=$dir/ejabberd.yml EJABBERD_LOG_PATH=$dir/ejabberd.log
cd $dir && erl -noshell -noinput -mnesia dir "\"$dir/spool\"" -s ejabberd -eval '
  [ejabberd_auth:try_register(U, <<"localhost">>, P) || {U, P} <- [{<<"alice">>, <<"alicepw">>}, {<<"bob">>, <<"bobpw">>}]],
  file:write_file("ready", <<>>).' -detached || exit 1
for i in $(seq 150); do
  [ -f $dir/ready ] && (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
