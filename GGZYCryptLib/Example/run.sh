#!/bin/sh
# Runs the CryptApi example (CryptApiExample.exe, built by dotnet build) under Mono with a soft token plugged:
#   run.sh rsa|sm2 <file> [<cert.cer>]
# Sets up what JalteNor and the key's driver set up on Windows: the driver file in the system folder (/ here),
# /ggzy.json and /ggzyRegex.json from the server's key types and RA rules (stubs/Server/data), and the devices
# file (JALTENOR_DEVICES) with the key plugged. Without <cert.cer> the token's encryption certificate is used.
set -e
[ $# -ge 2 ] && { [ "$1" = rsa ] || [ "$1" = sm2 ]; } || { echo "usage: $0 rsa|sm2 <file> [<cert.cer>]"; exit 1; }
KEY=$1
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
TOKENS=$ROOT/stubs/UsbKey/tokens
OUT=${TMPDIR:-/tmp}/CryptApiExample
mkdir -p "$OUT"
[ $KEY = rsa ] && PID=0001 || PID=0002
SERIAL=$(echo $KEY | tr a-z A-Z)0001

cp "$ROOT"/stubs/UsbKey/SoftTokenSKF_RSA.dll "$ROOT"/stubs/UsbKey/SoftTokenSKF_SM2.dll /
cat > /ggzy.json <<'EOJ'
[{"keyid":"1","keyName":"RSA测试软证书","vid":"A001","pid":"0001","skfPath":"SoftTokenSKF_RSA.dll","provider":"GGZY SoftToken RSA CSP","raList":[{"raid":"1","raOrgAddr":"GGZY测试RSA证书中心","raKeyword":"GGZY Test RSA CA"}]},
{"keyid":"2","keyName":"SM2测试软证书","vid":"A001","pid":"0002","skfPath":"SoftTokenSKF_SM2.dll","provider":"GGZY SoftToken SM2 CSP","raList":[{"raid":"2","raOrgAddr":"GGZY测试SM2证书中心","raKeyword":"GGZY Test SM2 CA"}]}]
EOJ
cp "$ROOT"/stubs/Server/data/regex.json /ggzyRegex.json
printf '[{"PNPDeviceID":"USB\\\\VID_A001&PID_%s\\\\%s","token":"%s","pin":"123456","serial":"%s"}]\n' $PID $SERIAL "$TOKENS/$KEY.p12" $SERIAL > "$OUT/devices.json"

CERT=$3
if [ -z "$CERT" ]; then
	CERT=$OUT/$KEY.enc.cer
	openssl pkcs12 -in "$TOKENS/$KEY.enc.p12" -passin pass:123456 -nokeys -clcerts | openssl x509 -outform DER -out "$CERT"
fi
JALTENOR_DEVICES=$OUT/devices.json MONO_IOMAP=all exec mono "$ROOT"/GGZYCryptLib/Example/bin/Debug/net48/CryptApiExample.exe "$2" "$CERT" 123456
