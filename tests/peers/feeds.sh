#!/usr/bin/env bash
# Peer for the Rss and Atom tests: the stand-in stubs/servers/feed_server.py on 127.0.0.1:18680,
# serving the feeds in tests/peers/feeds/ and keeping what is put or posted in memory. Idempotent.
dir=$(cd "$(dirname "$0")" && pwd)
port=18680
pid=/tmp/ipworks-feeds.pid
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
nohup /usr/bin/python3 "$dir/../../stubs/servers/feed_server.py" $port "$dir/feeds" >/dev/null 2>&1 &
echo $! >$pid
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
