/*
 * Wraps one FDSG_Wave_Mode as a custom wave setting and converts it to and from bytes. The byte[]
 * constructor reads that mode's 39-byte layout, and toBinaryData returns the mode's bytes
 * unchanged after logging their count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WeldaRex.enum_struct.ha.HA_FDSG
{
    public class FDSG_CustWave_Setting
    {
        private FDSG_Wave_Mode fDSG_Wave_Mode;
        private LogBinMsg _log = LogBinMsg.getLog();
        public FDSG_CustWave_Setting()
        {
            fDSG_Wave_Mode = new FDSG_Wave_Mode();
        }

        public FDSG_CustWave_Setting(byte[] data)
        {
            clear();
            System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            // A buffer shorter than the mode's fixed fields makes the read throw
            // EndOfStreamException.
            this.fDSG_Wave_Mode = FDSG_Wave_Mode.read(br);
        }

        private void clear()
        {
            this.fDSG_Wave_Mode = null;
        }

        public byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            dataList.AddRange(fDSG_Wave_Mode.toBinaryData());
            _log.log("--------------FDSG_CustWave_Setting-----------------");
            System.Console.WriteLine("total FDSG_CustWave_Setting size = " + dataList.Count.ToString());
            _log.log("total FDSG_CustWave_Setting size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }
}
