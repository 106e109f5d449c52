/*
 * Turns text lines into ResolverWorkerFilter records, the entries that SetterIssuerVisitor queues,
 * and converts their keys between forms. CollectExporter splits text into lines and hands each
 * line to RegisterExporter. RegisterExporter checks a prefix, reads comma-separated fields,
 * normalises the first field with MoveExporter into a key made of character pairs, and reads a
 * 16-bit priority from the third. PrintExporter and DeleteExporter turn a colon-separated key into
 * three groups without leading zeros. ManageExporter runs this whole path on fixed input and logs
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LantaDex.Adapter;

namespace WeldaRex.Filter
{

    public class ResolverWorkerFilter
    {
        /// <summary>
        /// Key used for matching and de-duplication here and in SetterIssuerVisitor;
        /// RegisterExporter builds it with MoveExporter.
        /// </summary>
        public string _DefinitionStub;

        public string m_InterpreterStub;
        /// <summary>
        /// Priority; SetterIssuerVisitor.RemoveInterceptor takes higher values first.
        /// </summary>
        public short m_AccountStub;

        public string _StatusStub;

        ContextMessage _MerchantStub;
        public System.DateTime m_SingletonStub;

        public ResolverWorkerFilter()
        {
            WeldaRex.Common.ReaderProduct.FlushInitializer();
            _StatusStub = "";
            m_SingletonStub = System.DateTime.Now;
            _MerchantStub = ContextMessage.PostConnection();
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(51304) + _DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(51324) + m_InterpreterStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(51342) + m_AccountStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(51358) + _StatusStub);

            return output.ToString();
        }

        /// <summary>
        /// Sets _StatusStub to the trimmed text after the first ConnectDatabase(51374) marker, cut
        /// at the next ConnectDatabase(14974) string or, if that is absent, at the next newline.
        /// Without the marker the status is left unchanged; exceptions such as one from a null task
        /// are logged, not thrown.
        /// </summary>
        public void CloneExporter(string task)
        {
            try
            {
                int start = task.IndexOf(WeldaRex.Common.CallbackProduct.ConnectDatabase(51374));
                if (start == -1) return;

                task = task.Substring(start + WeldaRex.Common.CallbackProduct.ConnectDatabase(51374).Length);
                start = task.IndexOf(WeldaRex.Common.CallbackProduct.ConnectDatabase(14974));

                if (start != -1)
                {
                    task = task.Substring(0, start);
                }
                else
                {
                    start = task.IndexOf('\n');
                    if (start != -1)
                    {
                        task = task.Substring(0, start);
                    }
                }

                _StatusStub = task.Trim();
            }
            catch (Exception ex)
            {
                _MerchantStub.PatchConnection(ex);
            }
        }


        /// <summary>
        /// Keeps the lines that parse, in input order; when a key repeats, only its first record is
        /// kept.
        /// </summary>
        public static List<ResolverWorkerFilter> CollectExporter(string setup)
        {

            List<ResolverWorkerFilter> products = new List<ResolverWorkerFilter>();

            // -- products
            string[] arr = setup.Split('\n');
            List<string> names = new List<string>();
            foreach (string s in arr)
            {
                string entry = s.Trim();
                WeldaRex.Filter.ResolverWorkerFilter p = RegisterExporter(entry);
                if (p == null)
                {
                    continue;
                }
                if (names.Contains(p._DefinitionStub))
                {
                   
                    continue;
                }
                products.Add(p);
                names.Add(p._DefinitionStub);
            }
            return products;
        }


        /// <summary>
        /// Returns null when the prefix is missing, when fewer than three comma fields follow it,
        /// or when parsing throws; parse errors are also logged.
        /// </summary>
        public static ResolverWorkerFilter RegisterExporter(string param)
        {
            if (!param.StartsWith(WeldaRex.Common.CallbackProduct.ConnectDatabase(13288))) return null;
            param = param.Substring(WeldaRex.Common.CallbackProduct.ConnectDatabase(13288).Length);
            string[] items = param.Split(',');
            if (items.Length < 3) return null;

            try
            {
                ResolverWorkerFilter product = new ResolverWorkerFilter();
                product._DefinitionStub = MoveExporter((string)items[0]);
                product.m_InterpreterStub = items[1];

                //convert asset from HEX to int



                string str1 = (string)items[2];


                // The first four characters of the third field are read as two hex bytes, the
                // first being the high byte. On a little-endian machine BitConverter then reads
                // "01F4" as 500 and "FFFF" as -1. Characters past the fourth are ignored, and
                // fewer than four throw, which gives null.
                byte[] val = new byte[2];
                val[1] = Convert.ToByte((str1).Substring(0, 2), 16);
                val[0] = Convert.ToByte((str1).Substring(2, 2), 16);
                product.m_AccountStub = BitConverter.ToInt16(val, 0);

                return product;
            }
            catch (Exception err)
            {
                ContextMessage.PostConnection().PatchConnection(err);
            }
            return null;
        }

        /// <summary>
        /// Zero-pads the first three colon parts to 4, 2 and 6 digits, joins them, then puts the
        /// ConnectDatabase(578) string between each pair of characters; SetterIssuerVisitor strips
        /// that same string before reading a key as hex. "1:2:3" gives 000102000003, paired as 00
        /// 01 02 00 00 03. Parts after the third are ignored, and fewer than three throw.
        /// </summary>
        public static string MoveExporter(string ident)
        {
            string[] lst = ident.Split(':');
            if (lst[0].Length < 4) lst[0] = lst[0].PadLeft(4, '0');
            if (lst[1].Length < 2) lst[1] = lst[1].PadLeft(2, '0');
            if (lst[2].Length < 6) lst[2] = lst[2].PadLeft(6, '0');

            string str1 = lst[0] + lst[1] + lst[2];
            StringBuilder encoded = new StringBuilder();
            for (int i = 0; i < str1.Length; i += 2)
            {
                encoded.Append(str1[i]).Append(str1[i + 1]);
                if (i + 2 < str1.Length) encoded.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(578));
            }
            return encoded.ToString();

        }

        /// <summary>
        /// Needs at least six colon parts. It joins parts 0 and 1, keeps part 2, and joins parts 3
        /// to 5, then strips leading zeros from each group and joins the three with the
        /// ConnectDatabase(6312) string. "00:01:02:00:00:03" gives 1, 2 and 3.
        /// </summary>
        public static string PrintExporter(string v)
        {
            string[] lst = v.Split(':');
            string c1_1 = lst[0] + lst[1];
            string c1_2 = lst[2];
            string c1_3 = lst[3] + lst[4] + lst[5];

            StringBuilder ret = new StringBuilder();

            ret.Append(DeleteExporter(c1_1)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
            ret.Append(DeleteExporter(c1_2)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
            ret.Append(DeleteExporter(c1_3));

            return ret.ToString();
        }

        /// <summary>
        /// Removes leading '0' characters: "0010" gives "10", and an all-zero value such as "000"
        /// gives an empty string.
        /// </summary>
        public static string DeleteExporter(string value)
        {
            int idx = -1;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != '0')
                {
                    break;
                }
                idx = i;
            }
            if (idx >= 0)
                return value.Substring(idx + 1);
            return value;
        }

        /// <summary>
        /// Builds five lines from fixed strings, each followed by the ConnectDatabase(14800)
        /// string. It parses them with CollectExporter and logs each key together with its
        /// PrintExporter form.
        /// </summary>
        public static void ManageExporter()
        {

            StringBuilder setups = new StringBuilder();
            setups.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(51392)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14800));
            setups.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(51458)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14800));
            setups.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(51522)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14800));
            setups.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(51588)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14800));
            setups.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14974)).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(14800));

            List<WeldaRex.Filter.ResolverWorkerFilter> products = WeldaRex.Filter.ResolverWorkerFilter.CollectExporter(setups.ToString());
            foreach (WeldaRex.Filter.ResolverWorkerFilter product in products)
            {
                LantaDex.Adapter.ContextMessage.PostConnection().log(product._DefinitionStub);
                LantaDex.Adapter.ContextMessage.PostConnection().log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51652) + WeldaRex.Filter.ResolverWorkerFilter.PrintExporter(product._DefinitionStub));
            }
        }
    }
}
