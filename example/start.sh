#!/usr/bin/env bash
# Starts the direct-print host (example/Host) with what it needs: the synodex database (the slip
# header is its HotelName setting), the LibDal database ecookbook.db at the checkout's root (made
# from LibDal/schema.sql when missing) and a printer stand-in (stubs/Printer/listen.sh) for each
# LibDal printer at 127.0.0.1:PORT, writing to printer-out/PORT.bin.
# Usage: bash example/start.sh CheckUser USERID PASSWORD | GetDesk | GetDeskType | GetUser
#                              | Order TABLEID DESKID USERID PERSONNUMBER MENUS
set -euo pipefail
cd "$(dirname "$0")/.."
bash setup.sh
[ -f ecookbook.db ] || sqlite3 ecookbook.db < LibDal/schema.sql
dotnet build example/Host/Host.csproj -v q -nologo >/dev/null
mkdir -p printer-out
for port in $(sqlite3 ecookbook.db "select substr(printeraddress, 11) from printer where printeraddress like '127.0.0.1:%'"); do
  if ! (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    nohup bash stubs/Printer/listen.sh "$port" "printer-out/$port.bin" >/dev/null 2>&1 &
    sleep 0.3
  fi
done
mono example/Host/bin/Debug/net48/Host.exe "$@"
