#!/bin/bash
# 启动网站：fastcgi-mono-server4 (127.0.0.1:9000) 与其前的 nginx (http://127.0.0.1:8080/)，停止时两者一并停止
cd "$(dirname "$0")"
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD" -c "$PWD/nginx.conf" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit' INT TERM
wait
