/*
 * Builds and sends fixed-format OTA command frames to a connected device and decodes the replies
 * into chip identity, status values, file-system tables and flash images. A request/response
 * method first registers a pending response with rbParser and then writes a frame. The frame holds
 * four fixed leading bytes, a two-byte little-endian length and a command byte followed by its
 * parameters. The method then waits up to a timeout, and the reply payload starts at index 13 of
 * the collected result. Register access and the LED and identity reads branch on the cached chip
 * id from getChipID, because register addresses and access commands differ between chip families.
 * readFlash ties these together: it reads image headers to work out how many bytes to fetch, reads
 * them, and then checks or extracts the image by its layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.enum_struct;


namespace WeldaRex
{
    public partial class DeviceObj:WeldaRex.enum_struct.ICommonRW
    {

        /// <summary>
        /// Reads one record by id with command byte 0x46 and returns the reply payload that follows
        /// byte 13. When the wait fails but a reply still arrived (IS_OK) with byte 12 equal to
        /// 0xFE, it returns an empty array rather than throwing. Callers can therefore tell that
        /// case apart from "Response fail" (any other byte 12) and "No response" (no reply at all).
        /// </summary>
        public byte[] send_OTA_CMD_READ_NVDS_DATA_BY_ID(byte id)
        {
            // The pending response is registered before the write, so a reply that arrives right
            // after the frame goes out already has a slot to be matched to.
            ResReadInfo rri = rbParser.addRRI_OTA();

            // The two bytes after the four leading ones are the little-endian length, counting the
            // command byte plus its parameters. Here that is 0x0002: 0x46 plus the id byte.
            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x46,                 // cmd type
                   id             // ble_id_valid_length  A8

                };

            List<byte> list = new List<byte>();
            list.AddRange(buf);
            buf = list.ToArray();

            this.write(buf, "[CMD_READ_NVDS_DATA_BY_ID]");

            if (rri.isOTACmdOK(3000))
            {
                // The payload is everything after the first 13 bytes of the reply. For example, a
                // 21-byte reply yields an 8-byte array.
                byte[] R_d = new byte[rri.result.Length - 13];
                Array.Copy(rri.result, 13, R_d, 0, R_d.Length);

                return R_d;
            }
            else
            {
                if (rri.IS_OK)
                {
                    // Byte 12 of a reply is the only status byte this method inspects; 0xFE is
                    // treated as an empty result.
                    if (rri.result[12] == 0xFE)
                    {
                        return new byte[0];
                    }
                    else
                    {
                        throw new Exception("Response fail");
                    }
                }
                else
                {
                    throw new Exception("No response");
                }
            }
        }



        //2015/12/28 加入讀取 MP data --------------------------------------MP DATA
        public byte[] send_OTA_CMD_READ_MP_DATA(byte mp_id)
        {
            // Uses the same exchange as the record read above but with command byte 0x43. Every
            // failed wait throws here: "Response fail" if a reply arrived but was not accepted,
            // and "No response" if nothing came back.
            ResReadInfo rri = rbParser.addRRI_OTA();

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x43,                 // cmd type
                   mp_id             // ble_id_valid_length  00

                };

            List<byte> list = new List<byte>();
            list.AddRange(buf);
            buf = list.ToArray();

            this.write(buf, "[CMD_READ_MP_DATA_BY_ID]");

            // On success the payload is copied from index 13 to the end, exactly as in the record
            // read.
            if (rri.isOTACmdOK(3000))
            {
                byte[] R_d = new byte[rri.result.Length - 13];
                Array.Copy(rri.result, 13, R_d, 0, R_d.Length);

                return R_d;
            }
            else
            {
                if (rri.IS_OK)
                {
                    throw new Exception("Response fail");
                }
                else
                {
                    throw new Exception("No response");
                }
            }
        }


        /// <summary>
        /// Reads customer info item 15 and tests bit 0 of its first byte. A clear bit returns true
        /// and a set bit returns false. For example, a first byte of 0x02 gives true and 0x03 gives
        /// false. An empty payload also gives false, while no reply throws from the read call.
        /// </summary>
        public bool get_IS_Stereo()
        {
            byte[] i = send_OTA_CMD_READ_CUST_INFO(15);
            if (i.Length == 0) return false;
            // Only the lowest bit of the first payload byte decides the result; the other bits and
            // any further bytes are ignored.
            bool isLeft = (i[0] & 1) == 0;
            return isLeft;
        }


        //2015/12/28 加入讀取 MP data --------------------------------------MP DATA

        //Read Info
        //Cmd Read Cust Info
        //50 41 06 00 02 00 40 02
        public byte[] send_OTA_CMD_READ_CUST_INFO(byte cust_id)
        {

            // Sends command 0x40 with the requested info id. The wait passes need_release_event:
            // true. Any failed wait throws "No response", so a caller only ever gets a payload,
            // which may be empty.
            ResReadInfo rri = rbParser.addRRI_OTA();

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x40,                 // cmd type
                   cust_id             // ota info type

                };

            List<byte> list = new List<byte>();
            list.AddRange(buf);
            buf = list.ToArray();

            this.write(buf, "[CMD_READ_CUST_INFO]");

            // The returned array holds every reply byte after index 13, so its length depends on
            // the info item requested.
            if (rri.isOTACmdOK(3000, need_release_event: true))
            {
                byte[] R_d = new byte[rri.result.Length - 13];
                Array.Copy(rri.result, 13, R_d, 0, R_d.Length);

                return R_d;
            }
            else
            {
                throw new Exception("No response");
            }
        }

        //OTA Cmd ECHO
        //50 41 06 00 01 00 FE <app_data>
        public bool send_OTA_CMD_ECHO(byte[] buf, int block_size, Action<string> ac)
        {
            // Inputs shorter than block_size go out as a single echo frame. Longer inputs are
            // split into block_size chunks, each echoed and verified in turn. A chunk whose echo
            // does not match throws "ECHO fail", so a true return means every chunk matched.
            if (buf.Length < block_size)
            {
                return this.send_OTA_CMD_ECHOimp(buf);

            }


            // T and Sent feed the progress text. For example, a 100-byte buffer with block_size 32
            // sends chunks of 32, 32 and 32, reporting 32 %, 64 % and 96 %, and then a 4-byte
            // tail.
            int T = buf.Length;
            int Sent = 0;
            List<byte> n = new List<byte>();
            foreach (byte b in buf)
            {
                n.Add(b);
                // A chunk is sent as soon as the collector reaches exactly block_size bytes and is
                // then cleared. An input of exactly block_size bytes therefore goes through this
                // loop as one chunk and reports 100 %.
                if (n.Count == block_size)
                {
                    bool r = this.send_OTA_CMD_ECHOimp(n.ToArray());
                    if (!r)
                    {
                        throw new Exception("ECHO fail");
                    }
                    Sent += n.Count;
                    n.Clear();

                    if (ac != null)
                    {
                        // The percentage is rounded and left-padded to two digits, so 5 % shows as
                        // "05 %". The ac callback is optional and skipped when null.
                        ac("ECHOing " + Math.Round((Sent * 100.0) / T).ToString().PadLeft(2, '0') + " %");
                    }
                }
            }

            // The remainder shorter than block_size is echoed after the loop. No progress message
            // is reported for it.
            if(n.Count > 0 )
            {
                bool r = this.send_OTA_CMD_ECHOimp(n.ToArray());
                if (!r)
                {
                    throw new Exception("ECHO fail");
                }
            }
            return true;
        }

        /// <summary>
        /// Sends one echo frame with command byte 0xFE followed by buf, then compares the payload
        /// in the reply byte for byte with what was sent. It returns that comparison, logs both
        /// sides on a mismatch, and throws "No response" if nothing arrives.
        /// </summary>
        public bool send_OTA_CMD_ECHOimp(byte[] buf)
        {

            ResReadInfo rri = rbParser.addRRI_OTA();

            byte[] head = new byte[] { 0x50, 0x41, 

                   0x06, 0x00,
                   0x01, 0x00,
                   0xFE                  // cmd type

                };

            List<byte> _list = new List<byte>();
            _list.AddRange(head);
            _list.AddRange(buf);
            head = _list.ToArray();

            //send fix len
            byte[] v = BitConverter.GetBytes((UInt16)(buf.Length + 1));
            // The length field is patched after the payload is appended: it is the payload length
            // plus one for the command byte. A 20-byte buf gives 21, written as 0x15 0x00 on a
            // little-endian host, since BitConverter follows machine byte order.
            head[4] = v[0];
            head[5] = v[1];


            this.write(head, "[OTA_CMD_ECHO]");


            if (rri.isOTACmdOK(3000))
            {
                byte[] R_d = new byte[rri.result.Length - 13];
                Array.Copy(rri.result, 13, R_d, 0, R_d.Length);


                // Success requires the reply payload to equal the sent bytes exactly. Any
                // difference returns false, and the caller turns that into an exception.
                bool result = Utils.isSame(buf, R_d);

                this._log.log("ECHO_result_OK=" + result.ToString());

                if (!result)
                {
                    this._log.log("ECHO_send_=" + BitConverter.ToString(buf));
                    this._log.log("ECHO_reply=" + BitConverter.ToString(R_d));
                }


                return result;
            }
            else
            {
                throw new Exception("No response");
            }
        }


        /// <summary>
        /// Reads four bytes from a fixed register address through readRegister and caches the value
        /// in _chip_id, which the chip-dependent methods below read back through getChipID. A reply
        /// shorter than four bytes throws "Read ChipID fail" before anything is cached.
        /// </summary>
        public uint readChipID()
        {
 
            uint CONFIG_REG_VERSION_ID_3 = 0x4001E688;
            uint size = 4;

            List<byte> chipid = readRegister(CONFIG_REG_VERSION_ID_3, size);
            if (chipid.Count < 4)
            {
                throw new Exception("Read ChipID fail");
            }
            this._chip_id = BitConverter.ToUInt32(chipid.ToArray(), 0);


            return this._chip_id;
        }

        /// <summary>
        /// Tests bit 15 (mask 0x8000) of a PMU register: register 60 on chips matched by is279 and
        /// register 62 on chips matched by is327. Any other chip returns false without reading.
        /// </summary>
        public bool isCPT()
        {
            uint CHIP_ID = this.getChipID();

     
            uint reg;
            bool flag;
            if(WeldaRex.enum_struct.VersionCheckUtil.is279(CHIP_ID))
            {
                reg = this.common_read_register_PMU(60u, 2000);
                flag = ((reg & 0x8000) != 0);
                return flag;
            }
            if(WeldaRex.enum_struct.VersionCheckUtil.is327(CHIP_ID))
            {
                reg = this.common_read_register_PMU(62u, 2000);
                flag = ((reg & 0x8000) != 0);
                return flag;
            }
            return false;
        }

        /// <summary>
        /// The result is assembled differently per chip family. On is281 chips it is the register
        /// at offset 236 shifted right by 8. On is327 chips it is taken from the register at offset
        /// 244. For all other chips it is combined from two registers.
        /// </summary>
        public uint readMFID()
        {
            const uint ADDR_CHIP_ID_0 = 0x4001CE00;
            
            uint chip_id = this.getChipID();
            if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
            {
                uint _ = this.common_read_register(ADDR_CHIP_ID_0 + 236, 2000);
                uint mf_id = _ >> 8;
                return mf_id;
            }
            if (WeldaRex.enum_struct.VersionCheckUtil.is327(chip_id))
            {
                uint r32 = this.common_read_register(ADDR_CHIP_ID_0+244, 2000);


                // Masking with 0xFFFFFF and then casting to byte leaves only bits 8 to 15 of r32.
                // For example, 0x00ABCD00 gives 0xCD.
                byte id12 = (byte)((r32 >> 8) & 0xFFFFFF);
                return id12;
            }

            // Packs the fields: the low 16 bits of le00 go to bits 0 to 15, bits 0 to 5 of le01 go
            // to bits 16 to 21, and bits 8 and 9 of le01 go to bits 22 and 23. For example,
            // le00=0x1234ABCD and le01=0x325 give 0xABCD | 0x250000 | 0xC00000 = 0xE5ABCD.
            uint le00 = common_read_register(ADDR_CHIP_ID_0 + 0xd4, 2000);
            uint le01 = common_read_register(ADDR_CHIP_ID_0 + 0xd8, 2000);
            uint res = le00 & 0xFFFF;
            uint res4 = (le01 >> 8) & 3;
            uint res1 = le01 & 0x3F;
                return (uint)((uint)res | (uint)(res1 << 16) | (uint)(res4<<22));
        }


        /// <summary>
        /// On is281 chips this returns the low byte of the same register readMFID reads at offset
        /// 236. On is327 chips it returns the low byte of the register at offset 248. Other chips
        /// read the register at offset 0xE0.
        /// </summary>
        public byte readPartNo()
        {
            uint chip_id = this.getChipID();
            uint ADDR_CHIP_ID_0 = 0x4001CE00;
            if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
            {
                uint _ = this.common_read_register(ADDR_CHIP_ID_0 + 236, 2000);
                byte part_id = Convert.ToByte((_) & 0xFF);
                return part_id;
            }

            if (WeldaRex.enum_struct.VersionCheckUtil.is327(chip_id))
            {
                uint r32 = this.common_read_register(ADDR_CHIP_ID_0 + 248, 2000);

                byte id8 = Convert.ToByte((r32) & 0xFF);
                return id8;
            }

            uint CONFIG_REG_VERSION_ID_2 = ADDR_CHIP_ID_0 + 0xE0;
            List<byte> list = this.readRegister(CONFIG_REG_VERSION_ID_2, 4);
            uint reg_32 = BitConverter.ToUInt32(list.ToArray(), 0);

            // Takes bits 5 to 12 of the register. For example, 0x00001FE0 shifted right by 5 gives
            // 0xFF, so the masked value always fits in a byte.
            byte part_no = Convert.ToByte(((reg_32) >> 5) & 0xFF);
            return part_no;
        }

        /// <summary>
        /// Each chip family stores the value as a four-bit field in a different register and at a
        /// different bit position: shift 0 at offset 0xFC, shift 8 at 0xCC, shift 28 at 0xE8, and
        /// shift 4 at offset 244. The branches are checked in order, so the first match wins.
        /// </summary>
        public byte readECO(uint chip_id)
        {
            uint ADDR_CHIP_ID_0 = 0x4001CE00;
            
            if (chip_id == WeldaRex.enum_struct.VersionCheckUtil.CHIP_ID_VERSION_C)
            {
                uint CONFIG_REG_VERSION_ID = ADDR_CHIP_ID_0 + 0xFC;
                List<byte> y = this.readRegister(CONFIG_REG_VERSION_ID, 4);
                byte Y = Convert.ToByte((BitConverter.ToUInt32(y.ToArray(), 0) >> (0)) & 0xF);
                return Y;
            }

            if (chip_id == WeldaRex.enum_struct.VersionCheckUtil.CHIP_ID_VERSION_G || WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id))
            {
                uint CONFIG_REG_VERSION_ID = ADDR_CHIP_ID_0 + 0xCC;
                List<byte> y = this.readRegister(CONFIG_REG_VERSION_ID, 4);
                // Example: a register value of 0x00000A00 shifted right by 8 and masked with 0xF
                // gives 0x0A.
                byte Y = Convert.ToByte((BitConverter.ToUInt32(y.ToArray(), 0) >> (8)) & 0xF);
                return Y;
            }

            if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
            {
                uint CONFIG_REG_VERSION_ID = ADDR_CHIP_ID_0 + 0xE8;
                List<byte> y = this.readRegister(CONFIG_REG_VERSION_ID, 4);
                byte Y = Convert.ToByte((BitConverter.ToUInt32(y.ToArray(), 0) >> (28)) & 0xF);
                return Y;
            }

            if (WeldaRex.enum_struct.VersionCheckUtil.is327(chip_id))
            {
                uint r32 = this.common_read_register(ADDR_CHIP_ID_0 + 244, 2000);

                uint r32_4 = Convert.ToUInt32((r32 >> 4) & 0xF);
                return Convert.ToByte(r32_4);
            }

            // A chip id that none of the branches match ends in this exception, with the id shown
            // in hexadecimal.
            throw new Exception("unknow_chip_id=0x" + chip_id.ToString("X"));
        }

   

        /// <summary>
        /// Combines the part number read from the device with the cached chip id and looks up a
        /// name through PartNameUtil.getPartName. Errors thrown by readPartNo propagate unchanged.
        /// </summary>
        public string getPartNo()
        {
            byte part_no = this.readPartNo();
            uint chip_id = this.getChipID(); return WeldaRex.enum_struct.PartNameUtil.getPartName(chip_id, part_no);
        }

        /// <summary>
        /// Sends a parameterless command (length 0x0001) and returns the response object whether or
        /// not the wait succeeded. Callers check IS_OK and the result length themselves. The lock
        /// on this keeps the transmission number, the registration and the write of one call from
        /// interleaving with those of another call on the same instance.
        /// </summary>
        public ResReadInfo send_OTA_CMD(byte val, string cmd_name = "", int timeout = 3000)
        {

            lock(this)
            {
                byte[] buf = new byte[] { 0x50, 0x41, 0x06, 0x00, 0x01,
                   0x00, val };

                // The transmission number is taken and registered with rbParser before the write,
                // so the reply is matched to this specific transmission.
                byte trx = this.nextTransmission();
                ResReadInfo rri = rbParser.addRRI_OTA_transmission(trx);
                this.write(buf, "[" + cmd_name + "]");

                // The return value of the wait is ignored; the caller reads the outcome through
                // rri.IS_OK.
                rri.isOTACmdOK(timeout);
                return rri;
            }
        }


        //For 327(CSRA 8675_15)
        public GRS_STATUS send_OTA_CMD_GRS_STATUS(int timeout = 3000)
        {
            // Needs at least 14 bytes so that index 13, the first payload byte, exists. Only its
            // low two bits are kept and cached in _grs_status. Otherwise it returns Unknow and
            // leaves the cache unchanged.
            ResReadInfo rri = this.send_OTA_CMD(0x33, "CMD_GRS_STATUS", timeout);
            if (rri.IS_OK && rri.result.Length >= 14)
            {
                byte d = rri.result[13];
                this._grs_status = (GRS_STATUS)(d & 0x03);
                return this._grs_status;
            }
            return GRS_STATUS.Unknow;
        }

        //For 327(CSRA 8675_15)
        public GRS_STATUS2 send_OTA_CMD_GRS_STATUS2(int timeout = 3000)
        {
            ResReadInfo rri = this.send_OTA_CMD(0x33, "CMD_GRS_STATUS", timeout);
            if (rri.IS_OK && rri.result.Length >= 14)
            {
                // Sends the same command byte 0x33 as the method above but keeps the whole first
                // payload byte as the enum value, and caches it in _grs_status2.
                int d = (int)rri.result[13];
                this._grs_status2 = (GRS_STATUS2)d;
                return this._grs_status2;
            }
            return GRS_STATUS2.Unknow;
        }

        /// <summary>
        /// The four payload bytes are read as signed values, so 0xC4 becomes -60. On a failed or
        /// short reply (fewer than 17 bytes), the RSSI is returned with its fields at their
        /// defaults rather than throwing.
        /// </summary>
        public RSSI send_OTA_CMD_GET_RSSI(int timeout = 3000)
        {
            ResReadInfo rri = this.send_OTA_CMD(0x32, "GET_RSSI", timeout);
            RSSI r = new RSSI();
            if (rri.IS_OK && rri.result.Length >= 17)
            {
                r.Left_AP_RSSI = (sbyte)rri.result[13];
                r.Right_AP_RSSI = (sbyte)rri.result[14];
                r.Left_PTP_RSSI = (sbyte)rri.result[15];
                r.Right_PTP_RSSI = (sbyte)rri.result[16];

            }
            return r;
        }

        /// <summary>
        /// Payload bytes 13 and 14 are read as an unsigned 16-bit value. On a little-endian host,
        /// 0x10 0x0E gives 0x0E10 = 3600. A failed or short reply returns -1, which a valid reading
        /// can never produce.
        /// </summary>
        public int send_OTA_CMD_GET_BATTERY(int timeout = 3000)
        {
            ResReadInfo rri = this.send_OTA_CMD(0x31, "GET_BATTERY",timeout);
            if (rri.IS_OK && rri.result.Length >= 15)
            {
                return BitConverter.ToUInt16(rri.result, 13);
            }
            return -1;
        }

        /// <summary>
        /// Builds the table locally instead of reading it in one piece. The method writes an
        /// eight-byte fixed header, then queries all 32 file indexes one at a time and appends each
        /// entry's offset and size. It then appends a CRC-16 over everything so far and two 0xFF
        /// bytes, and parses the result with the project id for this chip.
        /// </summary>
        public FileSystemTable send_OTA_CMD_GET_FILESYSTEM_TABLE_327()
        {
            byte[] fd_head = new byte[]{
                    0x57, 0x49, 0x58, 0x50,//WIXP
                    0x02, 0x00, 0xFF, 0xFF
                };

            List<byte> tblist = new List<byte>();
            tblist.AddRange(fd_head);
            // Each entry adds the byte forms of offset and size, four bytes each as uint. The CRC
            // therefore covers 8 + 32 × 8 = 264 bytes.
            for (byte i = 0; i < 32; i++)
            {//write FD
                FileSystemTable.FileElement fd = this.send_OTA_CMD_GET_FILESYSTEM_INDEX(i);
  
                tblist.AddRange(BitConverter.GetBytes(fd.offset));
                tblist.AddRange(BitConverter.GetBytes(fd.size));
            }
       
            tblist.AddRange(BitConverter.GetBytes(Crc16.ComputeCRC16(tblist.ToArray())));//write CRC

            tblist.AddRange(new byte[] { 0xFF, 0xFF});
            return new FileSystemTable(tblist.ToArray(), WeldaRex.mmi_db.dao.C_PROJECT.project_id_327);
        }

        /// <summary>
        /// The table comes from one of three sources. Chips matched by is327 use the per-index
        /// build above. When _RxMaxLength is positive, 140 bytes are read from flash address 4.
        /// Otherwise command 0x3B is sent and 140 payload bytes are taken from the reply.
        /// </summary>
        public FileSystemTable send_OTA_CMD_GET_FILESYSTEM_TABLE()
        {
            if (WeldaRex.enum_struct.VersionCheckUtil.is327(this.getChipID()))
            {
                    return this.send_OTA_CMD_GET_FILESYSTEM_TABLE_327();
                
            }

            byte e = WeldaRex.enum_struct.PartNameUtil.getProjectId(this.getChipID());
            if (this._RxMaxLength > 0 )
            {
                List<byte> n = this.readFlash(0x000004, 140, 10000);
                return new FileSystemTable(n.ToArray(), e);
            }


            ResReadInfo rri = rbParser.addRRI_OTA();
            byte[] buf = new byte[] { 0x50, 0x41, 0x06, 0x00, 0x01, 0x00, 0x3B };
            // A failed write returns null straight away without waiting for a reply.
            if (!this.write(buf, "[OTA_CMD_GET_FILESYSTEM_TABLE]"))
            { return null; }
            if (rri.isOTACmdOK(3000))
            {
                // Exactly 0x8C (140) bytes are copied from index 13, the same size as the direct
                // flash read above. A reply must therefore carry at least 153 bytes.
                byte[] tb = new byte[0x8c];


                Array.Copy(rri.result, 13, tb, 0, tb.Length);

                return new FileSystemTable(tb, e);
            }
            else
            {
                // When no reply arrives, the parser's buffered bytes are discarded and null is
                // returned, so callers must check for null instead of catching an exception.
                int c = this.rbParser.getBufCount();
                this.rbParser.clearBuf();
                return null;
            }
        }

        //IMAGE_ID 
        //DATA=1
        //CODE=0 or -1
        //IMAGE=SizeOf(CODE)+SizeOf(DATA)
        public fs_code_image_header_t[] readImageMCUCodeHeader(FileSystemTable.FileElement fd, int timeout = 10000)
        {
            // Each of these three readers creates a fresh ReadImageHeader bound to this device and
            // passes the element and timeout straight through.
            WeldaRex.enum_struct.ReadImageHeader rih = new WeldaRex.enum_struct.ReadImageHeader(this);
            return rih.readImageMCUCodeHeader(fd, timeout);
        }
        public fs_code_image_header_t readImageCodeHeader(FileSystemTable.FileElement fd, int timeout = 10000)
        {
            WeldaRex.enum_struct.ReadImageHeader rih = new WeldaRex.enum_struct.ReadImageHeader(this);
            return rih.readImageCodeHeader(fd, timeout);
        }
        public img_header_data_t readImageDataHeader(FileSystemTable.FileElement fd, int timeout = 10000)
        {
            WeldaRex.enum_struct.ReadImageHeader rih = new WeldaRex.enum_struct.ReadImageHeader(this);
            return rih.readImageDataHeader(fd, timeout);
        }


        /// <summary>
        /// Reads one file-system image from flash and returns its bytes after a layout-specific
        /// check. An offset of 0xFFFFFFFF means the entry is absent and throws at once. The byte
        /// count T starts as fd.size and is narrowed from the image headers. For MCU code, the
        /// number of cascade headers found decides how T is computed and which check runs
        /// afterwards.
        /// </summary>
        public List<byte> readFlash(FileSystemTable.FileElement fd, int timeout = 20 * 1000)
        {
            if (fd.offset == 0xFFFFFFFF)
            {
                throw new Exception(fd.name.ToString() + " image not exist correct.");
            }

            uint T = fd.size;
            bool isMCU_BC = false;
            bool isCascade = false;
            if (fd.is_code)
            {
                if (fd.name == FileSystemTable.ImageName.MCU_CODE)
                {
                    WeldaRex.enum_struct.ReadImageHeader rih = new WeldaRex.enum_struct.ReadImageHeader(this);
                    fs_code_image_header_t[] ch = rih.readImageCodeHeaderCascade(fd, 10000).ToArray();

                    // Three headers mark a cascade image: the whole fd.size is read and the
                    // payload is extracted later by fetchCascade. Any other header count not
                    // handled below also keeps T at fd.size.
                    if (ch.Length == 3)
                    {
                        T = fd.size;
                        isCascade = true;
                    }
                    else if (ch.Length == 2)
                    {
                        fs_code_image_header_t CODE_BC = ch[0];
                        fs_code_image_header_t CODE_PP = ch[1];
                        // With two headers, the first image's extent is rounded up to a multiple
                        // of 16 before the second is added. For example, an extent of 1096 has a
                        // remainder of 8, so 8 fill bytes make it 1104, and T = 1104 + len_PP.
                        uint len_BC = (CODE_BC._size + CODE_BC._image_offset + CODE_BC._image_length);
                        if (len_BC % 16 > 0)
                        {//it must be 16byte alignment
                            uint fill = 16 - (len_BC % 16);
                        
                            len_BC+= fill;
                        }

                        uint len_PP = (CODE_PP._size + CODE_PP._image_offset + CODE_PP._image_length);
                        T = len_BC + len_PP;
                        isMCU_BC = true;
                    
                    }
                    else if (ch.Length == 1)
                    {
                        fs_code_image_header_t cimg = ch[0];

                        // A single header gives T as header size plus image offset plus image
                        // length.
                        T = (cimg._size + cimg._image_offset + cimg._image_length);
                    }
                }
                else
                {
                    fs_code_image_header_t cimg = readImageCodeHeader(fd, 10000);
                    T = (cimg._size + cimg._image_offset + cimg._image_length);
                }

            }
            else
            {//data + code

                // For data images, T is narrowed only when fd.image_size is positive. A data
                // header that also carries a code header adds that code image's offset and the
                // header struct length. Otherwise a fixed 16 bytes are added. A zero image_size
                // keeps T at fd.size.
                img_header_data_t dimg = readImageDataHeader(fd, 10000);
                if (fd.image_size > 0)
                {
                    if (dimg.code_header != null)
                    {
                        T = fd.image_size + dimg.code_header._image_offset + fs_code_image_header_t.struct_len;
                    }
                    else
                    {
                        T = fd.image_size + 16;//cause actial image is not contain code image
                    }
                }
            }

            // A null or empty read is turned into "Read Flash Error", so the later steps can rely
            // on at least some data.
            List<byte> image_data = this.readFlash(fd.offset, T, timeout);
            if (image_data == null || image_data.Count == 0)
            {
                throw new Exception("Read Flash Error");
            }
            if (fd.is_code)
            {
                if (isCascade)
                {
                    // The cascade result replaces the list's contents with the extracted data
                    // rather than returning a new list.
                    ota_rd.ReadImageFile.ImageInfo img= ota_rd.ReadImageFile.fetchCascade(image_data.ToArray());
                    image_data.Clear();
                    image_data.AddRange(img.data);
                    return image_data;
                }
                else if (fd.name == FileSystemTable.ImageName.MCU_CODE & isMCU_BC)
                {
                    // The two-image MCU layout is checked through computeCRC_MCU_CODE, and the raw
                    // read bytes are returned as they are.
                    ImageStruct.computeCRC_MCU_CODE(image_data, this);
                    return image_data;
                }
                else
                {
                    return ImageStruct.computeCRC_IMG_CODE(image_data, false, false);
                }
            }
            else
            {//data
                // The first four bytes are read as an image id. A data entry whose id is classed
                // as a code image is checked and returned the same way as a code image.
                uint img_id = BitConverter.ToUInt32(image_data.GetRange(0, 4).ToArray(), 0);

                if (ImageSignature.isCodeImage(img_id))
                {//此為特典，DAV 100是 代碼  
                    return ImageStruct.computeCRC_IMG_CODE(image_data, false, false);
                }


                // A data image that fails its CRC check throws "Read CRC Error". Otherwise
                // ImageStruct.getImage produces the returned bytes.
                bool isCRC = ImageStruct.computeCRC_IMG_DATA(image_data, false, false, this);
                if (!isCRC)
                {
                    throw new Exception("Read CRC Error");
                }
                return ImageStruct.getImage(image_data);
            }
        }



        //1k tone
        public void tone1k()
        {
            // Writes eight fixed values to fixed registers in this order. Each write goes through
            // writeRegister and its chip-dependent write path.
            this.writeRegister(0x4001CC48, 0x00003000);
            this.writeRegister(0x4001CE1C, 0x0000E7C0);
            this.writeRegister(0x4001CC08, 0x0D730A17);
            this.writeRegister(0x4001CC0C, 0xF11D547B);
            this.writeRegister(0x4001CC14, 0x00000707);
            this.writeRegister(0x4001CC18, 0xFF140142);
            this.writeRegister(0x4001CC40, 0x321E321E);
            this.writeRegister(0x4001CC44, 0xB0010A0A);


        }

        /// <summary>
        /// Command 0x65 with four parameters, so the length is 0x0005. The first parameter byte is
        /// 1 to enable and 0 to disable, followed by one value per LED. It waits on a response
        /// registered for 0x06 and throws "No response" on timeout.
        /// </summary>
        public void send_CMD_SET_LED_PWM(bool enable_pwm, byte led1, byte led2, byte led3)
        {
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x05, 0x00,
                   0x65,           // 101 cmd type
                   0x00,           // enable_pwm: 0x01 is enable, 0x00 is disable 
                   0x00,          // invert circuit LED_1  
                   0x00,          // invert circuit LED_2  
                   0x00           // invert circuit LED_3  

                };
            // The template's zero placeholders are overwritten in place, so the byte positions
            // must stay in step with the length field.
            buf[7] = (byte)(enable_pwm ? 0x01 : 0x00);
            buf[8] = (byte)(led1);
            buf[9] = (byte)(led2);
            buf[10] = (byte)(led3);
            this.write(buf, "[CMD_SET_LED_PWM]");

            if (!rri.isOTACmdOK(3000, need_release_event: true))
            {
                throw new Exception("No response");
            }
        }
        /// <summary>
        /// Command 0x64 with three parameters, one per LED, so the length is 0x0004. Failure to get
        /// a reply throws "No response".
        /// </summary>
        public void send_CMD_SET_LED_CURRENT(byte led1, byte led2, byte led3)
        {
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            //如果是 PWM 兩個欄位都要設置
            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x04, 0x00,
                   0x64,                 // 100 cmd type
                   0x00,            //current_1
                   0x00,           //current_2
                   0x00         //current_3
                

                };

            buf[7] = (byte)(led1);
            buf[8] = (byte)(led2);
            buf[9] = (byte)(led3);
            this.write(buf, "[CMD_SET_LED_CURRENT]");

            if (!rri.isOTACmdOK(3000, need_release_event:true))
            {
                throw new Exception("No response");
            }
        }

        /// <summary>
        /// Command 0x62 with a single mode byte. The listed values 0x00 to 0x02 select specific
        /// patterns, and the comment marks any other value as LEDs on. It throws "No response" on
        /// timeout.
        /// </summary>
        public void send_OTA_CMD_SET_LED(byte mode)
        {
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x62,           // 98 cmd type
                   //0x00:           Turn off all LEDs (if EnableLEDs is TRUE)
                   //0x01:           Flash LEDs fast (if EnableLEDs is TRUE)
                   //0x02:           LED1 flash only (if EnableLEDs is TRUE)
                   //other value as  LEDs on
                  mode 

                };

            this.write(buf, "[CMD_SET_LED]");

            if (!rri.isOTACmdOK(3000, need_release_event: true))
            {
                throw new Exception("No response");
            }
        }


    



        //2014/07/09
        public byte[] send_OTA_CMD_GET_ATB_VALUE(byte gpio, int timeout = 2000)
        {
            // Command 0x45 with one selector byte. It uses a caller-supplied timeout and returns
            // exactly four payload bytes. A reply shorter than 17 bytes (13 + 4) throws instead of
            // returning partial data.
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x45,                 // 0x45：CMD_GET_ATB_VALUE 
                   gpio             // BLE_OTA_ATB_T

                };

            this.write(buf, "[CMD_GET_ATB_VALUE]");

            if (!rri.isOTACmdOK(timeout, need_release_event: true))
            {
                throw new Exception("No response");
            }

            if (rri.result.Length < 17)
            {
                throw new Exception("CMD_GET_ATB_VALUE response data length not enough");
            }
            byte[] _R_ATB_VALUE = new byte[4];
            Array.Copy(rri.result, 13, _R_ATB_VALUE, 0, _R_ATB_VALUE.Length);


            return _R_ATB_VALUE;
        }

        //2016/07/20
        public void send_OTA_CMD_SET_IO_LEVEL(byte gpio_pin, byte gpio_level)
        {

            // Command 0x66 with a pin byte and a level byte, so the length is 3. Only the arrival
            // of a reply is checked; its contents are not read.
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   3, 0x00,
                   0x66, // 0x66： CMD_SET_IO_LEVEL  
                   gpio_pin, gpio_level

                };

            this.write(buf, "[CMD_SET_IO_LEVEL]");

            if (!rri.isOTACmdOK(3000, need_release_event: true))
            {
                throw new Exception("No response");
            }

        }

        //2016/07/20
        public byte[] send_OTA_CMD_GET_IO_LEVEL()
        {
            // Command 0x63 with no parameters. It returns the five payload bytes after index 13,
            // and a reply shorter than 18 bytes throws.
            ResReadInfo rri = rbParser.addRRI((byte)0x06);

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x01, 0x00,
                   0x63                 // 0x63：CMD_GET_IO_LEVEL 

                };

            this.write(buf, "[CMD_GET_IO_LEVEL]");

            if (!rri.isOTACmdOK(3000, need_release_event: true))
            {
                throw new Exception("No response");
            }

            if (rri.result.Length < 18)
            {
                throw new Exception("response data length not enough");
            }
            byte[] buf5 = new byte[5];
            Array.Copy(rri.result, 13, buf5, 0, buf5.Length);


            return buf5;
        }



        /// <summary>
        /// Smt Test
        /// </summary>
        /// <param name="is_enter_test_mode"></param>
        public void send_OTA_CMD_TEST_MODE(bool is_enter_test_mode)
        {

            //OTA_CMD_TEST_MODE = 97,//0x61

            byte _bo = (byte)(is_enter_test_mode ? 0x01 : 0x00);
            // Command 0x61 with 1 to enter and 0 to leave the mode given by the flag. It waits
            // with need_release_event and throws "No response" on timeout.
            ResReadInfo rri = rbParser.addRRI((byte)0x06 );

            byte[] buf = new byte[] {

                   0x50, 0x41,            
                   0x06, 0x00,
                   0x02, 0x00,
                   0x61,           // 97 cmd type
                   _bo             // byte - (0: not enter OTA test mode / 1: enter OTA test mode) 

                };

            this.write(buf, "[CMD_TEST_MODE]");

            if (!rri.isOTACmdOK(3000, need_release_event: true))
            {
                throw new Exception("No response");
            }
        }

        /// <summary>
        /// Programs LED registers directly for the requested mode, using chip-specific sequences:
        /// is281, is279, or the shared sequence used by other chips. The modes are checked in the
        /// order always_on, value 0, off, flash_fast, then flash_led1, and any mode not matched
        /// writes nothing.
        /// </summary>
        public void flashLED(DeviceObj.LED_MODE mode)
        {
            uint chip_id = this.getChipID();
            if (LED_MODE.always_on == mode)
            {//tws led is always keep off by default

                if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id) || WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                {
                    // On is279 and is281 chips these writes pass a third argument alongside each
                    // value. The off branch repeats the same addresses and third arguments with
                    // zero values, which reverses these writes.
                    common_write_register(0x4001CF78, 32768, 0xFFFFFFFF, 2000);
                    common_write_register(0x4001CF7C, 512, 512, 2000);
                    common_write_register(0x4001CF48, 0xF00, 0xF00, 2000);
                    common_write_register(0x4001CF7C, 1024, 1024, 2000);
                    common_write_register(0x4001CF50, 0xF00, 0xF00, 2000);

                    if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                    {
                        // This extra write applies only to is281 chips, after the shared sequence.
                        this.writeRegister(0x4001D77C, 0x0011);
                    }

                }
                else
                {
                    // For other chips the control register at 0x4001CF7C is written as 0 first and
                    // set last, so the four setting registers are written in between.
                    this.writeRegister(0x4001CF7C, 0x00000000);
                    this.writeRegister(0x4001CF60, 0x00000004);
                    this.writeRegister(0x4001CF64, 0x00000000);
                    this.writeRegister(0x4001CF68, 0x00000004);
                    this.writeRegister(0x4001CF6C, 0x00000000);
                    this.writeRegister(0x4001CF7C, 0x00000011);
                    this.writeRegister(0x4001CF78, 0x00008000); // wati for sr912
                }


            }
            else if ((int)mode == 0)
            {

                // The branch for mode value 0 uses the same order as the other-chip sequences:
                // control register cleared, four setting registers written, then control and
                // 0x4001CF78 set.
                this.writeRegister(0x4001CF7C, 0x00000000);
                this.writeRegister(0x4001CF60, 0x00000004);
                this.writeRegister(0x4001CF64, 0x00000004);
                this.writeRegister(0x4001CF68, 0x00008004);
                this.writeRegister(0x4001CF6C, 0x00000100);

                this.writeRegister(0x4001CF7C, 0x00000011);
                this.writeRegister(0x4001CF78, 0x00008000); // wati for sr912
            }
            else if (LED_MODE.off == mode)
            {

                if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id) || WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                {
                    common_write_register(0x4001CF78, 0x0, 0xFFFFFFFF, 2000);
                    common_write_register(0x4001CF7C, 0x0, 512, 2000);
                    common_write_register(0x4001CF48, 0x0, 0xF00, 2000);
                    common_write_register(0x4001CF7C, 0x0, 1024, 2000);
                    common_write_register(0x4001CF50, 0x0, 0xF00, 2000);
                

                
                }
                else
                {
                    // Other chips zero the four setting registers and leave the control register
                    // at 0, while 0x4001CF78 is still written with 0x8000.
                    this.writeRegister(0x4001CF60, 0x00000000);
                    this.writeRegister(0x4001CF64, 0x00000000);
                    this.writeRegister(0x4001CF68, 0x00000000);
                    this.writeRegister(0x4001CF6C, 0x00000000);



                    this.writeRegister(0x4001CF7C, 0x00000000);
                    this.writeRegister(0x4001CF78, 0x00008000); // wati for sr912
                }
            }
            else if (LED_MODE.flash_fast == mode)
            {//"97  --> 0xFFFE  ; LED全閃

                // On is281 chips, all twelve registers from 0x4001D748 to 0x4001D774 are zeroed
                // before the pattern is written. This stops values left by an earlier mode from
                // mixing with the new one.
                if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                {
                    this.writeRegister(0x4001D748, 0x00000000);
                    this.writeRegister(0x4001D74C, 0x00000000);
                    this.writeRegister(0x4001D750, 0x00000000);
                    this.writeRegister(0x4001D754, 0x00000000);
                    this.writeRegister(0x4001D758, 0x00000000);
                    this.writeRegister(0x4001D75C, 0x00000000);
                    this.writeRegister(0x4001D760, 0x00000000);
                    this.writeRegister(0x4001D764, 0x00000000);
                    this.writeRegister(0x4001D768, 0x00000000);
                    this.writeRegister(0x4001D76C, 0x00000000);
                    this.writeRegister(0x4001D770, 0x00000000);
                    this.writeRegister(0x4001D774, 0x00000000);

                    // The pattern programs two register groups (0x4001D748 with 0x4001D760, and
                    // 0x4001D750 with 0x4001D768), then sets the registers at 0x4001CF78,
                    // 0x4001CF7C and 0x4001D77C last.
                    this.writeRegister(0x4001D748, 0x00007AFF);
                    this.writeRegister(0x4001D74C, 0x00000000);

                    this.writeRegister(0x4001D760, 0x00000003);
                    this.writeRegister(0x4001D764, 0x00000003);

                    this.writeRegister(0x4001D750, 0x00007AFF);
                    this.writeRegister(0x4001D754, 0x00000000);
                    this.writeRegister(0x4001D768, 0x00002003);
                    this.writeRegister(0x4001D76C, 0x00000003);

                    this.writeRegister(0x4001CF78, 0x000001FF);
                    this.writeRegister(0x4001CF7C, 0x00000000);
                    this.writeRegister(0x4001D77C, 0x00000011);
                }
                else
                {
                    if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id))
                    {
                        // On is279 chips, clearAllLed279 runs first for the same reason, and the
                        // two groups are written at the 0x4001CF48 block instead.
                        this.clearAllLed279();

                        this.writeRegister(0x4001CF48, 0x00007AFF);
                        this.writeRegister(0x4001CF4C, 0x00000000);

                        this.writeRegister(0x4001CF60, 0x00000003);
                        this.writeRegister(0x4001CF64, 0x00000003);
                        this.writeRegister(0x4001CF50, 0x00007AFF);
                        this.writeRegister(0x4001CF54, 0x00000000);
                        this.writeRegister(0x4001CF68, 0x00002003);
                        this.writeRegister(0x4001CF6C, 0x00000003);
                        this.writeRegister(0x4001CF78, 0x00008200);
                        this.writeRegister(0x4001CF7C, 0x00000011);

                    }
                    else
                    {
                        this.writeRegister(0x4001CF7C, 0x00000000);
                        this.writeRegister(0x4001CF60, 0x00000002);
                        this.writeRegister(0x4001CF64, 0x00000002);
                        this.writeRegister(0x4001CF68, 0x00008002);
                        this.writeRegister(0x4001CF6C, 0x00000100);



                        this.writeRegister(0x4001CF7C, 0x00000011);
                        this.writeRegister(0x4001CF78, 0x00008000); // wati for sr912
                    }
                }
            }

            else if (LED_MODE.flash_led1 == mode)
            {
                ///97  --> 0xFFFD  ; LED1閃一次

                if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                {
                    // flash_led1 on is281 chips clears the same twelve registers but then programs
                    // only the first group, unlike flash_fast, which programs two.
                    this.writeRegister(0x4001D748, 0x00000000);
                    this.writeRegister(0x4001D74C, 0x00000000);
                    this.writeRegister(0x4001D750, 0x00000000);
                    this.writeRegister(0x4001D754, 0x00000000);
                    this.writeRegister(0x4001D758, 0x00000000);
                    this.writeRegister(0x4001D75C, 0x00000000);
                    this.writeRegister(0x4001D760, 0x00000000);
                    this.writeRegister(0x4001D764, 0x00000000);
                    this.writeRegister(0x4001D768, 0x00000000);
                    this.writeRegister(0x4001D76C, 0x00000000);
                    this.writeRegister(0x4001D770, 0x00000000);
                    this.writeRegister(0x4001D774, 0x00000000);

                    this.writeRegister(0x4001D748, 0x00007AFF);
                    this.writeRegister(0x4001D74C, 0x00000000);

                    this.writeRegister(0x4001D760, 0x00000003);
                    this.writeRegister(0x4001D764, 0x00000003);

                    this.writeRegister(0x4001CF78, 0x000001FF);
                    this.writeRegister(0x4001CF7C, 0x00000000);
                }
                else
                {
                    if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id))
                    {
                        // On is279 chips, only the first group is programmed and 0x4001CF7C is set
                        // to 1 rather than 0x11 as in flash_fast.
                        clearAllLed279();
                        this.writeRegister(0x4001CF48, 0x00007AFF);
                        this.writeRegister(0x4001CF4C, 0x00000000);
                        this.writeRegister(0x4001CF60, 0x00000003);
                        this.writeRegister(0x4001CF64, 0x00000003);
                        this.writeRegister(0x4001CF78, 0x00008200);
                        this.writeRegister(0x4001CF7C, 0x00000001);
                    }
                    else
                    {
                        this.writeRegister(0x4001CF7C, 0x00000000);
                        this.writeRegister(0x4001CF60, 0x00000002);
                        this.writeRegister(0x4001CF64, 0x00000002);
                        this.writeRegister(0x4001CF68, 0x00000000);
                        this.writeRegister(0x4001CF6C, 0x00000000);



                        this.writeRegister(0x4001CF7C, 0x00000001);
                        this.writeRegister(0x4001CF78, 0x00008000); // wati for sr912
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the fourteen consecutive registers from 0x4001CF48 to 0x4001CF7C, one word at a
        /// time, before an is279 LED pattern is written.
        /// </summary>
        private void clearAllLed279()
        {
            this.writeRegister(0x4001CF48, 0);
            this.writeRegister(0x4001CF4C, 0);
            this.writeRegister(0x4001CF50, 0);
            this.writeRegister(0x4001CF54, 0);
            this.writeRegister(0x4001CF58, 0);

            this.writeRegister(0x4001CF5C, 0);
            this.writeRegister(0x4001CF60, 0);
            this.writeRegister(0x4001CF64, 0);
            this.writeRegister(0x4001CF68, 0);
            this.writeRegister(0x4001CF6C, 0);

            this.writeRegister(0x4001CF70, 0);
            this.writeRegister(0x4001CF74, 0);
            this.writeRegister(0x4001CF78, 0);
            this.writeRegister(0x4001CF7C, 0);
        }

        /// <summary>
        /// Chips matched by is279, is281 or is327 use a single send_WriteReg call with a fixed 3000
        /// ms wait. Other chips use two steps: a storage command announcing four bytes at addr,
        /// then a more-frame command carrying the value's four bytes in host byte order. A failure
        /// at any step throws with that step's name.
        /// </summary>
        public void writeRegister(uint addr, uint data,long timeout = 10 * 1000)
        {
            bool need_reg_radio_clk = true;

            bool is_book_cmd = false;
            uint chip_id = this.getChipID();
            if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id) || WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id) || WeldaRex.enum_struct.VersionCheckUtil.is327(chip_id)) {

                bool result = this.send_WriteReg(addr, data, 3000);
                if (!result)
                {
                    throw new Exception("DEBUG_0B_Write_Reg fail");
                }
            }
            else
            {

                // Writes pass need_reg_radio_clk as true, while readRegister passes false for the
                // same command.
                bool result = this.send_OTA_CMD_STORAGE(addr, 4, need_reg_radio_clk, is_book_cmd);

                if (!result)
                {
                    throw new Exception("OTA_CMD_STORAGE_WRITE fail");
                }

                result = this.send_OTA_CMD_MORE_FRAME(BitConverter.GetBytes(data));
                if (!result)
                {
                    throw new Exception("OTA_CMD_MORE_FRAME fail");
                }

            }

        }

        /// <summary>
        /// Announces a read of len bytes at addr through the storage command, then pulls frames
        /// with send_OTA_CMD_MORE_FRAME until at least len bytes are collected. The list can end up
        /// longer than len when the last frame overshoots. This path does not branch on chip id,
        /// which lets readChipID use it before any id is cached.
        /// </summary>
        public List<byte> readRegister(uint addr, uint len, long timeout=10*1000)
        {
            bool need_reg_radio_clk = false;

            bool is_book_cmd = false;

            bool result = this.send_OTA_CMD_STORAGE(addr, len, need_reg_radio_clk, is_book_cmd);
            if (!result)
            {
                throw new Exception("OTA_CMD_STORAGE_READ fail");
            }

        
            List<byte> n = new List<byte>();
            DateTime s = DateTime.Now;
            do {
                byte[] rd= this.send_OTA_CMD_MORE_FRAME();

                    n.AddRange(rd);
                    // The byte count is checked before the time limit, so a frame that completes
                    // the read is kept even if it arrived past the timeout.
                    if (n.Count >= len) break;

                TimeSpan tp = DateTime.Now.Subtract(s);
                // The elapsed time is measured from the first frame request. Exceeding timeout
                // milliseconds throws "read register timeout".
                if (tp.TotalMilliseconds > timeout)
                {
                    throw new Exception("read register timeout");
                }

            } while (true);

            return n;
        }

        //第幾個字元則是 sign
        //1.無此欄為 FF FF FF FF
        //2.為欄位為 FF FF FF FF 0F FF FF FF
        //                         01 00
        //             FF FF FF FF
        public byte[] readCustomer_Defined_Version_bytes(byte[] sign)
        {
            // A null or empty sign returns an empty array without contacting the device.
            // readCustomer_Defined_Version maps that case to an empty string.
            if (sign == null || sign.Length == 0)
            {
                return new byte[0];
            }


       
            ResReadInfo rri = send_OTA_CMD_GET_IMAGE_VERSION(OPCODE.Customer_Defined_Version, sign);

            if (rri.IS_OK)
            {
                // A reply of exactly 13 bytes with 255 at index 12 carries no payload. It is
                // reported as four 0xFF bytes, the same form used for an unset field, which the
                // string version below turns into an empty string.
                if (rri.result.Length == 13 && rri.result[12] == 255)
                {
                    return new byte[] { 255, 255, 255, 255 };
                }

                List<byte> raw = new List<byte>();
                // Otherwise every byte from index 13 to the end is returned, with no fixed length.
                for (int i = 13; i < rri.result.Length; i++)
                {
                    raw.Add(rri.result[i]);

                }

                return raw.ToArray();

            }
            else
            {
                // Before throwing, the number of bytes still buffered in the parser is logged to
                // help relate the failure to stray or partial replies.
                this._log.log("rbParser.getBufCount()=" + this.rbParser.getBufCount().ToString());
                throw new Exception("read_image_version_fail");

            }
        }

        /// <summary>
        /// Maps both an empty payload and a first four bytes of all 0xFF (read as Int32 -1) to an
        /// empty string. Any other payload is formatted by Utils.toVersionText.
        /// BitConverter.ToInt32 needs at least four bytes, so shorter non-empty payloads throw
        /// here.
        /// </summary>
        public string readCustomer_Defined_Version(byte[] sign)
        {
            byte[] raw = readCustomer_Defined_Version_bytes(sign);
            if (raw.Length == 0)
            {
                return "";
            }

            // Four 0xFF bytes read as a signed 32-bit integer give -1 in either byte order, so
            // this check does not depend on endianness.
            Int32 HHOO = BitConverter.ToInt32(raw,0);
            if (HHOO == -1)
            {
                return "";
            }
               
            string ver_str = Utils.toVersionText(raw);

            return ver_str;
        }
       

    }
}
