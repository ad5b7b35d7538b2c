#!/usr/bin/env bash
# Starts PostgreSQL, the stand-ins and the service on http://127.0.0.1:5080 (it applies its
# migration and seeds on start), then points FlutterWave at its stand-in. Stand-ins:
# stubs/ for FlutterWave and the SMS gateway on 127.0.0.1:5081 (GET /sms lists the messages),
# smtp4dev for email, SMTP on 127.0.0.1:2525 (http://127.0.0.1:5082/api/messages lists the mail).
# Ctrl+C stops them all but PostgreSQL.
set -e
cd "$(dirname "$0")/.."
key=local-flutterwave-stub-key
bash scripts/start-db.sh
dotnet tool restore
trap 'kill $(jobs -p) 2>/dev/null' EXIT
DOTNET_ROLL_FORWARD=Major dotnet smtp4dev --db= --bindaddress=127.0.0.1 --smtpport=2525 \
  --imapport=5083 --pop3port=5084 --urls=http://127.0.0.1:5082 &
dotnet run --project stubs -- --SecretKey="$key" &
dotnet run --project src/Lanvolio.Infrastructure &
service=$!
until curl -s http://127.0.0.1:5080/api/personas >/dev/null; do kill -0 $service; sleep 1; done
PGPASSWORD=postgres psql -h 127.0.0.1 -U postgres -d lanvolio -q -v ON_ERROR_STOP=1 \
  -v baseUrl=http://127.0.0.1:5081 -v secretKey="$key" <<'SQL'
INSERT INTO "PaymentProviders" ("Id", "Name")
SELECT gen_random_uuid(), 'FlutterWave'
WHERE NOT EXISTS (SELECT 1 FROM "PaymentProviders" WHERE "Name" = 'FlutterWave');
INSERT INTO "PaymentProviderConfigurations" ("Id", "PaymentProviderId", "Field", "Value")
SELECT gen_random_uuid(), p."Id", f.field, f.value
FROM "PaymentProviders" p, (VALUES ('baseUrl', :'baseUrl'), ('secretKey', :'secretKey')) AS f(field, value)
WHERE p."Name" = 'FlutterWave' AND NOT EXISTS (
  SELECT 1 FROM "PaymentProviderConfigurations" c WHERE c."PaymentProviderId" = p."Id" AND c."Field" = f.field);
SQL
wait $service
