#!/usr/bin/env bash
# Installs what is missing (as root, with apt-get), starts MariaDB and makes the synodex database
# (SynoDex.DAL/synodex.sql) with the user that the .config files' ConnectString names.
# "setup.sh --reload" loads the script again over an existing database, which empties it.
set -euo pipefail
cd "$(dirname "$0")"
# The DAL spells some table names in mixed case, as SQL Server allows.
conf=/etc/mysql/mariadb.conf.d/99-ecookbook.cnf
mkdir -p "$(dirname "$conf")"
[ -f "$conf" ] || printf '[mysqld]\nlower_case_table_names=1\n' > "$conf"
need=""
for p in mono-complete libsqlite3-dev sqlite3 mariadb-server socat xvfb xauth; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
[ "$(mysql -N -e 'select @@lower_case_table_names')" = 1 ] || service mariadb restart >/dev/null
mysql -e "create database if not exists synodex character set utf8mb4 collate utf8mb4_general_ci;
  create user if not exists 'ecookbook'@'localhost' identified by 'ecookbook';
  create user if not exists 'ecookbook'@'127.0.0.1' identified by 'ecookbook';
  grant all on synodex.* to 'ecookbook'@'localhost';
  grant all on synodex.* to 'ecookbook'@'127.0.0.1';"
if [ "${1:-}" = "--reload" ] || [ "$(mysql -N synodex -e 'show tables' | wc -l)" = 0 ]; then
  mysql synodex < SynoDex.DAL/synodex.sql
fi
