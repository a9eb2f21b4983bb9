#!/usr/bin/env bash
# SMTP peer for the mail tests: stubs/servers/smtp_server.py (aiosmtpd) on 127.0.0.1:12525. Idempotent.
dir=$(cd "$(dirname "$0")" && pwd)
port=12525
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
nohup /usr/bin/python3 "$dir/../../stubs/servers/smtp_server.py" >/tmp/ipworks-smtp.log 2>&1 &
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
