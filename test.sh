#!/usr/bin/env bash
# 构建并运行全部测试 (xunit v3，Mono，无显示时用 Xvfb)
set -e
cd "$(dirname "$0")"
dotnet build tests/BriveTor.Tests/BriveTor.Tests.csproj -v q -nologo
out=tests/BriveTor.Tests/bin/Debug/net48
export MONO_IOMAP=all LD_PRELOAD=$PWD/$out/serial_lines.so
if [ -n "$DISPLAY" ]; then mono --debug $out/BriveTor.Tests.exe "$@"; else xvfb-run -a mono --debug $out/BriveTor.Tests.exe "$@"; fi
