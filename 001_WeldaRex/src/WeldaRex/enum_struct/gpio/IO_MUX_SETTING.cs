/*
 * Converts the functions assigned to pins 0–20 between the IO_SETTING_Option objects in SETTINGS
 * and a binary image of 16-bit key/value pairs. The conversion goes through a per-project table of
 * (pin, function name, field value) entries. Reading takes the words stored under keys
 * 0xe040–0xe054, splits them into one field per pin, looks each field up in the table and hands
 * the name-to-pin map to every setting. Writing gives every pin a name, looks up its field value,
 * packs the fields and adds bit masks. The project id picks the table, the settings list and the
 * default package, and the table is built once per instance.
 */
using System.IO;
using System;
using System.Collections.Generic;

namespace WeldaRex.enum_struct.gpio
{
    // IO_MUX测试项设置
    public class IO_MUX_SETTING : IImage
    {
        /// <summary>
        /// One row of a pin table: pin index, function name and the field value that selects that
        /// function on that pin. Lookups match either the pair (GPIO, Value) when decoding or the
        /// pair (GPIO, Name) when encoding, so every pin must have distinct values and distinct
        /// names within one table.
        /// </summary>
        public class GPIO_NAME_Value
        {
            public int GPIO;
            public IO_SETTING_Option.IO_Name Name;
            /// <summary>
            /// Field value written into the pin's bit field of the packed words; it must fit 4 bits
            /// for 327 projects and 3 bits otherwise, or it spills into the neighbouring pin's
            /// field when packed.
            /// </summary>
            public int Value;

            public GPIO_NAME_Value(int gpio, IO_SETTING_Option.IO_Name name, int value)
            {
                GPIO = gpio;
                Name = name;
                Value = value;
            }
            /// <summary>
            /// True only for the four receive names UART0_RX, UART3_RX, UART4_RX and UART5_RX;
            /// every other name, including the transmit, RTS and CTS names, gives false.
            /// </summary>
            public bool isUartRX() 
            {
                return Name == IO_SETTING_Option.IO_Name.UART0_RX
                    || Name == IO_SETTING_Option.IO_Name.UART3_RX
                    || Name == IO_SETTING_Option.IO_Name.UART4_RX
                    || Name== IO_SETTING_Option.IO_Name.UART5_RX;
            }
        }

