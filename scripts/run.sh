#!/usr/bin/env bash
# Starts what the program needs and then the tests or the program itself.
#   bash scripts/run.sh test    builds and runs the tests against database fenrevel_test
#   bash scripts/run.sh start   runs the API on http://localhost:5000 against database fenrevel
# Beside it run: PostgreSQL (a private cluster on port 55432), moto's S3 server (port 55000) and
# the SendGrid stand-in (port 58025, mails kept in $RUN_DIR/outbox). Each run loads db/schema.sql
# and db/seed.sql into a fresh database.
set -euo pipefail

MODE="${1:-}"
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN_DIR="${FENREVEL_RUN_DIR:-/tmp/fenrevel}"
PG_PORT=55432
S3_PORT=55000
MAIL_PORT=58025
case "$MODE" in
    test) DB=fenrevel_test ;;
    start) DB=fenrevel ;;
    *) echo "usage: $0 test|start" >&2; exit 2 ;;
esac
mkdir -p "$RUN_DIR/outbox"

# PostgreSQL: installed when absent, run as the postgres user when this script runs as root.
if ! ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
PG_BIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
PGDATA="$RUN_DIR/pgdata"
if [ ! -f "$PGDATA/PG_VERSION" ]; then
    mkdir -p "$PGDATA"
    [ "$(id -u)" = 0 ] && chown postgres "$PGDATA"
    as_pg "$PG_BIN/initdb" -D "$PGDATA" -U postgres --auth=trust >/dev/null
fi
# Started when nothing answers on the port. A server of an earlier run that is still shutting
# down is waited for, and the lock files that a killed one left behind are removed.
if ! "$PG_BIN/pg_isready" -q -h localhost -p "$PG_PORT"; then
    as_pg "$PG_BIN/pg_ctl" -D "$PGDATA" -m fast -w stop >/dev/null 2>&1 || true
    rm -f "$PGDATA/postmaster.pid" "$PGDATA"/.s.PGSQL.*
    as_pg "$PG_BIN/pg_ctl" -D "$PGDATA" -w -l "$PGDATA/server.log" \
        -o "-p $PG_PORT -c listen_addresses=localhost -k $PGDATA" start >/dev/null
fi
psql_db() { PGOPTIONS="-c client_min_messages=warning" psql -h localhost -p "$PG_PORT" -U postgres -v ON_ERROR_STOP=1 -q "$@"; }
psql_db -d postgres -c "DROP DATABASE IF EXISTS $DB WITH (FORCE)" -c "CREATE DATABASE $DB"
psql_db -d "$DB" -f "$ROOT/db/schema.sql" -f "$ROOT/db/seed.sql"

# Background servers are started once and reused while they answer.
start_server() {
    local name="$1" port="$2"; shift 2
    if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
        nohup "$@" >"$RUN_DIR/$name.log" 2>&1 &
        for _ in $(seq 50); do
            (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && return 0
            sleep 0.2
        done
        echo "$name did not start, see $RUN_DIR/$name.log" >&2; exit 1
    fi
}
start_server s3 "$S3_PORT" python3 -m moto.server -H 127.0.0.1 -p "$S3_PORT"
start_server mail "$MAIL_PORT" python3 "$ROOT/stubs/sendgrid_stub.py" "$MAIL_PORT" "$RUN_DIR/outbox"

export AWS_ENDPOINT_URL_S3="http://127.0.0.1:$S3_PORT"
export ConnectionStrings__EvmebexDbCon="Host=localhost;Port=$PG_PORT;Database=$DB;Username=postgres"
export MailSetting__sendgridhost="http://127.0.0.1:$MAIL_PORT"
export MAIL_OUTBOX="$RUN_DIR/outbox"

# The three buckets of appsettings.json and the terms text under the key "tnc".
python3 - "$ROOT" <<'EOF'
import json, sys, boto3
root = sys.argv[1]
aws = json.load(open(root + "/src/appsettings.json"))["AWS"]
s3 = boto3.client("s3", region_name="ap-south-1", aws_access_key_id=aws["AccessKey"],
                  aws_secret_access_key=aws["SecretKey"])
for bucket in (aws["ProfileBucket"], aws["AppBucket"], aws["ChatBucket"]):
    if bucket not in [b["Name"] for b in s3.list_buckets()["Buckets"]]:
        s3.create_bucket(Bucket=bucket, CreateBucketConfiguration={"LocationConstraint": "ap-south-1"})
s3.put_object(Bucket=aws["AppBucket"], Key="tnc", Body=open(root + "/db/tnc.txt", "rb").read())
EOF

if [ "$MODE" = test ]; then
    dotnet test "$ROOT/tests/FenreVel.Tests/FenreVel.Tests.csproj"
else
    cd "$ROOT/src"
    exec dotnet run --urls "http://localhost:5000"
fi
