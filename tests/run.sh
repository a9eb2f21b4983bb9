#!/usr/bin/env bash
# Installs what is missing (Mono and each test peer's packages, tests/peers/*.pkgs), starts each
# test peer on 127.0.0.1 (tests/peers/*.sh), builds the library and runs every test under Mono
# (in xvfb-run when no X display is set).
# Its last line is "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all DEBIAN_FRONTEND=noninteractive
pkgs="mono-devel $(cat tests/peers/*.pkgs 2>/dev/null | grep -v '^#' | tr '\n' ' ')"
if ! dpkg -s $pkgs >/dev/null 2>&1; then
  { apt-get update -qq && apt-get install -y -qq $pkgs; } >/dev/null || { echo "0 passed, 1 failed"; exit 1; }
fi
for peer in tests/peers/*.sh; do
  [ -e "$peer" ] && { bash "$peer" || echo "peer $peer did not start"; }
done
out=$(mktemp)
display=; [ -z "${DISPLAY:-}" ] && display="xvfb-run -a"
$display dotnet test tests/IPWorks.Tests 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
passed=$(grep -oE "Passed: +[0-9]+" "$out" | grep -oE "[0-9]+" | tail -1)
failed=$(grep -oE "Failed: +[0-9]+" "$out" | grep -oE "[0-9]+" | tail -1)
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
