#!/usr/bin/env bash
# Peer for the Odata tests: the stand-in stubs/servers/odata_server.py (python3 standard library)
# on 127.0.0.1:18880, serving the entity sets of stubs/servers/odata_data.json. Idempotent.
dir=$(cd "$(dirname "$0")/../../stubs/servers" && pwd)
(exec 3<>/dev/tcp/127.0.0.1/18880) 2>/dev/null && exit 0
nohup /usr/bin/python3 "$dir/odata_server.py" 18880 "$dir/odata_data.json" >/dev/null 2>&1 &
echo $! >/tmp/ipworks-odata.pid
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/18880) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
