#!/usr/bin/env bash
# Installs what the project needs (Debian packages), starts MariaDB and loads db/ap.sql anew.
set -euo pipefail
need=""
command -v mono >/dev/null || need="$need mono-devel"
command -v xvfb-run >/dev/null || need="$need xvfb"
command -v xauth >/dev/null || need="$need xauth"
command -v mariadbd >/dev/null || need="$need mariadb-server"
if [ -n "$need" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb < "$(dirname "$0")/ap.sql"
