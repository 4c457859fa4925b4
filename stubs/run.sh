#!/usr/bin/env bash
# Starts QRCodeScanner with the stand-ins of stubs/: the servers on 127.0.0.1:5089 (ARES, FlexiBee,
# iDoklad, vendor web), pohoda.exe and MoneyS3.exe. The build is copied to out/run, where the
# program's addresses (QRCodeScanner.exe.config) point at the servers. Needs a display (DISPLAY);
# xchm (Debian) shows the help file.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/QRCodeScanner.Tests -v q -nologo
rm -rf out/run && mkdir -p out/run && cp -r tests/QRCodeScanner.Tests/bin/Debug/net48/. out/run/
sed -i -e 's#https://ares.gov.cz/#http://127.0.0.1:5089/#' -e 's#https://app.idoklad.cz#http://127.0.0.1:5089#' \
       -e 's#http://www.invoice-scanner.example/#http://127.0.0.1:5089/#' out/run/QRCodeScanner.exe.config
# pohoda.exe in a folder registered as Pohoda's install location (HKLM uninstall entry), where Form1_Load looks
mkdir -p out/STORMWARE/POHODA && cp -r stubs/Pohoda/bin/Debug/net48/. out/STORMWARE/POHODA/
csharp -e 'var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\POHODA"); k.SetValue("InstallLocation", "'"$(pwd)/out/STORMWARE/POHODA"'"); k.Close();'
mono out/run/Servers.exe 5089 & servers=$!
trap 'kill $servers 2>/dev/null || true' EXIT
export MONO_IOMAP=all
# Help (F1, "Nápověda"): Mono's Help.ShowHelp starts $MONO_HELP_VIEWER (default chmsee, not in Debian)
command -v xchm >/dev/null && export MONO_HELP_VIEWER=xchm
echo "Pohoda: folder $(pwd)/out/STORMWARE/POHODA (pohoda.exe), user Admin, password heslo"
echo "Money S3: program $(pwd)/out/run/MoneyS3.exe; FlexiBee: http://127.0.0.1:5089/ admin/flexi123; iDoklad: qrscanner-client-id / qrscanner-client-secret"
mono out/run/QRCodeScanner.exe
