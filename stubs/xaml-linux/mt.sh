#!/bin/sh
# Build stand-in (Linux only) for the Windows SDK's mt.exe: keeps the first -manifest input as the
# -out: manifest instead of merging the inputs.
for argumento; do
    case $argumento in
        -out:*) saida=${argumento#-out:} ;;
        -*) ;;
        *) [ -n "$entrada" ] || entrada=$argumento ;;
    esac
done
cp "$entrada" "$saida"
