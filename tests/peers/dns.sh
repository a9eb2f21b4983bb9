#!/usr/bin/env bash
# DNS server for the Dns and MxLookup tests: dnsmasq on 127.0.0.1:15353 (UDP and TCP), authoritative
# for example.test and the reverse zones of 127.0.0.0/24 and fd00::/8, answering only the records
# set here. It never forwards (--no-resolv, no --server) and reads no hosts file. Other names in
# the zones get NXDOMAIN; big.example.test's TXT answer (> 512 bytes) comes truncated over UDP.
# Idempotent.
port=15353
pid=/tmp/ipworks-dnsmasq.pid
(exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
txt=$(printf 'x%.0s' {1..200})
dnsmasq --conf-file=/dev/null --port=$port --listen-address=127.0.0.1 --bind-interfaces \
  --no-resolv --no-hosts --no-poll --pid-file=$pid --user=root \
  --auth-server=ns.example.test,127.0.0.1 --auth-zone=example.test,127.0.0.0/24,fd00::/8 \
  --host-record=www.example.test,127.0.0.10,fd00::10 \
  --cname=alias.example.test,www.example.test \
  --mx-host=example.test,mail2.example.test,20 --mx-host=example.test,mail1.example.test,10 \
  --txt-record=example.test,"v=spf1 -all" \
  --txt-record=big.example.test,1$txt --txt-record=big.example.test,2$txt --txt-record=big.example.test,3$txt \
  --srv-host=_sip._udp.example.test,sip.example.test,5060,1,2 --host-record=v6.example.test,fd00:0:0:7::21 \
  --naptr-record='desk.example.test,10,20,U,E2U+sip,!^.*$!sip:desk@example.test!,.' || exit 1
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && exit 0
  sleep 0.1
done
exit 1
