#!/usr/bin/env bash
# Peers for the Webdav and Caldav tests: apache2 with mod_dav/mod_dav_fs on 127.0.0.1:18780
# (DAV directory /tmp/ipworks-dav/root, Basic auth user dav/davpass) and radicale on
# 127.0.0.1:18790 (htpasswd plain auth, user cal/calpass, storage in /tmp). Idempotent.
d=/tmp/ipworks-dav
mkdir -p $d/root $d/run $d/cal
up() { (exec 3<>/dev/tcp/127.0.0.1/$1) 2>/dev/null; }
if ! up 18780; then
  htpasswd -bc $d/htpasswd dav davpass >/dev/null 2>&1
  m=/usr/lib/apache2/modules
  cat >$d/httpd.conf <<CONF
ServerRoot $d
PidFile $d/run/httpd.pid
Listen 127.0.0.1:18780
ServerName 127.0.0.1
ErrorLog $d/error.log
$( [ "$(id -u)" = 0 ] && printf 'User www-data\nGroup www-data' )
LoadModule mpm_event_module $m/mod_mpm_event.so
LoadModule authz_core_module $m/mod_authz_core.so
LoadModule authn_core_module $m/mod_authn_core.so
LoadModule authn_file_module $m/mod_authn_file.so
LoadModule auth_basic_module $m/mod_auth_basic.so
LoadModule authz_user_module $m/mod_authz_user.so
LoadModule dav_module $m/mod_dav.so
LoadModule dav_fs_module $m/mod_dav_fs.so
LoadModule mime_module $m/mod_mime.so
TypesConfig /etc/mime.types
DavLockDB $d/run/DavLock
DocumentRoot $d/root
<Directory $d/root>
  Dav On
  AuthType Basic
  AuthName dav
  AuthUserFile $d/htpasswd
  Require valid-user
</Directory>
CONF
  chmod -R a+rwX $d
  apache2 -f $d/httpd.conf -k start
fi
if ! up 18790; then
  echo "cal:calpass" >$d/cal-users
  cat >$d/radicale.conf <<CONF
[server]
hosts = 127.0.0.1:18790
[auth]
type = htpasswd
htpasswd_filename = $d/cal-users
htpasswd_encryption = plain
[storage]
filesystem_folder = $d/cal
[rights]
type = owner_only
CONF
  nohup radicale --config $d/radicale.conf >$d/radicale.log 2>&1 &
fi
for i in $(seq 150); do
  up 18780 && up 18790 && exit 0
  sleep 0.1
done
exit 1
