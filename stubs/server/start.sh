#!/usr/bin/env bash
# Starts the local FTP server (ProFTPD) that stands in for a real FTP server: 127.0.0.1, port 21
# (plain FTP, and explicit TLS after AUTH TLS) and 990 (implicit TLS), user "test", password
# "test", files under $FTP_DIR/home. Makes its certificates with openssl: a test CA, a server
# certificate for 127.0.0.1 and a client certificate that is imported with its key into the
# current user's "My" store. Run as root. FTP_DIR defaults to /tmp/ftpserver.
set -e
DIR=${FTP_DIR:-/tmp/ftpserver}
HERE=$(cd "$(dirname "$0")" && pwd)
if [ -f "$DIR/proftpd.pid" ] && kill "$(cat "$DIR/proftpd.pid")" 2>/dev/null; then sleep 1; fi
mkdir -p "$DIR/home"
chown -R 2001:2001 "$DIR/home"
echo "test:$(openssl passwd -1 test):2001:2001::$DIR/home:/bin/false" > "$DIR/ftpd.passwd"
echo "test:x:2001:" > "$DIR/ftpd.group"
chmod 600 "$DIR/ftpd.passwd"
cd "$DIR"
if [ ! -f ca.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Test CA" -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" -keyout server.key -out server.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=Test Client/emailAddress=client@example.com" -keyout client.key -out client.csr 2>/dev/null
  openssl x509 -req -in client.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -out client.crt 2>/dev/null
  openssl pkcs12 -export -in client.crt -inkey client.key -name "Test Client" -passout pass:test \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -out client.pfx
fi
certmgr -list -c My | grep "CN=Test Client" > /dev/null ||
  { certmgr -importKey -c -p test My client.pfx && certmgr -add -c My client.crt; } >/dev/null
sed "s|@DIR@|$DIR|g" "$HERE/proftpd.conf" > proftpd.conf
proftpd -n -c "$DIR/proftpd.conf" > proftpd.out 2>&1 &
for i in $(seq 50); do
  (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/990) 2>/dev/null && exit 0
  sleep 0.2
done
cat proftpd.out; exit 1
