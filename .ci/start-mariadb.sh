#!/usr/bin/env bash
# Starts the local MariaDB the MMI database tests use (installs nothing; .ci/packages has mariadb-server) and loads
# 001_WeldaRex/src/WeldaRex/mmi_db/mmi_schema.sql into database `mmi` for user `mmi`, as MySQLUtil's connection string
# names them (server from the mysql_server_ip setting, 127.0.0.1 here). Idempotent; returns when the server answers.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! mysqladmin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    [ -d /var/lib/mysql/mysql ] || mysql_install_db --user=mysql --datadir=/var/lib/mysql >/dev/null
    setsid mysqld_safe --user=mysql --bind-address=127.0.0.1 --old-mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS >/dev/null 2>&1 < /dev/null &
    for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
# MySql.Data 6.9 cannot open a connection when SHOW COLLATION lists NULL ids (MariaDB 10.10+): this old_mode hides them.
mysql -uroot <<'SQL'
SET GLOBAL old_mode='UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS';
CREATE DATABASE IF NOT EXISTS mmi DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'mmi'@'localhost' IDENTIFIED BY 'DB_PASSWORD_PLACEHOLDER';
CREATE USER IF NOT EXISTS 'mmi'@'127.0.0.1' IDENTIFIED BY 'DB_PASSWORD_PLACEHOLDER';
GRANT ALL PRIVILEGES ON mmi.* TO 'mmi'@'localhost';
GRANT ALL PRIVILEGES ON mmi.* TO 'mmi'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mysql -uroot mmi < 001_WeldaRex/src/WeldaRex/mmi_db/mmi_schema.sql
