#!/usr/bin/env bash
# POP3 peer for the Pop tests: dovecot-pop3d with its own config (/tmp/ipworks-dovecot/dovecot.conf),
# POP3 only, on 127.0.0.1:18110 and nothing else. Users in a passwd-file with plain passwords:
#   pop/secret  - three messages seeded here at start; the tests only read them.
#   drop/secret - the tests put their own messages into its maildir (mail/drop/new) to delete them.
# Mail is kept as the user running this script (nobody when that is root). Idempotent.
port=18110
dir=/tmp/ipworks-dovecot
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
rm -rf $dir
u=$(id -u) g=$(id -g)
[ $u = 0 ] && u=$(id -u nobody) g=$(id -g nobody)
mkdir -p $dir/run $dir/mail/pop/new $dir/mail/pop/cur $dir/mail/pop/tmp $dir/mail/drop/new $dir/mail/drop/cur $dir/mail/drop/tmp
printf 'pop:{PLAIN}secret::::::\ndrop:{PLAIN}secret::::::\n' >$dir/passwd
cat >$dir/dovecot.conf <<CONF
base_dir = $dir/run
state_dir = $dir/run
log_path = $dir/dovecot.log
protocols = pop3
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login cram-md5 digest-md5 apop
auth_failure_delay = 0
default_login_user = dovenull
default_internal_user = dovecot
mail_location = maildir:$dir/mail/%u
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = scheme=PLAIN $dir/passwd
}
userdb {
  driver = static
  args = uid=$u gid=$g home=$dir/mail/%u
}
service pop3-login {
  inet_listener pop3 {
    address = 127.0.0.1
    port = $port
  }
  inet_listener pop3s {
    port = 0
  }
}
CONF
m=$dir/mail/pop/cur
printf '%s\n' 'From: "Doe, John" <john@example.test>' 'To: pop@example.test, "Ann" <ann@example.test>' \
  'Cc: cc@example.test' 'Reply-To: replies@example.test' 'Subject: First message' \
  'Date: Tue, 01 Jan 2019 10:00:00 +0200' 'X-Folded: part one' ' part two' '' 'Line one' '.dot line' 'Line three' >$m/1000000001.M1P1.seed:2,
printf '%s\n' 'From: sender@example.test' 'To: pop@example.test' 'Subject: Second message' '' 'Short body' >$m/1000000002.M2P1.seed:2,
{ printf '%s\n' 'From: sender@example.test' 'To: pop@example.test' 'Subject: Third message' ''; for i in $(seq 10); do echo "Body line $i"; done; } >$m/1000000003.M3P1.seed:2,
chown -R $u:$g $dir/mail
dovecot -c $dir/dovecot.conf || exit 1
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
