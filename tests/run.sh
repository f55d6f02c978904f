#!/usr/bin/env bash
# The test command: starts the stand-ins (stubs/start.sh) unless they are already running, builds
# and runs the tests under Mono, then stops the stand-ins it started.
set -u
cd "$(dirname "$0")/.."
pidfile=stubs/out/server.pid
running() { [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; }
started=0
running || started=1
bash stubs/start.sh || exit 1
MONO_IOMAP=all dotnet test CallWS.slnx
rc=$?
[ "$started" = 1 ] && kill "$(cat "$pidfile")"
exit "$rc"
