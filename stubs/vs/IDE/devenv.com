#!/usr/bin/env bash
# Plain stand-in for Visual Studio's devenv.com (a host program, not rebuilt). Given
# "<solution>" /Build "<configuration>|<platform>" /Project "<project>", it fails when the
# solution is missing and otherwise reports the build and exits 0; it compiles nothing.
if [ ! -f "$1" ]; then
    echo "Invalid solution file '$1'" >&2
    exit 1
fi
echo "Build of $5 ($3) in $1 done by the devenv stand-in"
