/*
 * Loads a DSP code image, splits its payload into three memory sections (P, X and Y), and rebuilds
 * the image after passing the section data through the device's crypto command. The constructor
 * takes the first image entry, reads its header and code bytes, and parses the sections in one of
 * two layouts. One layout has a leading offset table and per-element data offsets; in the plain
 * layout, data follows the element table directly. encrypt pads every element to 16 bytes,
 * computes offsets, optionally has the device encrypt the data, and writes the offset-table
 * layout. decrypt has the device decrypt each element and writes the plain layout; both prepend
 * the updated header and compute the image CRC.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.ble267;
using WeldaRex.boot_mode;
using WeldaRex.enum_struct;
using WeldaRex.ota_rd;
//將Pack2內容轉換成Code Image做切割會有缺失問題，支援直接轉換目標為Code Image的function
namespace WeldaRex.boot_mode.cpt
{
    public class Read_DSP_Code
    {
        private static LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Gates the per-section debug logging; with it false, only the Console lines are printed.
        /// </summary>
        static bool IS_DEBUG = false;
        /// <summary>
        /// Marker compared with the first 32-bit word of the code data. When it matches, the
        /// offset-table layout is parsed, and encrypt writes the marker as the first word of its
        /// output.
        /// </summary>
        const uint AWCF = 0x46435741;
        /// <summary>
        /// Header of the first image entry. encrypt and decrypt change its length, marker, nonce
        /// and MIC fields before writing it back.
        /// </summary>
        fs_code_image_header_t _header = null;
        /// <summary>
        /// The three sections are always read and written in P, X, Y order.
        /// </summary>
        private MEM_PXY PMEM;
        private MEM_PXY XMEM;
        private MEM_PXY YMEM;
        /// <summary>
        /// One memory section: a segment count, one table entry per element, then the element data.
        /// It reads both layouts and can write either one back.
        /// </summary>
        private class MEM_PXY
        {
            /// <summary>
            /// PXYMEM return a record
            /// </summary>
            internal uint segments;//記錄這塊記憶體用幾個片段
            /// <summary>
            /// 各記憶體裡的元素
            /// </summary>
            internal MEM_Element[] element;
            public static MEM_PXY read_AWCF(System.IO.BinaryReader br)
            {
                // Reads the offset-table layout. After the count and the entries (2-byte address,
                // 2-byte length, 4-byte data offset), it seeks to each data offset, measured from
                // the start of the code data. It reads the length in 4-byte words, rounded up to a
                // multiple of 16 bytes. For len = 5 that is 20 bytes, 20 % 16 = 4, padding 12, so
                // 32 bytes are read.
                MEM_PXY p = new MEM_PXY();
                p.segments = br.ReadUInt32();
                p.element = new MEM_Element[p.segments];//記錄這塊記憶體用幾個片段
                for (int mm = 0; mm < p.element.Length; mm++)
                {
                    p.element[mm] = new MEM_Element();
                    p.element[mm].dest_addr = br.ReadUInt16();
                    p.element[mm].len = br.ReadUInt16();
                    p.element[mm].data_offset = br.ReadUInt32();
                }

                foreach (MEM_Element me in p.element)
                {
                    br.BaseStream.Seek(me.data_offset, System.IO.SeekOrigin.Begin);
                    int pading_len = me.len * 4 % 16;
                    if (pading_len > 0)
                    {
                        pading_len = 16 - pading_len;
                    }
                    me.data = br.ReadBytes(me.len * 4 + pading_len);
                    if (IS_DEBUG)
                    {
                        _log.log("\t11me.data.Length=" + me.data.Length + ", " + (me.len * 4));
                    }
                }
                return p;
            }
            public static MEM_PXY read(System.IO.BinaryReader br)
            {
                // Reads the plain layout. The entries carry no data offset, and each element's
                // data follows the table in order, exactly len * 4 bytes with no padding, so the
                // stream ends at the start of the next section.
                MEM_PXY p = new MEM_PXY();
                p.segments = br.ReadUInt32();
                p.element = new MEM_Element[p.segments];//記錄這塊記憶體用幾個片段
                for (int mm = 0; mm < p.element.Length; mm++)
                {
                    p.element[mm] = new MEM_Element();
                    p.element[mm].dest_addr = br.ReadUInt16();
                    p.element[mm].len = br.ReadUInt16();
                }

                foreach (MEM_Element me in p.element)
                {
                    if (IS_DEBUG)
                    {
                        _log.log("\taddr=0x" + (me.dest_addr * 4).ToString("X") + ", next_addr=0x" + ((me.dest_addr + me.len) * 4).ToString("X"));
                    }
                    me.data = br.ReadBytes(me.len * 4);
                    if (IS_DEBUG)
                    {
                        if (me.data.Length % 16 != 0)
                        {
                            _log.log("\tpadding=0x" + (me.dest_addr * 4 + me.data.Length).ToString("X") + " fill_bytes=" + (16 - me.data.Length % 16));
                        }
                    }
                }
                return p;
            }
            /// <summary>
            /// 16 bytes alignment
            /// </summary>
            internal void padding16()
            {
                // Replaces each element's data with the helper's aligned copy. len is left
                // unchanged, so len * 4 still gives the unpadded size that toImageData trims back
                // to.
                foreach (MEM_Element me in element)
                {
                    byte[] new_data = Utils.fourBytesAlignment(me.data, 16, 0);
                    me.data = new_data;
                }
            }
            internal void compute_data_offset(uint mem_offset)
            {
                // Lays out the section exactly as toBytes writes it: a 4-byte count, 8 bytes per
                // entry, then the data back to back. Each element's data_offset becomes its byte
                // position in that layout plus mem_offset, the section's start within the code
                // data. With two elements the table is 4 + 16 = 20 bytes, so element 0 gets
                // mem_offset + 20 and element 1 gets mem_offset + 20 + element 0's data length. It
                // runs after padding16 so that the lengths match what is written.
                List<byte> tmp = new List<byte>();
                tmp.AddRange(BitConverter.GetBytes(this.segments));
                foreach (MEM_Element ele in this.element)
                {
                    tmp.AddRange(BitConverter.GetBytes(ele.dest_addr));
                    tmp.AddRange(BitConverter.GetBytes(ele.len));
                    tmp.AddRange(BitConverter.GetBytes(ele.data_offset));
                }
                foreach (MEM_Element ele in this.element)
                {
                    ele.data_offset = (uint)tmp.Count + mem_offset;
                    tmp.AddRange(ele.data);
                }
            }
            internal byte[] toBytes(DevObjBootCmd dev = null)
            {
                // Writes the offset-table layout. Without a device the data is copied as it is.
                // With a device, the data of all elements is joined and sent in batches through
                // CMD_MORE_FRAME2_CPT, and the replies, in order, take the data's place after the
                // table.
                List<byte> ret = new List<byte>();
                ret.AddRange(BitConverter.GetBytes(this.segments));
                foreach (MEM_Element ele in this.element)
                {
                    ret.AddRange(BitConverter.GetBytes(ele.dest_addr));
                    ret.AddRange(BitConverter.GetBytes(ele.len));
                    ret.AddRange(BitConverter.GetBytes(ele.data_offset));
                }
                if (dev == null)
                {
                    foreach (MEM_Element ele in this.element)
                    {
                        ret.AddRange(ele.data);
                    }
                }
                else
                {
                    List<byte> buf = new List<byte>();
                    foreach (MEM_Element ele in this.element)
                    {
                        buf.AddRange(ele.data);
                    }
                    {
                        int[] sliceArray = new[] { 512, 256, 128, 64, 32, 16 };
                        //因為Data必需要是16的倍數，以通過FLASH的測試
                        List<List<byte>> datas = Utils.formBatch(buf.ToArray(), sliceArray, true);
                        {
                            List<byte> dd = new List<byte>();
                            {
                                // Per-frame logging is off during the bulk transfer and is
                                // switched on afterwards, whatever its earlier setting was.
                                dev.IsLogTxRx = false;
                                foreach (List<byte> data in datas)
                                {
                                    dd.AddRange(dev.CMD_MORE_FRAME2_CPT(data.ToArray()));
                                }
                                dev.IsLogTxRx = true;
                                ret.AddRange(dd);
                            }
                        }
                    }
                }
                return ret.ToArray();
            }
            internal byte[] toImageData(DevObjBootCmd dev)
            {
                // Writes the plain layout that read parses: entries without data offsets, then
                // each element's data. With a device, each element is sent separately and must
                // already be a multiple of 16 bytes. The reply is trimmed back to len * 4 bytes,
                // so the padding added on reading is dropped. For len = 5, a 32-byte element is
                // sent and 20 bytes are kept.
                List<byte> ret = new List<byte>();
                ret.AddRange(BitConverter.GetBytes(this.segments));
                foreach (MEM_Element ele in this.element)
                {
                    ret.AddRange(BitConverter.GetBytes(ele.dest_addr));
                    ret.AddRange(BitConverter.GetBytes(ele.len));
                }
                if (dev == null)
                {
                    foreach (MEM_Element ele in this.element)
                    {
                        ret.AddRange(ele.data);
                    }
                }
                else
                {
                    dev.IsLogTxRx = false;
                    foreach (MEM_Element ele in this.element)
                    {
                        if (ele.data.Length % 16 != 0)
                        {
                            throw new Exception("data_not_padding16");
                        }
                        int[] sliceArray = new[] { 512, 256, 128, 64, 32, 16 };
                        //因為Data必需要是16的倍數，以通過FLASH的測試
                        List<List<byte>> datas = Utils.formBatch(ele.data, sliceArray, true);
                        List<byte> dd = new List<byte>();
                        foreach (List<byte> data in datas)
                        {
                            dd.AddRange(dev.CMD_MORE_FRAME2_CPT(data.ToArray()));
                        }
                        byte[] ddd = dd.ToArray();
                        // Only trims when the reply is longer; a reply of equal or shorter length
                        // is kept whole.
                        if (ddd.Length - ele.len * 4 > 0)
                        {
                            byte[] timmed = new byte[ele.len * 4];
                            Array.Copy(ddd, timmed, timmed.Length);
                            ele.data = timmed;
                        }
                        else
                        {
                            ele.data = ddd;
                        }
                        ret.AddRange(ele.data);
                    }
                    dev.IsLogTxRx = true;
                }
                return ret.ToArray();
            }
        }
        /// <summary>
        /// Element entry. len counts 4-byte words, so the data covers len * 4 bytes; dest_addr uses
        /// the same unit, since the debug output multiplies it by 4.
        /// </summary>
        private class MEM_Element
        {
            internal ushort dest_addr;//記憶體址位
            internal ushort len;//記憶體段的長度
            internal byte[] data;//記錄記憶體段
            internal uint data_offset;//重算過的offset
        }
        public static void test()
        {
            // Parses one image file from a fixed path and discards the result; only an exception
            // or the constructor's console line shows the outcome.
            new Read_DSP_Code(System.IO.File.ReadAllBytes(@"D:\Code\279C\PRU279C_DSP_2.2.1.1.2.1_202009181142.img"));
        }
        public Read_DSP_Code(byte[] image_data)
        {
            //分析Raw
            ReadImageFile rif = new ReadImageFile(image_data, true);
            // Throws not_image_data when the parser finds no image entry; only the first entry is
            // used. After the header, exactly _image_length bytes are taken as code data, and the
            // first word of that data decides the layout.
            if (rif._listImageInfo.Count == 0)
            {
                throw new Exception("not_image_data");
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(rif._listImageInfo[0].data)))
            {
                _header = fs_code_image_header_t.read(br, true);
                byte[] code_data = br.ReadBytes((int)_header._image_length);
                // Needs at least 4 bytes of code data, since BitConverter throws on a shorter
                // array.
                bool isAWCF = BitConverter.ToUInt32(code_data, 0) == AWCF;
                using (BinaryReader br2 = new BinaryReader(new MemoryStream(code_data)))
                {
                    if (isAWCF)
                    {
                        // Offset table of four words: the marker, then the start of P, X and Y
                        // within the code data. Each section is read from its stated offset, not
                        // from where the previous section ended.
                        uint[] offset = new uint[4];
                        {
                            offset[0] = br2.ReadUInt32();
                            offset[1] = br2.ReadUInt32();
                            offset[2] = br2.ReadUInt32();
                            offset[3] = br2.ReadUInt32();
                        }
                        if (IS_DEBUG)
                        {
                            _log.log("PMEM");
                        }
                        br2.BaseStream.Seek(offset[1], SeekOrigin.Begin);
                        PMEM = MEM_PXY.read_AWCF(br2);
                        if (IS_DEBUG)
                        {
                            _log.log("XMEM");
                        }
                        br2.BaseStream.Seek(offset[2], SeekOrigin.Begin);
                        XMEM = MEM_PXY.read_AWCF(br2);
                        if (IS_DEBUG)
                        {
                            _log.log("YMEM");
                        }
                        br2.BaseStream.Seek(offset[3], SeekOrigin.Begin);
                        YMEM = MEM_PXY.read_AWCF(br2);
                    }
                    else
                    {
                        if (IS_DEBUG)
                        {
                            _log.log("PMEM");
                        }
                        PMEM = MEM_PXY.read(br2);
                        if (IS_DEBUG)
                        {
                            _log.log("XMEM");
                        }
                        XMEM = MEM_PXY.read(br2);
                        if (IS_DEBUG)
                        {
                            _log.log("YMEM");
                        }
                        YMEM = MEM_PXY.read(br2);
                    }
                    // Prints how far the reader got; for the plain layout this shows whether bytes
                    // remain after Y.
                    Console.WriteLine("brb=" + br2.BaseStream.Position + "/" + br2.BaseStream.Length);
                }
            }

        }
        #region Encrypt,psck2to code image,
        public byte[] encrypt(DevObjBootCmd dev)
        {
            // Requires the CRC32 format version. With a device, the image is encrypted under a new
            // nonce. With null, the sections are only padded and rewritten in the offset-table
            // layout, and the crypto header fields are left alone. In both cases the header length
            // is updated and the image CRC recomputed.
            if (_header._version != VersionCheckUtil.FORMAT_VERSION_CRC32)
            {
                throw new Exception("not_FORMAT_VERSION_5");
            }
            //16 bytes alignment
            PMEM.padding16();
            XMEM.padding16();
            YMEM.padding16();

            //計算ELEMENT中的記憶體數據的offset，先將可知道的部分取得
            uint[] offset = new uint[4];
            offset[0] = AWCF;
            // Offsets start after the 16-byte table. Data offsets do not change a section's size,
            // so toBytes can be measured before compute_data_offset runs. If PMEM has one 32-byte
            // element, it takes 4 + 8 + 32 = 44 bytes, so offset[1] = 16 and offset[2] = 60.
            uint ttt = (uint)(offset.Length * 4);
            {
                offset[1] = ttt;
                ttt = (uint)(ttt + this.PMEM.toBytes().Length);
                offset[2] = ttt;
                ttt = (uint)(ttt + this.XMEM.toBytes().Length);
                offset[3] = ttt;
            }
            this.PMEM.compute_data_offset(offset[1]);
            this.XMEM.compute_data_offset(offset[2]);
            this.YMEM.compute_data_offset(offset[3]);

            List<byte> mmm;
            //要求裝置Encrypt
            if (dev != null)
            {
                // 0xEC in _rsvd8 marks an encrypted image, so encrypting it again is refused.
                if (_header._rsvd8 == 0XEC)
                {
                    throw new Exception("image_already_encrypt");
                }
                // Random.Next excludes the upper bound, so the nonce runs from 2 to 65535 and fits
                // a ushort.
                ushort nonce = (ushort)(new System.Random().Next(2, 64 * 1024));
                // The device is put in mode 1 with the nonce before any data is sent; decrypt
                // later uses mode 2 with the nonce stored in the header here.
                dev.CMD_CRYPTO_TEST_ENABLE(1, nonce);
                Console.WriteLine("CMD_ENCRYPT_NONCE=0x" + nonce.ToString("X"));
                _header._rsvd8 = 0XEC;
                _header._image_encrypt_config = nonce;
                List<byte> buf = new List<byte>();
                foreach (uint d in offset)
                {
                    buf.AddRange(BitConverter.GetBytes(d));
                }
                buf.AddRange(this.PMEM.toBytes());
                buf.AddRange(this.XMEM.toBytes());
                buf.AddRange(this.YMEM.toBytes());
                // The MIC is the CRC of the plaintext offset table and sections, computed before
                // the data goes to the device.
                _header._mic = Crc32.crc32_LSB16(buf.ToArray());
                Console.WriteLine("_header._mic0=0x" + _header._mic.ToString("X"));
            }
            mmm = new List<byte>();
            foreach (uint d in offset)
            {
                mmm.AddRange(BitConverter.GetBytes(d));
            }
            // With a device, these calls send each section's data and take the replies in its
            // place.
            mmm.AddRange(this.PMEM.toBytes(dev));
            mmm.AddRange(this.XMEM.toBytes(dev));
            mmm.AddRange(this.YMEM.toBytes(dev));
            // The length covers the offset table and all three sections.
            _header._image_length = (uint)(mmm.Count);

            List<byte> bb = new List<byte>();
            bb.AddRange(this._header.toBytes());
            bb.AddRange(mmm);

            List<byte> bs = ImageStruct.computeCRC_IMG_CODE(bb, true);
            Utils.fourBytesAlignment(bs);
            return bs.ToArray();
        }
        #endregion
        #region Decrypt,psck2to code image,
        public byte[] decrypt(DevObjBootCmd dev)
        {
            // Requires the CRC32 format and the 0xEC marker, and always sends commands, so a
            // device is needed. The nonce from the header puts the device in mode 2. Each section
            // is then rebuilt in the plain layout, with its data decrypted element by element and
            // trimmed to its real size.
            if (_header._version != VersionCheckUtil.FORMAT_VERSION_CRC32)
            {
                throw new Exception("not_FORMAT_VERSION_5");
            }
            if (_header._rsvd8 != 0XEC)
            {
                throw new Exception("not_Encrypt_image");
            }
            ushort nonce = _header._image_encrypt_config;
            dev.CMD_CRYPTO_TEST_ENABLE(2, nonce);
            Console.WriteLine("CMD_DECRYPT_NONCE=0x" + nonce.ToString("X"));
            //計算ELEMENT中的記憶體數據，寫回image時需要有
            List<byte> ys = new List<byte>();
            if (IS_DEBUG)
            {
                _log.log("PMEM");
            }
            ys.AddRange(this.PMEM.toImageData(dev));
            if (IS_DEBUG)
            {
                _log.log("XMEM");
            }
            ys.AddRange(this.XMEM.toImageData(dev));
            if (IS_DEBUG)
            {
                _log.log("YMEM");
            }
            ys.AddRange(this.YMEM.toImageData(dev));
            // Prints a CRC of the decrypted body next to the stored MIC for comparison; nothing is
            // checked.
            Console.WriteLine("_header._mic1=0x" + Crc32.crc32_LSB16(ys.ToArray()).ToString("X"));
            Console.WriteLine("_header._mic2=0x" + this._header._mic.ToString("X"));
            // Returns the header to the unencrypted state: marker 0xFF, no nonce, MIC 0, and a
            // length covering the plain-layout body, which has no offset table.
            this._header._image_length = (uint)ys.Count;
            this._header._mic = 0;
            this._header._rsvd8 = 0XFF;
            this._header._image_encrypt_config = 0;

            List<byte> bb = new List<byte>();
            bb.AddRange(this._header.toBytes());
            bb.AddRange(ys);
            List<byte> bs = ImageStruct.computeCRC_IMG_CODE(bb, true);
            Utils.fourBytesAlignment(bs);
            return bs.ToArray();
        }
        #endregion
    }
}
