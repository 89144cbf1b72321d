#!/bin/sh
# Makes the soft tokens (test data for the USB key stand-in, see ../SoftToken.cs):
#   rsa.p12 / rsa.enc.p12  RSA key, unit certificate, issuer "GGZY Test RSA CA"
#   sm2.p12 / sm2.enc.p12  SM2 key, person certificate, issuer "GGZY Test SM2 CA"
# <name>.p12 holds the signing certificate and key, <name>.enc.p12 the encryption ones; password = PIN 123456.
# PKCS#12 with SHA1-3DES so that Mono reads them too.
set -e
cd "$(dirname "$0")"
T=$(mktemp -d)
PIN=123456
P12OPTS="-certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -passout pass:$PIN"
cat > $T/ext.cnf <<'EOC'
[ca]
basicConstraints=critical,CA:TRUE
keyUsage=critical,keyCertSign,cRLSign
subjectKeyIdentifier=hash
[sign]
basicConstraints=CA:FALSE
keyUsage=critical,digitalSignature,nonRepudiation
subjectKeyIdentifier=hash
authorityKeyIdentifier=keyid
[enc]
basicConstraints=CA:FALSE
keyUsage=critical,keyEncipherment,dataEncipherment
subjectKeyIdentifier=hash
authorityKeyIdentifier=keyid
EOC

# name alg ca-subject user-subject serial
make() {
	name=$1; alg=$2; md=$3
	if [ $alg = RSA ]; then GEN="-algorithm RSA -pkeyopt rsa_keygen_bits:2048"; else GEN="-algorithm EC -pkeyopt ec_paramgen_curve:SM2 -pkeyopt ec_param_enc:named_curve"; fi
	openssl genpkey $GEN -out $T/ca.key
	openssl req -new -x509 -utf8 -$md -key $T/ca.key -subj "$4" -days 7300 -set_serial 0x$5 -extensions ca -config $T/ext.cnf -out $T/ca.crt
	for use in sign enc; do
		openssl genpkey $GEN -out $T/$use.key
		openssl req -new -utf8 -$md -key $T/$use.key -subj "$6" -out $T/$use.csr
		[ $use = sign ] && sn=$7 || sn=$8
		openssl x509 -req -$md -in $T/$use.csr -CA $T/ca.crt -CAkey $T/ca.key -set_serial 0x$sn -days 3650 -extfile $T/ext.cnf -extensions $use -out $T/$use.crt
	done
	openssl pkcs12 -export -inkey $T/sign.key -in $T/sign.crt -certfile $T/ca.crt -name sign $P12OPTS -out $name.p12
	openssl pkcs12 -export -inkey $T/enc.key -in $T/enc.crt -certfile $T/ca.crt -name enc $P12OPTS -out $name.enc.p12
}

make rsa RSA sha256 "/C=CN/O=GGZY Test/CN=GGZY Test RSA CA" 1000 \
	"/C=CN/O=南京测试建设有限公司/OU=单位/serialNumber=91320100MA1TE5T01Q/CN=南京测试建设有限公司" 2A01 2A02
make sm2 SM2 sm3 "/C=CN/O=GGZY Test/CN=GGZY Test SM2 CA" 2000 \
	"/C=CN/O=GGZY Test/OU=个人/serialNumber=320102199003071239/CN=张三" 3B01 3B02
rm -r $T
