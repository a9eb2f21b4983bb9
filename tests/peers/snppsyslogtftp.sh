#!/usr/bin/env bash
# Peers for the Snpp, Syslog and Tftp tests, all on 127.0.0.1. Idempotent.
# - SNPP: the stand-in stubs/servers/snpp_server.py on TCP 14444; pages go to /tmp/ipworks-snpp.log.
# - Syslog: rsyslogd with imudp on UDP 15514 writing "facility.severity host msg" lines to
#   /tmp/ipworks-syslog.log (no other inputs).
# - TFTP: tftpd-hpa on UDP 16969 serving /tmp/ipworks-tftp (--create allows uploads).
dir=$(cd "$(dirname "$0")" && pwd)
running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

pid=/tmp/ipworks-snpp.pid
if ! running $pid; then
  nohup /usr/bin/python3 "$dir/../../stubs/servers/snpp_server.py" 14444 /tmp/ipworks-snpp.log >/dev/null 2>&1 &
  echo $! >$pid
fi

pid=/tmp/ipworks-rsyslog.pid
if ! running $pid; then
  mkdir -p /tmp/ipworks-rsyslog
  cat >/tmp/ipworks-rsyslog/rsyslog.conf <<'CONF'
global(workDirectory="/tmp/ipworks-rsyslog")
module(load="imudp")
input(type="imudp" address="127.0.0.1" port="15514")
template(name="plain" type="string" string="%syslogfacility%.%syslogseverity% %hostname% %syslogtag%%msg%\n")
*.* action(type="omfile" file="/tmp/ipworks-syslog.log" template="plain")
CONF
  rsyslogd -f /tmp/ipworks-rsyslog/rsyslog.conf -i $pid || exit 1
fi

pid=/tmp/ipworks-tftpd.pid
if ! running $pid; then
  mkdir -p /tmp/ipworks-tftp && chmod 777 /tmp/ipworks-tftp
  in.tftpd -l -s /tmp/ipworks-tftp -a 127.0.0.1:16969 --create -P $pid || exit 1
fi

for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/14444) 2>/dev/null && [ -f /tmp/ipworks-rsyslog.pid ] && [ -f /tmp/ipworks-tftpd.pid ] && exit 0
  sleep 0.1
done
exit 1
