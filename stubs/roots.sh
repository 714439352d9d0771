#!/usr/bin/env bash
# Part of the stand-in for the PlayStation Mobile device: PSM code opens its content under
# /Application and its save data under /Documents. This links the two roots into this checkout:
# /Application to 001_Comic/Application, /Documents to the git-ignored folder Documents.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$top/Documents"
for root in Application Documents; do
    if [ -e "/$root" ] && [ ! -L "/$root" ]; then
        echo "/$root exists and is not a link; move it away first" >&2
        exit 1
    fi
done
ln -sfn "$top/001_Comic/Application" /Application
ln -sfn "$top/Documents" /Documents
