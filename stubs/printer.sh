#!/usr/bin/env bash
# Printer stand-in: Debian's CUPS with the cups-pdf driver, a real print queue that writes PDF
# files (see cups-pdf.conf for the folder). Mono's page settings need a print queue, or Form1's
# constructor throws "No printers are installed". Installs the packages where missing, starts
# cupsd where it is not running and makes PDF the default queue.
set -e
if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
    apt-get update -q && apt-get install -y -q cups printer-driver-cups-pdf
fi
running() {
    LANG=C lpstat -r 2>/dev/null | grep -q "scheduler is running"
}
if ! running; then
    cupsd
fi
for i in $(seq 1 30); do
    running && break
    sleep 1
done
if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
fi
lpadmin -d PDF
