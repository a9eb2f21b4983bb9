#!/usr/bin/env bash
# Multicast on loopback for the Mcast tests: lo takes multicast and 239.0.0.0/8 routes to lo, so
# group traffic stays on this machine. Idempotent; needs root and iproute2 (mcast.pkgs).
ip link set lo multicast on
ip route show 239.0.0.0/8 | grep -q "dev lo" || ip route replace 239.0.0.0/8 dev lo
