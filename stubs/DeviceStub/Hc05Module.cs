// Device stand-in: an HC-05 Bluetooth module in master role. It answers the AT commands the library
// sends (role, init, password, class, inquiry mode, inquiry, remote name, address, version, link,
// disconnect), lists the headsets in range on AT+INQ, and on AT+LINK drops DSR (through the
// ptsN.dsr-low file the ioctl shim reads) and passes bytes to and from the linked headset, whose
// PA frames go to Headset. Text starting with "AT" is still taken as a command while linked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DeviceStub
{
    public class Hc05Module : SerialProtocol
    {
        public class Remote
        {
            public string Addr;      // NAP:UAP:LAP as the module prints it
            public string Class;
            public short Rssi;
            public string Name;
        }

        public string Addr = "98d3:31:fd5f2a";
        public readonly List<Remote> InRange = new List<Remote>
        {
            new Remote { Addr = "1904:25:104947", Class = "240404", Rssi = -40, Name = "Stub Headset A" },
            new Remote { Addr = "2019:3:300c63", Class = "240404", Rssi = -60, Name = "Stub Headset B" },
        };
        public Func<byte[], byte[]> Headset = b => new byte[0];
        public string Linked;
        public string Role = "0", Password = "1234", DeviceClass = "0", Inqm = "1,5,24";
        private readonly StringBuilder _line = new StringBuilder();

        private string DsrFlag
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DEVICE_STUB_DIR") ?? "/tmp/devicestub";
                return Path.Combine(dir, "pts" + Path.GetFileName(Slave) + ".dsr-low");
            }
        }

        public override void Receive(byte[] data)
        {
            if (Linked != null && _line.Length == 0 && !(data.Length >= 2 && data[0] == 'A' && data[1] == 'T'))
            {
                byte[] answer = Headset(data);
                if (answer.Length > 0) Send(answer);
                return;
            }
            _line.Append(Encoding.ASCII.GetString(data));
            string text = _line.ToString();
            int end;
            while ((end = text.IndexOf("\r\n")) >= 0)
            {
                string cmd = text.Substring(0, end);
                text = text.Substring(end + 2);
                string reply = At(cmd);
                if (reply != null) Send(Encoding.ASCII.GetBytes(reply));
            }
            _line.Clear().Append(text);
        }

        private static string Conn(string addr)
        {
            return addr.Replace(':', ',').ToLower();
        }

        private string At(string cmd)
        {
            string u = cmd.ToUpper();
            string arg = cmd.Contains("=") ? cmd.Substring(cmd.IndexOf('=') + 1) : "";
            if (u == "AT" || u == "AT+INIT" || u == "AT+INQC" || u == "AT+RMAAD" || u.StartsWith("AT+UART=")) return "OK\r\n";
            if (u.StartsWith("AT+ROLE=")) { Role = arg; return "OK\r\n"; }
            if (u.StartsWith("AT+PSWD=")) { Password = arg; return "OK\r\n"; }
            if (u.StartsWith("AT+CLASS=")) { DeviceClass = arg; return "OK\r\n"; }
            if (u.StartsWith("AT+CMODE=")) return "OK\r\n";
            if (u == "AT+INQM?") return "+INQM:" + Inqm + "\r\nOK\r\n";
            if (u.StartsWith("AT+INQM=")) { Inqm = arg; return "OK\r\n"; }
            if (u == "AT+VERSION?") return "+VERSION:hc01.comV2.1\r\nOK\r\n";
            if (u == "AT+ADDR?") return "+ADDR:" + Addr + "\r\nOK\r\n";
            if (u == "AT+INQ")
            {
                if (Role != "1") return "ERROR:(16)\r\n";
                return string.Concat(InRange.Select(r => "+INQ:" + r.Addr + "," + r.Class + "," + ((ushort)r.Rssi).ToString("X4") + "\r\n")) + "OK\r\n";
            }
            if (u.StartsWith("AT+RNAME?"))
            {
                string a = cmd.Substring("AT+RNAME?".Length).Trim().ToLower();
                Remote r = InRange.FirstOrDefault(x => Conn(x.Addr) == a);
                return r == null ? "FAIL\r\n" : "+RNAME:" + r.Name + "\r\nOK\r\n";
            }
            if (u.StartsWith("AT+LINK="))
            {
                Remote r = InRange.FirstOrDefault(x => Conn(x.Addr) == arg.ToLower());
                if (r == null) return "FAIL\r\n";
                Linked = r.Addr;
                File.WriteAllText(DsrFlag, r.Addr);
                return "OK\r\n";
            }
            if (u == "AT+DISC")
            {
                bool was = Linked != null;
                Linked = null;
                File.Delete(DsrFlag);
                return was ? "+DISC:SUCCESS\r\nOK\r\n" : "+DISC:LINK_LOSS\r\nOK\r\n";
            }
            return "ERROR:(0)\r\n";
        }
    }
}
