#!/bin/sh
# Build stand-in (Linux only): prepares OUT, a copy of the WinUI XAML compiler that Mono runs.
# Called by XamlLinux.targets with the compiler's folder (package Microsoft.WindowsAppSDK.WinUI,
# tools/net472) and OUT. Needs mono (Debian: mono-complete), gcc and the .NET SDK.
set -e
aqui=$(cd "$(dirname "$0")" && pwd)
origem=$1
destino=$2
mkdir -p "$destino"
cp "$origem"/* "$destino"/
gcc -shared -fPIC -O2 -o "$destino/libkernel32.so" "$aqui/kernel32.c" -ldl
dotnet run -c Release --project "$aqui/remendo" -- "$origem/XamlCompiler.exe" "$destino/XamlCompiler.exe"
# A dllmap of the assembly's own config wins over /etc/mono/config, which maps kernel32.dll elsewhere.
sed -i 's|^</configuration>|  <dllmap dll="kernel32.dll" target="libkernel32.so"/>\n</configuration>|' "$destino/XamlCompiler.exe.config"
