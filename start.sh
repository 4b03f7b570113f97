#!/usr/bin/env bash
# The start: builds, runs the backend stand-in on 127.0.0.1, waits until it listens, then runs the
# example against it (BACKEND_ADDRESS) with this terminal's input; the server ends with the example.
set -e
cd "$(dirname "$0")"
port=${PORT:-5080}
dotnet build -v q --nologo stubs/Backend
dotnet build -v q --nologo example
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --urls "http://127.0.0.1:$port" &
trap "kill $!" EXIT
until (echo > "/dev/tcp/127.0.0.1/$port") 2> /dev/null; do sleep 0.2; done
BACKEND_ADDRESS="http://127.0.0.1:$port/api" dotnet example/bin/Debug/net10.0/Example.dll
