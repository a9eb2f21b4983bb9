#!/usr/bin/env bash
# Peer for the Smpp tests: the SMSC stand-in stubs/servers/smsc_server.py (no Debian package is an
# SMSC) on 127.0.0.1, SMPP on TCP 18400 and CIMD2 on TCP 18401; accepted messages are logged to
# /tmp/ipworks-smsc.log. Idempotent.
dir=$(cd "$(dirname "$0")" && pwd)
pid=/tmp/ipworks-smsc.pid
if ! { [ -f $pid ] && kill -0 "$(cat $pid)" 2>/dev/null; }; then
  nohup /usr/bin/python3 "$dir/../../stubs/servers/smsc_server.py" 18400 18401 /tmp/ipworks-smsc.log >/dev/null 2>&1 &
  echo $! >$pid
fi
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/18400) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/18401) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
