# Sourced by test.sh and example/run.sh: installs the Debian packages the library needs here, starts
# MariaDB with the databases of db/, and starts the SQL Server stand-in (stubs/SqlServer) on
# 127.0.0.1:14330, where the test App.config and example/Web.config point. stop_services stops
# what was started.

STANDIN_PORT=14330
STANDIN_MARIADB="Server=127.0.0.1;Port=3306;User ID=standin;Password=standin"
STARTED_MARIADB=
STANDIN_PID=

install_packages() {
  local packages=(mono-devel mariadb-server unixodbc odbc-mariadb)
  if ! dpkg -s "${packages[@]}" >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${packages[@]}"
  fi
}

start_mariadb() {
  if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start >/dev/null
    STARTED_MARIADB=1
  fi
}

# Fresh Account and TimeLog databases from db/, and the user the stand-in signs in as.
load_databases() {
  local db
  for db in Account TimeLog; do
    mariadb -e "DROP DATABASE IF EXISTS $db; CREATE DATABASE $db CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;"
    mariadb "$db" < "db/$db.sql"
  done
  mariadb -e "CREATE USER IF NOT EXISTS 'standin'@'localhost' IDENTIFIED BY 'standin';
    CREATE USER IF NOT EXISTS 'standin'@'127.0.0.1' IDENTIFIED BY 'standin';
    GRANT ALL ON Account.* TO 'standin'@'localhost', 'standin'@'127.0.0.1';
    GRANT ALL ON TimeLog.* TO 'standin'@'localhost', 'standin'@'127.0.0.1';"
}

standin_listening() {
  (exec 3<>"/dev/tcp/127.0.0.1/$STANDIN_PORT") 2>/dev/null
}

start_standin() {
  standin_listening && return 0
  dotnet build stubs/SqlServer -v q -nologo >/dev/null
  dotnet run --no-build --project stubs/SqlServer -- "$STANDIN_PORT" "$STANDIN_MARIADB" >/tmp/standin.log 2>&1 &
  STANDIN_PID=$!
  local tries
  for tries in $(seq 100); do
    standin_listening && return 0
    sleep 0.2
  done
  echo "The SQL Server stand-in did not start:" >&2
  cat /tmp/standin.log >&2
  return 1
}

stop_services() {
  [ -n "$STANDIN_PID" ] && kill "$STANDIN_PID" 2>/dev/null
  [ -n "$STARTED_MARIADB" ] && service mariadb stop >/dev/null
  return 0
}
