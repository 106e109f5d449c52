/*
 * Reads, edits and writes an MP data image: a header followed by records, each made of an id byte,
 * a 2-byte length and a payload. read() clears all state, checks the header and walks the records.
 * It hands each one to readData(), which fills a typed field for the ids it models and reports
 * whether the payload was used up exactly; any record it does not accept is also kept raw in
 * _dicUnknowData. _listID_seq keeps the ids in order, and getImageBodyData() walks that list to
 * write each record back from its typed field or raw bytes, so a record only reaches the output
 * while its id is in the list. A second constructor builds the image from spreadsheet rows,
 * toList() flattens the content into key/value pairs for display, and replaseMP_Data() carries
 * selected records from one image into another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.enum_struct
{
    /// <summary>
    /// Each record in the body is written as the id byte, then the payload length as two bytes from
    /// BitConverter.GetBytes, then the payload. For example, a 6-byte BD address becomes 01, 06 00
    /// (on a little-endian host), then the six address bytes. read() takes the length back with
    /// BinaryReader.ReadUInt16.
    /// </summary>
    public class MP_Struct : IImage
    {

        /// <summary>
        /// This id has no branch in readData() or getImageBodyData(), so a record with it is kept
        /// raw like any other unmodelled id.
        /// </summary>
        public const byte MP_IDS_CHIP_ID = 254;

        /// <summary>
        /// readData() parses only some of these ids into typed fields. Others, such as the XTAL and
        /// INQ table ids, go through the raw dictionary.
        /// </summary>
        public const byte MP_IDS_BD = 0x01;
        public const byte MP_IDS_ONETIME_RADIO_INIT_TABLE = 0x02;
        public const byte MP_IDS_ONETIME_PMU_INIT_TABLE = 0x03;
        public const byte MP_IDS_BR_PWR_TABLE = 0x04;
        public const byte MP_IDS_EDR_PWR_TABLE = 0x05;
        public const byte MP_IDS_INQ_PWR_TABLE = 0x06;
        public const byte MP_IDS_BLE_PWR_TABLE = 0x07;
        public const byte MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE = 0x08;
        public const byte MP_IDS_XTAL_SETTINGS = 0x0A;
        public const byte MP_IDS_AUTO_CALIB_SETTINGS = 0x0B;

        /// <summary>
        /// None of the ids from here on has a typed model except the four HA records. Every other
        /// one is stored as raw bytes in _dicUnknowData and written back unchanged.
        /// </summary>
        public const byte MP_IDS_COMMODITY_SN = 0xC1;
        public const byte MP_IDS_TEST_STATION_INFO = 0xC2;
        public const byte MP_IDS_PRODUCT_TYPE_ID = 0xC3;
        public const byte MP_IDS_MODEL_ID = 0xC4;
        public const byte MP_IDS_EDITION_ID = 0xC5;

        public const byte MP_IDS_LIC_DATA_S1_ID = 0xC8; /** License Data is structure type. */
        public const byte MP_IDS_LIC_DATA_S2_ID = 0xC9; /** License Data is structure type. */
        public const byte MP_IDS_LIC_DATA_A1_ID = 0xCA; /** License Data is ascii type. */
        public const byte MP_IDS_LIC_DATA_A2_ID = 0xCB; /** License Data is ascii type. */
        public const byte MP_IDS_LIC_DATA_C1_ID = 0xCC; /** License Data is binary type. */
        public const byte MP_IDS_LIC_DATA_C2_ID = 0xCD; /** License Data is binary type. */
        public const byte MP_IDS_LIC_DATA_D1_ID = 0xCE; /** License Data is binary type. Receiver is DUT */
        public const byte MP_IDS_LIC_DATA_D2_ID = 0xCF; /** License Data is binary type. Receiver is DUT */

        public const byte MP_IDS_TEST_TOOL_INFO = 0xD0;

        public const byte MP_IDS_ANC_CALIBRATION = 0xD1;
        public const byte MP_IDS_TOUCH_CALIBRATION = 0xD2;
        public const byte MP_IDS_VENDOR_SENSOR_CALIBRATION = 0xD3;
        public const byte MP_IDS_FIT_CALIBRATION = 0xD4;
        public const byte MP_IDS_ENC_MIC_GAIN_CAL = 0xD5;
        public const byte MP_IDS_HT_GAIN_CAL = 0xD6;

        public const byte MP_IDS_ANC_PAC_INDEX = 0xD7;

        public const byte MP_IDS_HA_NRBG = 0xD8;
        public const byte MP_IDS_HA_HW_IO = 0xD9;
        public const byte MP_IDS_HA_ADDA_GAIN = 0xDA;
        public const byte MP_IDS_HA_HTSR = 0xDB;

        public const byte MP_IDS_LED_OFFSET = 0xDC; /** KEYS compensation */

        public const byte MP_IDS_ANC_FF_FILTER_0 = 0xDD; /** Wind Detect filter */
        public const byte MP_IDS_ANC_FB_FILTER_0 = 0xDE; /** Wind Detect filter */
        public const byte MP_IDS_ANC_FF_FILTER_1 = 0xDF; /** Wind Suppression filter */
        public const byte MP_IDS_ANC_FB_FILTER_1 = 0xE0; /** Wind Suppression filter */
        public const byte MP_IDS_ANC_FF_FILTER_2 = 0xE1; /** Scene detect filter */
        public const byte MP_IDS_ANC_FB_FILTER_2 = 0xE2; /** Scene detect filter */

        public const byte MP_IDS_SPK_GAIN_CAL = 0xE6;
        public const byte MP_IDS_SPK_EQ_16 = 0xE7;
        public const byte MP_IDS_SPK_EQ_44P1 = 0xE8;
        public const byte MP_IDS_SPK_EQ_48 = 0xE9;

        public const byte MP_IDS_LED_LEVEL_CAL = 0xEA;
        public const byte MP_IDS_LED_MAX_CURRENT = 0xEB;
        public const byte MP_IDS_SE_HW_OUTPUT_MAX = 0xEC;

        public const byte MP_IDS_ANC_FBC_GAIN_OFFSET = 0xED;

        public const byte MP_IDS_DONGLE_FLAG = 0xF0;
        public const byte MP_IDS_CHG_CAL_OFFSET = 0xF1;
        public const byte MP_IDS_CUSTOMIZE_STRING = 0xF2;

        public const byte MP_IDS_SPECIAL_APP = 0xFD;

        /// <summary>
        /// Set by read(), by the spreadsheet constructor or by changeDataHeaderFormat().
        /// changeCodeHeaderFormat() needs it to be non-null, and clear() resets it to null.
        /// </summary>
        public img_header_data_t _header;
        /// <summary>
        /// Typed record contents. Each stays null until its record is read or built, and
        /// getImageBodyData() serializes each of them only when its id is also in _listID_seq.
        /// </summary>
        public List<TRadioInitEntry> _listTRadioInitEntry;
        public List<TPMUInitEntry> _listTPMUInitEntry;
        public TRadioPowerTable _TRadioPowerTable_BR;
        public TRadioPowerTable _TRadioPowerTable_EDR;
        public TRadioPowerTable _TRadioPowerTable_BLE;
        public List<gen_reg_init_entry_t> _list_gen_reg_init_entry_t;
        public AutoCalibrationSetting _AutoCalibrationSetting;

        /// <summary>
        /// Address bytes in stored order. It starts and is cleared as an empty array, not null.
        /// getImageBodyData() writes a BD record only when it holds exactly 6 bytes.
        /// </summary>
        public byte[] _bd_addr = new byte[0];

        /// <summary>
        /// Raw payload of every record read, keyed by id, plus anything added through
        /// appendUnknowData(). Setters on the typed fields do not update it, and removeUnknowData()
        /// does not remove from it.
        /// </summary>
        public Dictionary<byte, byte[]> _dicAll = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Raw payloads that readData() did not accept, and ids added through appendUnknowData(). A
        /// modelled id whose payload had trailing bytes lands here too, while its typed field is
        /// still filled from the leading bytes.
        /// </summary>
        public Dictionary<byte, byte[]> _dicUnknowData = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Output order of the records. A duplicated id in a read image appears here twice and is
        /// therefore written twice.
        /// </summary>
        List<byte> _listID_seq = new List<byte>();

        LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Set only by readData(), initHA() or replaseMP_Data(), and cleared together by clearHA()
        /// and clear().
        /// </summary>
        public HA_NRBG _HA_NRBG;
        public HA_HW_IO _HA_HW_IO;
        public HA_ADDA_GAIN _HA_ADDA_GAIN;
        public HA_HTSR _HA_HTSR;

        /// <summary>
        /// On the wire this is a 3-byte version followed by 17 values of 6 bytes each, 105 bytes in
        /// all. readData() accepts it only when the record is exactly that long.
        /// </summary>
        public class HA_NRBG
        {
            public uint Version;            // 3Byte
            public ulong[] NRBG_Param_Band = new ulong[17];   // 3Byte : L4+L3+M+H1+H2, 각 Spot은 NRBG_Param에 대한 Index를 의미함.

            public HA_NRBG()
            {
                // The default version for a fresh block from initHA(). read() overwrites it with
                // the stored one.
                Version = 1;
            }

            /// <summary>
            /// Reads the 3-byte version, then six bytes per band value into the existing 17-slot
            /// array. The count comes from the array length, not from the record length.
            /// </summary>
            public static HA_NRBG read(BinaryReader br)
            {
                HA_NRBG t = new HA_NRBG();
                t.Version = Utils.toUInt32From3bytes(br.ReadBytes(3));
                for (int i = 0; i < t.NRBG_Param_Band.Length; i++)
                {
                    byte[] buf = br.ReadBytes(6);
                    t.NRBG_Param_Band[i] = Utils.toUInt64From6bytes(buf);
                }
                return t;
            }

            /// <summary>
            /// Writes the same layout that read() takes in, 3 bytes of version and 6 bytes per
            /// value, so a block read and written back keeps its size.
            /// </summary>
            public byte[] toBinaryData()
            {
                List<byte> l = new List<byte>();
                l.AddRange(Utils.get3bytesFromUInt32(this.Version));
                foreach (ulong n in this.NRBG_Param_Band)
                {
                    ulong l2 = n;
                    l.AddRange(Utils.get6bytesFromUInt64(l2));
                }
                return l.ToArray();
            }
        }

        /// <summary>
        /// The payload is 75 bytes: a 3-byte version, then for the left side one overall max byte,
        /// 17 max bytes, one overall diff byte and 17 diff bytes, then the same again for the right
        /// side. This order differs from the order in which the fields are declared.
        /// </summary>
        public class HA_HW_IO
        {
            public uint Version;            // 3Byte
            public sbyte HW_Input_Max_Over_all_L;
            public sbyte HW_IODiff_Over_all_L;
            public sbyte HW_Input_Max_Over_all_R;
            public sbyte HW_IODiff_Over_all_R;


            public byte[] HW_Input_Max_L_1 = new byte[17];       //10 ~ -100 dB / +10 dB Steps  : L4+L3+M+H1+H2
            public sbyte[] HW_IODiff_L_1 = new sbyte[17];          //Q8.8       : L4+L3+M+H1+H2

            public byte[] HW_Input_Max_R_1 = new byte[17];       //10 ~ -100 dB / +10 dB Steps  : L4+L3+M+H1+H2
            public sbyte[] HW_IODiff_R_1 = new sbyte[17];          //Q8.8       : L4+L3+M+H1+H2

            /// <summary>
            /// These are the defaults used by initHA(): 110 in every input-max slot and 0 in every
            /// diff slot and overall value.
            /// </summary>
            public HA_HW_IO()
            {
                Version = 1;
                HW_Input_Max_Over_all_L = 0;
                HW_IODiff_Over_all_L = 0;
                HW_Input_Max_Over_all_R = 0;
                HW_IODiff_Over_all_R = 0;

                for (int i = 0; i < HW_Input_Max_L_1.Length; i++)
                {
                    HW_Input_Max_L_1[i] = 110;
                }
                for (int i = 0; i < HW_IODiff_L_1.Length; i++)
                {
                    HW_IODiff_L_1[i] = 0;
                }
                for (int i = 0; i < HW_Input_Max_R_1.Length; i++)
                {
                    HW_Input_Max_R_1[i] = 110;
                }
                for (int i = 0; i < HW_IODiff_R_1.Length; i++)
                {
                    HW_IODiff_R_1[i] = 0;
                }
            }

            /// <summary>
            /// The read order interleaves each overall value before its 17-slot array. Any change
            /// to it must also change toBinaryData(), or records will no longer round-trip.
            /// </summary>
            public static HA_HW_IO read(BinaryReader br)
            {
                HA_HW_IO t = new HA_HW_IO();
                t.Version = Utils.toUInt32From3bytes(br.ReadBytes(3));
                t.HW_Input_Max_Over_all_L = br.ReadSByte();
                // ReadBytes replaces the default array with whatever it returns, so a short stream
                // leaves a shorter array, and toBinaryData() then writes that shorter length.
                t.HW_Input_Max_L_1 = br.ReadBytes(17);
                t.HW_IODiff_Over_all_L = br.ReadSByte();
                for (int i = 0; i < 17; i++)
                {
                    t.HW_IODiff_L_1[i] = br.ReadSByte();
                }
                t.HW_Input_Max_Over_all_R = br.ReadSByte();
                t.HW_Input_Max_R_1 = br.ReadBytes(17);
                t.HW_IODiff_Over_all_R = br.ReadSByte();
                for (int i = 0; i < 17; i++)
                {
                    t.HW_IODiff_R_1[i] = br.ReadSByte();
                }
                return t;

            }

            /// <summary>
            /// The signed values are cast to byte bit for bit, so -1 is written as 0xFF and
            /// ReadSByte in read() turns it back into -1.
            /// </summary>
            public byte[] toBinaryData()
            {
                List<byte> l = new List<byte>();
                l.AddRange(Utils.get3bytesFromUInt32(this.Version));
                l.Add((byte)HW_Input_Max_Over_all_L);
                l.AddRange(HW_Input_Max_L_1);
                l.Add((byte)HW_IODiff_Over_all_L);
                for (int i = 0; i < this.HW_IODiff_L_1.Length; i++)
                {
                    l.Add((byte)HW_IODiff_L_1[i]);
                }
                l.Add((byte)HW_Input_Max_Over_all_R);
                l.AddRange(HW_Input_Max_R_1);
                l.Add((byte)HW_IODiff_Over_all_R);
                for (int i = 0; i < this.HW_IODiff_R_1.Length; i++)
                {
                    l.Add((byte)HW_IODiff_R_1[i]);
                }
                return l.ToArray();
            }
        }

        /// <summary>
        /// The payload is 9 bytes: a 3-byte version, four signed gain bytes in the order AD left,
        /// DA left, AD right, DA right, then two reserved bytes kept as they are.
        /// </summary>
        public class HA_ADDA_GAIN
        {
            public uint Version;                  // 3Byte
            public sbyte AD_Gain_L;                 //-128 ~ 127 dB
            public sbyte DA_Gain_L;                    //-128 ~ 127 dB
            public sbyte AD_Gain_R;                 //-128 ~ 127 dB
            public sbyte DA_Gain_R;                    //-128 ~ 127 dB
            public byte Reserved1;                  //Reserved
            public byte Reserved2;                  //Reserved

            public HA_ADDA_GAIN()
            {
                Version = 1;
            }

            public static HA_ADDA_GAIN read(BinaryReader br)
            {
                return new HA_ADDA_GAIN()
                {
                    Version = Utils.toUInt32From3bytes(br.ReadBytes(3)),
                    AD_Gain_L = br.ReadSByte(),
                    DA_Gain_L = br.ReadSByte(),
                    AD_Gain_R = br.ReadSByte(),
                    DA_Gain_R = br.ReadSByte(),
                    Reserved1 = br.ReadByte(),
                    Reserved2 = br.ReadByte()
                };
            }

            public byte[] toBinaryData()
            {
                List<byte> l = new List<byte>();
                l.AddRange(Utils.get3bytesFromUInt32(this.Version));
                l.Add((byte)AD_Gain_L);
                l.Add((byte)DA_Gain_L);
                l.Add((byte)AD_Gain_R);
                l.Add((byte)DA_Gain_R);
                l.Add((byte)Reserved1);
                l.Add((byte)Reserved2);
                return l.ToArray();
            }
        }

        /// <summary>
        /// The payload is 24 bytes: a 3-byte version, 10 left reference bytes, 10 right reference
        /// bytes and one reserved byte.
        /// </summary>
        public class HA_HTSR
        {
            public uint Version;                        // 3Byte
            public byte[] HTest_Speaker_Reference_L = new byte[10]; //70 ~ 90 dB SPL / +2 dB Steps: R4+R3+R2+R1+M+H1+H2+H3+H4+H5
            public byte[] HTest_Speaker_Reference_R = new byte[10]; //70 ~ 90 dB SPL / +2 dB Steps: R4+R3+R2+R1+M+H1+H2+H3+H4+H5
            public byte Reserved;                       // Reserved

            /// <summary>
            /// A fresh block from initHA() has 120 in every reference slot, on both sides.
            /// </summary>
            public HA_HTSR()
            {
                Version = 1;
                for (int i = 0; i < HTest_Speaker_Reference_L.Length; i++)
                {
                    HTest_Speaker_Reference_L[i] = 120;
                }
                for (int i = 0; i < HTest_Speaker_Reference_R.Length; i++)
                {
                    HTest_Speaker_Reference_R[i] = 120;
                }
            }

            /// <summary>
            /// The object initializer runs after the constructor, so the arrays that ReadBytes
            /// returns replace the 120-filled defaults.
            /// </summary>
            public static HA_HTSR read(BinaryReader br)
            {
                return new HA_HTSR()
                {
                    Version = Utils.toUInt32From3bytes(br.ReadBytes(3)),
                    HTest_Speaker_Reference_L = br.ReadBytes(10),
                    HTest_Speaker_Reference_R = br.ReadBytes(10),
                    Reserved = br.ReadByte()
                };
            }

            public byte[] toBinaryData()
            {
                List<byte> l = new List<byte>();
                l.AddRange(Utils.get3bytesFromUInt32(this.Version));
                l.AddRange(HTest_Speaker_Reference_L);
                l.AddRange(HTest_Speaker_Reference_R);
                l.Add(Reserved);
                return l.ToArray();
            }


        }

        /// <summary>
        /// Leaves every typed field null, the BD address empty and the id list empty.
        /// replaseMP_Data() uses this before calling read().
        /// </summary>
        public MP_Struct()
        {

        }
        /// <summary>
        /// Equivalent to creating an empty instance and calling read(). It throws on the same
        /// malformed input that read() does.
        /// </summary>
        public MP_Struct(byte[] data)
        {
            read(data);
        }
        #region tool에서xml로변환

        /// <param name="list"></param>
        /// <param name="dicValue">key = name,CUST_ID, value = USer_value</param>
        public MP_Struct(List<MMI_Excel2XML.UI_Setting_Item> list, Dictionary<string, string> dicValue = null)
        {
            // Parses a fixed default block through AutoCalibrationSetting.read. The rows below do
            // not change it, so every image built from rows gets the same auto-calibration record.
            using (MemoryStream sm = new MemoryStream(Utils.fromStr("00-00-00-00-10-08-3E-03-76-02-10-10-06-00-DB-FF-34-CF-5C-1C-5C-03-00-00-00-00-00-00-00-00-00-00")))
            {
                _AutoCalibrationSetting = AutoCalibrationSetting.read(new BinaryReader(sm));
            }

            List<MMI_Excel2XML.UI_Setting_Item> list1 = new List<MMI_Excel2XML.UI_Setting_Item>();
            List<MMI_Excel2XML.UI_Setting_Item> list2 = new List<MMI_Excel2XML.UI_Setting_Item>();
            List<MMI_Excel2XML.UI_Setting_Item> list3 = new List<MMI_Excel2XML.UI_Setting_Item>();

            // The record order is fixed here, before any row is looked at. An id whose content
            // ends up empty or null is skipped when written, so listing all eight does no harm.
            _listID_seq.Add(MP_IDS_BD);
            _listID_seq.Add(MP_IDS_ONETIME_RADIO_INIT_TABLE);
            _listID_seq.Add(MP_IDS_ONETIME_PMU_INIT_TABLE);
            _listID_seq.Add(MP_IDS_BR_PWR_TABLE);
            _listID_seq.Add(MP_IDS_EDR_PWR_TABLE);
            _listID_seq.Add(MP_IDS_BLE_PWR_TABLE);
            _listID_seq.Add(MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE);
            _listID_seq.Add(MP_IDS_AUTO_CALIB_SETTINGS);

            foreach (MMI_Excel2XML.UI_Setting_Item n in list)
            {
                // Rows without a CUST_ID are ignored, and so are rows whose CUST_ID matches none
                // of the ids tested below, because the loop just runs out.
                if (n.CUST_ID.Length == 0)
                {
                    continue;
                }
                string user_value = n.User_Value;
                // A caller can override a row's value through dicValue, keyed as "name,CUST_ID".
                // For example, key "X,2" replaces the User_Value of a row named X with CUST_ID 2.
                string key = n.name + "," + n.CUST_ID;
                if (dicValue != null && dicValue.ContainsKey(key))
                {
                    user_value = dicValue[key];
                }
                // CUST_ID is parsed as a decimal byte, so "4" selects the BR power table. A value
                // that is not numeric or is above 255 throws from Convert.ToByte.
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_BD)
                {
                    //12:34:56:78:0A:BC
                    setBD_ADDR(user_value);
                    continue;
                }
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_ONETIME_RADIO_INIT_TABLE)
                {
                    string s = user_value;
                    // A value without a comma adds nothing. A value with a comma must split into
                    // exactly two parts, or an exception naming the id is thrown.
                    if (s.IndexOf(",") != -1)
                    {
                        string[] arr = s.Split(',');
                        if (arr.Length != 2)
                        {
                            throw new Exception("MP_DATA user value error : ID:" + MP_IDS_ONETIME_RADIO_INIT_TABLE.ToString());
                        }
                        if (_listTRadioInitEntry == null)
                        {
                            _listTRadioInitEntry = new List<TRadioInitEntry>();
                        }
                        TRadioInitEntry tr = new TRadioInitEntry();
                        // Both parts are hex with an optional lowercase "0x" prefix. For example,
                        // "0x12,0x0000ABCD" gives RegAddress 0x12 and Value 0xABCD.
                        tr.RegAddress = Convert.ToByte((arr[0].StartsWith("0x") ? arr[0].Substring(2) : arr[0]), 16);
                        tr.Value = Convert.ToUInt32((arr[1].StartsWith("0x") ? arr[1].Substring(2) : arr[1]), 16);
                        _listTRadioInitEntry.Add(tr);
                    }
                    continue;
                }
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_ONETIME_PMU_INIT_TABLE)
                {
                    /*
                    byte reg_index;
	                uint16_t value;
	                uint16_t mask;
                     */
                    string s = user_value;
                    if (s.IndexOf(",") != -1)
                    {
                        string[] arr = s.Split(',');
                        if (arr.Length != 3)
                        {
                            throw new Exception("MP_DATA user value error : ID:" + MP_IDS_ONETIME_PMU_INIT_TABLE.ToString());
                        }
                        if (_listTPMUInitEntry == null)
                        {
                            _listTPMUInitEntry = new List<TPMUInitEntry>();
                        }
                        TPMUInitEntry tp = new TPMUInitEntry();
                        // The three comma parts are the register index, the value and the mask, in
                        // that order, each converted by the Utils helpers. Entries are appended
                        // without any check for duplicates.
                        tp.reg_index = Utils.toByte(arr[0]);
                        tp.value = Utils.toUInt16(arr[1]);
                        tp.mask = Utils.toUInt16(arr[2]);
                        _listTPMUInitEntry.Add(tp);
                    }
                    continue;
                }
                // Power rows are collected and converted only after the loop, so the order of rows
                // within each table follows the spreadsheet order.
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_BR_PWR_TABLE)
                {
                    list1.Add(n);
                    continue;
                }
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_EDR_PWR_TABLE)
                {
                    list2.Add(n);
                    continue;
                }
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_BLE_PWR_TABLE)
                {
                    list3.Add(n);
                    continue;
                }
                if (Convert.ToByte(n.CUST_ID) == MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE)
                {
                    /*
                     typedef struct 
	                    {
		                    uint32_t	address;
		                    uint32_t	value;
		                    uint32_t	mask;
	                    }gen_reg_init_entry_t;                 
                     */
                    string s = user_value;
                    if (s.IndexOf(",") != -1)
                    {
                        string[] arr = s.Split(',');
                        if (arr.Length != 3)
                        {
                            throw new Exception("MP_DATA user value error : ID:" + MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE.ToString());
                        }
                        if (_list_gen_reg_init_entry_t == null)
                        {
                            _list_gen_reg_init_entry_t = new List<gen_reg_init_entry_t>();
                        }
                        gen_reg_init_entry_t t = new gen_reg_init_entry_t();
                        // Each of the three parts is parsed as a 32-bit hex number. For example,
                        // "0x40001000,0x1,0xFFFFFFFF" gives address 0x40001000, value 1 and mask
                        // 0xFFFFFFFF.
                        t.address = Convert.ToUInt32((arr[0].StartsWith("0x") ? arr[0].Substring(2) : arr[0]), 16);
                        t.value = Convert.ToUInt32((arr[1].StartsWith("0x") ? arr[1].Substring(2) : arr[1]), 16);
                        t.mask = Convert.ToUInt32((arr[2].StartsWith("0x") ? arr[2].Substring(2) : arr[2]), 16);
                        _list_gen_reg_init_entry_t.Add(t);
                    }
                    continue;
                }
            }

            // All three tables are created even when no row fed them. toPowerTable() then leaves
            // such a table with zero entries.
            _TRadioPowerTable_BR = new TRadioPowerTable();
            _TRadioPowerTable_EDR = new TRadioPowerTable();
            _TRadioPowerTable_BLE = new TRadioPowerTable();

            toPowerTable(_TRadioPowerTable_BR, list1, dicValue);
            toPowerTable(_TRadioPowerTable_EDR, list2, dicValue);
            toPowerTable(_TRadioPowerTable_BLE, list3, dicValue);

            // The four ASCII bytes P, X, D, C are packed into the signature with
            // BitConverter.ToUInt32, so the byte order in memory is the same as in this array.
            byte[] data = { (byte)'P', (byte)'X', (byte)'D', (byte)'C' };
            _header = new img_header_data_t();
            _header._signature = BitConverter.ToUInt32(data, 0);
            _header.format_version = 1;
            _header._crc16 = 0;
            _header.image_signature = BitConverter.ToUInt16(ImageSignature.MP, 0);
            _header._image_version[0] = 1; // 실제로 의미없음 3.x에서는 차후 image_version에 TOOL Version정보를 넣을 예정 - 3.x에서는  code header에 버전정보를 넣음
            _header._image_version[1] = 1;

            // The body is serialized once only to measure it, and the result is stored as a 16-bit
            // image_length. The bytes themselves are thrown away.
            List<byte> listData = new List<byte>();
            getImageBodyData(listData);
            _header.image_length = (UInt16)listData.Count;
        }

        /// <summary>
        /// Takes an address as text with colons. The result must be exactly six bytes, or an
        /// exception is thrown.
        /// </summary>
        public void setBD_ADDR_UI(string bdaddr)
        {
            try
            {
                byte[] ta = Utils.fromStr(bdaddr.Replace(":", ""));
                // Whatever bytes Utils.fromStr yields are reversed, so the first byte in the text
                // is stored last. The length is checked after the reversal, which does not change
                // the count.
                Array.Reverse(ta);
                if (ta.Length != 6)
                {
                    throw new Exception("length error");
                }
                _bd_addr = ta;
            }
            catch (Exception ex)
            {
                // Any failure, whether from parsing or from the length check, is rethrown with a
                // fixed "Input Error : BD ADDR" prefix followed by the inner message.
                throw new Exception("Input Error : " + "BD ADDR " + "\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Used by the spreadsheet constructor. The text is turned into a 64-bit number, and its
        /// six lowest bytes in BitConverter order are kept, while bits above 48 are dropped.
        /// </summary>
        public void setBD_ADDR(string str)
        {
            // For example, if Utils.toUInt64 yields 0x123456780ABC, a little-endian host stores BC
            // 0A 78 56 34 12 in _bd_addr.
            byte[] t = BitConverter.GetBytes(Utils.toUInt64(str));
            _bd_addr = new byte[6];
            for (int i = 0; i < _bd_addr.Length; i++)
            {
                _bd_addr[i] = t[i];
            }
        }
        /// <summary>
        /// Returns an empty string when no address is set. Otherwise Utils.getBdAddrText formats
        /// the stored bytes.
        /// </summary>
        public string getBD_ADDR()
        {
            if (_bd_addr == null || _bd_addr.Length == 0)
            {
                return "";
            }
            return Utils.getBdAddrText(_bd_addr);
        }
        #endregion


        /// <summary>
        /// Adds a PMU entry or updates one in place. A match needs both the same reg_index and the
        /// same mask, so the same register with a different mask gets a second entry.
        /// </summary>
        public void setPMUInitEntry(byte reg_index, UInt16 value, UInt16 mask)
        {

            if (_listTPMUInitEntry != null && _listTPMUInitEntry.Count > 0)
            {
                foreach (TPMUInitEntry t in _listTPMUInitEntry)
                {
                    // The entry is changed in place through the foreach variable, so the change
                    // shows in the list and in the next serialization.
                    if (t.reg_index == reg_index && t.mask == mask)
                    {
                        t.value = value;
                        return;
                    }
                }
            }
            TPMUInitEntry entry = new TPMUInitEntry();
            entry.reg_index = reg_index;
            entry.value = value;
            entry.mask = mask;
            if (_listTPMUInitEntry == null)
            {
                _listTPMUInitEntry = new List<TPMUInitEntry>();
            }
            _listTPMUInitEntry.Add(entry);
        }

        /// <summary>
        /// Matches on reg_index alone and returns the first hit, even when several entries differ
        /// by mask. It returns the live entry, or null when there is none.
        /// </summary>
        public TPMUInitEntry getPMUInitEntry(byte reg_index)
        {
            if (_listTPMUInitEntry != null && _listTPMUInitEntry.Count > 0)
            {
                foreach (TPMUInitEntry t in _listTPMUInitEntry)
                {
                    if (t.reg_index == reg_index)
                    {
                        return t;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Changes the value of the first PMU entry with reg_index 0x40. Unlike setPMUInitEntry(),
        /// it never adds an entry and throws when no such entry exists.
        /// </summary>
        public void set_RF_XCTL_calibrate(ushort new_value)
        {
            if (_listTPMUInitEntry != null && _listTPMUInitEntry.Count > 0)
            {
                foreach (TPMUInitEntry t in _listTPMUInitEntry)
                {
                    if (t.reg_index == 0x40)
                    {
                        t.value = new_value;
                        return;
                    }
                }
            }
            throw new Exception("RF_XCTL_calibrate not_found");
        }

        /// <summary>
        /// Reads the same first reg_index 0x40 entry that set_RF_XCTL_calibrate() writes, and
        /// throws when none exists.
        /// </summary>
        public ushort get_RF_XCTL_calibrate()
        {
            if (_listTPMUInitEntry != null && _listTPMUInitEntry.Count > 0)
            {
                foreach (TPMUInitEntry t in _listTPMUInitEntry)
                {
                    if (t.reg_index == 0x40)
                    {
                        return t.value;
                    }
                }
            }
            throw new Exception("RF_XCTL_calibrate not_found");

        }

        /// <summary>
        /// 1. Keep BD_ADDR
        /// </summary>
        /// <param name="data_DUT"></param>
        /// <param name="data_NEW"></param>
        public static MP_Struct replaseMP_Data(byte[] data_DUT, byte[] data_NEW)
        {
            // Parses both images and returns the one built from data_NEW, after copying into it
            // the BD address, the PMU entries with reg_index 0x40, 0x31 and 0x41, the raw records
            // with ids of 0x80 and above, and the four HA blocks, all taken from data_DUT.
            MP_Struct msData = new MP_Struct();
            MP_Struct msDUT = new MP_Struct();

            // The variable names are crossed: msData holds the data_DUT image, the source of the
            // copied records, and msDUT holds the data_NEW image, which is the one returned.
            msData.read(data_DUT);
            msDUT.read(data_NEW);

            // Copied without any check. If the source image has no BD record, the result has an
            // empty address and getImageBodyData() leaves the BD record out.
            msDUT._bd_addr = msData._bd_addr;
            // PMU Init Table
            List<TPMUInitEntry> arr = new List<TPMUInitEntry>();
            if (msData._listTPMUInitEntry != null && msData._listTPMUInitEntry.Count > 0)
            {
                foreach (TPMUInitEntry t in msData._listTPMUInitEntry)
                {
                    // Only these three register indexes are carried across. Every other PMU entry
                    // of the new image keeps its own value.
                    if (t.reg_index == 0x40 || t.reg_index == 0x31 ||
                        t.reg_index == 0x41)
                    {
                        arr.Add(t);
                    }
                }
            }
            if (arr.Count > 0 && msDUT._listTPMUInitEntry == null)
            {
                msDUT._listTPMUInitEntry = new List<TPMUInitEntry>();
                if (!msDUT._listID_seq.Contains(MP_IDS_ONETIME_PMU_INIT_TABLE))
                {
                    msDUT._listID_seq.Add(MP_IDS_ONETIME_PMU_INIT_TABLE);
                }
            }
            foreach (TPMUInitEntry tt in arr)
            {
                bool tag = false;
                // The new image's PMU list is created above when no PMU record was read.
                foreach (TPMUInitEntry t in msDUT._listTPMUInitEntry)
                {
                    // Same rule as setPMUInitEntry(): an entry with the same reg_index and mask is
                    // updated, and anything else from the source is appended as the same object.
                    if (t.reg_index == tt.reg_index && t.mask == tt.mask)
                    {
                        t.mask = tt.mask;
                        t.value = tt.value;
                        tag = true;
                        break;
                    }
                }
                if (tag == false)
                {
                    msDUT._listTPMUInitEntry.Add(tt);
                }
            }

            // 128 New Data
            foreach (KeyValuePair<byte, byte[]> a in msData._dicUnknowData)
            {
                // Source raw records with ids of 0x80 or above overwrite or add to those of the
                // new image. A new id goes to the end of the order. Lower raw ids are not carried
                // across.
                if (a.Key >= 0x80) // 128
                {
                    if (!msDUT._listID_seq.Contains(a.Key))
                    {
                        msDUT._listID_seq.Add(a.Key);
                    }
                    msDUT._dicUnknowData[a.Key] = a.Value;
                }
            }
            // HA
            if (msData._HA_NRBG != null)
            {
                // The block object is shared, not copied. Its id is added to the end of the order
                // only when the new image lacked it, so the HA records stay where the new image
                // had them.
                msDUT._HA_NRBG = msData._HA_NRBG;
                if (!msDUT._listID_seq.Contains(MP_IDS_HA_NRBG))
                {
                    msDUT._listID_seq.Add(MP_IDS_HA_NRBG);
                }
            }
            if (msData._HA_HW_IO != null)
            {
                msDUT._HA_HW_IO = msData._HA_HW_IO;
                if (!msDUT._listID_seq.Contains(MP_IDS_HA_HW_IO))
                {
                    msDUT._listID_seq.Add(MP_IDS_HA_HW_IO);
                }
            }
            if (msData._HA_ADDA_GAIN != null)
            {
                msDUT._HA_ADDA_GAIN = msData._HA_ADDA_GAIN;
                if (!msDUT._listID_seq.Contains(MP_IDS_HA_ADDA_GAIN))
                {
                    msDUT._listID_seq.Add(MP_IDS_HA_ADDA_GAIN);
                }
            }
            if (msData._HA_HTSR != null)
            {
                msDUT._HA_HTSR = msData._HA_HTSR;
                if (!msDUT._listID_seq.Contains(MP_IDS_HA_HTSR))
                {
                    msDUT._listID_seq.Add(MP_IDS_HA_HTSR);
                }
            }
            // The header is the one read from data_NEW. image_length is not recomputed here.
            return msDUT;
        }


        #region data
        /// <summary>
        /// Fills one power table from its rows. Each row's value, possibly overridden through
        /// dicValue as in the constructor, must split into at least three comma parts.
        /// </summary>
        private void toPowerTable(TRadioPowerTable t, List<MMI_Excel2XML.UI_Setting_Item> list, Dictionary<string, string> dicValue)
        {
            // Every table built from rows gets the same default_power_step, whatever the number of
            // rows.
            t.default_power_step = 0x04;
            t.num_of_power_step = (byte)list.Count;
            t.entry = new TRadioPowerEntry[list.Count];

            for (int i = 0; i < list.Count; i++)
            {
                // Power rows start from User_Value, like the other rows.
                string user_value = list[i].User_Value;
                string key = list[i].name + "," + list[i].CUST_ID;
                if (dicValue != null && dicValue.ContainsKey(key))
                {
                    user_value = dicValue[key];
                }
                string s = user_value;
                // A row without a comma adds no entry, and it is not counted.
                if (s.IndexOf(",") != -1)
                {
                    string[] arr = s.Split(',');
                    t.entry[i] = new TRadioPowerEntry();
                    // The first part is a decimal signed byte and the other two are hex. For
                    // example, "10,0x1F,0x0123" gives dBmValue 10, rawEbcValue2 0x1F and
                    // rawEbcValue 0x0123.
                    t.entry[i].dBmValue = Convert.ToSByte(arr[0]);
                    t.entry[i].rawEbcValue2 = Convert.ToByte((arr[1].StartsWith("0x") ? arr[1].Substring(2) : arr[1]), 16);
                    t.entry[i].rawEbcValue = Convert.ToUInt16((arr[2].StartsWith("0x") ? arr[2].Substring(2) : arr[2]), 16);
                }
            }
            // Rows that were skipped left null slots. They are removed here so that the written
            // table and toList() see only real entries, and the count is recomputed to match.
            t.entry = t.entry.Where(e => e != null).ToArray();
            t.num_of_power_step = (byte)t.entry.Length;
        }

        /// <summary>
        /// Returns an empty string when no header has been read or built.
        /// </summary>
        public string getVersion()
        {
            if (_header != null)
            {
                return _header.ToVersionString();
            }
            return "";
        }
        #endregion

        #region imageSource
        /// <summary>
        /// Appends the body, record by record in _listID_seq order, to listBuf. The typed field
        /// takes precedence over raw bytes for every modelled id.
        /// </summary>
        private void getImageBodyData(List<byte> listBuf)
        {
            // An address set after building or reading gets its record inserted at the front. An
            // id already in the list keeps its position.
            if (_listID_seq.Contains(MP_IDS_BD) == false)
            {
                if (_bd_addr != null && _bd_addr.Length == 6)
                {
                    _listID_seq.Insert(0, MP_IDS_BD);
                }
            }
            foreach (byte id in _listID_seq)
            {
                byte[] buf = null;
                if (id == MP_IDS_BD)
                {
                    if (_bd_addr != null && _bd_addr.Length == 6)
                    {
                        buf = _bd_addr;
                    }
                }
                else if (id == MP_IDS_ONETIME_RADIO_INIT_TABLE)
                {
                    buf = TRadioInitEntry.toBinaryData(_listTRadioInitEntry);
                }
                else if (id == MP_IDS_ONETIME_PMU_INIT_TABLE)
                {
                    buf = TPMUInitEntry.toBinaryData(_listTPMUInitEntry);
                }
                else if (id == MP_IDS_BR_PWR_TABLE)
                {
                    if (_TRadioPowerTable_BR != null)
                    {
                        buf = _TRadioPowerTable_BR.toBinaryData();
                    }
                }
                else if (id == MP_IDS_EDR_PWR_TABLE)
                {
                    if (_TRadioPowerTable_EDR != null)
                    {
                        buf = _TRadioPowerTable_EDR.toBinaryData();
                    }
                }
                else if (id == MP_IDS_BLE_PWR_TABLE)
                {
                    if (_TRadioPowerTable_BLE != null)
                    {
                        buf = _TRadioPowerTable_BLE.toBinaryData();
                    }
                }
                else if (id == MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE)
                {
                    buf = gen_reg_init_entry_t.toBinaryData(_list_gen_reg_init_entry_t);
                }
                else if (id == MP_IDS_AUTO_CALIB_SETTINGS)
                {
                    // This branch reads raw_data with no null check, so the id may only be in the
                    // list while _AutoCalibrationSetting is set. Both constructor paths that add
                    // the id also set the field.
                    buf = _AutoCalibrationSetting.raw_data;
                }
                else if (id == MP_IDS_HA_NRBG)
                {
                    if (_HA_NRBG != null)
                    {
                        buf = _HA_NRBG.toBinaryData();
                    }
                }
                else if (id == MP_IDS_HA_HW_IO)
                {
                    if (_HA_HW_IO != null)
                    {
                        buf = _HA_HW_IO.toBinaryData();
                    }
                }
                else if (id == MP_IDS_HA_ADDA_GAIN)
                {
                    if (_HA_ADDA_GAIN != null)
                    {
                        buf = _HA_ADDA_GAIN.toBinaryData();
                    }
                }
                else if (id == MP_IDS_HA_HTSR)
                {
                    if (_HA_HTSR != null)
                    {
                        buf = _HA_HTSR.toBinaryData();
                    }
                }
                else if (_dicUnknowData.ContainsKey(id))
                {
                    // Reached only for ids with no typed branch above. Raw bytes stored for a
                    // modelled id are never written from here.
                    buf = _dicUnknowData[id];
                }
                else
                {
                    // An id below 0x80 with no data at all is treated as an error. An id of 0x80
                    // or above with no data is silently left out.
                    if (id < 0x80)
                    {
                        throw new Exception("id_not_exist=" + id.ToString());
                    }
                }
                if (buf == null)
                {
                    buf = new byte[0];
                }
                // Records with empty payloads are never written, so an empty BD address, an empty
                // table or an empty raw value drops its record from the image.
                if (buf.Length == 0)
                {
                    continue;
                }
                // The length is written as the two bytes of a UInt16. For a 9-byte HA_ADDA_GAIN
                // record, the output is DA, 09 00, then the payload.
                UInt16 len = (UInt16)buf.Length;

                listBuf.Add(id);
                listBuf.AddRange(BitConverter.GetBytes(len));
                listBuf.AddRange(buf);
            }
        }

        /// <summary>
        /// Replaces the header with a default data header carrying the MP signature and the given
        /// two version bytes. It also drops any code header, so a later changeCodeHeaderFormat() is
        /// needed to add one back.
        /// </summary>
        public void changeDataHeaderFormat(byte[] version)
        {
            if (version.Length != 2)
            {
                throw new Exception("image_length_should_be_2");
            }
            _header = img_header_data_t.toDefault();
            _header.image_signature = BitConverter.ToUInt16(ImageSignature.MP, 0);
            _header.format_version = 0x01;
            _header._image_version = version;
            _header.code_header = null;
        }
        /// <summary>
        /// Attaches a fresh code header to the existing data header, and throws when there is none.
        /// The optional image_version must have six bytes. A zero length is stored here, as the
        /// body is not measured at this point.
        /// </summary>
        public void changeCodeHeaderFormat(uint customer_version, byte[] image_version = null, bool is_crc32 = false)
        {
            if (this._header != null)
            {
                fs_code_image_header_t fc = fs_code_image_header_t.toDefault("IMGDATA");
                fc._image_signature = BitConverter.ToUInt16(ImageSignature.MP, 0);
                fc._image_length = 0;
                if (image_version != null)
                {
                    if (image_version.Length != 6)
                    {
                        throw new Exception("image_version_length_should_be_6=" + Utils.toVersionText(image_version));
                    }
                    // The six version bytes map by position, in order, to PRJ, MAIN, SUB, HWAIF,
                    // CT_DATA and RESOURCE.
                    fc._image_version_PRJ = image_version[0];
                    fc._image_version_MAIN = image_version[1];
                    fc._image_version_SUB = image_version[2];
                    fc._image_version_HWAIF = image_version[3];
                    fc._image_version_CT_DATA = image_version[4];
                    fc._image_version_RESOURCE = image_version[5];
                }
                if (is_crc32)
                {
                    fc._version = VersionCheckUtil.FORMAT_VERSION_CRC32;
                }
                OptionalInformation optional = new OptionalInformation();
                // The customer version is stored as optional item 7, as the four bytes from
                // BitConverter.GetBytes. It is then packed relative to the code header's image
                // offset.
                optional.addData(7, BitConverter.GetBytes(customer_version));
                fc._optional_data = optional.toBytes((int)fc._image_offset, false);

                _header.code_header = fc;
            }
            else
            {
                throw new Exception("header not found");
            }
        }

        /// <summary>
        /// Looks only at raw records. A payload whose length is a multiple of 4 is shown as signed
        /// 32-bit integers joined by semicolons, and any other length falls back to
        /// Utils.toBinaryText.
        /// </summary>
        public string getCalibrationText(byte mp_id)
        {
            if (_dicUnknowData.ContainsKey(mp_id))
            {
                StringBuilder sb = new StringBuilder();
                byte[] data = _dicUnknowData[mp_id];
                if (data.Length % 4 != 0)
                {
                    return Utils.toBinaryText(data, 8);
                }
                for (int i = 0; i < data.Length; i += 4)
                {
                    // For example, the bytes 01 00 00 00 FF FF FF FF on a little-endian host give
                    // "1;-1". An empty payload passes the length test and yields an empty string.
                    int nn = BitConverter.ToInt32(data, i);
                    if (sb.Length > 0)
                    {
                        sb.Append(";");
                    }
                    sb.Append(nn);
                }
                return sb.ToString();
            }
            return "";
        }

        /// <summary>
        /// Decodes a raw record with Utils.getUTF8. It returns an empty string when the id has no
        /// raw record, including modelled ids that parsed cleanly.
        /// </summary>
        public string getText(byte mp_id)
        {
            if (_dicUnknowData.ContainsKey(mp_id))
            {
                return Utils.getUTF8(_dicUnknowData[mp_id]);
            }
            return "";
        }

        /// <summary>
        /// Licence blocks are stored as raw records, so they keep the order in which they were
        /// first added and are written back byte for byte.
        /// </summary>
        public void setLicenceData(byte id, byte[] data)
        {
            appendUnknowData(id, data);
        }

        /// <summary>
        /// Returns the raw bytes as uppercase hex with no separators, for example 0A 1B becoming
        /// "0A1B". It returns an empty string when there is no such record.
        /// </summary>
        public string getLicenceDataText(byte id)
        {
            byte[] data = getLicenceData(id);
            if (data != null)
            {
                return BitConverter.ToString(data).Replace("-", "");
            }
            return "";
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so changing it changes what toImageData()
        /// writes.
        /// </summary>
        public byte[] getLicenceData(byte id)
        {
            if (_dicUnknowData.ContainsKey(id))
            {
                return _dicUnknowData[id];
            }
            return null;
        }

        /// <summary>
        /// Adds the id at the end of the order if it is new, and stores the bytes in both
        /// dictionaries. For a modelled id, the record is still written from the typed field, not
        /// from these bytes.
        /// </summary>
        public void appendUnknowData(byte ID, byte[] data)
        {
            if (!_listID_seq.Contains(ID))
            {
                _listID_seq.Add(ID);
            }
            _dicUnknowData[ID] = data;
            _dicAll[ID] = data;
        }

        /// <summary>
        /// Drops the id from the order and from the raw dictionary, so the record is no longer
        /// written. _dicAll keeps the old bytes, so getDataById() still returns them.
        /// </summary>
        public void removeUnknowData(byte ID)
        {
            if (_listID_seq.Contains(ID))
            {
                _listID_seq.Remove(ID);
            }
            if (_dicUnknowData.ContainsKey(ID))
            {
                _dicUnknowData.Remove(ID);
            }
        }

        /// <summary>
        /// Removing the ids matters as much as nulling the fields: an HA id left in the order with
        /// a null block would be looked up in the raw dictionary instead.
        /// </summary>
        public void clearHA()
        {
            _HA_NRBG = null;
            _HA_HW_IO = null;
            _HA_ADDA_GAIN = null;
            _HA_HTSR = null;
            _listID_seq.Remove(MP_IDS_HA_NRBG);
            _listID_seq.Remove(MP_IDS_HA_HW_IO);
            _listID_seq.Remove(MP_IDS_HA_ADDA_GAIN);
            _listID_seq.Remove(MP_IDS_HA_HTSR);
        }

        /// <summary>
        /// Adds any missing HA ids at the end of the order and creates default blocks only where
        /// none exist. Blocks already read are left unchanged.
        /// </summary>
        public void initHA()
        {
            if (!_listID_seq.Contains(MP_IDS_HA_NRBG))
            {
                _listID_seq.Add(MP_IDS_HA_NRBG);
            }
            if (!_listID_seq.Contains(MP_IDS_HA_HW_IO))
            {
                _listID_seq.Add(MP_IDS_HA_HW_IO);
            }
            if (!_listID_seq.Contains(MP_IDS_HA_ADDA_GAIN))
            {
                _listID_seq.Add(MP_IDS_HA_ADDA_GAIN);
            }
            if (!_listID_seq.Contains(MP_IDS_HA_HTSR))
            {
                _listID_seq.Add(MP_IDS_HA_HTSR);
            }
            if (_HA_NRBG == null)
            {
                _HA_NRBG = new HA_NRBG();
            }
            if (_HA_HW_IO == null)
            {
                _HA_HW_IO = new HA_HW_IO();
            }
            if (_HA_ADDA_GAIN == null)
            {
                _HA_ADDA_GAIN = new HA_ADDA_GAIN();
            }
            if (_HA_HTSR == null)
            {
                _HA_HTSR = new HA_HTSR();
            }
        }

        /// <summary>
        /// Serializes the body from the current state, then lets PackImageData.packHeaderBody join
        /// it to _header. Every edit made before this call is reflected in the output.
        /// </summary>
        public List<byte> toImageData()
        {
            List<byte> listBuf = new List<byte>();
            getImageBodyData(listBuf);
            return PackImageData.packHeaderBody(_header, listBuf);
        }

        #endregion

        #region view source
        /// <summary>
        /// Each pair is a two-entry dictionary. The "key" entry joins the group and the item name
        /// with a comma, for example "MP_IDS_BD,BD_ADDR".
        /// </summary>
        void appendKeyValue(List<Dictionary<string, string>> list, string id, string key, string value)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["key"] = id + "," + key;
            dic["value"] = value;
            list.Add(dic);
        }
        void appendPowerTable(List<Dictionary<string, string>> list, string name, TRadioPowerTable tt)
        {
            if (tt == null)
            {
                return;
            }
            // The prefix is the same for all three tables. For EDR it gives
            // "MP_IDS_BR_PWR_TABLE_EDR".
            string key1 = "MP_IDS_BR_PWR_TABLE_" + name;
            appendKeyValue(list, key1, "default_power_step", tt.default_power_step.ToString());

            // A null slot in entry makes this loop throw.
            for (int i = 0; i < tt.entry.Length; i++)
            {
                TRadioPowerEntry entry = tt.entry[i];
                string key2 = name + "_Power_" + i.ToString();
                // For example, dBm 10, rawEbcValue2 0x1F and rawEbcValue 0x123 give
                // "10_0x1F_0x0123". The hex parts are zero-padded to 2 and 4 digits.
                string value2 = entry.dBmValue.ToString() + "_0x" + entry.rawEbcValue2.ToString("X").PadLeft(2, '0') + "_0x" + entry.rawEbcValue.ToString("X").PadLeft(4, '0');
                appendKeyValue(list, key1, key2, value2);
            }
        }
        /// <summary>
        /// key : id,key,value
        /// </summary>		
        /// <returns></returns>
        public List<Dictionary<string, string>> toList()
        {
            // Builds display rows in a fixed group order: BD, radio init, PMU, the three power
            // tables, general registers, auto calibration, HA blocks, then raw records. This order
            // does not follow _listID_seq.
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();

            // _bd_addr is an empty array rather than null after clear(), so this row is added even
            // when there is no address.
            if (_bd_addr != null)
            {
                appendKeyValue(list, nameof(MP_IDS_BD), "BD_ADDR", Utils.getBdAddrText(_bd_addr));
            }

            if (_listTRadioInitEntry != null)
            {
                foreach (TRadioInitEntry e in _listTRadioInitEntry)
                {
                    string key1 = "0x" + e.RegAddress.ToString("X").PadLeft(2, '0');
                    string value1 = "0x" + e.Value.ToString("X").PadLeft(8, '0');
                    appendKeyValue(list, nameof(MP_IDS_ONETIME_RADIO_INIT_TABLE), key1, value1);
                }
            }
            if (_listTPMUInitEntry != null)
            {
                foreach (TPMUInitEntry e in _listTPMUInitEntry)
                {
                    // The key joins the register index and the mask, for example "0x40_0x00FF", so
                    // two entries for the same register that differ by mask stay separate.
                    string key2 = "0x" + e.reg_index.ToString("X").PadLeft(2, '0');
                    string value2 = "0x0x" + e.value.ToString("X").PadLeft(4, '0');
                    string key3 = "0x" + e.mask.ToString("X").PadLeft(4, '0');
                    key2 = key2 + "_" + key3;
                    appendKeyValue(list, nameof(MP_IDS_ONETIME_PMU_INIT_TABLE), key2, value2);
                }
            }
            appendPowerTable(list, "BR", _TRadioPowerTable_BR);
            appendPowerTable(list, "EDR", _TRadioPowerTable_EDR);
            appendPowerTable(list, "BLE", _TRadioPowerTable_BLE);

            if (_list_gen_reg_init_entry_t != null)
            {
                foreach (gen_reg_init_entry_t e in _list_gen_reg_init_entry_t)
                {
                    // The key joins the address and the mask, each padded to 8 hex digits. The
                    // value is padded the same way.
                    string key1 = "0x" + e.address.ToString("X").PadLeft(8, '0') + "_0x" + e.mask.ToString("X").PadLeft(8, '0');
                    string value1 = "0x" + e.value.ToString("X").PadLeft(8, '0');
                    appendKeyValue(list, nameof(MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE), key1, value1);
                }
            }

            // Flags are shown as "1" or "0". The coefficient and constant fields are shown as
            // 4-digit hex, and the rest as decimal text.
            if (_AutoCalibrationSetting != null)
            {
                // rx_sdadc_rc_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "rx_sdadc_rc_calib_en", _AutoCalibrationSetting.rx_sdadc_rc_calib_en? "1":"0");
                // xtal_temp_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "xtal_temp_calib_en", _AutoCalibrationSetting.xtal_temp_calib_en ? "1" : "0");
                // xtal_current_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "xtal_current_calib_en", _AutoCalibrationSetting.xtal_current_calib_en ? "1" : "0");
                // rxdco_current_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "rxdco_current_calib_en", _AutoCalibrationSetting.rxdco_current_calib_en ? "1" : "0");
                // txdco_current_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "txdco_current_calib_en", _AutoCalibrationSetting.txdco_current_calib_en ? "1" : "0");
                // tx_duty_cycle_calib_en
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "tx_duty_cycle_calib_en", _AutoCalibrationSetting.tx_duty_cycle_calib_en ? "1" : "0");
                // rfsdadc_cset_dac_offset
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "rfsdadc_cset_dac_offset", _AutoCalibrationSetting.rfsdadc_cset_dac_offset.ToString());

                // normal_dcxo_current_set_limit
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "normal_dcxo_current_set_limit", _AutoCalibrationSetting.normal_dcxo_current_set_limit.ToString());
                // lp_dcxo_current_set_limit
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "lp_dcxo_current_set_limit", _AutoCalibrationSetting.lp_dcxo_current_set_limit.ToString());
                
                // normal_dcxo_adc_threshold
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "normal_dcxo_adc_threshold", _AutoCalibrationSetting.normal_dcxo_adc_threshold.ToString());
                // lp_dcxo_adc_threshold
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "lp_dcxo_adc_threshold", _AutoCalibrationSetting.lp_dcxo_adc_threshold.ToString());

                // cdac_per_ppm_in_fix4
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "cdac_per_ppm_in_fix4", _AutoCalibrationSetting.cdac_per_ppm_in_fix4.ToString());
                
                // base_shift
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "base_shift", _AutoCalibrationSetting.base_shift.ToString());

                // coefficient3
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "coefficient3", "0x" + _AutoCalibrationSetting.coefficient3.ToString("X").PadLeft(4, '0'));
                // coefficient2
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "coefficient2", "0x" + _AutoCalibrationSetting.coefficient2.ToString("X").PadLeft(4, '0'));
                // coefficient1
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "coefficient1", "0x" + _AutoCalibrationSetting.coefficient1.ToString("X").PadLeft(4, '0'));
                // constant
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "constant", "0x" + _AutoCalibrationSetting.constant.ToString("X").PadLeft(4, '0'));

                // tx_duty_target
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "tx_duty_target", _AutoCalibrationSetting.tx_duty_target.ToString());
                // set_cur_dpll_dco_low_limit
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "set_cur_dpll_dco_low_limit", _AutoCalibrationSetting.set_cur_dpll_dco_low_limit.ToString());
                // set_cur_dpll_dco_high_limit
                appendKeyValue(list, nameof(MP_IDS_AUTO_CALIB_SETTINGS), "set_cur_dpll_dco_high_limit", _AutoCalibrationSetting.set_cur_dpll_dco_high_limit.ToString());

            }

            // HA blocks are shown as the binary text of their serialized bytes, so what is shown
            // is exactly what would be written.
            if (_HA_NRBG != null)
            {
                appendKeyValue(list, "HA_NRBG", "HA_NRBG_" + MP_IDS_HA_NRBG.ToString(), Utils.toBinaryText(_HA_NRBG.toBinaryData(), 8));
            }

            if (_HA_HW_IO != null)
            {
                appendKeyValue(list, "HA_HW_IO", "HA_HW_IO_" + MP_IDS_HA_HW_IO.ToString(), Utils.toBinaryText(_HA_HW_IO.toBinaryData(), 8));
            }

            if (_HA_ADDA_GAIN != null)
            {
                appendKeyValue(list, "HA_ADDA_GAIN", "HA_ADDA_GAIN_" + MP_IDS_HA_ADDA_GAIN.ToString(), Utils.toBinaryText(_HA_ADDA_GAIN.toBinaryData(), 8));
            }

            if (_HA_HTSR != null)
            {
                appendKeyValue(list, "HA_HTSR", "HA_HTSR_" + MP_IDS_HA_HTSR.ToString(), Utils.toBinaryText(_HA_HTSR.toBinaryData(), 8));
            }

            // Every raw record is listed under its name from getCmdId(), with its decimal id as
            // the item. This includes modelled records that were kept raw because of trailing
            // bytes.
            foreach (KeyValuePair<byte, byte[]> a in _dicUnknowData)
            {
                string key = getCmdId(a.Key);
                string id = a.Key.ToString();
                string value = Utils.toBinaryText(a.Value, 8);
                // These ids are shown as UTF-8 text. The calibration ids in the next branch are
                // shown as semicolon-joined integers, and everything else as binary text.
                if (a.Key == MP_IDS_COMMODITY_SN || a.Key == MP_IDS_PRODUCT_TYPE_ID ||
                    a.Key == MP_IDS_MODEL_ID || a.Key == MP_IDS_EDITION_ID ||
                    a.Key == MP_IDS_TEST_TOOL_INFO)
                {
                    value = getText(a.Key);
                }
                else if (a.Key == MP_IDS_ANC_PAC_INDEX || a.Key == MP_IDS_ANC_CALIBRATION ||
                    a.Key == MP_IDS_FIT_CALIBRATION || a.Key == MP_IDS_ENC_MIC_GAIN_CAL ||
                    a.Key == MP_IDS_HT_GAIN_CAL)
                {
                    value = getCalibrationText(a.Key);
                }
                appendKeyValue(list, key, id, value);
            }

            return list;
        }
        /// <summary>
        /// Static id-to-name table, shared by all instances and filled on first use.
        /// </summary>
        static Dictionary<byte, string> _dicIDName = new Dictionary<byte, string>();
        /// <summary>
        /// Fills the table only when it is empty, and then returns the same dictionary every time.
        /// It covers the ids from 0xC1 to 0xED and none of the lower ids or the 0xF0 and higher
        /// ones.
        /// </summary>
        public static Dictionary<byte, string> getIDName()
        {
            if (_dicIDName.Count == 0)
            {
                _dicIDName[MP_IDS_COMMODITY_SN] = "MP_IDS_COMMODITY_SN";
                _dicIDName[MP_IDS_TEST_STATION_INFO] = "MP_IDS_TEST_STATION_INFO";
                _dicIDName[MP_IDS_PRODUCT_TYPE_ID] = "MP_IDS_PRODUCT_TYPE_ID";
                _dicIDName[MP_IDS_MODEL_ID] = "MP_IDS_MODEL_ID";
                _dicIDName[MP_IDS_EDITION_ID] = "MP_IDS_EDITION_ID";
                _dicIDName[MP_IDS_LIC_DATA_S1_ID] = "MP_IDS_LIC_DATA_S1_ID";
                _dicIDName[MP_IDS_LIC_DATA_S2_ID] = "MP_IDS_LIC_DATA_S2_ID";
                _dicIDName[MP_IDS_LIC_DATA_A1_ID] = "MP_IDS_LIC_DATA_A1_ID";
                _dicIDName[MP_IDS_LIC_DATA_A2_ID] = "MP_IDS_LIC_DATA_A2_ID";
                _dicIDName[MP_IDS_LIC_DATA_C1_ID] = "MP_IDS_LIC_DATA_C1_ID";
                _dicIDName[MP_IDS_LIC_DATA_C2_ID] = "MP_IDS_LIC_DATA_C2_ID";
                _dicIDName[MP_IDS_LIC_DATA_D1_ID] = "MP_IDS_LIC_DATA_D1_ID";
                _dicIDName[MP_IDS_LIC_DATA_D2_ID] = "MP_IDS_LIC_DATA_D2_ID";
                _dicIDName[MP_IDS_TEST_TOOL_INFO] = "MP_IDS_TEST_TOOL_INFO";
                _dicIDName[MP_IDS_ANC_CALIBRATION] = "MP_IDS_ANC_CALIBRATION";
                _dicIDName[MP_IDS_TOUCH_CALIBRATION] = "MP_IDS_TOUCH_CALIBRATION";
                _dicIDName[MP_IDS_VENDOR_SENSOR_CALIBRATION] = "MP_IDS_VENDOR_SENSOR_CALIBRATION";
                _dicIDName[MP_IDS_FIT_CALIBRATION] = "MP_IDS_FIT_CALIBRATION";
                _dicIDName[MP_IDS_ENC_MIC_GAIN_CAL] = "MP_IDS_ENC_MIC_GAIN_CAL";
                _dicIDName[MP_IDS_HT_GAIN_CAL] = "MP_IDS_HT_GAIN_CAL";
                _dicIDName[MP_IDS_ANC_PAC_INDEX] = "MP_IDS_ANC_PAC_INDEX";
                _dicIDName[MP_IDS_HA_NRBG] = "MP_IDS_HA_NRBG";
                _dicIDName[MP_IDS_HA_HW_IO] = "MP_IDS_HA_HW_IO";
                _dicIDName[MP_IDS_HA_ADDA_GAIN] = "MP_IDS_HA_ADDA_GAIN";
                _dicIDName[MP_IDS_HA_HTSR] = "MP_IDS_HA_HTSR";
                _dicIDName[MP_IDS_LED_OFFSET] = "MP_IDS_LED_OFFSET";
                _dicIDName[MP_IDS_ANC_FF_FILTER_0] = "MP_IDS_ANC_FF_FILTER_0";
                _dicIDName[MP_IDS_ANC_FB_FILTER_0] = "MP_IDS_ANC_FB_FILTER_0";
                _dicIDName[MP_IDS_ANC_FF_FILTER_1] = "MP_IDS_ANC_FF_FILTER_1";
                _dicIDName[MP_IDS_ANC_FB_FILTER_1] = "MP_IDS_ANC_FB_FILTER_1";
                _dicIDName[MP_IDS_ANC_FF_FILTER_2] = "MP_IDS_ANC_FF_FILTER_2";
                _dicIDName[MP_IDS_ANC_FB_FILTER_2] = "MP_IDS_ANC_FB_FILTER_2";
                _dicIDName[MP_IDS_SPK_GAIN_CAL] = "MP_IDS_SPK_GAIN_CAL";
                _dicIDName[MP_IDS_SPK_EQ_16] = "MP_IDS_SPK_EQ_16";
                _dicIDName[MP_IDS_SPK_EQ_44P1] = "MP_IDS_SPK_EQ_44P1";
                _dicIDName[MP_IDS_SPK_EQ_48] = "MP_IDS_SPK_EQ_48";
                _dicIDName[MP_IDS_LED_LEVEL_CAL] = "MP_IDS_LED_LEVEL_CAL";
                _dicIDName[MP_IDS_LED_MAX_CURRENT] = "MP_IDS_LED_MAX_CURRENT";
                _dicIDName[MP_IDS_SE_HW_OUTPUT_MAX] = "MP_IDS_SE_HW_OUTPUT_MAX";
                _dicIDName[MP_IDS_ANC_FBC_GAIN_OFFSET] = "MP_IDS_ANC_FBC_GAIN_OFFSET";
            }
            return _dicIDName;
        }
        /// <summary>
        /// Returns "unknow" for any id that is not in the table. That includes the BD and
        /// power-table ids and the 0xF0 and higher ids.
        /// </summary>
        public static string getCmdId(byte id)
        {
            getIDName();
            if (_dicIDName.ContainsKey(id))
            {
                return _dicIDName[id];
            }
            return "unknow";
        }

        #endregion

        /// <summary>
        /// Puts the object back into its just-created state, except that the BD address becomes an
        /// empty array. read() relies on this so that nothing from an earlier image remains.
        /// </summary>
        public void clear()
        {
            _header = null;
            _bd_addr = new byte[0];
            _listTRadioInitEntry = null;
            _listTPMUInitEntry = null;
            _TRadioPowerTable_BR = null;
            _TRadioPowerTable_EDR = null;
            _TRadioPowerTable_BLE = null;
            _list_gen_reg_init_entry_t = null;
            _AutoCalibrationSetting = null;
            _listID_seq.Clear();
            _dicUnknowData.Clear();
            _HA_NRBG = null;
            _HA_HW_IO = null;
            _HA_ADDA_GAIN = null;
            _HA_HTSR = null;
            _dicAll.Clear();
        }

        /// <summary>
        /// Returns the raw payload as it was read or appended, not as it is now after edits to the
        /// typed fields. It returns an empty array for an unknown id.
        /// </summary>
        public byte[] getDataById(byte id)
        {
            if (_dicAll.ContainsKey(id))
            {
                return _dicAll[id];
            }
            return new byte[0];
        }

        /// <summary>
        /// Same as read(), including the full reset of earlier state.
        /// </summary>
        public void loadImage(byte[] data)
        {
            read(data);
        }

        /// <summary>
        /// Parses a complete image. It throws when the header does not check out, when a length
        /// points past the end, or when a modelled payload is too short for its reader.
        /// </summary>
        public void read(byte[] buf)
        {
            // State is cleared before parsing, so a failure partway leaves a partly filled object
            // rather than the previous image.
            clear();

            BinaryReader br = new BinaryReader(new MemoryStream(buf));

            _header = img_header_data_t.read(br);

            // The header is checked against the MP_DATA image before any record is read.
            _header.checkImageHeader(FileSystemTable.ImageName.MP_DATA);

            using (br)
            {
                do
                {
                    // An id of 0xFF is logged and ends the loop. The do-while always reads at
                    // least one id, so a buffer that ends right after the header makes ReadByte
                    // throw.
                    byte id = br.ReadByte();
                    if (id == 0xFF)
                    {
                        ConsoleX.WriteLine("read_end_abnormal");
                        break;
                    }
                    // A declared length larger than the rest of the buffer makes ReadBytes return
                    // fewer bytes. The loop then stops when the stream position reaches the end.
                    UInt16 len = br.ReadUInt16();
                    byte[] buff = br.ReadBytes((int)len);
                    // Every record is added to the order and to _dicAll. A repeated id is listed
                    // twice, and the later payload replaces the earlier one in both dictionaries.
                    _listID_seq.Add(id);
                    _dicAll[id] = buff;
                    // On false, the payload is also kept raw. This covers both unmodelled ids and
                    // modelled ones whose payload had leftover bytes.
                    bool isOK = readData(id, buff);
                    if (!isOK)
                    {
                        _dicUnknowData[id] = buff;
                    }
                } while (br.BaseStream.Position != br.BaseStream.Length);

            }
        }

        /// <summary>
        /// Sends one payload to the reader for its id and sets the matching field. It returns true
        /// only for a modelled id whose reader used up the whole payload.
        /// </summary>
        private bool readData(byte id, byte[] data)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            using (br)
            {
                if (id == MP_IDS_BD)
                {
                    // A BD payload longer than six bytes keeps its first six as the address and
                    // returns false, so the full payload is also stored raw.
                    _bd_addr = br.ReadBytes(6);
                }
                else if (id == MP_IDS_ONETIME_RADIO_INIT_TABLE)
                {
                    _listTRadioInitEntry = TRadioInitEntry.read(br);
                }
                else if (id == MP_IDS_ONETIME_PMU_INIT_TABLE)
                {
                    _listTPMUInitEntry = TPMUInitEntry.read(br);
                }
                else if (id == MP_IDS_BR_PWR_TABLE)
                {
                    _TRadioPowerTable_BR = TRadioPowerTable.read(br);
                }
                else if (id == MP_IDS_EDR_PWR_TABLE)
                {
                    _TRadioPowerTable_EDR = TRadioPowerTable.read(br);
                }
                else if (id == MP_IDS_BLE_PWR_TABLE)
                {
                    _TRadioPowerTable_BLE = TRadioPowerTable.read(br);
                }
                else if (id == MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE)
                {
                    _list_gen_reg_init_entry_t = gen_reg_init_entry_t.read(br);
                }
                else if (id == MP_IDS_AUTO_CALIB_SETTINGS)
                {
                    _AutoCalibrationSetting = AutoCalibrationSetting.read(br);
                }
                else if (id == MP_IDS_HA_NRBG)
                {
                    _HA_NRBG = HA_NRBG.read(br);
                }
                else if (id == MP_IDS_HA_HW_IO)
                {
                    _HA_HW_IO = HA_HW_IO.read(br);
                }
                else if (id == MP_IDS_HA_ADDA_GAIN)
                {
                    _HA_ADDA_GAIN = HA_ADDA_GAIN.read(br);
                }
                else if (id == MP_IDS_HA_HTSR)
                {
                    _HA_HTSR = HA_HTSR.read(br);
                }
                else
                {
                    return false;
                }
                // A record that is too long still sets its field, but it is reported as not
                // accepted. A record that is too short throws from the reader instead.
                return br.BaseStream.Position == br.BaseStream.Length;
            }
        }

        /// <summary>
        /// Counts the ids in the order list, including duplicates and ids whose records would be
        /// written as nothing.
        /// </summary>
        public int getDataCount()
        {
            return _listID_seq.Count;
        }
    }
}
