#!/usr/bin/env bash
# Starts MariaDB where it is not running yet, and creates the store's user and a database
# loaded with db/schema.sql. Usage: db/setup.sh DATABASE [--fresh]  (--fresh drops it first).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
db=${1:-torvalio}
# The SQL names some tables in other letter cases than they were created with, as SQL Server
# allows; MariaDB matches them only with lower_case_table_names=1.
if mysqladmin ping --silent >/dev/null 2>&1 && [ "$(mysql -N -e 'SELECT @@lower_case_table_names')" != 1 ]; then
  mysqladmin shutdown
  for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 || break; sleep 1; done
fi
if ! mysqladmin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --user=mysql --lower-case-table-names=1 >/tmp/mysqld_safe.log 2>&1 &)
  for _ in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE USER IF NOT EXISTS 'torvalio'@'localhost' IDENTIFIED BY 'torvalio';
          CREATE USER IF NOT EXISTS 'torvalio'@'127.0.0.1' IDENTIFIED BY 'torvalio';"
if [ "${2:-}" = "--fresh" ]; then mysql -e "DROP DATABASE IF EXISTS \`$db\`;"; fi
if ! mysql -e "USE \`$db\`" 2>/dev/null; then
  mysql -e "CREATE DATABASE \`$db\` CHARACTER SET utf8mb4;"
  mysql "$db" < "$here/schema.sql"
fi
mysql -e "GRANT ALL ON \`$db\`.* TO 'torvalio'@'localhost'; GRANT ALL ON \`$db\`.* TO 'torvalio'@'127.0.0.1';"
