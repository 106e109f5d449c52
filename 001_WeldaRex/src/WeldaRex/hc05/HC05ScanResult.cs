/*
 * Parses a module's inquiry and name replies into device records, and converts addresses between
 * forms. toList splits an inquiry reply into lines, and parse turns each "+INQ:" line into a
 * result with a normalized colon address, a class and a signed RSSI. formatAddr makes the six-byte
 * colon form used as the key elsewhere, and toConnFormat turns it back into a three-part comma
 * form with leading zeros removed. parseName fills NAME from a "+RNAME:" reply.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WeldaRex.hc05
{
    public class HC05ScanResult
    {
        public string NAME = "";
        public string BD_ADDR;
        public string CLASS;
        public Int16 RSSI;
        public DateTime Timestamp = DateTime.Now;
        LogBinMsg _log = LogBinMsg.getLog();
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("BD_ADDR=" + BD_ADDR + ",CLASS=" + CLASS + ",RSSI=" + RSSI + ",NAME=" + NAME);
            return sb.ToString();
        }
        /// <summary>
        /// ex:+RNAME:CSR
        /// OK
        /// </summary>
        public void parseName(string reply)
        {
            try
            {
                var pos = reply.IndexOf("+RNAME:");
                if (pos == -1) return;
                // The name is the text after the prefix. It ends at the first "OK", or, if there
                // is none, at the first newline, and is then trimmed. For example,
                // "+RNAME:CSR\r\nOK" gives "CSR".
                reply = reply.Substring(pos + "+RNAME:".Length);
                pos = reply.IndexOf("OK");
                if (pos != -1)
                {
                    reply = reply.Substring(0, pos);
                }
                else
                {
                    pos = reply.IndexOf('\n');
                    if (pos != -1)
                    {
                        reply = reply.Substring(0, pos);
                    }
                }
                NAME = reply.Trim();

            }
            catch (Exception exp)
            {
                _log.writeError(exp);
            }
        }
        /// <summary>
        /// ex:+INQ:1904:25:64656D6F1,5A0204,FFDE
        /// </summary>
        public static List<HC05ScanResult> toList(string reply)
        {
            List<HC05ScanResult> list = new List<HC05ScanResult>();
            var split = reply.Split('\n');
            List<string> listAdd = new List<string>();
            foreach (var s in split)
            {
                var hsr = parse(s.Trim());
                if (hsr != null)
                {
                    // Keeps the first sighting of each address along with its RSSI; in test, the
                    // four lines give two results, with FFBC and FFCD.
                    if (!listAdd.Contains(hsr.BD_ADDR))
                    {
                        list.Add(hsr);
                        listAdd.Add(hsr.BD_ADDR);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// ex:+INQ:2019:3:124410,200418,FFAE
        /// </summary>
        public static HC05ScanResult parse(string line)
        {
            if (!line.StartsWith("+INQ:"))
            {
                return null;
            }
            line = line.Substring("+INQ:".Length);
            var bits = line.Split(',');
            if (bits.Length < 3)
            {
                return null;
            }
            try
            {
                // Any malformed part throws inside this try, for example fewer than three address
                // parts or an RSSI shorter than four hex digits. The error is logged and the line
                // yields null.
                HC05ScanResult sr = new HC05ScanResult();
                sr.BD_ADDR = formatAddr(bits[0]);
                sr.CLASS = bits[1];
                string rssi_str = bits[2];
                byte[] arrByte = new byte[2];
                // The four hex digits are a 16-bit two's-complement value, high byte first. The
                // array is filled low byte first for BitConverter, which on a little-endian
                // machine reads "FFAE" as -82.
                arrByte[1] = Convert.ToByte(rssi_str.Substring(0, 2), 16);
                arrByte[0] = Convert.ToByte(rssi_str.Substring(2, 2), 16);
                short rssi = BitConverter.ToInt16(arrByte, 0);
                sr.RSSI = rssi;
                return sr;
        
            }
            catch (Exception exp)
            {
                LogBinMsg.getLog().writeError(exp);
                return null;
            }
        }
        /// <summary>
        /// 	XXXX:XX:XXXXXX format of s        
        /// </summary>
        public static string formatAddr(string s)
        {
            // Pads the three parts to 4, 2 and 6 hex digits and regroups the 12 digits as colon
            // pairs. For example, "2019:3:124410" becomes "20:19:03:12:44:10".
            var bits = s.Split(':');
            if (bits[0].Length < 4)
            {
                bits[0] = bits[0].PadLeft(4, '0');
            }
            if (bits[1].Length < 2)
            {
                bits[1] = bits[1].PadLeft(2, '0');
            }
            if (bits[2].Length < 6)
            {
                bits[2] = bits[2].PadLeft(6, '0');
            }
            var s1 = (bits[0] + bits[1] + bits[2]);
            StringBuilder sb = new StringBuilder();
            for (var i = 0; i < s1.Length; i += 2)
            {
                sb.Append(s1[i]).Append(s1[i + 1]);
                if (i + 2 < s1.Length)
                {
                    sb.Append(":");
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 	xxxx,xx,xxxxxx format of string
        /// </summary>
        public static string toConnFormat(string s)
        {
            // Needs the six-part form from formatAddr; for example, "20:19:03:12:44:10" gives
            // "2019,3,124410".
            var bits = s.Split(':');
            var p1 = bits[0] + bits[1];
            var p2 = bits[2];
            var p3 = bits[3] + bits[4] + bits[5];
            StringBuilder sb = new StringBuilder();
            sb.Append(trimZero(p1)).Append(",");
            sb.Append(trimZero(p2)).Append(",");
            sb.Append(trimZero(p3));
            return sb.ToString();
        }

        /// <summary>
        /// Strips leading '0' characters; for example, "03" gives "3", and "0000" leaves nothing.
        /// </summary>
        public static string trimZero(string s)
        {
            var pos = -1;
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] != '0')
                {
                    break;
                }
                pos = i;
            }
            if (pos >= 0)
            {
                return s.Substring(pos + 1);
            }
            return s;
        }

        public static void test()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("+INQ:1904:25:104947,200418,FFBC").Append("\r\n");
            sb.Append("+INQ:2019:3:300C63,200418,FFCD").Append("\r\n");
            sb.Append("+INQ:1904:25:104947,200418,FFBD").Append("\r\n");
            sb.Append("+INQ:2019:3:300C63,200418,FFC8").Append("\r\n");
            sb.Append("OK").Append("\r\n");
            foreach (var sr1 in toList(sb.ToString()))
            {
                LogBinMsg.getLog().log(sr1.BD_ADDR);
                LogBinMsg.getLog().log("toConnFormat=" + HC05ScanResult.toConnFormat(sr1.BD_ADDR));
            }
        }

      
    }
}
