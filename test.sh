#!/bin/sh
# Builds every part into bin/, then runs all tests under Mono in a virtual display, one at a time.
set -e
cd "$(dirname "$0")"
dotnet build Explorer.slnx
MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/Tests.dll -parallel none -noshadow
