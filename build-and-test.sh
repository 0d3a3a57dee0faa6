#!/usr/bin/env bash
# Builds the solution and runs the tests on a MariaDB of this machine.
# Installs mariadb-server from Debian when missing, starts it and creates the test database and user.
set -euo pipefail
cd "$(dirname "$0")"

: "${WORM_TEST_SERVER:=localhost}"
: "${WORM_TEST_DATABASE:=manufacture_test}"
: "${WORM_TEST_USER:=worm}"
: "${WORM_TEST_PASSWORD:=worm}"
export WORM_TEST_SERVER WORM_TEST_DATABASE WORM_TEST_USER WORM_TEST_PASSWORD

if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld 2>/dev/null || true
  (mariadbd-safe >/dev/null 2>&1 &) || (mysqld_safe >/dev/null 2>&1 &)
  for _ in $(seq 1 60); do
    mariadb-admin ping >/dev/null 2>&1 && break
    sleep 1
  done
fi

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`${WORM_TEST_DATABASE}\`;
CREATE USER IF NOT EXISTS '${WORM_TEST_USER}'@'localhost' IDENTIFIED BY '${WORM_TEST_PASSWORD}';
CREATE USER IF NOT EXISTS '${WORM_TEST_USER}'@'127.0.0.1' IDENTIFIED BY '${WORM_TEST_PASSWORD}';
GRANT ALL PRIVILEGES ON *.* TO '${WORM_TEST_USER}'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO '${WORM_TEST_USER}'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

dotnet build Manufacture.sln -c Release
dotnet test tests/Manufacture.Tests/Manufacture.Tests.csproj -c Release --no-build
