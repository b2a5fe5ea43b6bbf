#!/bin/sh
# Stand-in for the application's installer, which cupd runs from the setup list: not a real installer.
# With /S /D=<folder> it installs silently into <folder>; without them (the interactive retry after
# a failure) it installs into its own folder. Either way it writes the installed file and exits 0.
lFolder=$(dirname "$0")
for lArgument in "$@"
do
    case "$lArgument" in
        /D=*) lFolder=${lArgument#/D=} ;;
    esac
done
echo "installed by $0 $*" > "$lFolder/installed.txt"
