#!/usr/bin/env bash
# Installs (where missing) and starts MariaDB on this machine, then makes the database rvs,
# its user rvs (password rvs) on localhost, and loads src/Schema.sql. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mariadbd-safe >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  (mariadbd-safe >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do
    mariadb-admin ping --silent >/dev/null 2>&1 && break
    sleep 1
  done
  mariadb-admin ping --silent
fi

mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS rvs CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'rvs'@'localhost' IDENTIFIED BY 'rvs';
GRANT ALL PRIVILEGES ON rvs.* TO 'rvs'@'localhost';
SQL
mariadb rvs < src/Schema.sql
