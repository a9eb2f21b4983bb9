#!/usr/bin/env bash
# Peer for the Nntp tests: the stand-in news server stubs/servers/nntp_server.py on 127.0.0.1:18919
# (it says why no Debian package serves). Idempotent.
dir=$(cd "$(dirname "$0")" && pwd)
pid=/tmp/ipworks-nntp.pid
if ! { [ -f $pid ] && kill -0 "$(cat $pid)" 2>/dev/null; }; then
  nohup /usr/bin/python3 "$dir/../../stubs/servers/nntp_server.py" 18919 >/dev/null 2>&1 &
  echo $! >$pid
fi
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/18919) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
