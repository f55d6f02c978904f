#!/usr/bin/env bash
# Starts the stand-ins for the SAR services and the Cohesion STS (SarStandIn) on 127.0.0.1:443 and
# leaves them running (pid in stubs/out/server.pid). First it makes what is missing, in stubs/out:
# a CA and a server certificate for the three host names, the CA trusted by Mono (cert-sync
# --user); the stand-in's RSA key pair, sanitel.pfx, whose certificate is SanitelCF.cer; and the
# /etc/hosts line that sends the code's host names to this machine.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
out="$here/out"
hosts="sartest.sanita.marche.it sar.sanita.marche.it cohesion2.regione.marche.it"
mkdir -p "$out"
cd "$out"
if [ ! -f server.crt ]; then
  # A name of its own for each CA: cert-sync files CAs by subject hash, and one that replaces a
  # CA of the same name is removed with it.
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Back end stand-in CA $(date +%s)" -keyout ca.key -out ca.crt \
    -addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign,cRLSign 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=sartest.sanita.marche.it" -keyout server.key -out server.csr 2>/dev/null
  printf 'subjectAltName=DNS:%s,DNS:%s,DNS:%s\n' $hosts > server.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 825 -extfile server.ext -out server.crt 2>/dev/null
fi
if [ ! -f sanitel.pfx ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=SanitelCF stand-in" -keyout sanitel.key -out sanitel.crt 2>/dev/null
  openssl x509 -in sanitel.crt -outform der -out SanitelCF.cer
  # 3DES and SHA-1, which Mono reads as well as .NET does
  openssl pkcs12 -export -inkey sanitel.key -in sanitel.crt -passout pass: -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out sanitel.pfx
fi
cert-sync --quiet --user ca.crt > /dev/null
grep -qF "127.0.0.1 $hosts" /etc/hosts || echo "127.0.0.1 $hosts" >> /etc/hosts
if [ -f server.pid ] && kill -0 "$(cat server.pid)" 2>/dev/null; then
  exit 0
fi
dotnet build -nologo -v q "$here/SarStandIn" -o "$out/bin" > build.log || { cat build.log; exit 1; }
nohup dotnet "$out/bin/SarStandIn.dll" "$out" > server.log 2>&1 &
echo $! > server.pid
for _ in $(seq 1 60); do
  if curl -s --cacert ca.crt -o /dev/null -X POST https://cohesion2.regione.marche.it/STS/WS.asmx; then
    echo "stand-ins listening on https://127.0.0.1:443 (pid $(cat server.pid))"
    exit 0
  fi
  kill -0 "$(cat server.pid)" 2>/dev/null || break
  sleep 1
done
cat server.log
exit 1
