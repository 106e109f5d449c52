using System.Collections.Generic;
using System.Threading;
using WeldaRex.cbc;
using Xunit;

namespace Tests.Transports
{
    public class CbcTests
    {
        private class Host : ICBCParent
        {
            public DevObjCBC Dev;
            public List<string> Msgs = new List<string>();
            public DevObjCBC getDev() { return Dev; }
            public void waiting(Thread t) { t.Start(); t.Join(); }
            public void waitCompleted() { }
            public void showMsg(string msg, bool isError = false) { Msgs.Add(msg); }
            public void appendMsg(string msg) { Msgs.Add(msg); }
        }

        [Fact]
        public void ScriptRunsOnTheJigAndRestoresItsDelays()
        {
            var host = new Host { Dev = new DevObjCBC() };
            host.Dev.open(Stub.Tty("CBC"));
            try
            {
                Assert.Equal("2.7", host.Dev.CMD_GET_VERSION());
                var script = new CBC_Script(new[] { "ADAP_ON", "WAIT,10", "CBC_CMD,4", "CBC_RAW,01 02 03", "ADAP_OFF" });
                script.run(host.Dev, host);
                Assert.Contains("[CBC_CMD] 4", host.Msgs);
                Assert.Contains("[CBC_RAW] 01 02 03", host.Msgs);
                Assert.Equal("finish successfully", host.Msgs[host.Msgs.Count - 1]);
                Assert.Equal(500u, host.Dev.CMD_GET_ADAP_ON_DELAY_TIME());

                var rx = host.Dev.CMD_SEND_CBC2_RAW_MANUAL(new byte[] { CBC_Commands.CBC2_READ_BD_ADDR });
                Assert.Equal("11:22:33:44:55:66", rx.getBdAddr(true));
                Assert.Equal("11:22:33:44:55:67", rx.getBdAddr(false));
                Assert.Throws<System.Exception>(() => new CBC_Script(new[] { "WAIT,x" }));
            }
            finally
            {
                host.Dev.close();
            }
        }

        [Fact]
        public void UserPatternReadFromFlashWritesBackTheSameRecordEachTime()
        {
            byte crc = System.BitConverter.GetBytes(WeldaRex.Crc16.ComputeCRC16(new byte[] { 1, 2, 3 }))[0];
            // Three command bytes with the CRC appended (0x80 | 4) and a five-letter description.
            var raw = new List<byte> { 0, 10, 0, 20, 0, 0, 0x84, 5, CBC_USER_PATTERN.CBC_CMD_OPT_1, 1, 2, 3, crc, 0, 0, 0, 0 };
            raw.AddRange(System.Text.Encoding.ASCII.GetBytes("HELLO"));
            raw.AddRange(new byte[19]);

            var pattern = new CBC_USER_PATTERN(raw.ToArray());
            Assert.Equal(raw, pattern.toBytes());
            Assert.Equal(raw, pattern.toBytes());
        }
    }
}
