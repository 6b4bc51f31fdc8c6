#!/bin/sh
# Build stand-in (Linux only): prepares OUT, a copy of the WinUI XAML compiler that Mono runs.
# Called by XamlLinux.targets with the compiler's folder (package Microsoft.WindowsAppSDK.WinUI,
# tools/net472) and OUT. Needs mono (Debian: mono-complete), gcc and the .NET SDK.
set -e
aqui=$(cd "$(dirname "$0")" && pwd)
origem=$1
destino=$2
mkdir -p "$destino"
# XamlCompiler.exe, the build's sign that OUT is ready, is written last and only patched, so a
# failed run is prepared again by the next build.
cp "$origem"/* "$destino"/
rm -f "$destino/XamlCompiler.exe"
gcc -shared -fPIC -O2 -o "$destino/libkernel32.so" "$aqui/kernel32.c" -ldl
# A dllmap of the assembly's own config wins over /etc/mono/config, which maps kernel32.dll elsewhere.
sed -i 's|^</configuration>|  <dllmap dll="kernel32.dll" target="libkernel32.so"/>\n</configuration>|' "$destino/XamlCompiler.exe.config"
dotnet run -c Release --project "$aqui/remendo" -- "$origem/XamlCompiler.exe" "$destino/XamlCompiler.exe"
