#!/bin/sh
# Starts JalteNor under Mono (after `dotnet build JalteNor.sln`), with what it needs from stubs/:
# the centre's server stand-in on 127.0.0.1:8091 (JalteNor.exe.config points there; one already running
# is used), the key's driver files and the mobile-CA app DLL in the system folder (/ under Mono, as the driver's installer would put
# them in SysWOW64) and the devices file JALTENOR_DEVICES: a USB mouse and the rsa or sm2 soft token, or
# no key. Editing that file plugs and unplugs keys while the program runs.
#   stubs/start.sh [rsa|sm2|none]
set -e
KEY=${1:-rsa}
ROOT=$(cd "$(dirname "$0")/.." && pwd)
OUT=${TMPDIR:-/tmp}/JalteNor
mkdir -p "$OUT"
DEVICES=${JALTENOR_DEVICES:-$OUT/devices.json}
if [ -z "$JALTENOR_DEVICES" ]; then
	MOUSE='{"PNPDeviceID":"USB\\VID_046D&PID_C077\\5&1A2B3C4D&0&1"}'
	case $KEY in
	rsa) printf '[%s,{"PNPDeviceID":"USB\\\\VID_A001&PID_0001\\\\RSA0001","token":"%s","pin":"123456","serial":"RSA0001"}]\n' "$MOUSE" "$ROOT/stubs/UsbKey/tokens/rsa.p12" > "$DEVICES" ;;
	sm2) printf '[%s,{"PNPDeviceID":"USB\\\\VID_A001&PID_0002\\\\SM20001","token":"%s","pin":"123456","serial":"SM20001"}]\n' "$MOUSE" "$ROOT/stubs/UsbKey/tokens/sm2.p12" > "$DEVICES" ;;
	*) printf '[%s]\n' "$MOUSE" > "$DEVICES" ;;
	esac
fi
cp "$ROOT"/stubs/UsbKey/SoftTokenSKF_RSA.dll "$ROOT"/stubs/UsbKey/SoftTokenSKF_SM2.dll "$ROOT"/stubs/UsbKey/GGZYApp.dll /
# Internet Explorer's trusted-site and zone keys, which every Windows has and Mono's registry lacks until written
csharp -e 'foreach (string k in new[] { @"ZoneMap\Domains", @"ZoneMap\RANGES", @"Zones\2" }) Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\" + k).Close();'

if ! curl -s -o /dev/null http://127.0.0.1:8091/; then
	mono "$ROOT/stubs/Server/bin/Debug/net48/CenterServer.exe" > "$OUT/CenterServer.log" 2>&1 &
	SERVER=$!
	trap 'kill $SERVER' EXIT INT TERM
	i=0
	until curl -s -o /dev/null http://127.0.0.1:8091/; do
		i=$((i + 1)); [ $i -lt 50 ] || { cat "$OUT/CenterServer.log"; exit 1; }
		sleep 0.2
	done
fi
JALTENOR_DEVICES=$DEVICES MONO_IOMAP=all mono "$ROOT/JalteNor/bin/Debug/net48/JalteNor.exe"
