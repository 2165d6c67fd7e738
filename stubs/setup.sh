#!/usr/bin/env bash
# Lays out on this machine what the printer has and this machine lacks (the printer's data folder,
# its native libraries and programs as tiny stand-ins built from stubs/native), and starts the local servers.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p /home/user
