#!/usr/bin/env bash
# Peer for the Soap, Webform and Webupload tests: the stand-in stubs/servers/http_server.py
# (python3 standard library) on 127.0.0.1:18580. Idempotent.
dir=$(cd "$(dirname "$0")" && pwd)
pid=/tmp/ipworks-http.pid
if ! { [ -f $pid ] && kill -0 "$(cat $pid)" 2>/dev/null; }; then
  nohup /usr/bin/python3 "$dir/../../stubs/servers/http_server.py" 18580 >/dev/null 2>&1 &
  echo $! >$pid
fi
for i in $(seq 150); do
  (exec 3<>/dev/tcp/127.0.0.1/18580) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
