/*
 * Describes a flash partition table: an 8-byte header, then 16 or 32 (offset, size) entries, then
 * a CRC16. Each entry gets its ImageName only from its position, because names are never stored in
 * the bytes. The public constructor checks a raw block and hands it to read16 or read32, which
 * fill _listFE through readNext using the named field objects themselves. The static
 * createFileSysteTable* factories build fixed layouts directly and call toFileElementName to bind
 * fields and number entries. createFSTs picks the prebuilt layouts for a project,
 * findFileSystemTable scans a stream for tables placed back to back, and toBinary writes _listFE
 * back out in the same order with a fresh CRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.enum_struct;
using WeldaRex.mmi_db;
namespace WeldaRex
{
    /// <summary>
    /// After a parse or a factory call, the public FileElement fields and the entries in _listFE
    /// are the same objects, so a change made through either view shows up in both. A field whose
    /// name matches no entry keeps its own default element, which is not in the list.
    /// </summary>
    public class FileSystemTable
    {
        /// <summary>
        /// Values count up from 0 in declaration order. The enum is only an in-memory tag, since
        /// toBinary writes offsets and sizes alone. HA_Parameter and ANC_Parameter are given to
        /// entries whose fields are named Customer2 and Customer0.
        /// </summary>
        public enum ImageName : int
        {
            MCU_CODE, DSP_CODE, AUDIO_DATA, DHA_CODE, MP_DATA, CUST_DEFAULT, DSP_PARAM,
            DSP1_DYNAMIC_CODE, Customer0, Customer1, HA_Parameter, Customer3, ANC_Parameter, MCU_XIP_Code, AP_Code, AP_Parameter,
            ROM, NVDS, OTA_Tmp, UNKNOW, FF, USER_BOOT_CODE
        }

        /// <summary>
        /// Header version values: 1 goes with the 16-entry block of 140 bytes, 2 with the 32-entry
        /// block of 268 bytes. The parsing code tests the header against the literals 1 and 2.
        /// </summary>
        public const byte VERSION1_16ELEMENTS = 1;
        public const byte VERSION2_32ELEMENTS = 2;

        private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Parsing reads straight into these objects, so flags set on them beforehand, such as
        /// is_code in the constructor, are still there after the read.
        /// </summary>
        public FileElement MCU_CODE = new FileElement();
        public FileElement DSP_CODE = new FileElement();
        public FileElement AUDIO_DATA = new FileElement();
        public FileElement DHA_CODE = new FileElement();
        public FileElement MP_DATA = new FileElement();
        public FileElement CUST_DEFAULT = new FileElement();
        public FileElement DSP_PARAM = new FileElement();
        public FileElement DSP1_DYNAMIC_CODE = new FileElement();
        public FileElement Customer0 = new FileElement();
        public FileElement Customer1 = new FileElement();
        /// <summary>
        /// Filled from the entry named HA_Parameter, both when parsing and in toFileElementName.
        /// </summary>
        public FileElement Customer2 = new FileElement();
        public FileElement Customer3 = new FileElement();
        public FileElement AP_Code = new FileElement();
        public FileElement AP_Parameter = new FileElement();

        /// <summary>
        /// ROM is read only by read32. In a parsed 16-entry table the ROM field stays a separate
        /// default element outside _listFE.
        /// </summary>
        public FileElement NVDS = new FileElement();
        public FileElement OTA_Tmp = new FileElement();
        public FileElement ROM = new FileElement();

        /// <summary>
        /// Null on an object built by the private constructor until a factory assigns it. toBinary
        /// reads it, so a table without a header cannot be serialized.
        /// </summary>
        private file_system_table_t _header;
        public file_system_table_t Header { get { return _header; } }
        /// <summary>
        /// Set only at the very end of a successful parse, after the CRC check. Factory-built
        /// tables leave it null.
        /// </summary>
        private byte[] _rawData;
        public byte[] RawData { get { return _rawData; } }
        /// <summary>
        /// Entries in table order, which is the on-disk order. toBinary output, seq numbering and
        /// the name each slot gets all depend on this order.
        /// </summary>
        private List<FileElement> _listFE = new List<FileElement>();


        /// <summary>
        /// Starts at 1 MiB. Factories set it themselves, and parsing raises it to 8 MiB or 2 MiB
        /// from getFlashSize, or leaves it at 1 MiB.
        /// </summary>
        public int flash_size = 1024 * 1024;

        /// <summary>
        /// Header of 8 bytes: a 4-byte signature, a 2-byte version and 2 reserved bytes, read and
        /// written in that order.
        /// </summary>
        public class file_system_table_t
        {
            public UInt32 _signature; //'WIXP'
            public UInt16 _version;
            public UInt16 _reserved_0;

            /// <summary>
            /// Reads 8 bytes from the current stream position. On a signature mismatch it throws
            /// after taking only the 4 signature bytes; that exception also ends the scan in
            /// findFileSystemTable.
            /// </summary>
            public static file_system_table_t read(BinaryReader br)
            {
                file_system_table_t header = new file_system_table_t();
                header._signature = br.ReadUInt32();
                // Rejects any block whose first four bytes differ from the fixed signature;
                // version and reserved bytes are not read in that case.
                if (header._signature != BitConverter.ToUInt32(new byte[] { 0x57, 0x49, 0x58, 0x50 }, 0))
                {
                    throw new Exception("not_FileSystemTable");
                }
                header._version = br.ReadUInt16();
                header._reserved_0 = br.ReadUInt16();
                return header;
            }
            /// <summary>
            /// Gives back the 8 bytes in the same order read takes them, so toBinary output starts
            /// with a header that read accepts.
            /// </summary>
            public byte[] toBinary()
            {
                List<byte> bin = new List<byte>();
                bin.AddRange(BitConverter.GetBytes(this._signature));
                bin.AddRange(BitConverter.GetBytes(this._version));
                bin.AddRange(BitConverter.GetBytes(this._reserved_0));
                return bin.ToArray();
            }
            /// <summary>
            /// Debug text: the signature shown as ASCII characters and the reserved field as hex
            /// bytes, so a reserved value of 0xFFFF prints as FF-FF.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("_signature=" + Encoding.ASCII.GetString(BitConverter.GetBytes(this._signature)));
                sb.Append(",_version=" + this._version);
                sb.Append(",_reserved_0=" + BitConverter.ToString(BitConverter.GetBytes(this._reserved_0)));
                return sb.ToString();
            }
        }

        /// <summary>
        /// One table entry. Only offset and size are serialized; the other fields live in memory
        /// only.
        /// </summary>
        public class FileElement : IComparable<FileElement>
        {
            /// <summary>
            /// Stays UNKNOW until readNext or a factory sets it. A field object that no entry is
            /// bound to keeps this value.
            /// </summary>
            public ImageName name = ImageName.UNKNOW;
            /// <summary>
            /// Index in _listFE, set to 0, 1, 2 and so on by toFileElementName for factory tables.
            /// Parsed tables leave it at 0.
            /// </summary>
            public byte seq;   
            /// <summary>
            /// UInt32.MaxValue in offset or size marks an unused slot. isValid, isExist,
            /// getFlashSize, checkOffsetSize and computeOffset each test for it on offset, size or
            /// both.
            /// </summary>
            public UInt32 offset;
            public UInt32 size;

            public bool is_code;
            public UInt32 image_size;
            public UInt32 image_size_local;
            public UInt16 crc16;
            public UInt32 crc32;

            public FileElement()
            { }

            /// <summary>
            /// Used by the factories. is_code is left false here.
            /// </summary>
            public FileElement(ImageName name, UInt32 offset, UInt32 size)
            {
                this.name = name;
                this.offset = offset;
                this.size = size;
            }

            /// <summary>
            /// True only for a placed, ordinary entry. The names FF, OTA_Tmp, UNKNOW and NVDS are
            /// excluded even when they have real offsets, so NVDS at 0xFE000 with size 0x2000 still
            /// returns false. Any entry with a MaxValue offset or size is excluded as well.
            /// </summary>
            public Boolean isValid()
            {
                if (name == ImageName.FF)
                { return false; }
                if (name == ImageName.OTA_Tmp)
                { return false; }
                if (name == ImageName.UNKNOW)
                { return false; }
                if (name == ImageName.NVDS)
                { return false; }

                if (offset == UInt32.MaxValue)
                { return false; }
                if (size == UInt32.MaxValue)
                { return false; }
                return true;
            }
            /// <summary>
            /// A 0x2000-byte NVDS entry prints as [NVDS][size=0x2000].
            /// </summary>
            public override string ToString()
            {
                return "[" + this.name.ToString() + "][size=0x" + this.size.ToString("X") + "]";
            }

            /// <summary>
            /// Orders by offset alone, so a sort puts low addresses first and unused MaxValue slots
            /// last. Entries with equal offsets compare equal, and List.Sort does not keep their
            /// relative order. A null argument sorts before any element.
            /// </summary>
            public int CompareTo(FileElement obj)
            {
                if (obj == null) { return 1; }
                if (this.offset == obj.offset)
                {
                    return 0;
                }
                else if (this.offset < obj.offset)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }


        }

        /// <summary>
        /// Used only by the factories, which set _header, flash_size and _listFE themselves.
        /// </summary>
        private FileSystemTable() { }

        /// <summary>
        /// Parses a raw table block. project_id matters only to read16, where it picks the name of
        /// the ninth entry.
        /// </summary>
        public FileSystemTable(byte[] raw, byte project_id)
        {
            if (raw == null)
            {
                throw new Exception("FileSystemTable data error");
            }

            // Only two exact lengths pass. For version 1, 16*8+8+4 = 140 bytes; for version 2,
            // 32*8+8+4 = 268 bytes. Each is the header, the entries, 2 CRC bytes and 2 padding
            // bytes. A short block read from a stream therefore fails here before any parsing.
            if (raw.Length != (16 * 8 + 8 + 4) && raw.Length != (32 * 8 + 8 + 4))
            {
                throw new Exception("FileSystemTable data error");
            }

            // This reader only peeks at the header to pick the layout. read16 and read32 open the
            // array again from byte 0 and read the header a second time.
            using (BinaryReader br = new BinaryReader(new MemoryStream(raw)))
            {
                _header = file_system_table_t.read(br);
            }
            // Set before reading because readNext fills these same objects, so the flags stay on
            // them. The seven names are the same ones isCode accepts.
            this.MCU_CODE.is_code = true;
            this.DSP_CODE.is_code = true;
            this.DHA_CODE.is_code = true;
            this.DSP1_DYNAMIC_CODE.is_code = true;
            this.AP_Code.is_code = true;
            this.AP_Parameter.is_code = true;
            this.ROM.is_code = true;

            // The version alone picks the entry count. Any other version throws even though the
            // length matched.
            if (this._header._version == 2)
            {
                this.read32(raw, project_id);
            }
            else if (this._header._version == 1)
            {
                this.read16(raw, project_id);
            }
            else
            {
                throw new Exception("unknokw FST header version=" + this._header._version);
            }
        }

        /// <summary>
        /// Accepts the same seven names the constructor flags with is_code. Factory-built elements
        /// keep is_code false, so for them this method is the only place in this class that gives
        /// that classification.
        /// </summary>
        public static bool isCode(ImageName name)
        {
            if (name == ImageName.MCU_CODE)
            { return true; }
            if (name == ImageName.DSP_CODE)
            { return true; }
            if (name == ImageName.DHA_CODE)
            { return true; }
            if (name == ImageName.DSP1_DYNAMIC_CODE)
            { return true; }
            if (name == ImageName.AP_Code)
            { return true; }
            if (name == ImageName.AP_Parameter)
            { return true; }
            if (name == ImageName.ROM)
            { return true; }
            return false;
        }

        /// <summary>
        /// Parses a 32-entry block: the header, 32 entries in fixed slot order, then a CRC16 over
        /// the first 264 bytes. Slot 9 is always named ANC_Parameter here, whatever project_id is,
        /// and slot 11 is HA_Parameter. Slots 17 to 31 are FF fillers kept in _listFE but bound to
        /// no field. Slot 32 is ROM.
        /// </summary>
        private void read32(byte[] raw,byte project_id)
        {
            // A second reader over the same bytes. Its header result is thrown away; reading it
            // only moves the stream to the first entry.
            BinaryReader br = new BinaryReader(new MemoryStream(raw, false));
            file_system_table_t header = file_system_table_t.read(br);

            // Cleared so a parse never adds to entries left from an earlier one.
            this._listFE.Clear();
            readNext(this.MCU_CODE, ImageName.MCU_CODE, br);
            readNext(this.DSP_CODE, ImageName.DSP_CODE, br);
            readNext(this.AUDIO_DATA, ImageName.AUDIO_DATA, br);
            readNext(this.DHA_CODE, ImageName.DHA_CODE, br);
            readNext(this.MP_DATA, ImageName.MP_DATA, br);
            readNext(this.CUST_DEFAULT, ImageName.CUST_DEFAULT, br);
            readNext(this.DSP_PARAM, ImageName.DSP_PARAM, br);
            readNext(this.DSP1_DYNAMIC_CODE, ImageName.DSP1_DYNAMIC_CODE, br);

            readNext(this.Customer0, ImageName.ANC_Parameter, br);

            readNext(this.Customer1, ImageName.Customer1, br);
            readNext(this.Customer2, ImageName.HA_Parameter, br);
            readNext(this.Customer3, ImageName.Customer3, br);

            readNext(this.AP_Code, ImageName.AP_Code, br);
            readNext(this.AP_Parameter, ImageName.AP_Parameter, br);

            readNext(this.NVDS, ImageName.NVDS, br);
            readNext(this.OTA_Tmp, ImageName.OTA_Tmp, br);

            // Fifteen placeholder slots, each a new object. They appear in _listFE and in toBinary
            // output, but getFileElement(FF) finds only the first.
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);

            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);
            readNext(new FileElement(), ImageName.FF, br);

            readNext(this.ROM, ImageName.ROM, br);

            // The two CRC bytes follow the 264 bytes of header and entries. The last two bytes of
            // the 268-byte block are padding and are not checked.
            byte[] crc16_check = br.ReadBytes(2);
            br.Close();

            // CRC input is the header plus the entries: 8 + 32*8 = 264 bytes.
            byte[] raw_check = new byte[32 * 8 + 8];
            Array.Copy(raw, 0, raw_check, 0, raw_check.Length);
            String crc16_check_s = BitConverter.ToString(crc16_check);
            // Both sides are compared as hex strings of their bytes. The stored bytes must
            // therefore equal BitConverter.GetBytes of the computed value, which is the form
            // toBinary writes.
            String crc16_generate_s = BitConverter.ToString(BitConverter.GetBytes(Crc16.ComputeCRC16(raw_check)));

            if (!crc16_check_s.Equals(crc16_generate_s))
            {
                throw new Exception("File System Table CRC Error");
            }

            // The flash class comes from where the entries end, not from the header. An end above
            // 2 MiB gives 8 MiB and renames Customer3 to MCU_XIP_Code; an end above 1 MiB gives 2
            // MiB; otherwise flash_size keeps its 1 MiB default. For example, NVDS at 0x1FE000
            // with size 0x2000 ends exactly at 0x200000, which is not above 2 MiB, so the result
            // is 2 MiB.
            FlashSize flash_size = getFlashSize();
            if (flash_size == FlashSize.flash_size_8MByte)
            {
                this.flash_size = 8 * 1024 * 1024;
                this.Customer3.name = ImageName.MCU_XIP_Code;
            }
            else if (flash_size == FlashSize.flash_size_16Mb)
            {
                this.flash_size = 2 * 1024 * 1024;
            }

            // Stored last, so RawData stays null if the CRC check throws.
            this._rawData = raw;
        }


        /// <summary>
        /// Like read32, but with 16 entries, no FF or ROM slots, and a CRC over the first 136
        /// bytes. ROM is never put into _listFE on this path.
        /// </summary>
        private void read16(byte[] raw,byte project_id)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(raw, false));
            file_system_table_t header = file_system_table_t.read(br);

            this._listFE.Clear();
            readNext(this.MCU_CODE, ImageName.MCU_CODE, br);
            readNext(this.DSP_CODE, ImageName.DSP_CODE, br);
            readNext(this.AUDIO_DATA, ImageName.AUDIO_DATA, br);
            readNext(this.DHA_CODE, ImageName.DHA_CODE, br);
            readNext(this.MP_DATA, ImageName.MP_DATA, br);
            readNext(this.CUST_DEFAULT, ImageName.CUST_DEFAULT, br);
            readNext(this.DSP_PARAM, ImageName.DSP_PARAM, br);
            readNext(this.DSP1_DYNAMIC_CODE, ImageName.DSP1_DYNAMIC_CODE, br);
            // The ninth slot's name depends on the project. 267c, 267g and the ids 255 and 0 get
            // Customer0; any other id gets ANC_Parameter. Either way the entry goes into the
            // Customer0 field, so only lookups by name, such as getFileElement, isExist and
            // toNameElement, see the difference.
            if (project_id == WeldaRex.mmi_db.dao.C_PROJECT.project_id_267c ||
                project_id == WeldaRex.mmi_db.dao.C_PROJECT.project_id_267g ||
                project_id == 255 ||
                project_id == 0)
                readNext(this.Customer0, ImageName.Customer0, br);
            else
                readNext(this.Customer0, ImageName.ANC_Parameter, br);
            readNext(this.Customer1, ImageName.Customer1, br);
            readNext(this.Customer2, ImageName.HA_Parameter, br);
            readNext(this.Customer3, ImageName.Customer3, br);
            readNext(this.AP_Code, ImageName.AP_Code, br);
            readNext(this.AP_Parameter, ImageName.AP_Parameter, br);
            readNext(this.NVDS, ImageName.NVDS, br);
            readNext(this.OTA_Tmp, ImageName.OTA_Tmp, br);


            // The CRC bytes sit at offsets 136 and 137 of the 140-byte block.
            byte[] crc16_check = br.ReadBytes(2);
            br.Close();

            // 8 header bytes plus 16*8 entry bytes gives the 136 bytes the CRC covers.
            byte[] raw_check = new byte[16 * 8 + 8];
            Array.Copy(raw, 0, raw_check, 0, raw_check.Length);
            String crc16_check_s = BitConverter.ToString(crc16_check);
            String crc16_generate_s = BitConverter.ToString(BitConverter.GetBytes(Crc16.ComputeCRC16(raw_check)));

            if (!crc16_check_s.Equals(crc16_generate_s))
            {
                throw new Exception("File System Table CRC Error");
            }

            // A 16-entry table that ends above 2 MiB has its twelfth slot renamed MCU_XIP_Code.
            // That matches the layout createFileSysteTableFPGA_8M writes in that slot.
            FlashSize flash_size = getFlashSize();
            if (flash_size == FlashSize.flash_size_8MByte)
            {
                this.flash_size = 8 * 1024 * 1024;
                this.Customer3.name = ImageName.MCU_XIP_Code;
            }
            else if (flash_size == FlashSize.flash_size_16Mb)
            {
                this.flash_size = 2 * 1024 * 1024;
            }

            this._rawData = raw;
        }


        /// <summary>
        /// Returns the prebuilt layouts that fit a project, keyed by a short label. The project
        /// branches are tested in order and only the first match applies; the FPGA layouts are then
        /// added based on the flags alone. A project that matches no branch, with hasFPGA false,
        /// gets an empty dictionary. has8M has an effect only together with hasFPGA.
        /// </summary>
        public static Dictionary<String, FileSystemTable> createFSTs(bool has2MB, int project_id, bool has8M, bool hasFPGA)
        {
            Dictionary<String, FileSystemTable> list = new Dictionary<string, FileSystemTable>();

            // The int id is narrowed to byte for the VersionCheckUtil tests, but compared as an
            // int against the C_PROJECT constants.
            if (VersionCheckUtil.is327project((byte)project_id))
            {
                if (has2MB)
                {
                    list["2MB"] = FileSystemTable.createFileSysteTable327_2M();
                }
            }
            else if (VersionCheckUtil.is281cproject((byte)project_id))
            {
                list["1MB"] = FileSystemTable.createFileSysteTable281C_1M();
                list["2MB"] = FileSystemTable.createFileSysteTable281C_2M();
            }
            else if (VersionCheckUtil.is281project((byte)project_id))
            {
                list["1MB"] = FileSystemTable.createFileSysteTable281_1M();
                list["1MB_ANC"] = FileSystemTable.createFileSysteTable281_1M_ANC();
            }
            else if (VersionCheckUtil.is279cproject((byte)project_id) ||
                project_id == WeldaRex.mmi_db.dao.C_PROJECT.project_id_279)
            {
                list["1MB"] = FileSystemTable.createFileSysteTable279_1M();
                list["1MB_NO_DHA"] = FileSystemTable.createFileSysteTable279_1M_NO_DHA();
                list["1MB_HA"] = FileSystemTable.createFileSysteTable279_1M_HA();
                
                if (has2MB)
                {
                    list["2MB"] = FileSystemTable.createFileSysteTable279_2M();
                    list["2MB_SDK_MCU368K"] = FileSystemTable.createFileSysteTable279_2M_MCU368K();
                    list["2MB_MCU500K"] = FileSystemTable.createFileSysteTable279_2M_500K();
                }
            }
            else if (project_id == WeldaRex.mmi_db.dao.C_PROJECT.project_id_267c || 
                    project_id == WeldaRex.mmi_db.dao.C_PROJECT.project_id_267g)
            {
                list["1MB"] = FileSystemTable.createFileSysteTable267(FlashSize.flash_size_8Mb);
                // The 1 MiB 267 layout with 128 KiB (0x20000) taken from AUDIO_DATA for Customer0;
                // see createFileSysteTable_1M_with_C0.
                list["1MB_C0"] = FileSystemTable.createFileSysteTable_1M_with_C0(128 * 1024);
                if (has2MB)
                {
                    // flash_size_16Mb selects the 2 MiB variant, which places Customer0 and
                    // Customer1 above 1 MiB.
                    list["2MB_C0&C1"] = FileSystemTable.createFileSysteTable267(FlashSize.flash_size_16Mb);
                }
            }

            // Both flags must be true. The 2MB_FPGA key is not used by any branch above, so this
            // adds an entry and overwrites nothing.
            if (has2MB & hasFPGA)
            {
                if (VersionCheckUtil.is327project((byte)project_id))
                {
                    list["2MB_FPGA"] = FileSystemTable.createFileSysteTableFPGA_327_2M();
                }
                else
                {
                    list["2MB_FPGA"] = FileSystemTable.createFileSysteTableFPGA_2M();
                }
            }

            if (has8M & hasFPGA)
            {
                if (VersionCheckUtil.is327project((byte)project_id))
                {
                    list["8MB_327_FPGA"] = FileSystemTable.createFileSysteTableFPGA_327_8M();
                }
                else
                {
                    list["8MB_FPGA"] = FileSystemTable.createFileSysteTableFPGA_8M();
                }
            }

            return list;
        }

        /// <summary>
        /// Repacks the layout so used entries sit back to back. Entries with a real size are sorted
        /// by their current offsets. MP_DATA must come first and is pinned to offset 0x1000 with
        /// size 0x1000; MCU_CODE must come second, at 0x2000. Each later entry then starts where
        /// the previous one ends. Sizes are kept; only offsets change, plus MP_DATA's size. It
        /// throws if the first two sorted entries are not MP_DATA and MCU_CODE in that order.
        /// </summary>
        public void computeOffset()
        {
            ConsoleX.WriteLine("computeOffset...");
            List<FileElement> list = new List<FileElement>();
            // Entries with size MaxValue are left out and keep their offsets.
            foreach (FileElement fe in this._listFE)
            {
                if (fe.size != UInt32.MaxValue)
                {
                    list.Add(fe);
                    // MCU_CODE is moved to 0x2000 before sorting, so it sorts at that address even
                    // if its offset was unset.
                    if (fe.name == ImageName.MCU_CODE)
                    { fe.offset = 0x2000; }
                }
            }
            // The sort uses the current offsets, so an entry's offset before this call decides
            // only its place in the order, not where it ends up.
            list.Sort();
            for (int i = 0; i < list.Count; i++)
            {
                FileElement curr = list[i];
                if (i == 0)
                {
                    if (curr.name != ImageName.MP_DATA)
                    {
                        throw new Exception("first_FileElement_should_be_MP_DATA");
                    }
                    curr.offset = 0x1000;
                    curr.size = 0x1000;
                }
                else if (i == 1)
                {
                    if (curr.name != ImageName.MCU_CODE)
                    {
                        throw new Exception("first_FileElement_should_be_MCU_CODE");
                    }
                    curr.offset = 0x2000;
                }
                else
                {
                    // Example with createFileSysteTable279_1M: MCU_CODE at 0x2000 with size
                    // 0x53000 puts DSP_CODE at 0x55000, and DSP_CODE's size 0x25000 puts
                    // AUDIO_DATA at 0x7A000. Those are the offsets that table already holds.
                    // Growing MCU_CODE by 0x1000 would push every later sized entry up by 0x1000.
                    FileElement before = list[i - 1];
                    curr.offset = before.offset + before.size;
                }
            }

            // Only logs gaps. Its result is ignored and does not stop this method.
            checkOffsetSize();
        }

        /// <summary>
        /// Reports holes and overlaps between neighbours in offset order, writing both entries and
        /// the gap size through ConsoleX. It returns true whatever it finds.
        /// </summary>
        public bool checkOffsetSize()
        {
            List<FileElement> list = new List<FileElement>();
            list.AddRange(this._listFE);
            list.Sort();
            for (int i = 0; i < list.Count - 1; i++)
            {
                var curr = list[i];
                var next = list[i + 1];

                // Pairs where either entry has a MaxValue offset are skipped. Such entries sort
                // last, so the unused tail produces no output.
                if (curr.offset != UInt32.MaxValue && next.offset != UInt32.MaxValue)
                {
                    // long arithmetic lets the result go negative, so an overlap shows as a
                    // negative gap instead of wrapping around in UInt32. In
                    // createFileSysteTable279_1M, AUDIO_DATA at 0x7A000 + 0x1C000 = 0x96000, which
                    // equals DHA_CODE's offset: the gap is 0 and nothing is printed.
                    long empty = (long)next.offset - curr.offset - curr.size;

                    if (empty != 0)
                    {
                        ConsoleX.WriteLine("\t" + curr.offset.ToString("X").PadLeft(8, '0') + "," + curr.size.ToString("X").PadLeft(8, '0') + "="+curr.name);
                        ConsoleX.WriteLine("\tempty=" + empty);
                        ConsoleX.WriteLine("\t" + next.offset.ToString("X").PadLeft(8, '0') + "," + next.size.ToString("X").PadLeft(8, '0') + "=" + next.name);

                    }
                }
            }
            return true;
        }

        
        /// <summary>
        /// Builds the 1 MiB 267 layout and splits AUDIO_DATA's 0x3F000 bytes between AUDIO_DATA and
        /// Customer0, keeping both inside 0x7C000..0xBB000 so OTA_Tmp is untouched. With the 128
        /// KiB from createFSTs, AUDIO_DATA becomes 0x3F000 - 0x20000 = 0x1F000. Customer0 then
        /// starts at 0x7C000 + 0x1F000 = 0x9B000 with size 0x20000 and ends at 0xBB000. The default
        /// of 60 KiB (0xF000) gives AUDIO_DATA 0x30000 and puts Customer0 at 0xAC000.
        /// </summary>
        public static FileSystemTable createFileSysteTable_1M_with_C0(UInt32 c0_size = 1024*60)
        {
            // A value of 0x3F000 or more would leave AUDIO_DATA with no space or make the UInt32
            // subtraction below wrap around.
            if(c0_size >= 0x3F000)
            {
                throw new Exception("C0_size_exceed_0x3F000");
            }
            FileSystemTable fst = FileSystemTable.createFileSysteTable267(FlashSize.flash_size_8Mb);
            // Returns the same object that is bound to the Customer0 field, so the changes below
            // also reach fst.Customer0.
            FileElement C0 = fst.getFileElement(ImageName.Customer0);
            FileElement AUDIO_DATA = fst.getFileElement(ImageName.AUDIO_DATA);
            AUDIO_DATA.size = 0x3F000 - c0_size;
            C0.offset = AUDIO_DATA.offset + AUDIO_DATA.size;
            C0.size = c0_size;
            return fst;
        }

        /// <summary>
        /// Version-2 layout whose entries chain without gaps from MP_DATA at 0x1000. MCU_CODE runs
        /// from 0x2000 to 0x102000, then DSP_CODE ends at 0x182000, DSP1_DYNAMIC_CODE at 0x18E000,
        /// DHA_CODE at 0x20E000, AP_Code at 0x24E000, AUDIO_DATA at 0x27B000, AP_Parameter at
        /// 0x2C3000 and OTA_Tmp at 0x3C3000. CUST_DEFAULT, DSP_PARAM, HA_Parameter, NVDS,
        /// MCU_XIP_Code and ROM follow, ending at 0x514000, so getFlashSize reports
        /// flash_size_8MByte.
        /// </summary>
        private static FileSystemTable createFileSysteTableFPGA_327_8M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 2;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 8 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00100000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00102000, 0x00080000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0024E000, 0x0002D000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x0018E000, 0x00080000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x003C3000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x003C4000, 0x00006000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x00182000, 0x0000C000));
            // Unused slots have MaxValue in both offset and size. toBinary still writes them, so
            // the entry count stays at 32.
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x3CA000, 0x00008000));
            // MCU_XIP_Code sits in the twelfth slot. toFileElementName binds no field for that
            // name, so fst.Customer3 stays a separate default element.
            fst._listFE.Add(new FileElement(ImageName.MCU_XIP_Code, 0x3D4000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0x0020E000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, 0x0027B000, 0x00048000));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x3D2000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x002C3000, 0x00100000));
            // Fifteen FF fillers plus ROM bring the layout to exactly 32 entries, the count that
            // read32 and the 268-byte length check expect.
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ROM, 0x414000, 0x100000));

            // Binds the fields and numbers seq from 0 to 31 in list order.
            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Version-1, 16-entry layout that still reaches beyond 2 MiB. From 0x2000 the chain runs
        /// MCU_CODE, DSP_CODE, DSP1_DYNAMIC_CODE, DHA_CODE, AP_Code, AUDIO_DATA, AP_Parameter,
        /// OTA_Tmp, CUST_DEFAULT, DSP_PARAM, NVDS and MCU_XIP_Code, ending at 0x38A000 + 0x40000 =
        /// 0x3CA000. When such a table is parsed back, read16 sees an end above 2 MiB and renames
        /// slot 12 to MCU_XIP_Code.
        /// </summary>
        private static FileSystemTable createFileSysteTableFPGA_8M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 8 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00100000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00102000, 0x00080000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0020E000, 0x0002D000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x0018E000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x00383000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x00384000, 0x00004000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x00182000, 0x0000C000));
            fst._listFE.Add(new FileElement(ImageName.Customer0, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MCU_XIP_Code, 0x38A000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0x001CE000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, 0x0023B000, 0x00048000));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x388000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x00283000, 0x00100000));

            toFileElementName(fst);
            return fst;

        }

        /// <summary>
        /// Version-2 2 MiB layout. MCU_CODE ends at 0x102000, DSP_CODE at 0x182000, AP_Code at
        /// 0x192000, OTA_Tmp at 0x1D6000 and AUDIO_DATA at 0x1EF000, followed by CUST_DEFAULT,
        /// DSP_PARAM, NVDS and HA_Parameter. HA_Parameter ends at exactly 0x200000, which
        /// getFlashSize classifies as flash_size_16Mb because its test is strictly greater than 2
        /// MiB.
        /// </summary>
        private static FileSystemTable createFileSysteTableFPGA_327_2M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 2;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00100000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00102000, 0x00080000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x001D6000, 0x00019000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001EF000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001F0000, 0x00006000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x1F8000, 0x00008000));
            fst._listFE.Add(new FileElement(ImageName.MCU_XIP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0x00182000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x1F6000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x00192000, 0x00044000));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ROM, UInt32.MaxValue, UInt32.MaxValue));

            toFileElementName(fst);
            return fst;
        }


        /// <summary>
        /// Version-1 2 MiB layout that gives MCU_CODE 0x100000 bytes. MCU_CODE ends at 0x102000,
        /// DSP_CODE at 0x182000, AUDIO_DATA at 0x1AD000, then CUST_DEFAULT and DSP_PARAM end at
        /// 0x1B2000, NVDS at 0x1B4000, and OTA_Tmp at 0x1B4000 + 0x4C000 = 0x200000.
        /// </summary>
        private static FileSystemTable createFileSysteTableFPGA_2M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00100000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00102000, 0x00080000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x00182000, 0x0002B000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001AD000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001AE000, 0x00004000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer0, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MCU_XIP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x001B2000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x001B4000, 0x0004C000));
            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Version-2 2 MiB layout. From 0x2000, MCU_CODE ends at 0x5A000, DSP_CODE at 0x88000,
        /// DSP1_DYNAMIC_CODE at 0x98000, DHA_CODE at 0xAA000, AP_Code at 0xBA000 and AUDIO_DATA at
        /// 0xED000. The upper group runs NVDS from 0x197000, then CUST_DEFAULT, DSP_PARAM, OTA_Tmp
        /// from 0x1A0000, and HA_Parameter up to 0x200000. No entry covers 0xED000 to 0x197000, so
        /// checkOffsetSize logs that gap.
        /// </summary>
        public static FileSystemTable createFileSysteTable327_2M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 2;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00058000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x0005A000, 0x0002E000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x000BA000, 0x00033000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x98000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x00199000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x0019A000, 0x00006000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x00088000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x1F8000, 0x00008000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0xAA000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x197000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x1A0000, 0x00058000));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.FF, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ROM, UInt32.MaxValue, UInt32.MaxValue));

            toFileElementName(fst);
            return fst;
        }


        /// <summary>
        /// Version-1 2 MiB layout with no gaps. MCU_CODE ends at 0x2000 + 0x58000 = 0x5A000,
        /// DSP_CODE at 0x88000, DSP1_DYNAMIC_CODE at 0x98000, DHA_CODE at 0xAA000, AP_Code at
        /// 0xEA000 and AUDIO_DATA at 0x11D000. HA_Parameter follows, Customer3 ends at 0x13F000,
        /// then ANC_Parameter, AP_Parameter to 0x19E000, OTA_Tmp to 0x1FB000, and CUST_DEFAULT,
        /// DSP_PARAM and NVDS ending at 0x200000.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_2M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00058000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x0005A000, 0x0002E000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x000EA000, 0x00033000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x98000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x00088000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, 0x13F000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x11D000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, 0x11F000, 0x00020000));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0xAA000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, 0x141000, 0x0005D000));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x1FE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x19E000, 0x0005D000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Same order as createFileSysteTable279_2M with the sizes shifted. MCU_CODE grows by
        /// 0x25000 and OTA_Tmp by 0x20000, balanced by AP_Code shrinking by 0x20000 and
        /// AP_Parameter by 0x25000. Everything from CUST_DEFAULT at 0x1FB000 onward keeps its
        /// offset, still ending at 0x200000.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_2M_500K()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x0007D000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x0007F000, 0x0002E000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x000EF000, 0x00033000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0xBD000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x000AD000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, 0x144000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x122000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, 0x124000, 0x00020000));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0xCF000, 0x00020000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, 0x146000, 0x00038000));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x1FE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x17E000, 0x0007D000));


            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Same as createFileSysteTable279_2M except that MCU_CODE is 0x5C000 instead of 0x58000.
        /// The extra 0x4000 comes out of AP_Code (0x40000 down to 0x3C000), so DSP_CODE through
        /// AP_Code move up by 0x4000 and AUDIO_DATA onward keep their offsets.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_2M_MCU368K()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x0005C000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x0005E000, 0x0002E000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x000EA000, 0x00033000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x9C000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x0008C000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, 0x13F000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x11D000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, 0x11F000, 0x00020000));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, 0xAE000, 0x0003C000));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, 0x141000, 0x0005D000));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x1FE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x19E000, 0x0005D000));

            toFileElementName(fst);
            return fst;
        }



        /// <summary>
        /// Only flash_size_16Mb gives the 2 MiB variant; any other FlashSize value gives the 1 MiB
        /// one. The shared part chains without gaps: MCU_CODE to 0x42000, DSP_CODE to 0x6C000,
        /// DHA_CODE to 0x7C000, AUDIO_DATA to 0xBB000, OTA_Tmp to 0xFB000, then CUST_DEFAULT and
        /// DSP_PARAM to 0xFE000, and NVDS to 0x100000.
        /// </summary>
        public static FileSystemTable createFileSysteTable267(FlashSize flash_size)
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00040000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00042000, 0x0002A000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0007C000, 0x0003F000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x0006C000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            if (flash_size == FlashSize.flash_size_16Mb) //2MB
            {
                // Customer0 and Customer1 take 0x100000 to 0x140000, above the first MiB, so
                // getFlashSize for this table reports flash_size_16Mb.
                fst._listFE.Add(new FileElement(ImageName.Customer0, 0x00100000, 0x00020000));
                fst._listFE.Add(new FileElement(ImageName.Customer1, 0x00120000, 0x00020000));
                fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
                fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
                fst.flash_size = 2 * 1024 * 1024;
            }
            else
            {
                // Customer0 is left unused here; createFileSysteTable_1M_with_C0 gives it space
                // afterwards.
                fst._listFE.Add(new FileElement(ImageName.Customer0, UInt32.MaxValue, UInt32.MaxValue));
                fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
                fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
                fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
                fst.flash_size = 1024 * 1024;
            }
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xFE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0xBB000, 0x00040000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 1 MiB layout with HA_Parameter and no gaps. MCU_CODE ends at 0x55000, DSP_CODE at
        /// 0x83000, AUDIO_DATA at 0x94000, DHA_CODE at 0xA6000 and OTA_Tmp at 0xF9000. Then come
        /// CUST_DEFAULT, DSP_PARAM up to 0xFC000, HA_Parameter up to 0xFE000 and NVDS up to
        /// 0x100000.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_1M_HA()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 1 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00053000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00055000, 0x0002E000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x00083000, 0x00011000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x94000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000F9000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000FA000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0xFC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xFE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0xA6000, 0x00053000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 1 MiB layout without DHA_CODE; AUDIO_DATA gets 0x36000. MCU_CODE ends at 0x51000,
        /// DSP_CODE at 0x76000, AUDIO_DATA at 0xAC000 and OTA_Tmp at 0xFB000, then CUST_DEFAULT,
        /// DSP_PARAM and NVDS run up to 0x100000.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_1M_NO_DHA()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 1 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x0004F000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00051000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x00076000, 0x00036000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xFE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0xAC000, 0x0004F000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 1 MiB layout with no gaps. MCU_CODE ends at 0x55000, DSP_CODE at 0x7A000, AUDIO_DATA at
        /// 0x96000, DHA_CODE at 0xA8000, and OTA_Tmp at 0xA8000 + 0x53000 = 0xFB000. CUST_DEFAULT,
        /// DSP_PARAM and NVDS then run up to 0x100000.
        /// </summary>
        public static FileSystemTable createFileSysteTable279_1M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 1 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00053000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00055000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0007A000, 0x0001C000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, 0x96000, 0x00012000));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000FB000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000FC000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xFE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0xA8000, 0x00053000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 2 MiB layout. MCU_CODE ends at 0x7A000, DSP_CODE at 0x9F000, DSP1_DYNAMIC_CODE at
        /// 0xAF000 and AUDIO_DATA at 0xE2000. The upper group starts with OTA_Tmp from 0x176000 to
        /// 0x1EE000, then CUST_DEFAULT, DSP_PARAM up to 0x1F4000, ANC_Parameter, HA_Parameter up to
        /// 0x1FE000, and NVDS up to 0x200000.
        /// </summary>
        public static FileSystemTable createFileSysteTable281C_2M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 2 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00078000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x0007A000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x000AF000, 0x00033000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x001EE000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x001EF000, 0x00005000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, 0x0009F000, 0x00010000));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, 0x1F4000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0x1F6000, 0x00008000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0x1FE000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x176000, 0x00078000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 1 MiB layout. MCU_CODE ends at 0x55000, DSP_CODE at 0x7A000, AUDIO_DATA at 0x9D000 and
        /// OTA_Tmp at 0xF0000. Then CUST_DEFAULT, DSP_PARAM up to 0xF6000, NVDS up to 0xF8000, and
        /// HA_Parameter at 0xF8000 + 0x8000 = 0x100000.
        /// </summary>
        public static FileSystemTable createFileSysteTable281C_1M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 1 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00053000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00055000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0007A000, 0x00023000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000F0000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000F1000, 0x00005000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, 0xF8000, 0x00008000));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xF6000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x9D000, 0x00053000));
            
            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// 1 MiB layout whose chain ends early. MCU_CODE ends at 0x55000, DSP_CODE at 0x7A000,
        /// AUDIO_DATA at 0x99000 and OTA_Tmp at 0xEC000, then CUST_DEFAULT and DSP_PARAM up to
        /// 0xF1000, and NVDS up to 0xF3000. Nothing is placed above 0xF3000.
        /// </summary>
        public static FileSystemTable createFileSysteTable281_1M()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;
            fst.flash_size = 1 * 1024 * 1024;
            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00053000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00055000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0007A000, 0x0001F000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000EC000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000ED000, 0x00004000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xF1000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x99000, 0x00053000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Identical to createFileSysteTable281_1M except that ANC_Parameter takes 0xF3000 to
        /// 0xF5000, directly after NVDS.
        /// </summary>
        public static FileSystemTable createFileSysteTable281_1M_ANC()
        {
            FileSystemTable fst = new FileSystemTable();
            fst._header = new file_system_table_t();
            fst._header._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("WIXP"), 0);
            fst._header._version = 1;
            fst._header._reserved_0 = 0xFFFF;

            fst.flash_size = 1 * 1024 * 1024;


            fst._listFE.Add(new FileElement(ImageName.MCU_CODE, 0x00002000, 0x00053000));
            fst._listFE.Add(new FileElement(ImageName.DSP_CODE, 0x00055000, 0x00025000));
            fst._listFE.Add(new FileElement(ImageName.AUDIO_DATA, 0x0007A000, 0x0001F000));
            fst._listFE.Add(new FileElement(ImageName.DHA_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.MP_DATA, 0x00001000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.CUST_DEFAULT, 0x000EC000, 0x00001000));
            fst._listFE.Add(new FileElement(ImageName.DSP_PARAM, 0x000ED000, 0x00004000));
            fst._listFE.Add(new FileElement(ImageName.DSP1_DYNAMIC_CODE, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.ANC_Parameter, 0xF3000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.Customer1, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.HA_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.Customer3, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Code, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.AP_Parameter, UInt32.MaxValue, UInt32.MaxValue));
            fst._listFE.Add(new FileElement(ImageName.NVDS, 0xF1000, 0x00002000));
            fst._listFE.Add(new FileElement(ImageName.OTA_Tmp, 0x99000, 0x00053000));

            toFileElementName(fst);
            return fst;
        }

        /// <summary>
        /// Walks _listFE in order, numbering seq from 0 and pointing each named field at the list
        /// element with that name, so fields and list share objects. If two elements share a name,
        /// the later one wins the binding. MCU_XIP_Code, FF, UNKNOW and USER_BOOT_CODE elements are
        /// bound to no field.
        /// </summary>
        private static void toFileElementName(FileSystemTable fst)
        {
            // A byte counter; the largest layout here has 32 entries, so seq runs from 0 to 31.
            byte seq = 0;
            foreach (FileElement fe in fst._listFE)
            {
                fe.seq = seq++;
                switch (fe.name)
                {
                    case ImageName.MCU_CODE: fst.MCU_CODE = fe; break;
                    case ImageName.DSP_CODE: fst.DSP_CODE = fe; break;
                    case ImageName.AUDIO_DATA: fst.AUDIO_DATA = fe; break;
                    case ImageName.DHA_CODE: fst.DHA_CODE = fe; break;
                    case ImageName.MP_DATA: fst.MP_DATA = fe; break;
                    case ImageName.CUST_DEFAULT: fst.CUST_DEFAULT = fe; break;
                    case ImageName.DSP_PARAM: fst.DSP_PARAM = fe; break;
                    case ImageName.DSP1_DYNAMIC_CODE: fst.DSP1_DYNAMIC_CODE = fe; break;
                    case ImageName.Customer0: fst.Customer0 = fe; break;
                    case ImageName.Customer1: fst.Customer1 = fe; break;
                    // The Customer2 field holds the entry named HA_Parameter.
                    case ImageName.HA_Parameter: fst.Customer2 = fe; break;
                    case ImageName.Customer3: fst.Customer3 = fe; break;
                    case ImageName.AP_Code: fst.AP_Code = fe; break;
                    case ImageName.AP_Parameter: fst.AP_Parameter = fe; break;
                    case ImageName.NVDS: fst.NVDS = fe; break;
                    case ImageName.OTA_Tmp: fst.OTA_Tmp = fe; break;
                    // ANC_Parameter goes into the same field as Customer0. In a list holding both
                    // names, the one later in list order ends up bound.
                    case ImageName.ANC_Parameter: fst.Customer0 = fe; break;
                    case ImageName.ROM: fst.ROM = fe; break;

                    default:break;
                }

            }
        }

        /// <summary>
        /// Reads tables back to back from the stream's current position until one fails, and
        /// returns the last one that parsed. The first failure ends the scan, whether from a bad
        /// signature, an unknown version, short data or a CRC mismatch. That error is rethrown only
        /// when nothing parsed. Two valid 140-byte tables followed by other data return the second
        /// table.
        /// </summary>
        public static FileSystemTable findFileSystemTable(BinaryReader br,byte project_id)
        {
            FileSystemTable fst = null;

            int count = 0;
            Exception error;
            while (true)
            {
                try
                {
                    // Peek: remember the position, read the header to learn the version, then seek
                    // back so the whole block, header included, goes to the constructor.
                    long pos = br.BaseStream.Position;
                    file_system_table_t fst_test = file_system_table_t.read(br);
                    br.BaseStream.Position = pos;

                    if (fst_test._version == 2)
                    {
                        // Reads 268 bytes for version 2. If the stream holds fewer, ReadBytes
                        // returns a shorter array and the constructor's length check throws, which
                        // ends the loop.
                        fst = new FileSystemTable(br.ReadBytes(32 * 8 + 8 + 4), project_id);
                    }
                    else if (fst_test._version == 1)
                    {
                        fst = new FileSystemTable(br.ReadBytes(16 * 8 + 8 + 4), project_id);
                    }
                    else
                    {
                        throw new Exception("unknokw FST header version=" + fst_test._version);
                    }

                    count++;

                }
                catch (Exception e1)
                {
                    // Any exception ends the loop, so the loop stops only on a failure.
                    error = e1;
                    break;
                }
            }
            // fst is null only when the very first attempt failed.
            if (fst == null)
            {
                throw error;
            }
            else
            {
                return fst;
            }

        }

        #region		-----***** read "This" from file. *****-----


        /// <summary>
        /// Reads one slot. The order of the calls in read16 and read32 decides which name each
        /// 8-byte entry gets and its place in _listFE. Offset comes first, then size, each a
        /// little-endian UInt32 as BinaryReader reads it.
        /// </summary>
        private void readNext(FileElement fe, ImageName name, BinaryReader br)
        {
            fe.name = name;
            // The same object is appended whether it is a named field or a new filler, so the
            // field and the list entry stay one object.
            fe.offset = br.ReadUInt32();
            fe.size = br.ReadUInt32();
            this._listFE.Add(fe);
        }
        #endregion constructor;


        #region		-----***** toBinary  "This" from file. *****-----

        /// <summary>
        /// Writes the header, then each entry's offset and size in _listFE order, then a CRC16 over
        /// everything before it, then 0xFF bytes up to a multiple of 4. For 16 entries: 8 + 128 =
        /// 136 bytes, plus 2 CRC bytes makes 138. 138 % 4 = 2, so two 0xFF bytes bring it to 140,
        /// the length the constructor accepts. 32 entries give 266 + 2 = 268.
        /// </summary>
        public byte[] toBinary()
        {
            List<byte> bin = new List<byte>();
            bin.AddRange(this._header.toBinary());
            foreach (FileElement fe in this._listFE)
            {
                bin.AddRange(BitConverter.GetBytes(fe.offset));
                bin.AddRange(BitConverter.GetBytes(fe.size));
            }
            // The CRC covers the same span that read16 and read32 check (136 or 264 bytes), so
            // this output parses back. Names are not written; on a reparse, entries are named by
            // slot.
            UInt16 crc16 = Crc16.ComputeCRC16(bin.ToArray());
            bin.AddRange(BitConverter.GetBytes(crc16));
            // Always pads 2 bytes for the two layouts here, since 8 + 8n + 2 leaves a remainder of
            // 2 when divided by 4.
            int r = bin.Count % 4;
            if (r > 0)
            {
                r = 4 - r;
                for (int i = 0; i < r; i++)
                {
                    bin.Add(0xFF);
                }
            }
            return bin.ToArray();
        }
        #endregion toBinary


        /// <summary>
        /// False for a name with no entry, and for an entry whose offset or size is MaxValue.
        /// Unlike isValid, it does not exclude NVDS or OTA_Tmp. When several entries share the
        /// name, only the first is checked.
        /// </summary>
        public Boolean isExist(ImageName name)
        {
            FileElement fe = this.getFileElement(name);
            if (fe == null)
            {
                return false;
            }
            if (fe.offset == UInt32.MaxValue)
            {
                return false;
            }
            if (fe.size == UInt32.MaxValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Linear search returning the first match in list order, or null when there is none. FF
        /// lookups find the first filler.
        /// </summary>
        public FileElement getFileElement(ImageName name)
        {
            FileElement fe = null;
            foreach (FileElement fe1 in this._listFE)
            {
                if (fe1.name == name)
                {
                    fe = fe1;
                    break;
                }
            }
            return fe;
        }

        /// <summary>
        /// Later entries overwrite earlier ones with the same name, so FF maps to the last filler.
        /// </summary>
        public Dictionary<ImageName, FileElement> toNameElement()
        {
            Dictionary<ImageName, FileElement> dict = new Dictionary<ImageName, FileElement>();
            foreach (FileElement fe in this._listFE)
            {
                dict[fe.name] = fe;
            }
            return dict;
        }

        /// <summary>
        /// A new array, but holding the same element objects, so changes made to them reach the
        /// table.
        /// </summary>
        public FileElement[] toFileElements()
        {
            return this._listFE.ToArray();
        }

        /// <summary>
        /// Classifies placed entries by where they end: an end above 0x200000 sets
        /// flash_size_8MByte, and an end above 0x100000 sets flash_size_16Mb. If no entry gives
        /// either, the result is flash_size_8Mb, which the read paths leave at a 1 MiB flash_size.
        /// </summary>
        public FlashSize getFlashSize()
        {
            FlashSize fs = FlashSize.flash_size_8Mb;
            foreach (FileElement fe in this._listFE)
            {
                if (fe.offset != UInt32.MaxValue && fe.size != UInt32.MaxValue)
                {
                    // Strict comparisons: an entry ending exactly at 2 MiB, such as NVDS in
                    // createFileSysteTable279_2M, counts only as above 1 MiB.
                    if ((fe.offset + fe.size) > 2 * 1024 * 1024)
                    {
                        fs = FlashSize.flash_size_8MByte;
                    }
                    else if ((fe.offset + fe.size) > 1024 * 1024)
                    {
                        fs = FlashSize.flash_size_16Mb;
                    }
                }
            }
            return fs;
        }

        /// <summary>
        /// One line per entry in list order, such as "[NVDS][size=0x2000]=NVDS".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (FileElement fe in this._listFE)
            {
                sb.Append(fe.ToString()).Append("=" + fe.name + "\n");
            }
            return sb.ToString();
        }
    }
}
