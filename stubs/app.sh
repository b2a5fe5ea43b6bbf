#!/bin/sh
# Stand-in for the updated application, which cupd starts again after the update: it only records
# that it was started, in app-started.txt beside itself.
echo "started $(date)" >> "$(dirname "$0")/app-started.txt"
