/*
 * Holds one channel's parametric EQ as a list of bands (frequency, gain, Q, filter type), along
 * with coefficient and response-curve strings filled in from outside. Presets are built by name,
 * bands can be loaded from and written to XML, and the EQ can be serialized to a fixed binary
 * block. The coef strings are turned into per-coefficient byte arrays, with the top byte masked
 * according to the chip and Q format. EQ_Data_Item carries each band and its computed filter data.
 * The coefficient exports need coef filled first, and the response exports need resp filled first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WeldaRex.eq_tuning.filter;
using WeldaRex.eq_tuning;
using System.Xml;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.eq_tuning.peak_filter;

namespace WeldaRex.audio_tuning
{
    public class EQ_Data
    {
        /// <summary>
        /// Chooses the binary layout in toBinary: when true, the header tag is "V3.0" and each band
        /// record gains a leading type field.
        /// </summary>
        public static bool HAS_EQ_COMPUTE_TYPE = true;

        public static string EQ_AUDIO_FIXED_COEF_SCALE = "EQ_AUDIO_FIXED_COEF_SCALE";

        public double sample_rate = 44100;

        public float global_gain_db = 0f;

        public bool is_linear_view;

        public bool is_same_as_lch = true;

        public string name = "";

        public List<EQ_Data_Item> Items = new List<EQ_Data_Item>();

        /// <summary>
        /// Coefficients kept as decimal integer strings; blank entries are skipped by every reader
        /// in this class.
        /// </summary>
        public string[] coef;

        /// <summary>
        /// Response points, one "frequency,gain" text pair per entry, parsed by checkRespData into
        /// listResp.
        /// </summary>
        public string[] resp;
        public string[] phase_resp;
        public List<double[]> listResp = new List<double[]>();

        public List<double[]> resp_val;
        public List<double[]> phase_resp_val;

        public int NumOfBiquadFilter
        {
            // Reads the biquad count from the first coefficient string and returns 0 when coef is
            // null, empty, or its first entry does not parse; the setter only logs.
            get
            {
                try
                {
                    if (coef != null && coef.Length > 0)
                    {
                        return Convert.ToInt32(coef[0]);
                    }
                }
                catch (Exception)
                {
                    return 0;
                }
                return 0;

            }
            set
            {
                Console.WriteLine("NumOfBiquadFilter=" + value);
            }
        }

        public bool is_32bit;
        public bool is_28bit;

        /// <summary>
        /// Splits a 73-entry coefficient list into its first 44 strings (ff) and its remaining 29
        /// (fb); 44 + 29 = 73, so every entry goes to exactly one half. Both halves are flagged
        /// 32-bit, and their other fields keep their defaults.
        /// </summary>
        public static void split_327EQ_to_FFFB(EQ_Data eqd, out EQ_Data eqd_ff, out EQ_Data eqd_fb)
        {
            if (eqd.coef == null)
            {
                throw new Exception("coef_can_not_empty");
            }

            if (eqd.coef.Length != 73)
            {
                throw new Exception("coef_number_not_match");
            }

            eqd_ff = new EQ_Data();
            eqd_ff.is_32bit = true;
            eqd_ff.coef = new string[44];

            eqd_fb = new EQ_Data();
            eqd_fb.is_32bit = true;
            eqd_fb.coef = new string[29];

            Array.Copy(eqd.coef, eqd_ff.coef, eqd_ff.coef.Length);
            Array.Copy(eqd.coef, eqd_ff.coef.Length, eqd_fb.coef, 0, eqd_fb.coef.Length);



        }

        /// <summary>
        /// Bands are deep-copied through EQ_Data_Item.copy, but coef, resp and phase_resp share the
        /// same arrays as this object, and listResp shares its double[] pairs. resp_val,
        /// phase_resp_val, is_32bit and is_28bit are not copied.
        /// </summary>
        public EQ_Data copy()
        {
            EQ_Data copy = new EQ_Data();
            copy.sample_rate = sample_rate;
            copy.global_gain_db = global_gain_db;
            copy.is_linear_view = is_linear_view;
            copy.is_same_as_lch = is_same_as_lch;
            copy.name = name;
            foreach (var item in this.Items)
            {
                copy.Items.Add(item.copy());
            }
            copy.coef = this.coef;
            copy.resp = this.resp;
            copy.phase_resp = this.phase_resp;
            copy.listResp.AddRange(this.listResp);
            return copy;
        }

        public bool IsEmpty
        {

            // True when there are no bands or every band has freq 0; the "NONE" preset of ten
            // zero-frequency bands therefore counts as empty. The setter only writes to the
            // console.
            get
            {

                if (Items == null || Items.Count == 0)
                {
                    return true;
                }

                foreach (var item in Items)
                {
                    if (item.freq != 0)
                    {
                        return false;
                    }
                }

                return true;

            }

            set
            {
                Console.WriteLine(value);
            }

        }

        #region Read
        public bool checkRespData()
        {
            try
            {
                if (resp == null)
                {
                    return false;
                }
                listResp.Clear();
                foreach (var item in resp)
                {
                    if (item.Trim().Length != 0)
                    {
                        string[] xy = item.Split(',');
                        double x = Convert.ToDouble(xy[0]);
                        double y = Convert.ToDouble(xy[1]);
                        listResp.Add(new double[] { x, y });
                    }
                }

                return listResp.Count > 0;

            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
                throw new Exception("Response Data Error : " + ex.Message);
            }
        }
        #endregion

        #region Write
        public EQ_Data_Item addItem(uint freq, float gain, float Q)
        {
            EQ_Data_Item eqItem = new EQ_Data_Item();
            eqItem.freq = freq;
            eqItem.gain = gain;
            eqItem.Q = Q;
            Items.Add(eqItem);
            return eqItem;
        }

        /// <summary>
        /// Appends bands to Items without clearing them; every child element of the root must
        /// contain Frequency_Hz, Gain and Q elements. A missing tag gives a null node and a
        /// NullReferenceException. Loaded bands keep type 0.
        /// </summary>
        public void fromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            foreach (XmlNode nd in doc.DocumentElement.ChildNodes)
            {
                if (nd is XmlElement)
                {
                    XmlElement xe = (XmlElement)nd;

                    string freq_str = ((XmlElement)xe.GetElementsByTagName("Frequency_Hz")[0]).InnerText;
                    string gain_str = ((XmlElement)xe.GetElementsByTagName("Gain")[0]).InnerText;
                    string Q_str = ((XmlElement)xe.GetElementsByTagName("Q")[0]).InnerText;

                    uint freq = Convert.ToUInt32(freq_str);
                    float gain = Convert.ToSingle(gain_str);
                    float Q = Convert.ToSingle(Q_str);


                    addItem(freq, gain, Q);
                }

            }

        }

        /// <summary>
        /// Builds response and coefficient XML, so resp and coef must both be non-null. The dim
        /// attributes are fixed text and do not follow the real counts.
        /// </summary>
        public string toXML_DCFG()
        {
            StringBuilder sb_frequency = new StringBuilder();
            StringBuilder sb_gain = new StringBuilder();

            sb_frequency.Append("<Frequency dim='[1024]' type='DBL'>");
            sb_gain.Append("<Gain dim='[1024]' type='DBL'>");

            foreach (var item in resp)
            {
                if (item.Trim().Length != 0)
                {
                    string[] xy = item.Split(',');
                    sb_frequency.Append("<Numeric>" + xy[0] + "</Numeric>");
                    sb_gain.Append("<Numeric>" + xy[1] + "</Numeric>");
                }
            }

            sb_frequency.Append("</Frequency>");
            sb_gain.Append("</Gain>");

            StringBuilder sb_resp = new StringBuilder();
            sb_resp.Append("<EQ_Filter_Resp mems='2'>");
            sb_resp.Append(sb_frequency);
            sb_resp.Append(sb_gain);
            sb_resp.Append("</EQ_Filter_Resp>");

            sb_resp.Append("<EQ_Coefficient dim='[54]' type='U32'>");
            foreach (string d in coef)
            {
                if (d.Trim().Length != 0)
                {
                    int val = Convert.ToInt32(d.Trim());
                    // A negative value keeps only its low three bytes; on a little-endian machine
                    // -1 (FF FF FF FF) becomes FF FF FF 00, which is 16777215.
                    if (val < 0)
                    {
                        byte[] barr = BitConverter.GetBytes(val);
                        barr[3] = 0;
                        val = BitConverter.ToInt32(barr, 0);
                    }
                    sb_resp.Append("<String_out>" + val.ToString() + "</String_out>");
                }
            }
            sb_resp.Append("</EQ_Coefficient>");

            return sb_resp.ToString();
        }

        /// <summary>
        /// Writes at most the first 10 bands, numbered from 1, as EQ_Band_Param_n elements using
        /// the same tag names fromXML reads. Numbers are formatted with the current culture.
        /// </summary>
        public string toXML()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (i >= Items.Count) break;

                EQ_Data_Item eqItem = Items[i];
                string eq_number = (i + 1).ToString();
                sb.Append("<EQ_Band_Param_" + eq_number + " mems='3'>").Append("\n");
                sb.Append("<Frequency_Hz type='I32'>" + eqItem.freq.ToString() + "</Frequency_Hz>").Append("\n");
                sb.Append("<Gain type='SGL'>" + eqItem.gain.ToString() + "</Gain>").Append("\n");
                sb.Append("<Q type='SGL'>" + eqItem.Q.ToString() + "</Q>").Append("\n");
                sb.Append("</EQ_Band_Param_" + eq_number + ">").Append("\n");
            }

            return sb.ToString();

        }

        /// <summary>
        /// Matches names case-sensitively. An unknown name returns an empty EQ_Data with 0 dB gain,
        /// and "PeakTable" replaces the new object with PeakFilter.getDefault(). Type 2, 3 and 4
        /// mark high shelf, low-pass and high-pass per the EQ_Data_Item constants; all other bands
        /// stay peak (0).
        /// </summary>
        public static EQ_Data getEQ_Data(string name)
        {
            EQ_Data eqd = new EQ_Data();

            if (name.Equals("EQ_ROCK"))
            {
                eqd.addItem(32, 5.919924f, 0.402672f);
                eqd.addItem(250, 0.741847f, 0.312182f);
                eqd.addItem(1000, -1.416174f, 0.322203f);
                eqd.addItem(4000, 0.428054f, 0.612658f);
                eqd.addItem(16000, 5.996511f, 0.36854f);
            }
            else if (name.Equals("EQ_POP"))
            {
                eqd.global_gain_db = -1.5f;
                eqd.addItem(32, -0.099879f, 0.986203f);
                eqd.addItem(125, 0.749007f, 0.419317f);
                eqd.addItem(750, 4.881009f, 0.581858f);
                eqd.addItem(4000, 0.749007f, 0.419317f);
                eqd.addItem(16000, -0.114402f, 0.804542f);
            }
            else if (name.Equals("EQ_CLASSIC"))
            {
                eqd.global_gain_db = 4.5f;
                eqd.addItem(250, 1.959586f, 1.840475f);
                eqd.addItem(750, -7.340243f, 0.21371f);
                eqd.addItem(16000, 0.05431f, 0.116117f);
            }
            else if (name.Equals("EQ_JAZZ"))
            {
                eqd.global_gain_db = 4f;
                eqd.addItem(125, -1.850996f, 0.862648f);
                eqd.addItem(250, 1.583172f, 1.135405f);
                eqd.addItem(750, -5.691179f, 0.27314f);
                eqd.addItem(16000, 0.029974f, 0.184466f);
            }
            else if (name.Equals("EQ_DANCE"))
            {
                eqd.global_gain_db = 0f;
                eqd.addItem(64, 6.24946f, 0.516473f);
                eqd.addItem(250, -2.594755f, 0.694856f);
                eqd.addItem(2000, 4.523103f, 0.512832f);
                eqd.addItem(16000, -0.159085f, 0.381178f);
            }
            else if (name.Equals("EQ_RNB"))
            {
                eqd.global_gain_db = 0f;
                eqd.addItem(64, 5.078813f, 2.883853f);
                eqd.addItem(500, -5.039328f, 0.689533f);
                eqd.addItem(4000, 0.062067f, 0.207254f);
                eqd.addItem(16000, 0.837454f, 0.889508f);
                eqd.addItem(20000, 0.550457f, 1.026196f);
            }
            else if (name.Equals("Profile 1"))
            {
                eqd.global_gain_db = 0;
                eqd.addItem(7000, -3, 3);
                eqd.addItem(16000, -3, 1.8f).type = 3;
                eqd.addItem(180, 4, 1.2f);
                eqd.addItem(11000, 4, 5);
                eqd.addItem(20, 4, 5).type = 4;
            }
            else if (name.Equals("Profile 2"))
            {
                eqd.global_gain_db = 0;
                eqd.addItem(8000, -3, 5);
                eqd.addItem(16000, 0, 2.5f).type = 3;
                eqd.addItem(40, 0, 2.5f).type = 4;
                eqd.addItem(1200, 3, 2.5f);
                eqd.addItem(10500, 6, 5);
                eqd.addItem(400, -3, 1);
            }
            else if (name.Equals("PeakTable"))
            {
                eqd = PeakFilter.getDefault();
            }
            else if (name.Equals("Shooter game 1"))
            {
                eqd.global_gain_db = 2;
                eqd.addItem(40, 0, 2.5f).type = 4;
                eqd.addItem(80, 6, 1.8125f);
                eqd.addItem(150, 5, 1.8125f);
                eqd.addItem(500, -3, 1).type = 2;
                eqd.addItem(3000, 3, 1).type = 2;
                eqd.addItem(2000, 2.5f, 1);
                eqd.addItem(4000, 4, 1);
                eqd.addItem(6000, 3, 1);
                eqd.addItem(500, -3, 0.5f);
            }
            else if (name.Equals("Shooter game 2"))
            {
                eqd.global_gain_db = 2;
                eqd.addItem(450, -4, 0.6875f);
                eqd.addItem(4000, 3, 0.8125f);
                eqd.addItem(12000, 1.5f, 1.5f);
                eqd.addItem(2000, 0, 1);
                eqd.addItem(4000, 0, 1);
                eqd.addItem(6000, 0, 1);
            }
            else if (name.Equals("Driving game 1"))
            {
                eqd.global_gain_db = 2;
                eqd.addItem(700, -3, 3);
                eqd.addItem(16000, 0, 2.5f).type = 3;
                eqd.addItem(180, 4, 1.1875f);
                eqd.addItem(11000, 4, 5);
                eqd.addItem(20, 0, 2.5f).type = 4;
            }
            else if (name.Equals("Driving game 2"))
            {
                eqd.global_gain_db = 3;
                eqd.addItem(70, 6, 0.5f);
                eqd.addItem(250, 4, 1);
                eqd.addItem(700, -4, 2);
                eqd.addItem(2000, 3, 1);
                eqd.addItem(8000, 3, 1);
            }
            else if (name.Equals("NONE"))
            {
                for (int i = 0; i < 10; i++)
                {
                    eqd.addItem(0, 0, 2.5f);
                }
            }

            return eqd;

        }
        #endregion

        #region To Binary
        /// <summary>
        /// Layout: a 4-byte tag, 4 zero bytes, uint function 1, 16 zero bytes, uint sample rate,
        /// float global gain, then exactly 10 band records. Missing bands are padded with default
        /// items (freq 0, gain 0, Q 2.5, type 0), and bands past the tenth are dropped. Each record
        /// is 16 bytes with the type field and 12 without, so the block is 36 + 160 = 196 or 36 +
        /// 120 = 156 bytes.
        /// </summary>
        public byte[] toBinary()
        {
            List<byte> list = new List<byte>();

            //tunning_parameter_checksum
            byte[] tunning_parameter_checksum = new byte[] { 0x66, 0x66, 0x06, 0x40 };
            if (HAS_EQ_COMPUTE_TYPE)
            {
                tunning_parameter_checksum = Encoding.UTF8.GetBytes("V3.0");
            }
            list.AddRange(tunning_parameter_checksum);

            //tunning_parameter_xorsum
            byte[] tunning_parameter_xorsum = new byte[] { 0x00, 0x00, 0x00, 0x00 };
            list.AddRange(tunning_parameter_xorsum);

            //function
            uint function = 1;
            list.AddRange(BitConverter.GetBytes(function));

            //16 to 0
            byte[] empty_16 = new byte[16];
            list.AddRange(empty_16);

            //sample_rate
            list.AddRange(BitConverter.GetBytes(Convert.ToUInt32(sample_rate)));
            //global_gain_db
            list.AddRange(BitConverter.GetBytes(global_gain_db));

            for (int i = 0; i < 10; i++)
            {
                EQ_Data_Item eqItem = null;
                if (i < Items.Count) eqItem = Items[i];
                else eqItem = new EQ_Data_Item();

                if (HAS_EQ_COMPUTE_TYPE)
                {
                    //type
                    list.AddRange(BitConverter.GetBytes((UInt32)eqItem.type));
                }
                //fc
                list.AddRange(BitConverter.GetBytes(eqItem.freq));
                //gain_db
                list.AddRange(BitConverter.GetBytes(eqItem.gain));
                //Q
                list.AddRange(BitConverter.GetBytes(eqItem.Q));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Parses every non-blank coef string to int; coef must be non-null, and a bad entry
        /// throws.
        /// </summary>
        public List<int> getCoefInt()
        {
            List<int> list = new List<int>();
            foreach (var item in coef)
            {
                if (item.Trim().Length != 0)
                {
                    try
                    {
                        int val = Convert.ToInt32(item);
                        list.Add(val);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Keeps the first three bytes of each of the exactly 54 coefficients from getCoef, in
        /// BitConverter order: 54 × 3 = 162 bytes.
        /// </summary>
        public List<Byte> to162Bytes()
        {
            List<byte[]> list_coef = this.getCoef();
            List<byte> list_byte = new List<byte>();

            foreach (var item in list_coef)
            {
                list_byte.Add(item[0]);
                list_byte.Add(item[1]);
                list_byte.Add(item[2]);
            }

            return list_byte;
        }

        /// <summary>
        /// Writes the 162 bytes as a brace-wrapped list of "0xNN," entries, nine per line (18
        /// lines). With no filename the name is built from eq_type and the current time to the
        /// minute, and is written relative to the working directory.
        /// </summary>
        public void save162bytes2file(ConnectObj.EQ_Type eq_type, string filename = null)
        {
            var sb = new StringBuilder();

            var list_coef_byte = this.to162Bytes();

            sb.Append("{").Append(Environment.NewLine);
            for (int i = 0; i < list_coef_byte.Count; i++)
            {
                sb.Append("0x" + (list_coef_byte[i].ToString("X").PadLeft(2, '0'))).Append(",");
                if ((i + 1) % 9 == 0)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            sb.Append(Environment.NewLine).Append("}");

            if (filename == null)
            {
                File.WriteAllText("EQ_coef_" + eq_type.ToString() + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm") + ".txt", sb.ToString());
            }
            else
            {
                File.WriteAllText(filename, sb.ToString());
            }

        }

        /// <summary>
        /// Converts each non-blank coefficient to its 4 BitConverter bytes and trims the top byte
        /// to the Q format given by EQ_ANC.getQNumber. The count is then passed to
        /// EQ_ANC.checkCoefNumber.
        /// </summary>
        public List<byte[]> getCoefAnc(ICType ic_type, ANCType anc_type)
        {
            if (coef == null)
            {
                throw new Exception("coef_empty");
            }

            var list = new List<byte[]>();

            bool is28Q = EQ_ANC.getQNumber(ic_type, anc_type) == 28;
            bool is32Q = EQ_ANC.getQNumber(ic_type, anc_type) == 32;
            
            foreach (var item in coef)
            {
                if (item.Trim().Length != 0)
                {
                    byte[] d = BitConverter.GetBytes(Convert.ToInt32(item));
                    // The array is added before masking; the list holds the same array, so the
                    // masks still reach the stored bytes. list.Count is now the 1-based position
                    // of this coefficient.
                    list.Add(d);
                    if (ic_type == ICType.PRU281 || ic_type == ICType.PRU327)
                    {
                        //Biquad A1 (1~5)
                        if (list.Count == 2)
                        {
                            d[3] = (byte)(d[3] & 0x3F);
                            continue;
                        }
                    }

                    // From the fifth coefficient on: 28-bit keeps the low nibble of the top byte
                    // (-1 becomes FF FF FF 0F), 32-bit leaves it whole, and any other format
                    // clears it. The first four coefficients are left as they are, apart from the
                    // second one on PRU281 and PRU327.
                    if (list.Count > 4 && !is32Q)
                    {
                        if (is28Q)
                        {
                            d[3] = (byte)(d[3] & 0x0F);
                        }
                        else
                        {
                            d[3] = 0;
                        }
                    }
                }
            }
            EQ_ANC.checkCoefNumber(anc_type, ic_type, list.Count);
            return list;

        }

        /// <summary>
        /// Clears the top byte of every coefficient and throws unless exactly 54 non-blank entries
        /// exist; to162Bytes relies on this count.
        /// </summary>
        public List<byte[]> getCoef()
        {
            if (coef == null)
            {
                throw new Exception("coef_empty");
            }

            var list = new List<byte[]>();

            foreach (var item in coef)
            {
                if (item.Trim().Length != 0)
                {
                    byte[] d = BitConverter.GetBytes(Convert.ToInt32(item));
                    list.Add(d);
                    d[3] = 0;
                }
            }

            if (list.Count != 54)
            {
                throw new Exception("coef_not_54");
            }

            return list;
        }
        #endregion

        /// <summary>
        /// Reads a fixed binary file and prints its header fields and ten 12-byte band records to
        /// the console; any failure is printed rather than thrown.
        /// </summary>
        public void testRead()
        {

            try
            {
                string file = "D:\\tools\\DSP_Tuning_Tool\\AP\\L_APConfig.bin";

                var fi = new FileInfo(file);

                byte[] file_bytes = null;

                using (var br = new BinaryReader(File.OpenRead(file)))
                {
                    file_bytes = br.ReadBytes((int)fi.Length);
                }

                var br2 = new BinaryReader(new MemoryStream(file_bytes));
                byte[] version = br2.ReadBytes((int)(4));
                Console.WriteLine("version=" + BitConverter.ToString(version));

                byte[] date = br2.ReadBytes((int)(4));
                Console.WriteLine("date=" + BitConverter.ToString(date));

                byte[] function = br2.ReadBytes((int)(4));
                Console.WriteLine("function=" + BitConverter.ToString(function));
                Console.WriteLine("function=" + BitConverter.ToUInt32(function, 0).ToString());

                byte[] aoto_tuning_parameters = br2.ReadBytes((int)(4 * 4));
                Console.WriteLine("aoto_tuning_parameters=" + BitConverter.ToString(aoto_tuning_parameters));

                byte[] sample_rate = br2.ReadBytes((int)(4));
                Console.WriteLine("sample_rate=" + BitConverter.ToString(sample_rate));
                Console.WriteLine("sample_rate=" + BitConverter.ToUInt32(sample_rate, 0).ToString());

                byte[] global_gain_db = br2.ReadBytes((int)(4));
                Console.WriteLine("global_gain_db=" + BitConverter.ToString(global_gain_db));
                Console.WriteLine("global_gain_db=" + BitConverter.ToSingle(global_gain_db, 0).ToString());

                for (int i = 0; i < 10; i++)
                {

                    byte[] fc = br2.ReadBytes((int)(4));

                    byte[] gain_db = br2.ReadBytes((int)(4));
                    byte[] q = br2.ReadBytes((int)(4));

                    Console.WriteLine("" + i);

                    Console.WriteLine("fc=" + BitConverter.ToString(fc));
                    Console.WriteLine("fc=" + BitConverter.ToUInt32(fc, 0).ToString());

                    Console.WriteLine("gain_db=" + BitConverter.ToString(gain_db));
                    Console.WriteLine("gain_db=" + BitConverter.ToSingle(gain_db, 0).ToString());

                    Console.WriteLine("q=" + BitConverter.ToString(q));
                    Console.WriteLine("q=" + BitConverter.ToSingle(q, 0).ToString());

                    Console.WriteLine();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }


        }
    }

    public class EQ_Data_Item
    {

        /// <summary>
        /// The type codes index TYPE_STR, so code 3 maps to "LPF".
        /// </summary>
        public const int TYPE_0_PEAK = 0;

        public const int TYPE_1_LOWSH = 1;

        public const int TYPE_2_HIGHSH = 2;

        public const int TYPE_3_LPF = 3;

        public const int TYPE_4_HPF = 4;

        public const int TYPE_5_BPF = 5;

        public static readonly string[] TYPE_STR = new string[] { "PEAK", "LOWSH", "HIGHSH", "LPF", "HPF", "BPF" };

        public uint freq;
        public float gain;
        public float Q = 2.5f;

        public uint type;

        WeldaRex.eq_tuning.filter.EQ_ANC.FilterType filter_type;

        /// <summary>
        /// Case-sensitive lookup in TYPE_STR; returns -1 when no name matches.
        /// </summary>
        public static int getTypeIndex(string str)
        {
            for (int i = 0; i < TYPE_STR.Length; i++)
            {
                if (TYPE_STR[i].Equals(str))
                {
                    return i;

                }
            }
            return -1;
        }

        /// <summary>
        /// Returns "" for an index outside 0 to 5.
        /// </summary>
        public static string getTypeStr(int index)
        {
            if (index < 0 || index >= TYPE_STR.Length) return "";
            return TYPE_STR[index];
        }

        public bool is_filter_enabled = true;

        private t_FilterData _filterData = new t_FilterData();

        /// <summary>
        /// Disables the filter and drops the computed filter data; freq, gain, Q and type are kept.
        /// </summary>
        public void reset()
        {
            this.is_filter_enabled = false;
            _filterData = new t_FilterData();
        }

        public EQ_ANC.FilterType FilterType
        {
            get { return filter_type; }
            // Mirrors the type into the current filter data; after reset, the fresh filter data
            // does not get it until this setter runs again.
            set
            {
                filter_type = value;

                if (_filterData != null)
                {
                    _filterData.type_str = value;
                }
            }
        }

        public t_FilterData FilterData
        {
            get { return _filterData; }
            set
            {
                // A null value is ignored, so _filterData keeps a filter data object.
                if (value == null) return;
                _filterData = value;
            }
        }
        /// <summary>
        /// Copies the six coefficient fields before calling toInt, so toInt sees the new values. It
        /// then stamps this band's freq, gain and Q and copies the shelving fields from fd.
        /// </summary>
        public void setFilterCoef(t_FilterData fd)
        {
            _filterData.a_0 = fd.a_0;
            _filterData.a_1 = fd.a_1;
            _filterData.a_2 = fd.a_2;
            _filterData.a_3 = fd.a_3;
            _filterData.a_4 = fd.a_4;
            _filterData.ONE_Q = fd.ONE_Q;

            _filterData.toInt();

            _filterData.freq = this.freq;
            _filterData.gain = this.gain;
            _filterData.Q = this.Q;
            _filterData.shelving_frequency_low = fd.shelving_frequency_low;
            _filterData.shelving_frequency_high = fd.shelving_frequency_high;
            _filterData.shelving_gain_l = fd.shelving_gain_l;
            _filterData.shelving_gain_h = fd.shelving_gain_h;
            _filterData.shelving_gain_c = fd.shelving_gain_c;

        }

        /// <summary>
        /// The filter data is not copied; the copy starts with a fresh t_FilterData.
        /// </summary>
        public EQ_Data_Item copy()
        {
            var copy = new EQ_Data_Item();
            copy.freq = this.freq;
            copy.gain = this.gain;
            copy.Q = this.Q;
            copy.type = this.type;
            copy.filter_type = this.filter_type;
            copy.is_filter_enabled = this.is_filter_enabled;
            copy.no = this.no;
            return copy;
        }

        public string no = "";


    }

}
