#!/usr/bin/env bash
# Installs and starts Firebird 3 where it is missing, then creates the Superplus and Clinplus databases from the
# schema beside this script; the user the service connects as gets the databases' admin role (RDB$ADMIN).
# Usage: create-databases.sh FOLDER PASSWORD   (user RENMERA_SYSTEM; SYSDBA's password from $FIREBIRD_SYSDBA_PASSWORD)
set -euo pipefail
folder=$(realpath -m "$1")
password=$2
sysdba_password=${FIREBIRD_SYSDBA_PASSWORD:-masterkey}
schema=$(dirname "$(realpath "$0")")

if ! command -v isql-fb >/dev/null; then
    echo "firebird3.0-server shared/firebird/sysdba_password/first_install password $sysdba_password" | debconf-set-selections
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q firebird3.0-server firebird3.0-utils
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; then
    /etc/init.d/firebird3.0 start
    sleep 2
fi

mkdir -p "$folder"
chgrp firebird "$folder" && chmod 2775 "$folder"
for db in superplus clinplus; do
    rm -f "$folder/$db.fdb"
    { echo "CREATE DATABASE 'localhost:$folder/$db.fdb' USER 'SYSDBA' PASSWORD '$sysdba_password';"
      echo "CREATE OR ALTER USER RENMERA_SYSTEM PASSWORD '$password'; GRANT RDB\$ADMIN TO RENMERA_SYSTEM;"
      cat "$schema/$db.sql"; echo "COMMIT;"; } \
        | isql-fb -q -bail
done
echo "created $folder/superplus.fdb and $folder/clinplus.fdb"
