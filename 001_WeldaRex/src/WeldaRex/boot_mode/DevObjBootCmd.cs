/*
 * Drives a device in boot mode over a serial link. Each command builds a frame that starts with
 * TX_H, registers the expected reply with _parser.setWaitCmd, writes the frame, waits on the
 * returned ack and then checks the fields the reply echoes back. The low-level commands
 * (CMD_REG_READ/WRITE, CMD_STORAGED, CMD_IOCTL, CMD_MORE_FRAME and CMD_MORE_FRAME2) carry the
 * register helpers, the flash erase/read/write helpers and the chip-identification routines. init
 * must run first, because it caches the chip and flash IDs in _devInfo and most later methods
 * branch on them. Flash writes announce a transfer, stream chunks and compare a local CRC with the
 * device's, while reads pull chunks until the requested length arrives; both update the progress
 * counters behind LoadedCount.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

using System.Linq;

using System.Text;
using WeldaRex.enum_struct;
using WeldaRex.Properties;

using System.IO;

namespace WeldaRex.boot_mode
{
    /// <summary>
    /// The port, parser, logger, port name and write method used throughout are inherited members,
    /// since none are declared here. Every command method registers its expected reply with
    /// _parser.setWaitCmd before calling write, then throws if the ack reports no response.
    /// </summary>
    public class DevObjBootCmd: DevObjBoot, ICommonRW
    {
        /// <summary>
        /// Two-byte header placed at the start of every request frame this class builds.
        /// </summary>
        public static readonly byte[] TX_H = new byte[] { 0x50, 0x58 };//PX
        public static readonly byte[] RX_H = new byte[] { 0x70, 0x78 };//px

       
        /// <summary>
        /// Bases for the _BB, _PMU, _RF and _AUDIO register helpers. Those helpers take a word
        /// index, not a byte address, and add index * 4 to the base.
        /// </summary>
        public static readonly uint BASE_ADDR_BB = 0x4001C600;
        public static readonly uint BASE_ADDR_PMU = 0x4001CE00;
        public static readonly uint BASE_ADDR_RF = 0x4001C400;
        public static readonly uint BASE_ADDR_CODEC = 0x4001CC00;


        /// <summary>
        /// Values for the type byte of CMD_REG_READ and CMD_REG_WRITE; every register helper in
        /// this class passes 0.
        /// </summary>
        public const byte CMD_REG_type_4bytes = 0;
        public const byte CMD_REG_type_2bytes = 1;
        public const byte CMD_REG_type_1bytes = 2;

        /// <summary>
        /// Values for the storage type byte of CMD_STORAGED. Memory (0) matches writeMemory and
        /// common_read_memory; flash (1) matches common_write_flash and common_read_flash.
        /// </summary>
        public const byte CMD_STORAGE_memory = 0;
        public const byte CMD_STORAGE_flash = 1;
        public const byte CMD_STORAGE_EEProm = 2;

        /// <summary>
        /// _loadMoreCount adds up the payload bytes sent by the chunk writers for the current
        /// image. _loadedCount holds the bytes of finished image writes, or during a read the bytes
        /// received so far.
        /// </summary>
        int _loadMoreCount = 0;
        int _loadedCount = 0;

        /// <summary>
        /// Running sum of milliseconds spent waiting inside CMD_MORE_FRAME(buf, ...) and the number
        /// of such calls; AverageDeltaTime reads both. common_write_flash resets them to zero, and
        /// CMD_MORE_FRAME2 never adds to them.
        /// </summary>
        double _total_delta_time = 0;
        double _total_more_frame_count = 0;


        /// <summary>
        /// Zeroes both progress counters; writeFlash(ReadImageFile) calls it first so LoadedCount
        /// starts from 0 for a whole image set.
        /// </summary>
        public void resetCount()
        {
            _loadMoreCount = 0;
            _loadedCount = 0;
        }
        /// <summary>
        /// Progress in bytes: finished images plus the chunks already sent for the current one.
        /// Example: after one 4096-byte image and 480 bytes of the next, it reports 4576.
        /// </summary>
        public int LoadedCount
        {
            get { return _loadMoreCount + _loadedCount; }
        }

        /// <summary>
        /// Cached identity of the connected chip. loadDevInfo fills it, and initRegister also sets
        /// the chip ID. Fields are internal, so code outside this assembly only reads them through
        /// properties, apart from the ChipID setter.
        /// </summary>
        public class DeviceInfo
        {
            internal uint _flash_id = 0;
            internal uint _chip_id = 0;
            internal byte _pa_no = 0;
            internal byte _eco = 0;
            internal bool _is_cpt = false;
            internal byte _gd_status2 = 0;

            /// <summary>
            /// Clears the identity fields before loadDevInfo refills them; _gd_status2 is not
            /// touched here and only changes in the 279 status routines.
            /// </summary>
            public void clear()
            {
                _flash_id = 0;
                _chip_id = 0;
                _pa_no = 0;
                _eco = 0;
                _is_cpt = false;
            }
            public byte GD_Status2
            {
                get { return _gd_status2; }
            }
            public bool IsCPT
            {
                get { return _is_cpt; }
            }
            public uint FlashID
            {
                get { return _flash_id; }
            }
            public uint ChipID
            {
                get { return _chip_id; }
                set { _chip_id = value; }
            }
            public byte PA_No
            {
                get { return _pa_no; }
            }
            public byte ECO
            {
                get { return _eco; }
            }
        }

        /// <summary>
        /// One instance shared by every chip-dependent branch in this class; ChipID and FlashID
        /// read 0 until initRegister or loadDevInfo has run.
        /// </summary>
        DeviceInfo _devInfo = new DeviceInfo();
        public DeviceInfo DevInfo
        {
            get { return _devInfo; }
        }

        /// <summary>
        /// Only assigned here, so common_write_flash takes its pipelined branch; the else branch
        /// sends chunks one at a time, waiting for each ack.
        /// </summary>
        bool _is_using_buffer = true;

        public DevObjBootCmd()
        {

        }
        /// <summary>
        /// Binds the instance to an existing SerialPort; the port is only stored, not opened or
        /// configured, here.
        /// </summary>
        public DevObjBootCmd(SerialPort sp)
        {
            _port = sp;
        }
        /// <summary>
        /// Bring-up sequence after boot mode has been entered. loadDevInfo must precede
        /// disableAdinReset279, write281gd and downloadPlugin, because all three branch on the chip
        /// and flash IDs it caches. With is_speed_up false, the plugin download, CMD_SPEED_UP and
        /// the boot-agent flag update are all skipped.
        /// </summary>
        public void init(bool is_speed_up= true)
        {
            initRegister();
            loadDevInfo();
            disableAdinReset279();
            write281gd();
            if (is_speed_up)
            {
                downloadPlugin();
                update_bootagent_flag();
            }
        }
        

        /// <summary>
        /// Runs only for chips matched by is279. It clears bit 4 of the register at 0x4001CEA8 with
        /// a masked write and logs the value before and after, so the change can be checked in the
        /// log.
        /// </summary>
        void disableAdinReset279()
        {
            if (VersionCheckUtil.is279(_devInfo.ChipID)==false)
            {
                return;
            }
            uint addr = 0x4001CEA8;
            uint val_ = common_read_register(addr);
            _log.log("1.addr=0x" + addr.ToString("X"));
            _log.log("1.val_=0x" + val_.ToString("X"));
            _log.log("1.val_=BIT4=" + (val_ & 0x00000010).ToString());

            // Data 0 with mask 0x10 clears only bit 4 and keeps the rest, e.g. 0x0000001F becomes
            // 0x0000000F.
            common_write_register(addr, 0, 0x00000010);


            val_ = common_read_register(addr);
            _log.log("2.addr=0x" + addr.ToString("X"));
            _log.log("2.val_=0x" + val_.ToString("X"));
            _log.log("2.val_=BIT4=" + (val_ & 0x00000010).ToString());

        }
        /// <summary>
        /// Runs only when the chip matches is279 and the flash ID's low byte is 0xC8. It saves four
        /// controller registers, writes two setup values and stores the low byte of a result
        /// register in _devInfo._gd_status2. It then writes the saved values back. Bit 2 of
        /// 0x4001E0B4 selects which of two register banks is used.
        /// </summary>
        public void read_279_gd_status2()
        {
            // (byte)0xFF is widened back to uint, so this tests the lowest byte of FlashID; e.g.
            // 0x001540C8 gives 0xC8 and passes.
            bool is_gd = (_devInfo.FlashID & (byte)0xFF) == 0xC8;
            if ((VersionCheckUtil.is279(_devInfo.ChipID) && is_gd) == false)
            {
                return;
            }

            bool is_NINTH_1 = (common_read_register(((uint)0x4001E0B4)) & 0x00000004) != 0;

            // Holds each original value keyed by its address, for the restore loop at the end.
            // Only the four addresses read into it are restored; the result register is only read.
            Dictionary<uint, uint> reg_org = new Dictionary<uint, uint>();
            if (is_NINTH_1)
            {
                foreach (uint w in new uint[] { 0x4000200C, 0x40002000, 0x40002008, 0x40002010 })
                {
                    reg_org[w] = common_read_register(w);
                }
                // The snapshot above is taken before these writes, so it holds the values from
                // before the call. The result register is read only after both writes.
                common_write_register(0x4000200C, 0x35430880);
                common_write_register(0x40002000, 0x00000009);
                _devInfo._gd_status2 = (byte)(common_read_register(0x40002018) & 0x000000FF);
            }
            else
            {
                foreach (uint w in new uint[] { 0x4001DE0C, 0x4001DE00, 0x4001DE08, 0x4001DE10 })
                {
                    reg_org[w] = common_read_register(w);
                }
                common_write_register(0x4001DE0C, 0x35430880);
                common_write_register(0x4001DE00, 0x00000009);
                _devInfo._gd_status2 = (byte)(common_read_register(0x4001DE18) & 0x000000FF);
            }
            // Puts the four registers back as they were before the call. If any register access
            // above throws, the exception propagates and this restore does not run.
            foreach (KeyValuePair<uint, uint> kp in reg_org)
            {
                common_write_register(kp.Key, kp.Value);
            }
            _log.log("_devInfo._gd_status2=0x" + _devInfo._gd_status2.ToString("X"));
        }
        /// <summary>
        /// Applies the same guard, bank choice, snapshot and status read as read_279_gd_status2. It
        /// then runs a further write sequence on the same bank, whose stages the inline comments
        /// label, and finally restores the saved registers. _gd_status2 keeps the value read before
        /// that sequence.
        /// </summary>
        public void write_279_gd_status2()
        {
            bool is_gd = (_devInfo.FlashID & (byte)0xFF) == 0xC8;
            if ((VersionCheckUtil.is279(_devInfo.ChipID) && is_gd) == false)
            {
                return;
            }


            bool is_NINTH_1 = (common_read_register(((uint)0x4001E0B4)) & 0x00000004) != 0;


            Dictionary<uint, uint> reg_org = new Dictionary<uint, uint>();
            if (is_NINTH_1)
            {
                foreach (uint w in new uint[] { 0x4000200C, 0x40002000, 0x40002008, 0x40002010 })
                {
                    reg_org[w] = common_read_register(w);
                }
                common_write_register(0x4000200C, 0x35430880);
                common_write_register(0x40002000, 0x00000009);
                _devInfo._gd_status2 = (byte)(common_read_register(0x40002018) & 0x000000FF);

                common_write_register(0x4000200C, 0x05430880); //write STATUS2
                common_write_register(0x40002008, 0x80020306);
                common_write_register(0x40002000, 0x0000000B);
                common_write_register(0x4000200C, 0x05402800); //write EN
                common_write_register(0x40002010, 0x00020001);// length=1 (bit16~bit24), data=0x02 (COMPARE=0:DQ2 should be 0x02, COMPARE=1:DQ2 should be 0x02 )
                common_write_register(0x40002000, 0x00000007);
            }
            else
            {
                foreach (uint w in new uint[] { 0x4001DE0C, 0x4001DE00, 0x4001DE08, 0x4001DE10 })
                {
                    reg_org[w] = common_read_register(w);
                }
                common_write_register(0x4001DE0C, 0x35430880);
                common_write_register(0x4001DE00, 0x00000009);
                _devInfo._gd_status2 = (byte)(common_read_register(0x4001DE18) & 0x000000FF);

                common_write_register(0x4001DE0C, 0x05430880);//write STATUS2
                common_write_register(0x4001DE08, 0x80020306);
                common_write_register(0x4001DE00, 0x0000000B);
                common_write_register(0x4001DE0C, 0x05402800);//write EN
                common_write_register(0x4001DE10, 0x00020001);// length=1 (bit16~bit24), data=0x02 (COMPARE=0:DQ2 should be 0x02, COMPARE=1:DQ2 should be 0x02 )
                common_write_register(0x4001DE00, 0x00000007);
            }
            foreach (KeyValuePair<uint, uint> kp in reg_org)
            {
                common_write_register(kp.Key, kp.Value);
            }
            _log.log("_devInfo._gd_status2=0x" + _devInfo._gd_status2.ToString("X"));
        }
        /// <summary>
        /// Runs only for chips matched by is281 whose flash ID low byte is 0xC8. It replays the
        /// register script stored in the GD_QuadModeEnable resource: each usable row gives a hex
        /// address, data and mask in fields 1 to 3, applied as a masked write. Field 0 is not read.
        /// </summary>
        void write281gd()
        {
            bool is_gd = (_devInfo.FlashID & (byte)0xFF) == 0xC8;
            if (VersionCheckUtil.is281(_devInfo.ChipID) && is_gd)
            {
                // Splitting on '\n' leaves a trailing '\r' on each row when the text has Windows
                // line ends; the Trim calls below remove it.
                string[] regs = Properties.Resources.GD_QuadModeEnable.Split('\n');

                foreach (string row in regs)
                {
                    // Rows that are blank, or whose first non-space character is #, are comments
                    // and are skipped.
                    if (row.Trim().Length == 0 || row.Trim().StartsWith("#"))
                    {
                        continue;
                    }
                    string inf = row;
                    if (inf.IndexOf("#") != -1)
                    {
                        // Cuts at the first #, so a note after the fields is dropped before
                        // splitting. The index comes from row rather than inf, but both hold the
                        // same untrimmed text at this point.
                        inf = inf.Substring(0, row.IndexOf("#") );
                    }
                    inf = inf.Trim();
                    string[] values=inf.Split(',');
                    // Rows with fewer than four fields are skipped silently. Convert.ToUInt32 with
                    // base 16 accepts an optional 0x prefix and throws FormatException on anything
                    // else, and that exception propagates out of init.
                    if (values.Length >= 4)
                    {
                        uint addr = Convert.ToUInt32(values[1].Trim(), 16);
                        uint data = Convert.ToUInt32(values[2].Trim(), 16);
                        uint mask = Convert.ToUInt32(values[3].Trim(), 16);


                        common_write_register(addr, data, mask);
                    }
                }
            }

        }
             
        /// <summary>
        /// Reports bit 5 of the register at 0x4001E0B4 (the same register whose bit 2 picks the
        /// bank above). For example, a value of 0x24 gives true and 0x04 gives false.
        /// </summary>
        public bool isFPGA()
        {
            uint val_ajust = common_read_register(0x4001E0B4);
            return (((val_ajust >> 5) & 0x01) != 0);
        }
        /// <summary>
        /// Tests bit 15 (mask 0x8000) of a PMU word: word 60 for is279 chips and word 62 for is327.
        /// Any other chip gets false without any register read. It relies on _devInfo.ChipID being
        /// set first, which loadDevInfo does before calling it.
        /// </summary>
        public bool isCPT()
        {

            if (VersionCheckUtil.is279(_devInfo.ChipID))
            {
                return ((common_read_register_PMU(60) & 0x00008000) != 0);//parameter 2 add "_PMU_"
            }
            if (VersionCheckUtil.is327(_devInfo.ChipID))
            {
                return ((common_read_register_PMU(62) & 0x00008000) != 0);//parameter 2 add "_PMU_"
            }
            return false;
        }


        /// <summary>
        /// The chip ID is loaded first because readPartNo and isCPT read it from _devInfo, and
        /// readECO takes it as an argument. If readECO throws for an unknown chip, ECO and the CPT
        /// flag stay at their cleared values and the exception propagates.
        /// </summary>
        public  void loadDevInfo()
        {
            _devInfo.clear();
            _devInfo._chip_id = readChipID();
            _devInfo._flash_id = CMD_IOCTL_Flash_Get_RDID();
            _devInfo._pa_no = readPartNo();
            _devInfo._eco = readECO(_devInfo._chip_id);
            _devInfo._is_cpt = isCPT();
        }
        /// <summary>
        /// First register exchange after sync. It reads 0x4001CE7C with up to three attempts and
        /// rethrows the last failure if all fail. It then clears bits 12 to 14 at that address and
        /// bit 3 at 0x4001CEA8. For is281 chips, the low byte of 0x4001CF40 is set to 0xA5 before
        /// those two writes and to 0xFF after them.
        /// </summary>
        public void initRegister()
        {
            Thread.Sleep(2);
            byte[] buffer = null;
            Exception ex = null;
            // A successful read reaches the break. A throw stores the exception and retries
            // immediately, with no delay between attempts.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    buffer = CMD_REG_READ(0, 0x4001CE7C);                    
                    _log.log("initRegister, i=" + i.ToString());
                }
                catch (Exception e)
                {
                    ex = e;
                    continue;
                }
                break;
            }
            // buffer is still null only when all three attempts threw, so ex holds the last
            // exception here.
            if (buffer == null)
            {
                throw ex;
            }


            // The chip ID is stored here, ahead of loadDevInfo, because the is281 branches below
            // need it; loadDevInfo later clears it and reads it again.
            _devInfo._chip_id=readChipID();
            uint val_4 = 0;
            if (VersionCheckUtil.is281(_devInfo._chip_id))
            {
                byte[] buffer_281 = CMD_REG_READ(0, 0x4001CF40);
                val_4 = BitConverter.ToUInt32(buffer_281, 0);
                // Keeps the upper 24 bits and sets the low byte to 0xA5, e.g. 0x12345678 becomes
                // 0x123456A5.
                val_4 &= 0xFFFFFF00;
                val_4 |= 0xA5;
                CMD_REG_WRITE(0, 0x4001CF40, val_4);
            }

            // Uses the value read in the retry loop. Mask 0xFFFF8FFF clears bits 12 to 14 only,
            // e.g. 0x0000F123 becomes 0x00008123.
            uint val_1 = BitConverter.ToUInt32(buffer, 0);
            uint val_2 = val_1 & 0xFFFF8FFF;
            CMD_REG_WRITE(0, 0x4001CE7C, val_2);

            buffer = CMD_REG_READ(0, 0x4001CEA8);
            uint val_3 = BitConverter.ToUInt32(buffer, 0);
            // Clears bit 3 only, e.g. 0x0000001F becomes 0x00000017.
            uint val_5 = val_3 & 0xFFFFFFF7;
            CMD_REG_WRITE(0, 0x4001CEA8, val_5);

            if (VersionCheckUtil.is281(_devInfo._chip_id))
            {
                
                // val_4 already ends in 0xA5, so OR-ing 0xFF keeps the saved upper bits and sets
                // the low byte to 0xFF, e.g. 0x123456A5 becomes 0x123456FF.
                val_4 |= 0xFF;
                CMD_REG_WRITE(0, 0x4001CF40, val_4);
            }
        }

        /// <summary>
        /// Command 0xA1 with a body of cmd, data length, requested read length, then the data. The
        /// length byte is 3 + data.Length cast to byte, so data must not exceed 252 bytes. The
        /// bytes returned come from the reply, not from read_length.
        /// </summary>
        public byte[] CMD_FLASH_MANUAL_READ(byte cmd, byte read_length, byte[] data)
        {
            // The expected reply is registered before the frame is written; every command method
            // in this class follows that order.
            BootMode_Ack ack = _parser.setWaitCmd(0xA1);
            int msgBody_Length = 3 + data.Length;

            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)msgBody_Length);
            listSend.Add(cmd);
            listSend.Add((byte)data.Length);
            listSend.Add((byte)read_length);
            if (data.Length > 0)
            {
                listSend.AddRange(data);
            }
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }

            // Reply layout used here: byte 3 is the payload length and the payload starts at byte
            // 4. Copying stops at that length or at the end of the reply, whichever comes first,
            // so a short reply yields fewer bytes without an error.
            msgBody_Length = ack.data[3];
            List<byte> listData = new List<byte>();
            for (int i = 4; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }
            return listData.ToArray();
        }
        /// <summary>
        /// Command 0xA0 with a body of cmd, data length, then the data; the length byte is 2 +
        /// data.Length. Only the ack is checked, and no reply payload is read.
        /// </summary>
        public void CMD_FLASH_MANUAL_WRITE(byte cmd, byte[] data)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0xA0);
            int msgBody_Length = 2 + data.Length;

            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)msgBody_Length);
            listSend.Add(cmd);
            listSend.Add((byte)data.Length);
            if (data.Length > 0)
            {
                listSend.AddRange(data);
            }
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Command 0xA2-style framing with code 0x93 and a one-byte body holding the block number;
        /// success is just an ack.
        /// </summary>
        public void CMD_FLASH_OTP_ERASE(byte BLOCK)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x93);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)0x01);
            listSend.Add(BLOCK);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Command 0x92 with a body of block byte, 16-bit offset in BitConverter byte order, then
        /// the data. Unlike the manual commands, the body carries no separate data-length field.
        /// The length byte is 3 + data.Length, so data above 252 bytes would not fit.
        /// </summary>
        public void CMD_FLASH_OTP_WRITE(byte BLOCK, ushort OFFSET, byte[] data)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x92);
            int msgBody_Length = 3 + data.Length;

            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)msgBody_Length);
            listSend.Add(BLOCK);
            listSend.AddRange(BitConverter.GetBytes(OFFSET));
            listSend.AddRange(data);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Command 0x91 with a fixed 4-byte body: block, 16-bit offset, then length. The returned
        /// bytes are cut to the reply's own length byte, which is not compared with BLOCK_LEN.
        /// </summary>
        public byte[] CMD_FLASH_OTP_READ(byte BLOCK, ushort OFFSET, byte BLOCK_LEN)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x91);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)0x04);
            listSend.Add(BLOCK);
            listSend.AddRange(BitConverter.GetBytes(OFFSET));
            listSend.Add(BLOCK_LEN);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }

            int msgBody_Length = ack.data[3];
            List<byte> listData = new List<byte>();
            for (int i = 4; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }
            return listData.ToArray();
        }
        /// <summary>
        /// Command 0x90 with an empty body. Fewer than 4 payload bytes is treated as an error, and
        /// the exception message includes the bytes that did arrive.
        /// </summary>
        public byte[] CMD_FLASH_OTP_INFO()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x90);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)0x00);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }

            int msgBody_Length = ack.data[3];
            List<byte> listData = new List<byte>();
            for (int i = 4; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }

            if (listData.Count < 4)
            {
                throw new Exception("OTP_INFO length not enough 4, info=" + BitConverter.ToString(listData.ToArray()));
            }
            return listData.ToArray();
        }
        /// <summary>
        /// Returns a chip-specific identifier read from words above 0x4001CE00. is281 uses word 59
        /// shifted right by 8, keeping its upper 24 bits. is327 uses word 61 shifted the same way,
        /// but the byte cast leaves only its bits 8 to 15. Other chips use the packing below.
        /// </summary>
        public uint readMFID()
        {
            uint ChipRevision_ADDR = 0x4001CE00;
            if (VersionCheckUtil.is281(_devInfo.ChipID))
            {
                return common_read_register(ChipRevision_ADDR + 4 * 59) >> 8;
            }
            if (VersionCheckUtil.is327(_devInfo.ChipID))
            {
                return (byte)((common_read_register(ChipRevision_ADDR + 4 * 61) >> 8) & 0x00FFFFFF);
            }
            // Default packing: bits 0 to 15 come from word 53, bits 16 to 21 from the low six bits
            // of word 54, and bits 22 to 23 from bits 8 and 9 of word 54. Example: word 53 =
            // 0xABCD1234 and word 54 = 0x0000032A give 0x1234 | 0x2A<<16 | 0x3<<22 = 0x00EA1234.
            uint regval_int6C = common_read_register(ChipRevision_ADDR + 4 * 53);
            uint regval_int70 = common_read_register(ChipRevision_ADDR + 4 * 54);

            uint val_1 = regval_int70;
            uint ret = regval_int6C & (uint)0xFFFF;
            val_1 = (val_1 >> 8) & (uint)3;
            uint val_2 = (uint)regval_int70 & 0x3F;
            return ret | val_2 << 16 | val_1 << 22;
        }

        /// <summary>
        /// Reads 144 bytes at flash address 0 and skips the 4-byte prefix that writeFileSystemTable
        /// writes (two 0xFF bytes and a CRC16). It parses a header from the rest to learn the table
        /// version. Version 1 builds the table from the 140 bytes after the prefix. Version 2 reads
        /// 128 more bytes and builds it from 268. Any other version throws.
        /// </summary>
        public FileSystemTable readFileSystemTable()
        {
            uint addr = 0;
            uint size = 144;
            // Project ID derived from the cached chip ID, so loadDevInfo must already have run.
            byte pId = PartNameUtil.getProjectId(_devInfo.ChipID);
            var result = this.common_read_flash(addr, size);
            FileSystemTable.file_system_table_t fst;
            using (var ms = new BinaryReader(new MemoryStream(result.ToArray())))
            {
                ms.ReadBytes(4);
                fst = FileSystemTable.file_system_table_t.read(ms);
            }
            List<byte> listData;
            FileSystemTable fsTable;
            if (fst._version == 2)
            {
                // Appends flash bytes 144 to 271 to the first read so the reader sees one
                // contiguous block: 144 + 128 = 272 = 4 prefix bytes + 268 table bytes.
                listData = this.common_read_flash(144, 128);
                result.AddRange(listData);
                using (var ms = new MemoryStream(result.ToArray()))
                {
                    var msBr = new BinaryReader(ms);
                    msBr.ReadBytes(4);
                    int len = 268;
                    fsTable = new FileSystemTable(msBr.ReadBytes(len), pId);
                }
            }
            else if (fst._version == 1)
            {
                using (var ms = new MemoryStream(result.ToArray()))
                {
                    var msBr = new BinaryReader(ms);
                    msBr.ReadBytes(4);
                    int len = 140;
                    fsTable = new FileSystemTable(msBr.ReadBytes(len), pId);
                }
            }
            else
            {
                throw new Exception("unknokw FST header version=" + fst._version.ToString());
            }
            return fsTable;
        }

        /// <summary>
        /// Turns the boot-agent plugin off, copies data into device memory at addr through
        /// writeMemory, then turns the plugin on at that same address. Either plugin call throws if
        /// the device does not return 0.
        /// </summary>
        public void downloadPlugin(uint addr, byte[] data)
        {
            List<byte> listData = new List<byte>();
            listData.AddRange(data);

            this.BootAgentPlugin(false, 0x00000000);
            uint len_received = (uint)listData.Count;
            this.writeMemory(addr, len_received, listData);

            this.BootAgentPlugin(true, addr);

            _log.log("[" + _portname + "] BootAgentPluginOK");
        }
        /// <summary>
        /// Chooses by cached chip ID. Version C loads its plugin resource at 0x2001A000. Version G
        /// loads another at 0x2001D000 and then sends CMD_SPEED_UP. Chips matched by is279, is281
        /// or is327 only send CMD_SPEED_UP, and any other chip gets no command. The C and G
        /// branches repeat inline the steps of downloadPlugin(addr, data).
        /// </summary>
        public void downloadPlugin()
        {
            if (_devInfo.ChipID == VersionCheckUtil.CHIP_ID_VERSION_C)//C
            {
                this.BootAgentPlugin(false, 0x00000000);

                byte[] buf3 = Resources.PRU267C_plugin_20190507;
                uint addr_4 = 0x2001A000;
                List<byte> listData = new List<byte>();
                listData.AddRange(buf3);

                uint len_received = (uint)listData.Count;
                this.writeMemory(addr_4, len_received, listData);


                this.BootAgentPlugin(true, addr_4);

                _log.log("[" + _portname + "] BootAgentPluginOK");
            }
            else if (_devInfo.ChipID == VersionCheckUtil.CHIP_ID_VERSION_G) //G
            {
                this.BootAgentPlugin(false, 0x00000000);

                byte[] buf3 = Resources.PRU267G_plugin_20190808;
                uint addr_4 = 0x2001D000;
                List<byte> listData = new List<byte>();
                listData.AddRange(buf3);

                uint len_received = (uint)listData.Count;
                this.writeMemory(addr_4, len_received, listData);

                this.BootAgentPlugin(true, addr_4);

                _log.log("[" + _portname + "] BootAgentPluginOK");
                this.CMD_SPEED_UP();
                _log.log("[" + _portname + "] CMD_SPEED_UP");
            }
            else if (
                VersionCheckUtil.is279(_devInfo.ChipID)
                || VersionCheckUtil.is281(_devInfo.ChipID)
                || VersionCheckUtil.is327(_devInfo.ChipID)
                )
            {
                this.CMD_SPEED_UP();
                _log.log("[" + _portname + "] CMD_SPEED_UP");
            }
        }

        /// <summary>
        /// Loads the 279C plugin resource at 0x2001B000 through the generic downloadPlugin(addr,
        /// data); init does not call this.
        /// </summary>
        public void downloadPlugin_279C_OTP()
        {
            byte[] buffer = Resources.PRU279C_plugin_20210318;
            uint addr = 0x2001B000;
            this.downloadPlugin(addr, buffer);
        }
        

        /// <summary>
        /// IOCTL opcode 1 with both parameters 0. The device must return 1, otherwise this throws.
        /// </summary>
        internal void ExitBootAgent()
        {
            uint OPCODE = 0x00000001;
            uint P1 = 0x0;
            uint P2 = 0x0;
            uint ret_code = CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("ExitBootAgent result_not_1");
            }
            _log.log("ExitBootAgent_OK");
        }
        /// <summary>
        /// IOCTL opcode 0 with a fixed P1. P2 carries the plugin's start address when enabling, and
        /// a second fixed value when disabling. The device must return 0 in both cases.
        /// </summary>
        void BootAgentPlugin(bool isEnable, uint addr)
        {
            uint OPCODE = 0x0;
            uint P1 = 0xbabeface;
            uint P2 = isEnable ? addr : 0xdeadface;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0)
            {
                throw new Exception("BootAgentPlugin " + isEnable.ToString() + " result_not_0");
            }
        }
        /// <summary>
        /// Uses the same opcode as BootAgentPlugin but sends 0 for both parameters, and for this
        /// request the device must answer 1.
        /// </summary>
        public void update_bootagent_flag()
        {
            uint OPCODE = 0x000;
            uint P1 = 0x0;
            uint P2 = 0x0;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("update_bootagent_flag_result_not_0");
            }
        }
        /// <summary>
        /// Same request as update_bootagent_flag except P2 is 4; it also requires a return value of
        /// 1.
        /// </summary>
        public void update_bootagent_flag_Code_ProTect()
        {
            uint OPCODE = 0x000;
            uint P1 = 0x0;
            uint P2 = 0x04;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("update_bootagent_flag_Code_ProTect_result_not_0");
            }
        }

        /// <summary>
        /// Erases [addr, addr + len) one unit at a time. At each step it uses the largest unit (64
        /// KB, then 32 KB, else 4 KB) that is aligned at the current address and strictly smaller
        /// than what remains. Example: addr 0 with len 0x11000 erases 64 KB at 0, then 4 KB at
        /// 0x10000. With len exactly 0x10000 it erases 32 KB, then eight 4 KB units.
        /// </summary>
        public void common_flash_erase(uint addr, uint len, int timeout = 10000)
        {
            uint erase_len_4k = 4 * 1024;
            uint erase_len_32k = 32 * 1024;
            uint erase_len_64k = 64 * 1024;


            uint addr_for = addr;

            // A do-while always runs at least once, so len 0 still erases one 4 KB unit. When less
            // than 4 KB remains, a full 4 KB is still erased, so the erase can run past addr +
            // len; the printed value is that overshoot.
            do
            {
                uint remain_len = len - (addr_for - addr);
                uint erase_len = erase_len_4k;
                if (remain_len > erase_len_64k && addr_for % erase_len_64k == 0)
                {
                    erase_len = erase_len_64k;
                    this.CMD_IOCTL_Flash_Erase_64K(addr_for);
                }
                else if (remain_len > erase_len_32k && addr_for % erase_len_32k == 0)
                {
                    erase_len = erase_len_32k;
                    this.CMD_IOCTL_Flash_Erase_32K(addr_for);
                }
                else
                {
                    this.CMD_IOCTL_Flash_Erase_4K(addr_for);
                }
                addr_for += erase_len;
            } while (addr_for < addr + len);
            Console.WriteLine("\tfinal_exceed_=0x" + (addr_for - (addr + len)).ToString("X"));
        }
        /// <summary>
        /// Acts only when the flash ID's low byte is 0x85. The next byte selects the variant: 0x60
        /// uses the dual setting and 0x42 the quad setting of CMD_IOCTL_PUYA_flash_set_dual_page.
        /// Any other value does nothing.
        /// </summary>
        public void setPageBoundary(bool is_enable)
        {
            if ((_devInfo.FlashID & 0x000000ff) != 0x85)
            {
                return;
            }

            // Bits 8 to 15 of FlashID, e.g. 0x00156085 gives 0x60.
            uint _manu_id = (_devInfo.FlashID >> 8) & 0x000000ff;

            if (_manu_id == 0x60)//PUYA
            {
                bool is_Quad_IO = false;
                this.CMD_IOCTL_PUYA_flash_set_dual_page(is_enable, is_Quad_IO);
            }
            else if (_manu_id == 0x42) //XTX
            {
                bool is_Quad_IO = true;
                this.CMD_IOCTL_PUYA_flash_set_dual_page(is_enable, is_Quad_IO);
            }
        }

        /// <summary>
        /// IOCTL 0xFACB with P1 = 1 for quad and 0 for dual. P2 is 0 to disable, otherwise 0x80 for
        /// dual or 0x10 for quad. In every case, success means the device returns exactly the P2
        /// value it was sent.
        /// </summary>
        public void CMD_IOCTL_PUYA_flash_set_dual_page(bool is_enable, bool is_quad)
        {
            uint OPCODE = 0xFACB;
            uint P1 = (uint)(is_quad ? 1 : 0);
            uint P2 = is_enable ? (uint)0x80 : 0;//general dual, default is 1
            if (is_quad)
            {
                P2 = is_enable ? (uint)0x10 : 0;//general dual, default is 1
            }
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (is_enable)
            {
                if (is_quad)
                {

                    if (ret_code != 0x10)
                    {
                        throw new Exception("CMD_IOCTL_PUYA_flash_set_" + (is_quad ? "quad" : "dual") + "_page enable fail");
                    }
                }
                else
                {
                    if (ret_code != 0x80)
                    {
                        throw new Exception("CMD_IOCTL_PUYA_flash_set_" + (is_quad ? "quad" : "dual") + "_page enable fail");
                    }
                }
            }
            else
            {
                if (ret_code != 0)
                {
                    throw new Exception("CMD_IOCTL_PUYA_flash_set_" + (is_quad ? "quad" : "dual") + "_page disable fail");
                }
            }
        }

        /// <summary>
        /// The 0x00FA IOCTL group takes its sub-operation in P1 and an argument in P2. This request
        /// sends P1 = 0 and P2 = 3 and hands the raw return value to the caller without checking
        /// it.
        /// </summary>
        public uint CMD_IOCTL_Flash_Get_Status()
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x0;
            uint P2 = 0x03;
            return this.CMD_IOCTL(OPCODE, P1, P2);
        }
        /// <summary>
        /// 0x00FA with P1 = 1 and the start address in P2; success is a return of 1. The 32K and
        /// 64K variants below differ only in P1 (2 and 3).
        /// </summary>
        public void CMD_IOCTL_Flash_Erase_4K(uint addr)
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x1;
            uint P2 = addr;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("Flash_Erase_4K result_not_1");
            }
        }
        public void CMD_IOCTL_Flash_Erase_32K(uint addr)
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x2;
            uint P2 = addr;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("Flash_Erase_32K result_not_1");
            }
        }
        public void CMD_IOCTL_Flash_Erase_64K(uint addr)
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x3;
            uint P2 = addr;
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2);
            if (ret_code != 0x1)
            {
                throw new Exception("Flash_Erase_64K result_not_1");
            }
        }
        /// <summary>
        /// 0x00FA with P1 = 0 and a fixed P2. It waits up to 10 s for the reply, or 32 s when
        /// FlashID.is8M matches the cached flash ID, and requires a return of 1.
        /// </summary>
        public void CMD_IOCTL_Flash_Erase_Chip()
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x0;
            uint P2 = 0xbeefface;
            int timeout = 10000;
            if (FlashID.is8M(_devInfo.FlashID))//为8M
            {
                timeout = 32000;
            }
            uint ret_code = this.CMD_IOCTL(OPCODE, P1, P2, timeout);
            if (ret_code != 0x1)
            {
                throw new Exception("Flash_Erase_Chip result_not_1");
            }
        }

        /// <summary>
        /// IOCTL 0xFACC with address and length as P1 and P2; the return value is the device's
        /// CRC16 over that range. Unlike the CRC32 variant, nothing here checks alignment.
        /// </summary>
        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            const uint opcode = 0xFACC;
            uint ret_code = this.CMD_IOCTL(opcode, addr, len, timeout);
            return ret_code;
        }
        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            return this.CMD_IOCTL_Flash_Get_CRC32(addr, len, timeout);
        }
        /// <summary>
        /// addr and len must both be multiples of 4, checked before any traffic. writeFlash passes
        /// the data length that common_write_flash has already required to be a multiple of 4. A
        /// table offset that is not a multiple of 4 still makes this throw, after the data has been
        /// written.
        /// </summary>
        public uint CMD_IOCTL_Flash_Get_CRC32(uint addr, uint len, int timeout = 3000)
        {
            if (addr % 4 != 0)
            {
                throw new Exception("CRC32 data addr must be divisible by 4");
            }
            if (len % 4 != 0)
            {
                throw new Exception("CRC32 data length must be divisible by 4");
            }
            const uint opcode = 0xFACF;
            uint ret_code = this.CMD_IOCTL(opcode, addr, len, timeout);
            return ret_code;
        }
        /// <summary>
        /// Command 0xE0 with a 3-byte body: a mode byte, then the 16-bit nonce in BitConverter byte
        /// order.
        /// </summary>
        public void CMD_CRYPTO_TEST_ENABLE(byte MODE, ushort NONCE)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0xe0);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)0x03);
            listSend.Add(MODE);
            listSend.AddRange(BitConverter.GetBytes(NONCE));
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// 0x00FA with P1 = 0 and P2 = 2. loadDevInfo stores the result as the flash ID, whose low
        /// byte and second byte drive the flash-specific branches in this class.
        /// </summary>
        public uint CMD_IOCTL_Flash_Get_RDID()
        {
            uint OPCODE = 0x00FA;
            uint P1 = 0x0;
            uint P2 = 0x2;
            return this.CMD_IOCTL(OPCODE, P1, P2);
        }
        /// <summary>
        /// Reads the 32-bit word at 0x4001E688; the chip checks from VersionCheckUtil compare this
        /// value.
        /// </summary>
        public uint readChipID()
        {
            uint ChipRevision_ADDR = 0x4001E688;

            return common_read_register(ChipRevision_ADDR);
        }
        /// <summary>
        /// Extracts a 4-bit revision from words above 0x4001CE00, chosen by chip family. Version C
        /// uses bits 0 to 3 of word 63, while version G and is279 use bits 8 to 11 of word 49.
        /// is281 uses bits 28 to 31 of word 58, and is327 uses bits 4 to 7 of word 61. Any other
        /// chip ID throws.
        /// </summary>
        public byte readECO(uint chip_id)
        {
            uint ChipRevision_ADDR = 0x4001CE00;

            if (chip_id == VersionCheckUtil.CHIP_ID_VERSION_C)//C
            {
                uint ChipRevision_ADDR1 = ChipRevision_ADDR + 4 * 63;

                return (byte)(common_read_register(ChipRevision_ADDR1) & 0x0f);

            }
            if (chip_id == VersionCheckUtil.CHIP_ID_VERSION_G)//G
            {
                uint addrG = ChipRevision_ADDR +49 * 4;
                return (byte)((common_read_register(addrG) >> 8) & 0x0f);
            }
            else if (VersionCheckUtil.is279(chip_id))
            {
                uint addr279= ChipRevision_ADDR + 49 * 4;
                return (byte)((common_read_register(addr279) >> 8) & 0x0f);
            }
            else if (VersionCheckUtil.is281(chip_id))
            {

                return (byte)((common_read_register(ChipRevision_ADDR + 58 * 4) >> 28) & 0x0F);

            }
            else if (VersionCheckUtil.is327(chip_id))
            {
                return (byte)((common_read_register(ChipRevision_ADDR + 61 * 4) >> 4) & 0x0F);

            }
            else
            {
                throw new Exception("unknow_chip_id=0x" + chip_id.ToString("X"));
            }
        }
        
        /// <summary>
        /// is281 returns the low byte of word 59 and is327 the low byte of word 62. Other chips
        /// return bits 5 to 12 of word 56, e.g. 0x00001FE0 &gt;&gt; 5 = 0xFF.
        /// </summary>
        public byte readPartNo()
        {
            uint ChipRevision_ADDR = 0x4001CE00;
 
            if (VersionCheckUtil.is281(_devInfo.ChipID))
            {

                return (byte)((common_read_register(ChipRevision_ADDR + 4 * 59)) & 0xFF);
            }
            else if (VersionCheckUtil.is327(_devInfo.ChipID))
            {
                return (byte)((common_read_register(ChipRevision_ADDR + 4 * 62)) & 0xFF);
            }
            else
            {
                return  (byte)((common_read_register(ChipRevision_ADDR + 4 * 56)>>5) & 0xFF);
            }
        }

        /// <summary>
        /// Command 0xFC with a one-byte type (default 1) and its own timeout. A reply shorter than
        /// 8 bytes is rejected; otherwise every byte from index 5 onward is returned, without
        /// reading any length field.
        /// </summary>
        public byte[] CMD_QUERY(byte type = 1, int timeout = 2000)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0xfc);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(0xfc);//cmd_id
            listSend.Add(1);//cmd_length
            listSend.Add(type);//cmd_data
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait(timeout);
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
            if (ack.data.Length < 8)
            {
                throw new Exception(ack.cmd_name + "reply_data_length<8");
            }

            List<byte> listData = new List<byte>();
            for (int i = 5; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
            }
            return listData.ToArray();
        }
        /// <summary>
        /// Builds and writes the block at flash address 0: two 0xFF bytes, a CRC16 from
        /// BootMode_Utils.readEfuseTable_crc16, the table from fst.toBinary(), then padding from
        /// Utils.fourBytesAlignment. If is_erase is true it first erases 0x8C4 bytes, which
        /// common_flash_erase covers with a single 4 KB unit.
        /// </summary>
        public void writeFileSystemTable(FileSystemTable fst, bool is_erase = true)
        {
            ushort crc = BootMode_Utils.readEfuseTable_crc16(this, _devInfo.ChipID);
            if (is_erase)
            {
                this.common_flash_erase(0, 0x8C4);
            }
            List<byte> listData = new List<byte>();
            listData.AddRange(new byte[] { 0xFF, 0xFF });
            listData.AddRange(BitConverter.GetBytes(crc));
            listData.AddRange(fst.toBinary());
            Utils.fourBytesAlignment(listData, 4);
            uint len = (uint)listData.Count;
            this.common_write_flash(0, listData.ToArray());

            // Reads back the same length just written and compares CRC16 values of the two
            // buffers. On a mismatch it logs both full dumps and both CRCs, then throws.
            List<byte> listData_dut = this.common_read_flash(0, len);

            uint crc_img = Crc16.ComputeCRC16(listData.ToArray());
            uint crc_dut = Crc16.ComputeCRC16(listData_dut.ToArray());
            if (crc_img != crc_dut)
            {
                _log.log("fst_img=" + BitConverter.ToString(listData.ToArray()));
                _log.log("fst_dut=" + BitConverter.ToString(listData_dut.ToArray()));
                _log.log("crc_img=0x" + crc_img.ToString("X"));
                _log.log("crc_dut=0x" + crc_dut.ToString("X"));
                throw new Exception("CRC Error : FileSystemTable");
            }
        }

        /// <summary>
        /// Programs a whole image set. It erases the entire chip, enables the page-boundary
        /// setting, writes the file system table, then writes each image that has an entry in that
        /// table, skipping images without one. It returns the elapsed seconds. If any step throws,
        /// setPageBoundary(false) is not reached.
        /// </summary>
        public double writeFlash(ota_rd.ReadImageFile rif)
        {
            resetCount();
            DateTime dtmStart = DateTime.Now;
            this.CMD_IOCTL_Flash_Erase_Chip();
            this.setPageBoundary(true);
            FileSystemTable fst = rif.getFileSystemTable();

            // is_erase is false here and for each image below because the chip erase above has
            // already cleared everything.
            this.writeFileSystemTable(fst, false);

            foreach (ota_rd.ReadImageFile.ImageInfo img in rif._listImageInfo)
            {
                FileSystemTable.FileElement fe = fst.getFileElement(img.name);
                if (fe == null)
                {
                    continue;
                }
                this.writeFlash(fe, img, false);
            }
            this.setPageBoundary(false);
            return DateTime.Now.Subtract(dtmStart).TotalSeconds;
        }
        /// <summary>
        /// Writes one image into the region its table entry describes, then verifies it by CRC. An
        /// AP element goes at the entry offset plus the element's own offset and is limited to the
        /// element's size. A missing or invalid element throws before any flash access.
        /// </summary>
        public void writeFlash(FileSystemTable.FileElement fe, ota_rd.ReadImageFile.ImageInfo ii, bool is_erase = true
            )
        {
            // Restarted per image so that LoadedCount equals the earlier images plus this image's
            // chunks.
            _loadMoreCount = 0;

            List<byte> listData = new List<byte>();
            listData.AddRange(ii.data);
            Utils.fourBytesAlignment(listData, 4);
            Console.WriteLine("image_origion_len=" + ii.data.Length.ToString());
            Console.WriteLine("image_align4__len=" + listData.Count.ToString());

            uint addr = fe.offset;
            uint len = fe.size;
            if (ii.is_AP_Image_Element())
            {
                if (ii._AP_Element == null)
                {
                    throw new Exception("AP_Image_offset_not_found : " + ii.name.ToString() + "(" + ii.get_UUID_No() + ")");
                }
                if (ii._AP_Element.isValid() == false)
                {
                    throw new Exception("AP_Image_Element_is_not_valid : " + ii.name.ToString() + "(" + ii.get_UUID_No() + ")");
                }
                addr += ii._AP_Element.offset;
                len = ii._AP_Element.size;
            }
            // The padded length is compared against the allocation, so a 0x1001-byte image needs
            // at least 0x1004 bytes allocated.
            if (listData.Count > len)
            {
                throw new Exception("[" + ii.name.ToString() + "] image data size (0x" + listData.Count.ToString("X") + ") exceed file system table allocated size (0x" + len.ToString("X") + ") ");
            }

            // When enabled, the erase covers the whole allocated length, not just the data length.
            if (is_erase)
            {
                this.common_flash_erase(addr, len);
            }
            uint len_2 = (uint)listData.Count;

            this.common_write_flash(addr, listData.ToArray());

            // is279, is281 and is327 chips are checked with CRC32: Crc32.crc32_mpeg2 on the host
            // against the device's 0xFACF result. Other chips use CRC16 through 0xFACC. Both
            // checks cover only len_2, the padded data length.
            if (VersionCheckUtil.is279(_devInfo._chip_id) ||
				VersionCheckUtil.is281(_devInfo._chip_id) ||
				VersionCheckUtil.is327(_devInfo._chip_id)
			)
            {

                uint crc_img = Crc32.crc32_mpeg2(listData.ToArray());
                uint crc_dut = this.common_flash_get_crc32(addr, len_2);
                Console.WriteLine("crc32_1=0x" + crc_img.ToString("X"));
                Console.WriteLine("crc32_2=0x" + crc_dut.ToString("X"));

                if (crc_img != crc_dut)
                {
                    _log.log("crc_img=0x" + crc_img.ToString("X"));
                    _log.log("crc_dut=0x" + crc_dut.ToString("X"));
                    throw new Exception("CRC error : " + ii.name.ToString());
                }
            }
            else
            {
                uint crc32_1 = Crc16.ComputeCRC16(listData.ToArray());
                uint crc32_2 = this.common_flash_get_crc16(addr, len_2);
                Console.WriteLine("crc16_1=0x" + crc32_1.ToString("X"));
                Console.WriteLine("crc16_2=0x" + crc32_2.ToString("X"));

                if (crc32_1 != crc32_2)
                {
                    _log.log("crc_img=0x" + crc32_1.ToString("X"));
                    _log.log("crc_dut=0x" + crc32_2.ToString("X"));
                    throw new Exception("CRC error : " + ii.name.ToString());
                }
            }



            // Adds the unpadded image length, while _loadMoreCount counted the padded chunks; this
            // resets it so the total does not count the image twice.
            _loadedCount += ii.data.Length;
            _loadMoreCount = 0;
        }

        /// <summary>
        /// Loads bytes into device memory. It announces a storage-type-0 transfer of len bytes,
        /// then sends 240-byte chunks through CMD_MORE_FRAME, waiting for each ack. Callers in this
        /// class pass listData.Count as len.
        /// </summary>
        public void writeMemory(uint addr, uint len, List<byte> listData)
        {
            int BulkSize = 240;
            List<List<byte>> listBatch = Utils.formBatch(listData.ToArray(), BulkSize);

            this.CMD_STORAGE_WRITE(0x00, addr, len);
            foreach (List<byte> listRemian in listBatch)
            {
                this.CMD_MORE_FRAME(listRemian.ToArray(), true);
            }

        }
        /// <summary>
        /// Streams data to flash at addr after announcing a storage-type-1 transfer of the full
        /// length. It does not erase, so callers erase first. Data must be non-empty and a multiple
        /// of 4 bytes, or this throws before any traffic.
        /// </summary>
        public void common_write_flash(uint addr, byte[] data, int timeout = 10000)
        {
            if (data == null || data.Length == 0)
            {
                throw new Exception("common_write_flash, data empty");
            }
            if (data.Length % 4 != 0)
            {
                throw new Exception("common_write_flash data_length must be divisible by 4");
            }
            // 240 stays below CMD_MORE_FRAME's 255-byte limit. For is279, is281 and is327 chips,
            // 512 matches CMD_MORE_FRAME2's upper limit exactly.
            int BulkSize = 240;

            bool is_new = VersionCheckUtil.is279(_devInfo._chip_id) ||
				VersionCheckUtil.is281(_devInfo._chip_id) ||
				VersionCheckUtil.is327(_devInfo._chip_id);
			if (is_new)
			{
                BulkSize = 512 ;
            }

            List<List<byte>> listBatch = Utils.formBatch(data, BulkSize);

            uint len = (uint)data.Length;
            this.CMD_STORAGE_WRITE(0x01, addr, len);
            _total_delta_time = 0;
            _total_more_frame_count = 0;
            if (_is_using_buffer)
            {
                // Saves the parser's logging flag so the finally block can restore it; during the
                // transfer, logging follows BootMode_Parser.HAS_LOG_MORE_FRAME.
                bool logTxRx = this._parser._isLogTxRx;
                try
                {
                    int check_start = 2;

                    this._parser.IsCountMoreFrame = true;                   
                    this._parser._isLogTxRx = BootMode_Parser.HAS_LOG_MORE_FRAME;
                    // The first check_start chunks are sent without waiting for their acks, and
                    // every later chunk waits for one. Testing iii < listBatch.Count keeps a
                    // one-chunk write within the list.
                    for (int iii = 0; iii < check_start && iii < listBatch.Count; iii++)
                    {
                        if (is_new)
                        {
                            this.CMD_MORE_FRAME2(listBatch[iii].ToArray(), false);
                        }
                        else
                        {
                            this.CMD_MORE_FRAME(listBatch[iii].ToArray(), false);
                        }
                    }
                    for (int iii = check_start; iii < listBatch.Count; iii++)
                    {
                        if (is_new)
                        {
                            this.CMD_MORE_FRAME2(listBatch[iii].ToArray(), true);
                        }
                        else
                        {
                            this.CMD_MORE_FRAME(listBatch[iii].ToArray(), true);
                        }
                    }

                    // Polls the parser's count of received chunk acks up to 400 times, 15 ms apart
                    // (about 6 s). Returning from inside try still runs the finally, which turns
                    // counting off and restores logging.
                    for (int ttt = 0; ttt < 400; ttt++)
                    {
                        if (this._parser.MoreFrameCount >= listBatch.Count)
                        {
                            return;
                        }
                        Thread.Sleep(15);
                    }
                    // Reached only when fewer acks than chunks arrived in time; the message
                    // includes the port name and both counts.
                    throw new Exception("[" + this._portname + "]more_frame_ack_not_enough, _parser.MoreFrameCount=" + this._parser.MoreFrameCount.ToString() +
                        " ,listBatch.Count=" + listBatch.Count.ToString()
                        );
                }
                finally
                {
                    this._parser.IsCountMoreFrame = false;
                    this._parser._isLogTxRx = logTxRx;
				}
            }
            else
            {
                // Unbuffered path: each chunk waits for its own ack, and no final count check is
                // made.
                foreach (List<byte> listRemian in listBatch)
                {
                    if (is_new)
                    {
                        this.CMD_MORE_FRAME2(listRemian.ToArray(), true);
                    }
                    else
                    {
                        this.CMD_MORE_FRAME(listRemian.ToArray(), true);
                    }
                }
            }
        }
        /// <summary>
        /// Reads the region named by a table entry. An offset or size equal to 0xFFFFFFFF is
        /// rejected as a missing image before any traffic.
        /// </summary>
        public List<byte> common_read_flash(FileSystemTable.FileElement fd, int timeout = 10000)
        {
            if (fd.offset == 0xFFFFFFFF)
            {
                throw new Exception(fd.name.ToString() + " image not exist correct.");
            }
            if (fd.size == 0xFFFFFFFF)
            {
                throw new Exception(fd.name.ToString() + " image not exist correct.");
            }
            return this.common_read_flash(fd.offset, fd.size, timeout);
        }
        public List<byte> common_read_flash(uint addr, uint len, int timeout = 10000)
        {
            return this.CMD_STORAGE_READ_range(0x01, addr, len, timeout);
        }
        public List<byte> common_read_memory(uint addr, uint len, int timeout = 10000)
        {
            return this.CMD_STORAGE_READ_range(0x00, addr, len, timeout);
        }
        /// <summary>
        /// Announces a read of len bytes, then pulls chunks with empty CMD_MORE_FRAME requests
        /// until at least len bytes have arrived; the last chunk can push the list past len. For
        /// len 0 one chunk is still requested. The timeout is checked after each chunk, measured
        /// from before the first one.
        /// </summary>
        public List<byte> CMD_STORAGE_READ_range(byte storage_type, uint addr, uint len, int timeout = 10000)
        {
            this.CMD_STORAGE_READ(storage_type, addr, len);

            List<byte> listData = new List<byte>();
            DateTime dtTimeout = DateTime.Now;
            bool logTxRx = this._parser._isLogTxRx;
            try
            {
                this._parser._isLogTxRx = BootMode_Parser.HAS_LOG_MORE_FRAME;
                do
                {
                    byte[] buf = this.CMD_MORE_FRAME();
                    listData.AddRange(buf);
                    // Overwrites _loadedCount with the bytes received so far, so LoadedCount
                    // reports read progress.
                    _loadedCount = listData.Count;
                    if (listData.Count >= len)
                    {
                        break;
                    }
                    TimeSpan tsSpan = DateTime.Now.Subtract(dtTimeout);
                    if (tsSpan.TotalMilliseconds > timeout)
                    {
                        throw new Exception("read timeout");
                    }
                } while (true);
            }
            catch (Exception e)
            {
                // On any failure it logs how many bytes the parser holds and discards them before
                // rethrowing; the finally block still restores the logging flag.
                _log.log("_parser.getBufCount()=" + _parser.getBufCount().ToString());
                _parser.clearBuf();
                throw e;
            }
			finally
			{
                this._parser._isLogTxRx = logTxRx;
            }
            return listData;
        }


        /// <summary>
        /// Command 0x4F with an empty body; it returns once the device acks.
        /// </summary>
        public void CMD_REBOOT()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x4f);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Command 0x30 with a one-byte body of value 1; success is just an ack.
        /// </summary>
        internal void CMD_MODE_SWITCH()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x30);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)1);
            listSend.Add((byte)1);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }

        /// <summary>
        /// Command 0xF0 with an empty body. downloadPlugin sends it for version G and for is279,
        /// is281 and is327 chips.
        /// </summary>
        public void CMD_SPEED_UP()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0xf0);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)0x00);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Sends one chunk as command 0x26, like CMD_MORE_FRAME2, but with stricter rules. The
        /// length must be a multiple of 16 and at most 512, and it always waits for the reply. It
        /// returns the reply payload, whose 16-bit length sits at bytes 3 and 4, with data from
        /// byte 5.
        /// </summary>
        public byte[] CMD_MORE_FRAME2_CPT(byte[] buf)
        {

            if (buf.Length > 512)
            {
                throw new Exception("CMD_MORE_FRAME2 fail, data length exceed 512");
            }
            if (buf.Length % 16 != 0)
            {
                throw new Exception("CMD_MORE_FRAME2_CPT fail, data length % 16 != 0");
            }
            ushort len_2 = (ushort)buf.Length;
            BootMode_Ack ack = _parser.setWaitCmd(0x26);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.AddRange(BitConverter.GetBytes(len_2));
            listSend.AddRange(buf);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }

            int msgBody_Length = BitConverter.ToInt16(ack.data, 3);
            List<byte> listData = new List<byte>();
            for (int i = 5; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }
            return listData.ToArray();
        }
        /// <summary>
        /// Command 0x26 puts a 16-bit length after the command id instead of 0x24's single byte,
        /// which allows chunks of up to 512 bytes. With is_wait_ack false it returns right after
        /// writing. The byte counter grows either way, but the timing totals are never updated.
        /// </summary>
        public void CMD_MORE_FRAME2(byte[] buf, bool is_wait_ack = true)
        {

            if (buf.Length > 512)
            {
                throw new Exception("CMD_MORE_FRAME2 fail, data length exceed 512");
            }

            ushort len_2 = (ushort)buf.Length;
            BootMode_Ack ack = _parser.setWaitCmd(0x26);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.AddRange(BitConverter.GetBytes(len_2));
            listSend.AddRange(buf);
            write(listSend.ToArray(), ack.cmd_name, true);
            if (is_wait_ack)
            {
                ack.wait();
                if (!ack.IS_ACK)
                {
                    throw new Exception(ack.cmd_name + " no response");
                }
            }
            this._loadMoreCount += buf.Length;
        }
        /// <summary>
        /// Zero-length 0x26 request for the next chunk. The reply length is the signed 16-bit value
        /// at bytes 3 and 4, and copying from byte 5 stops at that length.
        /// </summary>
        public byte[] CMD_MORE_FRAME2()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x26);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0x00);
            listSend.Add(0x00);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                _log.log("_parser.getBufCount()=" + _parser.getBufCount().ToString());

                throw new Exception(ack.cmd_name + " no response");
            }

            int msgBody_Length = BitConverter.ToInt16(ack.data, 3);
            List<byte> listData = new List<byte>();
            for (int i = 5; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }
            return listData.ToArray();
        }

        /// <summary>
        /// Mean milliseconds per CMD_MORE_FRAME(buf, ...) call since common_write_flash last reset
        /// the totals, rounded to 4 decimals, or 0 when no call was counted. Example: 3 calls
        /// totalling 45 ms give 15. Calls made without waiting add near-zero times.
        /// </summary>
        public double AverageDeltaTime
        {
            get
            {
                if (this._total_more_frame_count <= 0)
                {
                    return 0;
                }
                return Math.Round(this._total_delta_time / this._total_more_frame_count, 4);
            }
        }
        /// <summary>
        /// Command 0x24 carries the chunk length in one byte, hence the 255-byte limit. Timing
        /// starts after the write, so it measures only the wait for the ack.
        /// </summary>
        public void CMD_MORE_FRAME(byte[] buf, bool is_wait_ack = true)
        {
            if (buf.Length > 255)
            {
                throw new Exception("CMD_MORE_FRAME fail, data length exceed 255");
            }

            BootMode_Ack ack = _parser.setWaitCmd(0x24);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)(buf.Length));
            listSend.AddRange(buf);
            write(listSend.ToArray(), ack.cmd_name, true);
            DateTime dtStart = DateTime.Now;
            if (is_wait_ack)
            {
                ack.wait();
                if (!ack.IS_ACK)
                {
                    throw new Exception(ack.cmd_name + " no response");
                }
            }
            _total_delta_time += DateTime.Now.Subtract(dtStart).TotalMilliseconds;
            _total_more_frame_count++;
            _loadMoreCount += buf.Length;
        }
        /// <summary>
        /// Empty 0x24 request used by CMD_STORAGE_READ_range to fetch the next chunk. Byte 3 of the
        /// reply gives the payload length, and the bytes from index 4 are returned up to that
        /// length.
        /// </summary>
        public byte[] CMD_MORE_FRAME()
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x24);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0x00);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }

            int msgBody_Length = ack.data[3];
            List<byte> listData = new List<byte>();
            for (int i = 4; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
                if (listData.Count >= msgBody_Length)
                {
                    break;
                }
            }
            return listData.ToArray();
        }
        public void CMD_STORAGE_WRITE(byte type, uint addr, uint len)
        {
            this.CMD_STORAGED(false, type, addr, len);
        }
        public void CMD_STORAGE_READ(byte type, uint addr, uint len)
        {
            this.CMD_STORAGED(true, type, addr, len);
        }
        /// <summary>
        /// Opens a transfer with command 0x23 for read or 0x22 for write. The 9-byte body holds the
        /// type, a 32-bit address and a 32-bit length. The reply must be at least 13 bytes and echo
        /// the type at byte 4, the address at bytes 5 to 8 and the length at 9 to 12; otherwise
        /// this throws before any chunk is sent.
        /// </summary>
        public void CMD_STORAGED(bool is_read, byte type, uint addr, uint len)
        {
            byte cmd_id = is_read ? (byte)0x23 : (byte)0x22;
            BootMode_Ack ack = _parser.setWaitCmd(cmd_id);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0x09);
            listSend.Add(type);
            listSend.AddRange(BitConverter.GetBytes(addr));
            listSend.AddRange(BitConverter.GetBytes(len));
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
            if (ack.data.Length < 13)
            {
                throw new Exception("reply_data_length!=13");
            }
            if (type != ack.data[4])
            {
                throw new Exception("reply_type_not_match");
            }
            if (addr != BitConverter.ToUInt32(ack.data, 5))
            {
                throw new Exception("reply_P1_not_match");
            }
            if (len != BitConverter.ToUInt32(ack.data, 9))
            {
                throw new Exception("reply_P2_not_match");
            }
        }
        /// <summary>
        /// Generic 0x25 request whose 12-byte body holds three 32-bit values. The reply must be at
        /// least 20 bytes and echo the opcode, P1 and P2 at offsets 4, 8 and 12; the result is read
        /// from offset 16. Every flash, CRC and plugin helper here goes through this, and timeout
        /// sets how long to wait.
        /// </summary>
        public uint CMD_IOCTL(uint OPCODE, uint P1, uint P2, int timeout = 2000)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x25);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0x0C);
            listSend.AddRange(BitConverter.GetBytes(OPCODE));
            listSend.AddRange(BitConverter.GetBytes(P1));
            listSend.AddRange(BitConverter.GetBytes(P2));
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait(timeout);
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
            if (ack.data.Length < 16 + 4)
            {
                throw new Exception(ack.cmd_name + "reply_data_length!=20");
            }
            if (OPCODE != BitConverter.ToUInt32(ack.data, 4))
            {
                throw new Exception(ack.cmd_name + "reply_OPCODE_not_match");
            }
            if (P1 != BitConverter.ToUInt32(ack.data, 8))
            {
                throw new Exception(ack.cmd_name + "reply_P1_not_match");
            }
            if (P2 != BitConverter.ToUInt32(ack.data, 12))
            {
                throw new Exception(ack.cmd_name + "reply_P2_not_match");
            }

            return BitConverter.ToUInt32(ack.data, 16);//Return Value

        }
        /// <summary>
        /// Command 0x20 with a body of type byte, 32-bit address and 32-bit value. Only the ack is
        /// checked; the value is not read back.
        /// </summary>
        public void CMD_REG_WRITE(byte type, uint addr, uint data)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x20);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add(0x09);
            listSend.Add(type);
            listSend.AddRange(BitConverter.GetBytes(addr));
            listSend.AddRange(BitConverter.GetBytes(data));
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait();
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }

        /// <summary>
        /// With the default full mask this is one plain write. Otherwise it reads the register and
        /// writes (data &amp; mask) | (old &amp; ~mask), keeping the bits outside the mask.
        /// Example: old 0xFF00, data 0x0012 and mask 0x00FF give 0xFF12.
        /// </summary>
        public void common_write_register(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            if (mask == 0xFFFFFFFF)
            {
                this.CMD_REG_WRITE(0x00, addr, data);
                return;
            }
            uint old_value = this.common_read_register(addr, timeout);
            uint new_data = (data & mask) | (old_value & (~mask));
            this.CMD_REG_WRITE(0x00, addr, new_data);
        }
        /// <summary>
        /// Builds the value from the first four returned bytes in BitConverter byte order; if
        /// CMD_REG_READ returns fewer than four bytes, ToUInt32 throws.
        /// </summary>
        public uint common_read_register(uint addr, int timeout = 2000)
        {
            byte[] buf = this.CMD_REG_READ(0x00, addr, timeout);
            return BitConverter.ToUInt32(buf, 0);
        }

        /// <summary>
        /// addr is a word index into the PMU block, e.g. index 60 maps to 0x4001CE00 + 240 =
        /// 0x4001CEF0.
        /// </summary>
        public void common_write_register_PMU(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = BASE_ADDR_PMU + addr * 4;
            this.common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_PMU(uint addr, int timeout = 2000)
        {
            addr = BASE_ADDR_PMU + addr * 4;
            return this.common_read_register(addr, timeout);
        }
        /// <summary>
        /// Command 0x21 with a 5-byte body of type and address. The reply must be at least 10 bytes
        /// and echo the address at bytes 5 to 8, and every byte from index 9 onward is returned as
        /// the value.
        /// </summary>
        public byte[] CMD_REG_READ(byte type, uint addr, int timeout = 2000)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0x21);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(0x21);
            listSend.Add(0x05);
            listSend.Add(type);
            listSend.AddRange(BitConverter.GetBytes(addr));
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait(timeout);
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
            if (ack.data.Length < 10)
            {
                throw new Exception(ack.cmd_name + "data_length<=0");
            }
            uint reply_addr = BitConverter.ToUInt32(ack.data, 5);
            if (addr != reply_addr)
            {
                throw new Exception(ack.cmd_name + "reply_addr_not_match");
            }
            List<byte> listData = new List<byte>();
            for (int i = 9; i < ack.data.Length; i++)
            {
                listData.Add(ack.data[i]);
            }
            return listData.ToArray();
        }

        /// <summary>
        /// Command 0xFD with a one-byte rate index, waiting only 500 ms for the ack; this method
        /// does not change the host port's own settings.
        /// </summary>
        public void changeBaudRate(byte br_index)
        {
            BootMode_Ack ack = _parser.setWaitCmd(0xfd);
            List<byte> listSend = new List<byte>();
            listSend.AddRange(TX_H);
            listSend.Add(ack.command_id);
            listSend.Add((byte)1);
            listSend.Add(br_index);
            write(listSend.ToArray(), ack.cmd_name, true);
            ack.wait(500);
            if (!ack.IS_ACK)
            {
                throw new Exception(ack.cmd_name + " no response");
            }
        }
        /// <summary>
        /// Sends a fixed 64-byte sync block four times per round, then checks an ack registered for
        /// id 0x00, sleeping 10 ms between rounds. It returns whether that ack arrived. The loop
        /// also ends when _isBootModeEntering becomes false, and the flag is cleared on exit.
        /// </summary>
        public bool enterBootMode(int timeout = int.MaxValue)
        {
            byte[] a1_88_04 = new byte[]
            {
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
                0x50,0x58,0x00,0x00,
            };

            byte[] buffer = a1_88_04;
            _isBootModeEntering = true;
            BootMode_Ack ack = new BootMode_Ack(0x00);
            _parser.setWaitAck(ack);
            _log.log("[" + _portname + "]enter_boot_mode.......ing");
            DateTime dtTimeOut = DateTime.Now;
            while (_isBootModeEntering)
            {
                this.write(buffer, "CMD_SYNC");
                _isPatternStarted = true;
                this.write(buffer, "CMD_SYNC");
                this.write(buffer, "CMD_SYNC");
                this.write(buffer, "CMD_SYNC");

                if (ack.IS_ACK)
                {
                    break;
                }
                Thread.Sleep(10);
                // timeout is compared with TotalSeconds, so it counts seconds, and the
                // int.MaxValue default keeps retrying until an ack arrives or the flag is cleared.
                TimeSpan interval = DateTime.Now.Subtract(dtTimeOut);
                if (interval.TotalSeconds > timeout)
                {
                    break;
                }
            }
            _isBootModeEntering = false;
            return ack.IS_ACK;
        }
        /// <summary>
        /// Same word-index mapping as the PMU helpers, on BASE_ADDR_RF. The BB and AUDIO pairs
        /// below use BASE_ADDR_BB and BASE_ADDR_CODEC.
        /// </summary>
        public void common_write_register_RF(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = BASE_ADDR_RF + addr * 4;
            this.common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_RF(uint addr, int timeout = 2000)
        {
            addr = BASE_ADDR_RF + addr * 4;
            return this.common_read_register(addr, timeout);
        }
        public void common_write_register_BB(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = BASE_ADDR_BB + addr * 4;
            this.common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_BB(uint addr, int timeout = 2000)
        {
            addr = BASE_ADDR_BB + addr * 4;
            return this.common_read_register(addr, timeout);
        }
        public void common_write_register_AUDIO(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            addr = BASE_ADDR_CODEC + addr * 4;
            this.common_write_register(addr, data, mask, timeout);
        }
        public uint common_read_register_AUDIO(uint addr, int timeout = 2000)
        {
            addr = BASE_ADDR_CODEC + addr * 4;
            return this.common_read_register(addr, timeout);
        }

        /// <summary>
        /// Delegates to the static DeviceObj.write_efuse_IO3, passing this instance as the device
        /// to act on.
        /// </summary>
        public void write_efuse_IO3()
        {
            DeviceObj.write_efuse_IO3(this);
        }
    }
}
