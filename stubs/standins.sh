#!/usr/bin/env bash
# Starts or stops the stand-ins (see README): points the vendor host names at this machine in
# /etc/hosts, makes a throw-away CA and server certificate that Mono trusts, builds the stand-in
# AutoUpdater.exe and runs servers/run.py in the background.
#   bash stubs/standins.sh start [terminal folder]   |   bash stubs/standins.sh stop
set -eu
here=$(cd "$(dirname "$0")" && pwd)
state=${STANDIN_STATE:-/tmp/rennodor-standins}
hosts="img.printshop.example img.vendor-updates.example ws.printshop.example tprint.printhub.example print-service.example"

stop() {
  if [ -f "$state/pid" ]; then
    kill "$(cat "$state/pid")" 2>/dev/null || true
    rm -f "$state/pid"
  fi
}

certificates() {
  mkdir -p "$state/certs"
  cd "$state/certs"
  [ -f ca.crt ] || openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=RennoDor stand-in CA" \
      -keyout ca.key -out ca.crt 2>/dev/null
  if [ ! -f server.crt ]; then
    printf 'subjectAltName=%s\n' "$(printf 'DNS:%s,' $hosts localhost | sed 's/,$//')" > san.ext
    openssl req -newkey rsa:2048 -nodes -subj "/CN=img.printshop.example" -keyout server.key -out server.csr 2>/dev/null
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 30 -extfile san.ext -out server.crt 2>/dev/null
  fi
  if ! cmp -s ca.crt /usr/local/share/ca-certificates/rennodor-standin.crt; then
    cp ca.crt /usr/local/share/ca-certificates/rennodor-standin.crt
    update-ca-certificates >/dev/null 2>&1
  fi
  cd - >/dev/null
}

start() {
  stop
  [ -z "$(tail -c 1 /etc/hosts)" ] || echo >> /etc/hosts
  for h in $hosts; do
    grep -qE "^127\.0\.0\.1[[:space:]]+$h\$" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
  done
  certificates
  [ -f "$here/AutoUpdater/bin/AutoUpdater.exe" ] || dotnet build "$here/AutoUpdater/AutoUpdater.csproj" -nologo -v q -o "$here/AutoUpdater/bin" >/dev/null
  TERMINAL_DIR=${1:-$(pwd)} nohup /usr/bin/python3 "$here/servers/run.py" "$state/certs" > "$state/log" 2>&1 &
  echo $! > "$state/pid"
  for _ in $(seq 50); do
    curl -s -o /dev/null http://127.0.0.1:8100/state && return 0
    sleep 0.2
  done
  echo "stand-ins did not start:"; cat "$state/log"; exit 1
}

mkdir -p "$state"
case "${1:-}" in
  start) start "${2:-}" ;;
  stop) stop ;;
  *) echo "usage: $0 start [terminal folder] | stop"; exit 2 ;;
esac