        /// <summary>
        /// Package variants. QFN40 is fixed at 0 and the rest follow in order, so BGA43=1, BGA61=2,
        /// QFN36=3, SIP40=4 and QFN44=5.
        /// </summary>
        public enum PackageType
        {
            QFN40 = 0, BGA43, BGA61, QFN36, SIP40,QFN44
        }
        /// <summary>
        /// Byte lists returned by get_GPIO_NOT_VISIBLE. Which list applies depends on the project
        /// branch and the package: the _281 arrays are used only for 281 projects, the _327 arrays
        /// only for 327 projects, and the unsuffixed ones for 279c (BGA61 is also reused by 327).
        /// </summary>
        public static byte[] GPIO_NOT_VISIBLE_QFN40 = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        public static byte[] GPIO_NOT_VISIBLE_BGA43 = new byte[] { 4, 6, 7, 8, 9, 10, 11, 12, 13, 18 };
        public static byte[] GPIO_NOT_VISIBLE_BGA61 = new byte[] { };
        public static byte[] GPIO_NOT_VISIBLE_SIP40 = new byte[] { 6, 10, 11, 12, 13 };
        public static byte[] GPIO_NOT_VISIBLE_QFN40_281 = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        public static byte[] GPIO_NOT_VISIBLE_BGA43_281 = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public static byte[] GPIO_NOT_VISIBLE_QFN36_281 = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public static byte[] GPIO_NOT_VISIBLE_BGA61_281c = new byte[] { 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public static byte[] GPIO_NOT_VISIBLE_QFN44_327 = new byte[] { 7, 8, 9, 10, 11};
        public static byte[] GPIO_NOT_VISIBLE_BGA43_327 = new byte[] { 7, 8, 9, 10, 11, 12,18 };

        /// <summary>
        /// Logger used only by the parsing constructor to record a failure before rethrowing it.
        /// </summary>
        LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Selects a list by project family first and package second. A combination without a
        /// branch leaves result null and yields an empty array, for example a 279c project with
        /// QFN36 or a 327 project with QFN40. A matched list is the shared static array itself, so
        /// a caller that writes into it changes it for every later call.
        /// </summary>
        static public byte[] get_GPIO_NOT_VISIBLE(byte project_id, PackageType pt)
        {
            byte[] result = null;
            // The family checks run in the order 279c, 281, 327 and the first match wins. An id
            // that none of them accepts also falls through to the empty-array return.
            if (VersionCheckUtil.is279cproject(project_id))
            {
                if (pt == PackageType.BGA61)
                {
                    result = GPIO_NOT_VISIBLE_BGA61;
                }
                else if (pt == PackageType.QFN40)
                {
                    result = GPIO_NOT_VISIBLE_QFN40;
                }
                else if (pt == PackageType.BGA43)
                {
                    result = GPIO_NOT_VISIBLE_BGA43;
                }
                else if (pt == PackageType.SIP40)
                {
                    result = GPIO_NOT_VISIBLE_SIP40;
                }
            }
            else if (VersionCheckUtil.is281project(project_id))
            {
                if (pt == PackageType.QFN40)
                {
                    result = GPIO_NOT_VISIBLE_QFN40_281;
                }
                else if (pt == PackageType.BGA43)
                {
                    result = GPIO_NOT_VISIBLE_BGA43_281;
                }
                else if (pt == PackageType.QFN36)
                {
                    result = GPIO_NOT_VISIBLE_QFN36_281;
                }
                else if (pt == PackageType.BGA61)
                {
                    result = GPIO_NOT_VISIBLE_BGA61_281c;
                }
            }
            else if (VersionCheckUtil.is327project(project_id))
            {
                if (pt == PackageType.BGA61)
                {
                    result = GPIO_NOT_VISIBLE_BGA61;
                }
                else if (pt == PackageType.QFN44)
                {
                    result = GPIO_NOT_VISIBLE_QFN44_327;
                }
                else if (pt == PackageType.BGA43)
                {
                    result = GPIO_NOT_VISIBLE_BGA43_327;
                }
            }
            // Returning an empty array instead of null lets callers iterate the result without a
            // null check.
            if (result == null)
                return new byte[0];
            return result;
        }

        /// <summary>
        /// Widens the static list for this instance's project and current package into a new
        /// List&lt;int&gt;. Changes to the returned list do not touch the static arrays.
        /// </summary>
        public List<int> get_GPIO_NOT_VISIBLE()
        {
            List<int> l = new List<int>();
            foreach (byte b in get_GPIO_NOT_VISIBLE(_project_id, _pt))
            {
                l.Add(b);
            }
            return l;
        }
        /// <summary>
        /// Package used by get_GPIO_NOT_VISIBLE. newSetting overwrites it during construction
        /// (BGA61 for 279c and 327, QFN36 for 281), so setPackageType only has a lasting effect
        /// when called after the constructor.
        /// </summary>
        PackageType _pt = PackageType.BGA61;
        /// <summary>
        /// Stores the package without rebuilding SETTINGS or the pin table; only later
        /// get_GPIO_NOT_VISIBLE calls see the change.
        /// </summary>
        public void setPackageType(PackageType pt)
        {
            _pt = pt;
        }
        /// <summary>
        /// The peripheral groups for this project. Every encode and listing method iterates it in
        /// order, and when two groups place names on the same pin the later group in this list wins
        /// in toImageData.
        /// </summary>
        public List<IO_SETTING_Option> SETTINGS { get; private set; }
        /// <summary>
        /// Both constructors overwrite this initial value with their project_id argument before
        /// anything reads it.
        /// </summary>
        byte _project_id = WeldaRex.mmi_db.dao.C_PROJECT.project_id_279c;
        public byte ProjectID { get { return _project_id; } }
        /// <summary>
        /// Builds the default group list for the project and assigns UART0 transmit and receive to
        /// pins 14 and 15. newSetting throws for an unsupported id, so the constructor does too.
        /// </summary>
        public IO_MUX_SETTING(byte project_id = 4)
        {
            _project_id = project_id;
            SETTINGS = new List<IO_SETTING_Option>();
            newSetting();
            //设置默认串口GPIO
            if (SETTINGS[0].Type == IO_SETTING_Option.IO_Type.UART0)
            {
                // Both branches of newSetting add UART0 first, so this check passes for every
                // supported project. Pins 14 and 15 carry UART0_TX and UART0_RX in all three pin
                // tables, so toImageData can encode these defaults.
                SETTINGS[0].setGPIO(IO_SETTING_Option.IO_Name.UART0_TX, 14);
                SETTINGS[0].setGPIO(IO_SETTING_Option.IO_Name.UART0_RX, 15);
            }
        }

        /// <summary>
        /// Parses the image with a temporary instance of the same project and takes only its
        /// settings list. _project_id and _pt of this instance stay as they were, and a parse
        /// failure leaves SETTINGS unchanged because the assignment never runs.
        /// </summary>
        public void loadImage(byte[] data)
        {
            SETTINGS = new IO_MUX_SETTING(data, _project_id).SETTINGS;
        }

        /// <summary>
        /// Static entry point for the parsing constructor; it throws under the same conditions.
        /// </summary>
        public static IO_MUX_SETTING read(byte[] buf, byte project_id)
        {
            return new IO_MUX_SETTING(buf, project_id);
        }

        /// <summary>
        /// Turns text lines of the form "key=value" into the same layout the parsing constructor
        /// reads: one count byte followed by count pairs of 16-bit key and value. For example, two
        /// valid lines give 1 + 2 × 4 = 9 bytes, starting with the byte 2.
        /// </summary>
        public static byte[] parseFromTxt(string[] lines)
        {
            List<byte> l = new List<byte>();//List.Count/4=byte[0]
            foreach (string sl in lines)
            {
                // Lines without '=' are skipped and add nothing to the output or the count. Only
                // the first '=' splits the line, so any later '=' becomes part of the value text.
                int pos = sl.IndexOf("=");
                if (pos != -1)
                {
                    // Both sides go to Utils.toUInt16, and any exception it raises escapes this
                    // method unchanged, aborting the whole parse.
                    UInt16 dreg = Utils.toUInt16(sl.Substring(0, pos));
                    UInt16 dval = Utils.toUInt16(sl.Substring(pos + 1));
                    // BitConverter emits each 16-bit number in the machine's byte order.
                    // BinaryReader in the parsing constructor reads little-endian, so the two
                    // agree on little-endian machines.
                    l.AddRange(BitConverter.GetBytes(dreg));
                    l.AddRange(BitConverter.GetBytes(dval));
                }
            }
            // The count is the number of bytes collected so far divided by 4, which is exactly the
            // number of pairs. It is inserted after the loop because the total is only known then.
            // The byte cast keeps the low 8 bits, so 256 pairs would record 0.
            l.Insert(0, (byte)(l.Count / 4));
            return l.ToArray();
        }

        /// <summary>
        /// Parses an image of one count byte followed by that many (key, value) UInt16 pairs. Only
        /// keys 0xe040–0xe054 feed the decoding. Any failure, including an unsupported project, a
        /// short buffer or a field value missing from the pin table, is logged and rethrown with
        /// the prefix "read IO_MUX_SETTING fail".
        /// </summary>
        public IO_MUX_SETTING(byte[] buf, byte project_id)
        {
            _project_id = project_id;
            try
            {
                SETTINGS = new List<IO_SETTING_Option>();
                // newSetting runs before reading because it sets the package and creates the group
                // list that the decoded pins are pushed into, and it rejects unsupported projects.
                newSetting();

                // BinaryReader reads little-endian. A buffer shorter than the count byte promises
                // ends in an end-of-stream exception, which the catch below rewraps.
                BinaryReader br = new BinaryReader(new MemoryStream(buf));
                byte setting_count = br.ReadByte();
                // A key that is absent from the image leaves its word at 0. A 0 field decodes to
                // the GPIO entry, which every pin in all three tables has, so missing words put
                // those pins in plain GPIO mode.
                UInt16 reg_InEn = 0;
                UInt16 reg_UD = 0;
                UInt16 reg_DRV = 0;
                UInt16 reg_DSel = 0;
                UInt16 reg_Edge_Clk = 0;
                UInt16 reg_Mix = 0;
                // Pairs are read in file order. A key that appears twice keeps the later value,
                // and unknown keys such as the 0xe008 or 0xe030 words written by toImageData are
                // read and discarded.
                for (int i = 0; i < setting_count; i++)
                {
                    UInt16 reg = br.ReadUInt16();
                    UInt16 val = br.ReadUInt16();
                    if (reg == 0xe040)
                    {
                        reg_InEn = val;
                    }
                    else if (reg == 0xe044)
                    {
                        reg_UD = val;
                    }
                    else if (reg == 0xe048)
                    {
                        reg_DRV = val;
                    }
                    else if (reg == 0xe04c)
                    {
                        reg_DSel = val;
                    }
                    else if (reg == 0xe050)
                    {
                        reg_Edge_Clk = val;
                    }
                    else if (reg == 0xe054)
                    {
                        reg_Mix = val;
                    }
                }
                //大小必须等于21，所以int[]必须能覆盖所有GPIO，哪个项目支持少于21，则用到的GPIO必须放在这
                int[] gpioVals = new int[21];
                // For 327 projects each word holds four 4-bit fields, pins 0–19 come from the five
                // words in order, and pin 20 is the low nibble of the 0xe054 word. Example:
                // reg_DSel = 0xAA00 gives pins 12 and 13 the value 0, and pins 14 and 15 the value
                // 0xA, which the 327 table maps to UART0_TX and UART0_RX.
                if (VersionCheckUtil.is327project(_project_id))
                {
                    //327的num of GPIO=21
                    gpioVals[0] = reg_InEn & 0xF;
                    gpioVals[1] = (reg_InEn >> 4) & 0xF;
                    gpioVals[2] = (reg_InEn >> 8) & 0xF;
                    gpioVals[3] = (reg_InEn >> 12) & 0xF;
                    gpioVals[4] = reg_UD & 0xF;
                    gpioVals[5] = (reg_UD >> 4) & 0xF;
                    gpioVals[6] = (reg_UD >> 8) & 0xF;
                    gpioVals[7] = (reg_UD >> 12) & 0xF;
                    gpioVals[8] = reg_DRV & 0xF;
                    gpioVals[9] = (reg_DRV >> 4) & 0xF;
                    gpioVals[10] = (reg_DRV >> 8) & 0xF;
                    gpioVals[11] = (reg_DRV >> 12) & 0xF;
                    gpioVals[12] = reg_DSel & 0xF;
                    gpioVals[13] = (reg_DSel >> 4) & 0xF;
                    gpioVals[14] = (reg_DSel >> 8) & 0xF;
                    gpioVals[15] = (reg_DSel >> 12) & 0xF;
                    gpioVals[16] = reg_Edge_Clk & 0xF;
                    gpioVals[17] = (reg_Edge_Clk >> 4) & 0xF;
                    gpioVals[18] = (reg_Edge_Clk >> 8) & 0xF;
                    gpioVals[19] = (reg_Edge_Clk >> 12) & 0xF;
                    gpioVals[20] = (reg_Mix) & 0xF;
                }
                else
                {
                    // Other projects use five 3-bit fields per word at shifts 0, 3, 6, 9 and 12,
                    // so pins 0–19 come from four words, pin 20 is the low 3 bits of the 0xe050
                    // word, and the 0xe054 word is ignored. Example: reg_DRV = 0x1000 gives pin 14
                    // the value 1, and reg_DSel = 0x0001 gives pin 15 the value 1.
                    gpioVals[0] = reg_InEn & 0x7;
                    gpioVals[1] = (reg_InEn >> 3) & 0x7;
                    gpioVals[2] = (reg_InEn >> 6) & 0x7;
                    gpioVals[3] = (reg_InEn >> 9) & 0x7;
                    gpioVals[4] = (reg_InEn >> 12) & 0x7;
                    gpioVals[5] = reg_UD & 0x7;
                    gpioVals[6] = (reg_UD >> 3) & 0x7;
                    gpioVals[7] = (reg_UD >> 6) & 0x7;
                    gpioVals[8] = (reg_UD >> 9) & 0x7;
                    gpioVals[9] = (reg_UD >> 12) & 0x7;
                    gpioVals[10] = reg_DRV & 0x7;
                    gpioVals[11] = (reg_DRV >> 3) & 0x7;
                    gpioVals[12] = (reg_DRV >> 6) & 0x7;
                    gpioVals[13] = (reg_DRV >> 9) & 0x7;
                    gpioVals[14] = (reg_DRV >> 12) & 0x7;
                    gpioVals[15] = reg_DSel & 0x7;
                    gpioVals[16] = (reg_DSel >> 3) & 0x7;
                    gpioVals[17] = (reg_DSel >> 6) & 0x7;
                    gpioVals[18] = (reg_DSel >> 9) & 0x7;
                    gpioVals[19] = (reg_DSel >> 12) & 0x7;
                    gpioVals[20] = reg_Edge_Clk & 0x7;
                }
                //解析出GPIO
                Dictionary<IO_SETTING_Option.IO_Name, int> dicNameGPIO = new Dictionary<IO_SETTING_Option.IO_Name, int>();
                // Every pin is decoded, including pins set to plain GPIO, so the map also gains a
                // GPIO entry. One pin whose field is missing from the table aborts the whole
                // parse.
                for (int i = 0; i < gpioVals.Length; i++)
                {
                    getIOName(i, gpioVals[i], dicNameGPIO);
                }

                //set into Settings
                foreach (IO_SETTING_Option setting in SETTINGS)
                {
                    // Each group receives the same complete name-to-pin map and takes what it
                    // needs from it.
                    setting.setGPIO(dicNameGPIO);
                }
            }
            catch (Exception exp)
            {
                // The error is logged first, then replaced by a plain Exception that carries the
                // original message but not the original exception object or type.
                _log.writeError(exp);
                throw new Exception("read IO_MUX_SETTING fail : " + exp.Message);
            }
        }

        /// <summary>
        /// Resets the package to the project's default and rebuilds SETTINGS from scratch. Calling
        /// it on an existing instance discards all pin assignments made on the previous groups.
        /// </summary>
        void newSetting()
        {
            // The family checks use the same order as get_GPIO_NOT_VISIBLE. An unrecognised id
            // throws here, before SETTINGS is touched.
            if (VersionCheckUtil.is279cproject(_project_id))
            {
                _pt = PackageType.BGA61;
            }
            else if (VersionCheckUtil.is281project(_project_id))
            {
                _pt = PackageType.QFN36;
            }
            else if (VersionCheckUtil.is327project(_project_id))
            {
                _pt = PackageType.BGA61;
            }
            else
            {
                throw new Exception("not_support_project_id=" + _project_id);
            }
            // Clearing instead of replacing keeps the same list object, so any holder of SETTINGS
            // sees the new contents.
            SETTINGS.Clear();
            // For 327 projects each group is given its pin names explicitly, in the order passed
            // to the IO_SETTING_Option constructor. Those names must match the names in
            // createGPIOTable_327, or encoding through getRegValue fails.
            if (VersionCheckUtil.is327project(_project_id) == true)
            {
                // UART0 is the first group added in both branches; the default constructor relies
                // on SETTINGS[0] being UART0.
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART0, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.UART0_TX, 
                IO_SETTING_Option.IO_Name.UART0_RX, 
                IO_SETTING_Option.IO_Name.UART0_RTS,
                IO_SETTING_Option.IO_Name.UART0_CTS }));

                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART3, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.UART3_TX, 
                IO_SETTING_Option.IO_Name.UART3_RX, 
                IO_SETTING_Option.IO_Name.UART3_RTS,
                IO_SETTING_Option.IO_Name.UART3_CTS }));

                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART4, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.UART4_TX, 
                IO_SETTING_Option.IO_Name.UART4_RX, 
                IO_SETTING_Option.IO_Name.UART4_RTS,
                IO_SETTING_Option.IO_Name.UART4_CTS }));

                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART5, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.UART5_TX, 
                IO_SETTING_Option.IO_Name.UART5_RX, 
                IO_SETTING_Option.IO_Name.UART5_RTS,
                IO_SETTING_Option.IO_Name.UART5_CTS }));

                // The trailing comma inside this array initializer is allowed by C# and adds no
                // element, so I2C has exactly two names.
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.I2C, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.SDA, IO_SETTING_Option.IO_Name.SCL,}));

                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.IISm, this,
                   new IO_SETTING_Option.IO_Name[] { 
                IO_SETTING_Option.IO_Name.IISm_WS, 
                IO_SETTING_Option.IO_Name.IISm_DO,
                 IO_SETTING_Option.IO_Name.IISm_CKo,
                   IO_SETTING_Option.IO_Name.IISm_DI,
                    }));
                {
                    // The extra braces only open a block scope; these six groups are added
                    // unconditionally for 327 projects, after IISm and in the order written.
                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.IISs, this,
                        new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.IISs_WS, 
                    IO_SETTING_Option.IO_Name.IISs_DO,
                     IO_SETTING_Option.IO_Name.IISs_CKi,
                       IO_SETTING_Option.IO_Name.IISs_DI,
                        }));
                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.SPIm, this,
                        new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.SPIm_CS, 
                    IO_SETTING_Option.IO_Name.SPIm_DO,
                     IO_SETTING_Option.IO_Name.SPIm_CLK,
                       IO_SETTING_Option.IO_Name.SPIm_DI,
                         IO_SETTING_Option.IO_Name.SPIm_CS1,
                        }));
                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.SPIs, this,
                        new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.SPIs_CS, 
                    IO_SETTING_Option.IO_Name.SPIs_DO,
                     IO_SETTING_Option.IO_Name.SPIs_CLK,
                       IO_SETTING_Option.IO_Name.SPIs_DI,
                        }));

                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.DMIC, this,
                        new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.DMIC_CK, 
                    IO_SETTING_Option.IO_Name.DMIC_DAT,
                        }));
                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.TRSW, this,
                       new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.en,
                    IO_SETTING_Option.IO_Name.sw1,
                     IO_SETTING_Option.IO_Name.sw2,
                        }));
                    SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.IIS2m, this,
                        new IO_SETTING_Option.IO_Name[] { 
                    IO_SETTING_Option.IO_Name.IIS2m_WS, 
                    IO_SETTING_Option.IO_Name.IIS2m_DO,
                     IO_SETTING_Option.IO_Name.IIS2m_CKo,
                       IO_SETTING_Option.IO_Name.IIS2m_DI,
                        }));
                }
            }
            else
            {
                // For 279c and 281 projects the groups are built from their type alone, so their
                // name lists come from IO_SETTING_Option. This branch has seven groups and no
                // UART4 group, unlike the eleven groups of the 327 branch.
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART0, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART3, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.UART5, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.I2C, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.PCM_I2S, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.DMIC, this));
                SETTINGS.Add(new IO_SETTING_Option(IO_SETTING_Option.IO_Type.SPIM, this));
            }
        }

        /// <summary>
        /// Collects every assigned pin across all groups and names, sorted ascending. A pin
        /// assigned to two names appears twice, so the count can exceed the number of distinct
        /// pins.
        /// </summary>
        public List<int> getGPIOUsedList()
        {
            List<int> lstUsed = new List<int>();
            foreach (IO_SETTING_Option item in SETTINGS)
            {
                foreach (IO_SETTING_Option.IO_Name name in item.IO_Names)
                {
                    int gpio = item.getGPIO(name);
                    // A negative pin number means the name is unassigned, and such names are left
                    // out here, in toCompareData and in toImageData.
                    if (gpio >= 0)
                    {
                        lstUsed.Add(gpio);
                    }
                }
            }
            lstUsed.Sort();
            return lstUsed;
        }
        /// <summary>
        /// Builds the full CompareData just to count its rows. The result equals the number of
        /// assigned (group, name) pairs, the same as getGPIOUsedList().Count.
        /// </summary>
        public int getDataCount()
        {
            return toCompareData()._listData.Count;
        }
        /// <summary>
        /// Produces one row per assigned name, keyed by the pin text, with the function name as the
        /// single value column. Rows follow SETTINGS order and, within a group, IO_Names order.
        /// </summary>
        public CompareData toCompareData()
        {
            CompareData cd = new CompareData();
            cd.key_columns = new string[] { "gpio" };
            cd.value_columns = new string[] { "gpio_name" };
            foreach (IO_SETTING_Option item in SETTINGS)
            {
                foreach (IO_SETTING_Option.IO_Name name in item.IO_Names)
                {
                    int gpio = item.getGPIO(name);
                    if (gpio >= 0)
                    {
                        Dictionary<string, string> dicGPIONAME = new Dictionary<string, string>();
                        // For UART0_TX on pin 14 the row is gpio = "GPIO 14", gpio_name =
                        // "UART0_TX". Two names on one pin give two rows with the same key.
                        dicGPIONAME["gpio"] = "GPIO " + gpio;
                        dicGPIONAME["gpio_name"] = name.ToString();
                        cd._listData.Add(dicGPIONAME);
                    }
                }
            }
            return cd;
        }

        /// <summary>
        /// Encodes SETTINGS into the image layout the parsing constructor reads. The result is one
        /// count byte and then twelve key/value pairs: 1 + 12 × 4 = 49 bytes. Throws if any
        /// assigned name is not offered by the project's table on the pin it was assigned to.
        /// </summary>
        public List<byte> toImageData()
        {
            //按GPIO设置值
            IO_SETTING_Option.IO_Name[] gpios = new IO_SETTING_Option.IO_Name[21];
            // Pins that no group claims stay GPIO, which encodes as field value 0 in every table.
            for (int i = 0; i < gpios.Length; i++)
            {
                gpios[i] = IO_SETTING_Option.IO_Name.GPIO;
            }
            foreach (IO_SETTING_Option item in SETTINGS)
            {
                foreach (IO_SETTING_Option.IO_Name name in item.IO_Names)
                {
                    int gpio = item.getGPIO(name);
                    if (gpio >= 0)
                    {
                        // An assigned pin must be 0–20 or the array write throws. When two names
                        // claim one pin, the one visited later overwrites the earlier one without
                        // error.
                        gpios[gpio] = name;
                    }
                }
            }
            UInt16 reg_InEn, reg_UD, reg_DRV, reg_DSel, reg_Edge_Clk, reg_Mix;
            bool is327 = VersionCheckUtil.is327project(_project_id);
            // Returns one table row per pin, indexed by pin, so ios[i] always describes pin i. It
            // throws as soon as a pin's name is missing from that pin's entries.
            GPIO_NAME_Value[] ios = getRegValues(gpios);
            if (is327)
            {
                // Packs the fields in the exact layout the 327 decode branch unpacks. Example:
                // UART0_TX on 14 and UART0_RX on 15 (value 0xA each) with pins 12 and 13 left as
                // GPIO give reg_DSel = 0xA<<8 | 0xA<<12 = 0xAA00.
                reg_InEn = (UInt16)(ios[0].Value | ios[1].Value << 4 | ios[2].Value << 8 | ios[3].Value << 12);
                reg_UD = (UInt16)(ios[4].Value | ios[5].Value << 4 | ios[6].Value << 8 | ios[7].Value << 12);
                reg_DRV = (UInt16)(ios[8].Value | ios[9].Value << 4 | ios[10].Value << 8 | ios[11].Value << 12);
                reg_DSel = (UInt16)(ios[12].Value | ios[13].Value << 4 | ios[14].Value << 8 | ios[15].Value << 12);
                reg_Edge_Clk = (UInt16)(ios[16].Value | ios[17].Value << 4 | ios[18].Value << 8 | ios[19].Value << 12);
                reg_Mix = (UInt16)(ios[20].Value);
            }
            else
            {
                // 3-bit packing that mirrors the non-327 decode branch. Example: on a 279c project
                // UART0_TX on 14 and UART0_RX on 15 (value 1 each) give reg_DRV = 1<<12 = 0x1000
                // and reg_DSel = 0x0001, with every other pin left as GPIO.
                reg_InEn = (UInt16)(ios[0].Value | ios[1].Value << 3 | ios[2].Value << 6 | ios[3].Value << 9 | ios[4].Value << 12);
                reg_UD = (UInt16)(ios[5].Value | ios[6].Value << 3 | ios[7].Value << 6 | ios[8].Value << 9 | ios[9].Value << 12);
                reg_DRV = (UInt16)(ios[10].Value | ios[11].Value << 3 | ios[12].Value << 6 | ios[13].Value << 9 | ios[14].Value << 12);
                reg_DSel = (UInt16)(ios[15].Value | ios[16].Value << 3 | ios[17].Value << 6 | ios[18].Value << 9 | ios[19].Value << 12);
                // Pin 20 alone fills the 0xe050 word here, and the 0xe054 word is written as 0
                // because decoding for these projects never reads it.
                reg_Edge_Clk = (UInt16)(ios[20].Value);
                reg_Mix = 0;
            }

            // Each mask has one bit per pin: bit i for pins 0–15 in the first word, and bit i−16
            // for pins 16–20 in the second. They are computed from the same per-pin names as the
            // packed fields.
            UInt16 reg_EPUN1 = getGPIO_EPUN1(ios);
            UInt16 reg_EPUN2 = getGPIO_EPUN2(ios);
            UInt16 reg_EPD1 = getGPIO_EPD1(ios);
            UInt16 reg_EPD2 = getGPIO_EPD2(ios);


            List<UInt16> idRegs = new List<ushort>();
            // Keys 0xe008 and 0xe00c are always written with 0xffff, whatever the settings. The
            // parser reads and drops these two pairs and the four mask pairs after them.
            idRegs.AddRange(new ushort[] { 0xe008, (UInt16)0xffff});
            idRegs.AddRange(new ushort[] { 0xe00c, (UInt16)0xffff });
            idRegs.AddRange(new ushort[] { 0xe030, (UInt16)reg_EPUN1 });
            idRegs.AddRange(new ushort[] { 0xe034, (UInt16)reg_EPUN2 });
            idRegs.AddRange(new ushort[] { 0xe038, (UInt16)reg_EPD1 });
            idRegs.AddRange(new ushort[] { 0xe03c, (UInt16)reg_EPD2 });
            idRegs.AddRange(new ushort[] { 0xe040, reg_InEn });
            idRegs.AddRange(new ushort[] { 0xe044, reg_UD });
            idRegs.AddRange(new ushort[] { 0xe048, reg_DRV });
            idRegs.AddRange(new ushort[] { 0xe04c, reg_DSel });
            idRegs.AddRange(new ushort[] { 0xe050, reg_Edge_Clk });
            idRegs.AddRange(new ushort[] { 0xe054, reg_Mix });


            List<byte> l = new List<byte>();
            // idRegs alternates key and value, so half its length is the pair count; with the
            // twelve pairs above the count byte is 12.
            l.Add((byte)(idRegs.Count / 2));
            foreach (UInt16 v in idRegs)
            {
                // Each word goes out through BitConverter in machine byte order, key before value,
                // matching the layout parseFromTxt produces.
                l.AddRange(BitConverter.GetBytes(v));
            }
            return l;
        }

        /// <summary>
        /// Finds the table row whose pin and field value both match and records its name against
        /// that pin. A match ends the search, so for each pin and value only the first matching row
        /// counts.
        /// </summary>
        private void getIOName(int gpio, int val, Dictionary<IO_SETTING_Option.IO_Name, int> dicNameGPIO)
        {
            foreach (var item in createGPIOTable())
            {
                if (item.GPIO == gpio && val == item.Value)
                {
                    // Names are keyed without the pin, so when two pins decode to the same name
                    // the higher pin wins, because the caller goes from pin 0 to 20. The GPIO name
                    // in particular ends up holding the highest pin left in GPIO mode.
                    dicNameGPIO[item.Name] = gpio;
                    return;
                }
            }
            // Reached when the value does not exist on that pin for this project. For example,
            // value 3 on pin 10 of the 279c table, which offers only 0 and 1 there.
            throw new Exception("GPIO value error : GPIO=" + gpio + ",value=" + val);
        }

        /// <summary>
        /// EPD1 : GPIO0~GPIO15
        /// 配置为UART0_CTS、UART3_CTS、UART4_CTS、UART5_CTS的管脚置位
        /// </summary>
        /// <param name="ios"></param>
        /// <returns></returns>
        UInt16 getGPIO_EPD1(GPIO_NAME_Value[] ios)
        {
            // Sets bit i for each of pins 0–15 whose encoded name is a CTS input of UART0, 3, 4 or
            // 5. Example: UART3_CTS on pin 1 of a 327 project gives 0x0002.
            UInt16 v = 0;
            //GPIO0--GPIO15
            for (int i = 0; i <= 15; i++)
            {
                if (ios[i].Name == IO_SETTING_Option.IO_Name.UART0_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART3_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART4_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART5_CTS)
                    v |= (UInt16)(1 << i);
            }
            return v;
        }
        /// <summary>
        /// EPD2:GPIO16|GPIO17|GPIO18|GPIO19|GPIO20
        /// 配置为UART0_CTS、UART3_CTS、UART4_CTS、UART5_CTS的管脚置位
        /// </summary>
        /// <param name="ios"></param>
        /// <returns></returns>
        UInt16 getGPIO_EPD2(GPIO_NAME_Value[] ios)
        {
            UInt16 v = 0;
            //GPIO16--GPIO20
            for (int i = 16; i <= 20; i++)
            {
                // Same test as the first CTS mask for pins 16–20, shifted down by 16. Example:
                // UART0_CTS on pin 20 of a 327 project sets bit 4, so the word is 0x0010. The
                // three highest bits are always 0.
                if (ios[i].Name == IO_SETTING_Option.IO_Name.UART0_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART3_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART4_CTS || ios[i].Name == IO_SETTING_Option.IO_Name.UART5_CTS)
                    v |= (UInt16)(1 << (i - 16));
            }
            return v;
        }

        /// <summary>
        /// EPUN1 : GPIO0~GPIO15
        /// 配置为GPIO、SPIs_CS、IISs_CK、IISs_CKi以外功能的管脚置位
        /// </summary>
        /// <param name="ios"></param>
        /// <returns></returns>
        UInt16 getGPIO_EPUN1(GPIO_NAME_Value[] ios)
        {

            UInt16 v = 0;
            //GPIO0--GPIO15
            for (int i = 0; i <= 15; i++)
            {
                // Sets bit i for each of pins 0–15 whose name is anything other than GPIO,
                // SPIs_CS, IISs_CK or IISs_CKi. Example: only UART0_TX on 14 and UART0_RX on 15
                // give bits 14 and 15, which is 0xC000.
                if (ios[i].Name != IO_SETTING_Option.IO_Name.GPIO && ios[i].Name != IO_SETTING_Option.IO_Name.SPIs_CS && ios[i].Name != IO_SETTING_Option.IO_Name.IISs_CK && ios[i].Name != IO_SETTING_Option.IO_Name.IISs_CKi)
                    v |= (UInt16)(1 << i);
            }
            return v;
        }

        /// <summary>
        /// EPUN2 : GPIO16|GPIO17|GPIO18|GPIO19|GPIO20
        /// 配置为GPIO、SPIs_CS、IISs_CK、IISs_CKi以外功能的管脚置位
        /// </summary>
        /// <param name="ios"></param>
        /// <returns></returns>
        UInt16 getGPIO_EPUN2(GPIO_NAME_Value[] ios)
        {
            UInt16 v = 0;
            //GPIO16--GPIO20
            for (int i = 16; i <= 20; i++)
            {
                // Same exclusion test for pins 16–20, shifted down by 16. Example: SDA on pin 16
                // and SCL on pin 17 give 0x0003.
                if (ios[i].Name != IO_SETTING_Option.IO_Name.GPIO && ios[i].Name != IO_SETTING_Option.IO_Name.SPIs_CS && ios[i].Name != IO_SETTING_Option.IO_Name.IISs_CK && ios[i].Name != IO_SETTING_Option.IO_Name.IISs_CKi)
                    v |= (UInt16)(1 << (i - 16));
            }
            return v;
        }

        /// <summary>
        /// Builds the per-pin rows for pins 0–20 in index order. The names array must have at least
        /// 21 entries, and toImageData always passes exactly 21.
        /// </summary>
        GPIO_NAME_Value[] getRegValues(IO_SETTING_Option.IO_Name[] names)
        {
            GPIO_NAME_Value[] regVals = new GPIO_NAME_Value[21];
            for (int i = 0; i <= 20; i++)
            {
                regVals[i] = getRegValue(i, names);
            }
            return regVals;
        }
        /// <summary>
        /// Returns the shared row object from the cached table, not a copy, so changing its fields
        /// would change the table for later lookups on this instance.
        /// </summary>
        GPIO_NAME_Value getRegValue(int gpio, IO_SETTING_Option.IO_Name[] names)
        {
            IO_SETTING_Option.IO_Name name = names[gpio];
            foreach (var item in createGPIOTable())
            {
                if (item.GPIO == gpio && name == item.Name)
                {
                    return item;
                }
            }
            // Example: on a 281 project a setting that puts SCL on pin 5 fails here, because pins
            // 4–12 of that table offer only GPIO.
            throw new Exception("error register value, gpio=" + gpio + ",name=" + name);
        }
        /// <summary>
        /// Lists every pin whose table offers the given name, in table order, which is ascending
        /// pin order in all three tables. Example: UART3_TX on a 279c project gives [3, 4, 8, 19],
        /// each pin with its own field value. An unknown name gives an empty list.
        /// </summary>
        public List<int> getGPIO(IO_SETTING_Option.IO_Name name)
        {
            List<int> l = new List<int>();
            foreach (var item in createGPIOTable())
            {
                if (item.Name == name)
                {
                    l.Add(item.GPIO);
                }
            }
            return l;
        }
        /// <summary>
        /// Cached table for this instance. After the first build every lookup reuses it, and
        /// because _project_id is set only in the constructors the cache never needs rebuilding.
        /// </summary>
        List<GPIO_NAME_Value> GPIO_TABLE;
        /// <summary>
        /// Returns the cache if present, otherwise builds the table for the project family and
        /// stores it. Each builder also checks and fills GPIO_TABLE, so calling a builder directly
        /// still shares the same cache.
        /// </summary>
        List<GPIO_NAME_Value> createGPIOTable()
        {
            if (GPIO_TABLE != null)
                return GPIO_TABLE;
            if (VersionCheckUtil.is279cproject(_project_id))
                return createGPIOTable_279();
            else if (VersionCheckUtil.is281project(_project_id))
                return createGPIOTable_281();
            else if (VersionCheckUtil.is327project(_project_id))
                return createGPIOTable_327();
            // Unreachable through the constructors, since newSetting already rejects the same ids.
            // It guards calls on an id outside the three families.
            throw new Exception("not_support_project_id=" + _project_id);
        }
        /// <summary>
        /// 创建一个管脚=功能的列表，然后根据需要再过滤
        /// </summary>
        /// <returns></returns>
        List<GPIO_NAME_Value> createGPIOTable_279()
        {
            // The cache check is repeated here so a direct call returns the table already built
            // instead of creating a second list.
            if (GPIO_TABLE != null)
                return GPIO_TABLE;
            List<GPIO_NAME_Value> s = new List<GPIO_NAME_Value>();
            // Rows are grouped by pin. Within a pin the order of values does not matter, because
            // lookups match on both the pin and the value or name: for example pin 2 lists value
            // 0x03 before 0x02.
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SPIM_CK, 0x01));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x02));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.I2S_WS, 0x03));

            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SPIM_DI, 0x01));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.I2S_DO, 0x03));
            // One function can sit at different field values on different pins. UART3_RX is 0x06
            // on pin 1, 0x04 on pin 5, 0x02 on pin 9 and 0x03 on pin 18, so a value is meaningful
            // only together with its pin.
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART5_RX, 0x07));

            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SPIM_CS, 0x01));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.I2S_BCLK, 0x03));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x02));

            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SPIM_DO, 0x01));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SCL, 0x02));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.I2S_MCLK, 0x03));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.UART5_TX, 0x07));

            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.I2S_WS, 0x02));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.UART3_TX, 0x04));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x05));

            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.I2S_DI, 0x02));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.UART3_RX, 0x04));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x05));

            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.I2S_BCLK, 0x02));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.UART5_TX, 0x04));

            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.I2S_DO, 0x02));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.UART5_RX, 0x04));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.SCL, 0x05));

            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x01));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.UART3_TX, 0x02));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.UART5_TX, 0x03));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.I2S_MCLK, 0x05));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.SPIM_CS1, 0x06));

            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x01));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.UART3_RX, 0x02));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.UART5_RX, 0x03));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.SPIM_CS, 0x06));

            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.SPIM_CS1, 0x01));

            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.SCL, 0x02));

            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x01));

            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x01));

            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            // Pin 14 value 1 and pin 15 value 1 are the UART0 pair that the default constructor
            // assigns for this project.
            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.UART0_TX, 0x01));

            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.UART0_RX, 0x01));

            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SDA, 0x01));

            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SCL, 0x01));

            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART0_CTS, 0x01));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x02));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART3_RX, 0x03));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART5_RX, 0x04));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.I2S_WS, 0x05));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.SPIM_DI, 0x06));

            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART0_RTS, 0x01));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x02));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART3_TX, 0x03));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART5_TX, 0x04));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.I2S_DO, 0x05));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.SPIM_DO, 0x06));

            // Pin 20 offers only values 0, 4, 5 and 6 here. A decoded value of 1, 2, 3 or 7 for it
            // makes getIOName throw.
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.UART5_TX, 0x04));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.I2S_BCLK, 0x05));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SPIM_CK, 0x06));

            // Stored before returning so later lookups on this instance reuse the list.
            GPIO_TABLE = s;
            return s;
        }
        /// <summary>
        /// 创建一个管脚=功能的列表，然后根据需要再过滤
        /// </summary>
        /// <returns></returns>
        List<GPIO_NAME_Value> createGPIOTable_281()
        {
            if (GPIO_TABLE != null)
                return GPIO_TABLE;
            // The 281 table. Values stay at 7 or below so they fit the 3-bit fields used for
            // non-327 projects.
            List<GPIO_NAME_Value> s = new List<GPIO_NAME_Value>();
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.IISm_WS, 0x01));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.IISs_WS, 0x03));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SPIM_CS, 0x04));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SDA, 0x05));

            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.IIS_DO, 0x01));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SPIM_DO, 0x04));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SCL, 0x05));

            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.IISm_CK, 0x01));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SDA, 0x02));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.IISs_CK, 0x03));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x04));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SPIM_CK, 0x05));

            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.IIS_DI, 0x01));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SCL, 0x02));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x04));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SPIM_DI, 0x05));

            // Pins 4 through 12 have only the GPIO row in this table. Decoding any nonzero field
            // for them throws, and assigning any other name to them makes toImageData throw.
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.UART3_TX, 0x03));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.UART5_TX, 0x04));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x05));
            // Pin 13 reaches value 0x06 and pin 19 reaches 0x07, the largest value a 3-bit field
            // can hold.
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.SPIM_CK, 0x06));

            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.UART0_TX, 0x01));

            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.UART0_RX, 0x01));

            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.UART3_RX, 0x03));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.UART5_RX, 0x04));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x05));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SPIM_CS, 0x06));

            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.IISm_CK, 0x02));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SPIM_CK, 0x04));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SPIM_CS1, 0x05));

            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.IISm_WS, 0x02));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART3_TX, 0x04));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART5_TX, 0x05));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.DMIC0_DAT, 0x06));

            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.IIS_DO, 0x02));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART3_RX, 0x04));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART5_RX, 0x05));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.SPIM_DO, 0x06));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.DMIC0_CK, 0x07));

            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.IIS_DI, 0x02));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SPIM_DI, 0x05));
            // Stored before returning so later lookups on this instance reuse the list.
            GPIO_TABLE = s;
            return s;
        }
        List<GPIO_NAME_Value> createGPIOTable_327()
        {
            if (GPIO_TABLE != null)
                return GPIO_TABLE;
            // The 327 table lists each pin's rows from the highest value down to 0. Values go up
            // to 0xD, which needs the 4-bit fields used only for 327 projects.
            List<GPIO_NAME_Value> s = new List<GPIO_NAME_Value>();

            // Value 0xD names one of the IIS2m signals on the pins that offer it. Some pins, such
            // as 6, 11, 14 and 15, have no 0xD row, so decoding 0xD there throws.
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.IIS2m_WS, 0xD));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.UART0_RTS, 0xA));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.UART5_RTS, 0x08));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.UART4_RTS, 0x07));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.UART3_RTS, 0x06));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SPIm_CS, 0x04));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.IISs_WS, 0x03));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.IISm_WS, 0x02));
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.SDA, 0x01));
            // Every pin 0–20 in this table ends with a GPIO row at value 0. This is why an image
            // missing a word decodes those pins as GPIO rather than failing.
            s.Add(new GPIO_NAME_Value(0, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.IIS2m_DO, 0xD));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART0_CTS, 0xA));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART5_CTS, 0x08));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART4_CTS, 0x07));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.UART3_CTS, 0x06));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SPIs_DO, 0x05));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SPIm_DO, 0x04));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.IISs_DO, 0x03));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.IISm_DO, 0x02));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(1, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.IIS2m_CKo, 0xD));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SPIs_CLK, 0x05));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SPIm_CLK, 0x04));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.IISs_CKi, 0x03));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.IISm_CKo, 0x02));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(2, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.IIS2m_DI, 0xD));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SPIs_DI, 0x05));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SPIm_DI, 0x04));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.IISs_DI, 0x03));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.IISm_DI, 0x02));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(3, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.IIS2m_WS, 0xD));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.SPIm_CS1, 0x04));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.IISs_WS, 0x03));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.IISm_WS, 0x02));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(4, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.IIS2m_DO, 0xD));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.IISs_DO, 0x03));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.IISm_DO, 0x02));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(5, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            // Pin 6 offers fewer functions: it has no row for values 0xD, 0xA, 0x9, 0x3 or 0x2, so
            // those values throw on decode for this pin.
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.SPIm_CS1, 0x04));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(6, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.IIS2m_WS, 0xD));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.SPIm_CS, 0x04));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.IISs_WS, 0x03));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.IISm_WS, 0x02));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(7, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.IIS2m_DO, 0xD));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.SPIs_DO, 0x05));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.SPIm_DO, 0x04));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.IISs_DO, 0x03));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.IISm_DO, 0x02));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(8, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.IIS2m_CKo, 0xD));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.SPIs_CLK, 0x05));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.SPIm_CLK, 0x04));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.IISs_CKi, 0x03));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.IISm_CKo, 0x02));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(9, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.IIS2m_DI, 0xD));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.IISs_DI, 0x03));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.IISm_DI, 0x02));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(10, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(11, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.IIS2m_DI, 0xD));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.SPIs_DI, 0x05));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.SPIm_DI, 0x04));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.IISs_DI, 0x03));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.IISm_DI, 0x02));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(12, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.IIS2m_WS, 0xD));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.SPIm_CS1, 0x04));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.IISs_WS, 0x03));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.IISm_WS, 0x02));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(13, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            // Pins 14 and 15 offer only GPIO, an I2C line and UART0 at 0xA. The default
            // constructor's UART0_TX on 14 and UART0_RX on 15 encode to the 0xAA00 example in
            // toImageData.
            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.UART0_TX, 0xA));
            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(14, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.UART0_RX, 0xA));
            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(15, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.en, 0xB));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SPIs_CS, 0x05));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SPIm_CS, 0x04));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(16, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.sw1, 0xB));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.UART0_RTS, 0xA));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.UART5_RTS, 0x08));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.UART4_RTS, 0x07));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.UART3_RTS, 0x06));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SPIs_CLK, 0x05));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SPIm_CLK, 0x04));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.IISs_CKi, 0x03));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.IISm_CKo, 0x02));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.SCL, 0x01));
            s.Add(new GPIO_NAME_Value(17, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.DMIC_DAT, 0x9));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART5_TX, 0x08));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART4_TX, 0x07));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.UART3_TX, 0x06));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.SPIs_CLK, 0x05));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.SPIm_CLK, 0x04));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(18, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.IIS2m_DO, 0xD));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.sw2, 0xB));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.DMIC_CK, 0x9));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART5_RX, 0x08));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART4_RX, 0x07));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.UART3_RX, 0x06));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.SPIs_DO, 0x05));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.SPIm_DO, 0x04));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.IISs_DO, 0x03));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.IISm_DO, 0x02));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(19, IO_SETTING_Option.IO_Name.GPIO, 0x00));

            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.IIS2m_DI, 0xD));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.en, 0xB));
            // UART0_CTS is offered only on pins 1 and 20. On pin 20 it lands in the second CTS
            // mask as bit 4, and on pin 1 in the first mask as bit 1.
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.UART0_CTS, 0xA));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.UART5_CTS, 0x08));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.UART4_CTS, 0x07));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.UART3_CTS, 0x06));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SPIs_DI, 0x05));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SPIm_DI, 0x04));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.IISs_DI, 0x03));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.IISm_DI, 0x02));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.SDA, 0x01));
            s.Add(new GPIO_NAME_Value(20, IO_SETTING_Option.IO_Name.GPIO, 0x00));
            // Stored before returning so later lookups on this instance reuse the list.
            GPIO_TABLE = s;
            return s;
        }
    }
}
