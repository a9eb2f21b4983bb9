#!/usr/bin/env bash
# FTP peer for the Ftp tests: pyftpdlib on 127.0.0.1:18021 (user "user", password "pass", writable,
# root /tmp/ipworks-ftp, passive ports 18030-18060). Idempotent.
port=18021
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
mkdir -p /tmp/ipworks-ftp
nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p $port -w -d /tmp/ipworks-ftp -u user -P pass -r 18030-18060 >/tmp/ipworks-ftp.log 2>&1 &
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
