#!/usr/bin/env bash
# Stand-in for a network receipt printer (GP5890X3 or POS58N on TCP), which these machines lack:
# listens on 127.0.0.1:PORT and appends every byte it receives to FILE, so a slip can be read back.
# Usage: bash stubs/Printer/listen.sh PORT FILE
exec socat -u TCP-LISTEN:"$1",bind=127.0.0.1,reuseaddr,fork OPEN:"$2",creat,append
