#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs the tests under Mono with a fresh
# home folder (settings, %APPDATA% and Documents live there). Needs a display (DISPLAY, e.g. Xvfb).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/QRCodeScanner.Tests -v q -nologo
export HOME="$(mktemp -d)" MONO_IOMAP=all
export XDG_CONFIG_HOME="$HOME/.config" XDG_DATA_HOME="$HOME/.local/share"
# QRCS_TEST_PORT moves the stand-in servers off the default port 5089
[ -z "${QRCS_TEST_PORT:-}" ] || sed -i "s/127.0.0.1:[0-9]*/127.0.0.1:$QRCS_TEST_PORT/" tests/QRCodeScanner.Tests/bin/Debug/net48/QRCodeScanner.Tests.exe.config
mono tests/QRCodeScanner.Tests/bin/Debug/net48/QRCodeScanner.Tests.exe "$@"
