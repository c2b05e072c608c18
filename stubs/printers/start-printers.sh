#!/bin/bash
# Stand-in for the practice's printers: starts the CUPS server when it is not running and adds
# two queues that write PDF files (Debian's cups-pdf): "Invoices", the default printer, with the
# trays "Tray 1" and "Tray 2" (invoice-printer.ppd), and "Labels", the label printer.
here="$(cd "$(dirname "$0")" && pwd)"
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
lpadmin -p Invoices -E -v cups-pdf:/ -P "$here/invoice-printer.ppd" &&
lpadmin -p Labels -E -v cups-pdf:/ -P "$here/invoice-printer.ppd" &&
lpadmin -d Invoices
