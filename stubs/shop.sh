#!/bin/sh
# Stand-in for the shop's Ls-Json webservice: serves this folder over HTTP on 127.0.0.1.
cd "$(dirname "$0")" && exec python3 -m http.server --bind 127.0.0.1 "${1:-8080}"
