#!/usr/bin/env bash
# Makes the signed test installer: TestRoot.crt (a test root CA) and setup.exe, a console program
# that writes its arguments into the file named by its first argument, signed by an
# "Example Corp" code-signing certificate issued by that root. Needs openssl, mcs (mono-devel)
# and osslsigncode; the private keys are thrown away. Prints the signer's thumbprint.
set -euo pipefail
cd "$(dirname "$0")"
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT

openssl req -x509 -newkey rsa:2048 -nodes -days 8000 -subj "/CN=FlareNet Test Root" \
  -addext "basicConstraints=critical,CA:true" -addext "keyUsage=critical,keyCertSign,cRLSign" \
  -keyout "$work/root.key" -out TestRoot.crt
openssl req -newkey rsa:2048 -nodes -subj "/CN=Example Corp/O=Example Corp" \
  -keyout "$work/sign.key" -out "$work/sign.csr"
cat > "$work/sign.ext" <<'EXT'
basicConstraints=CA:false
keyUsage=critical,digitalSignature
extendedKeyUsage=codeSigning
certificatePolicies=2.23.140.1.3
EXT
openssl x509 -req -in "$work/sign.csr" -CA TestRoot.crt -CAkey "$work/root.key" -CAcreateserial -CAserial "$work/root.srl" \
  -days 7900 -extfile "$work/sign.ext" -out "$work/sign.crt"

cat > "$work/setup.cs" <<'CS'
class Setup
{
    static void Main(string[] args)
    {
        System.IO.File.WriteAllText(args[0], string.Join(" ", args));
    }
}
CS
mcs -out:"$work/setup.exe" "$work/setup.cs"
rm -f setup.exe
osslsigncode sign -certs "$work/sign.crt" -key "$work/sign.key" -in "$work/setup.exe" -out setup.exe
openssl x509 -in "$work/sign.crt" -noout -fingerprint -sha1
