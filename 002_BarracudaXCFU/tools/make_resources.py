#!/usr/bin/env python3
"""Makes DeviceUpdater.resources, the firmware data file BarracudaXCFU reads beside its exe.

    make_resources.py SETTINGS OUT.resources

SETTINGS has one Key=Value a line: the plain keys UpdateInfo reads (DummyUpdater, ProductName,
HeadsetVID ... AWUSBNewVer, hex ids as text) and, for the images, a path:
  DongleFW, HeadsetFW       Avnera images: one resource a byte, DongleFWLine<i> = two hex digits,
                            with DongleFWLineNum (same for Headset)
  CXFW, AWDongleFW, AWHeadsetFW, AWUSBFW
                            byte[] sectors <Name>Sector<i> of 4096 bytes with <Name>FileSize
                            (CXFW gives CXFWSector<i> and CXFileSize)
Paths are relative to SETTINGS. Needs Mono's resgen.
"""
import base64, os, subprocess, sys, tempfile
from xml.sax.saxutils import escape

settings, out = sys.argv[1], sys.argv[2]
base = os.path.dirname(os.path.abspath(settings))
items = []
for line in open(settings, encoding="utf-8"):
    line = line.strip()
    if not line or line.startswith("#"):
        continue
    key, value = line.split("=", 1)
    if key in ("DongleFW", "HeadsetFW"):
        data = open(os.path.join(base, value), "rb").read()
        name = key[:-2]
        items.append((name + "FWLineNum", str(len(data))))
        items += [("%sFWLine%d" % (name, i), "%02X" % b) for i, b in enumerate(data)]
    elif key in ("CXFW", "AWDongleFW", "AWHeadsetFW", "AWUSBFW"):
        data = open(os.path.join(base, value), "rb").read()
        size = "CXFileSize" if key == "CXFW" else key[:-2] + "FileSize"
        items.append((size, str(len(data))))
        items += [("%sSector%d" % (key, i // 4096), data[i:i + 4096]) for i in range(0, len(data), 4096)]
    else:
        items.append((key, value))

with tempfile.NamedTemporaryFile("w", suffix=".resx", delete=False, encoding="utf-8") as f:
    f.write('<?xml version="1.0" encoding="utf-8"?>\n<root>\n'
            '<resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>\n'
            '<resheader name="version"><value>2.0</value></resheader>\n'
            '<resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms</value></resheader>\n'
            '<resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms</value></resheader>\n')
    for key, value in items:
        if isinstance(value, bytes):
            f.write('<data name="%s" type="System.Byte[], mscorlib"><value>%s</value></data>\n'
                    % (key, base64.b64encode(value).decode()))
        else:
            f.write('<data name="%s" xml:space="preserve"><value>%s</value></data>\n' % (key, escape(value)))
    f.write("</root>\n")
subprocess.run(["resgen", f.name, out], check=True, stdout=subprocess.DEVNULL)
os.unlink(f.name)
