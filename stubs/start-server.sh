#!/usr/bin/env bash
# Stand-in for the platform's server, which is another program: a process that runs until it is
# killed, its pid written to logs/server.pid beside the built StopPlatform.exe.
logs="$(dirname "$0")/../src/bin/Debug/net48/logs"
mkdir -p "$logs"
nohup sleep infinity >/dev/null 2>&1 &
echo $! > "$logs/server.pid"
