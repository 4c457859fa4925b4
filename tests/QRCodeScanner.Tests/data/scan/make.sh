#!/usr/bin/env bash
# Makes the scan test PDFs: an A5 page (72 dpi) with a title line and the QR code (qrencode) at the
# bottom right, or no code at all; needs qrencode, img2pdf and Debian's python3-pil.
set -euo pipefail
cd "$(dirname "$0")"
page() { # page <pdf> <title> [<QR text>]
  [ $# -lt 3 ] || qrencode -s 3 -m 4 -l M -o qr.png "$3"
  /usr/bin/python3 - "$2" $([ $# -lt 3 ] || echo qr.png) <<'PY'
import sys
from PIL import Image, ImageDraw
p = Image.new("1", (420, 595), 1)
ImageDraw.Draw(p).text((30, 30), sys.argv[1], fill=0)
if len(sys.argv) > 2:
    q = Image.open(sys.argv[2]).convert("1")
    p.paste(q, (420 - q.width - 20, 595 - q.height - 20))
p.save("page.png", dpi=(72, 72))
PY
  img2pdf -o "$1" page.png && rm -f page.png qr.png
}
# received by Alfa Ucetni s.r.o. (12345679, Pohoda unit StwPh_12345679_2025) from 11223341 (its address book id 1)
page faktura_11223341.pdf "Faktura FV2025001" 'SPD*1.0*ACC:CZ6508000000192000145399*AM:1210.00*CC:CZK*DT:20250215*X-VS:2025001*MSG:Faktura FV2025001*X-INV:SID%2A1.0%2AID:FV2025001%2ADD:20250201%2AAM:1210.00%2ATP:0%2ATD:9%2ASA:0%2AMSG:Dodavka materialu%2AON:OBJ-7%2AVS:2025001%2AINI:11223341%2AVII:CZ11223341%2AINR:12345679%2AVIR:CZ12345679%2ADUZP:20250201%2ADPPD:20250201%2ADT:20250215%2ATB0:1000.00%2AT0:210.00'
# received by 12345679 from 26938154 (Pekarna Rehor a.s., only in ARES)
page faktura_26938154.pdf "Faktura 2025/0042" 'SID*1.0*ID:2025/0042*DD:20250305*AM:605.00*TP:0*TD:9*VS:20250042*INI:26938154*VII:CZ26938154*INR:12345679*DUZP:20250305*DT:20250319*TB1:500.00*T1:105.00*ACC:CZ5855000000001265098001*MSG:Pecivo brezen'
# received by 27456137 (FlexiBee demo_sro) from 05688230 (its address book ZLUTY-KUN; ARES)
page faktura_05688230.pdf "Faktura 250117" 'SPD*1.0*ACC:CZ6720100000002900012345+FIOBCZPP*AM:3630.00*CC:CZK*DT:20250410*X-VS:250117*X-KS:0308*MSG:Faktura 250117*X-INV:SID%2A1.0%2AID:250117%2ADD:20250327%2AAM:3630.00%2ATD:9%2AMSG:Krmivo pro kone%2AVS:250117%2AINI:05688230%2AVII:CZ05688230%2AINR:27456137%2AVIR:CZ27456137%2ADUZP:20250327%2ADT:20250410%2ATB0:2000.00%2AT0:420.00%2ATB2:1100.00%2AT2:110.00'
page bez_qr.pdf "Dodaci list 17 (bez QR kodu)"
