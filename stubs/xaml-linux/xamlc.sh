#!/bin/sh
# Build stand-in (Linux only): runs the patched XAML compiler (made by preparar.sh in bin/) under
# Mono, with the .NET runtime's folder that libkernel32.so takes the metadata dispenser from.
dotnet=$(readlink -f "${DOTNET_HOST_PATH:-$(command -v dotnet)}")
XC_CORECLR=$(ls -d "$(dirname "$dotnet")"/shared/Microsoft.NETCore.App/*/ | sort -V | tail -1)
export XC_CORECLR
exec mono "$(dirname "$0")/bin/XamlCompiler.exe" "$@"
