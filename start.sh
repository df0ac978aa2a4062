#!/usr/bin/env bash
# 构建并启动配置软件，驱动器由替身 stubs/drive.py 模拟 (TCP 127.0.0.1:1502，串口 /tmp/ttyBriveTor)
set -e
cd "$(dirname "$0")"
dotnet build src/BriveTor.csproj -v q -nologo
out=src/bin/Debug/net48
pty=/tmp/ttyBriveTor
# 首次启动时让连接设置指向本机的驱动器替身
[ -f $out/RtConfig.ini ] || printf '[Configuration]\nLanguage=0\nCOM=%s\nBaudRate=115200\nIPAddr=127.0.0.1\nPort=1502\nProductName=RS400\nPath=%s\nAutoUpdate=True\n' $pty $PWD/$out/XmlFile/RS/RS400.xml > $out/RtConfig.ini
python3 stubs/drive.py --xml src/XmlFile/RS/RS400.xml --tcp 1502 --pty $pty &
drive=$!
trap 'kill $drive' EXIT
sleep 1
export MONO_IOMAP=all LD_PRELOAD=$PWD/$out/serial_lines.so
if [ -n "$DISPLAY" ]; then mono $out/BriveTor.exe; else xvfb-run -a mono $out/BriveTor.exe; fi
