/*
 * Parses text lines into records that hold an identifier, a second field, a 16-bit value and
 * optional trailing text. ComputeThread splits a block into lines, passes each to FindThread and
 * keeps the first record for each identifier. FindThread normalises the identifier with
 * RegisterThread. PrintThread and SetupThread shorten a colon-separated identifier by dropping
 * leading zeros. AddThread runs this whole path on fixed text and logs the results.
 */
using System.Collections.Generic;
using WeldaRex.Rules;
using System;
using System.Text;
namespace WeldaRex.Services
{
    public class WriterObserverService
    {
        public string _IdentifierAdvisor;
        public string m_SchemaAdvisor;
        public short attrAdvisor;
        public string wrapperAdvisor;
        public System.DateTime poolAdvisor;
        HelperField creatorAdvisor;
        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            b.Append(AnnotationAdvisorRule.AwakeSingleton(50952) + _IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(50972) + m_SchemaAdvisor + AnnotationAdvisorRule.AwakeSingleton(50990) + attrAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(51006) + wrapperAdvisor);
            return b.ToString();
        }
        /// <summary>
        /// Keeps the text after the first marker, cut at the terminator string if present or else
        /// at the first newline, trimmed. Without the marker, wrapperAdvisor keeps its previous
        /// value. Exceptions, such as one from a null config, are logged, not thrown.
        /// </summary>
        public void ConnectThread(string config)
        {
            try
            {
                int ix = config.IndexOf(AnnotationAdvisorRule.AwakeSingleton(51022));
                if (ix == -1)
                return;
                config = config.Substring(ix + AnnotationAdvisorRule.AwakeSingleton(51022).Length);
                ix = config.IndexOf(AnnotationAdvisorRule.AwakeSingleton(15784));
                if (ix != -1)
                {
                    config = config.Substring(0, ix);
                }
                else
                {
                    ix = config.IndexOf('\n');
                    if (ix != -1)
                    {
                        config = config.Substring(0, ix);
                    }
                }
                wrapperAdvisor = config.Trim();
            }
            catch (System.Exception ex)
            {
                creatorAdvisor.CompareError(ex);
            }
        }
        /// <summary>
        /// Duplicates are detected by identifier with a linear Contains, so the first line for an
        /// identifier wins.
        /// </summary>
        public static List<WriterObserverService> ComputeThread(string reference)
        {
            List<WriterObserverService> list = new List<WriterObserverService>();
            string[] arrLine = reference.Split('\n');
            List<string> cc = new List<string>();
            foreach (var item in arrLine)
            {
                string line = item.Trim();
                WriterObserverService srv = FindThread(line);
                if (srv == null) continue;
                if (cc.Contains(srv._IdentifierAdvisor)) continue;
                list.Add(srv);
                cc.Add(srv._IdentifierAdvisor);
            }
            return list;
        }
        /// <summary>
        /// Needs the prefix and at least three comma-separated parts; extra parts are ignored. The
        /// third part's first four characters are read as hex, first pair as the high byte: "1A2B"
        /// gives 0x1A2B (6699) and "FFFF" gives -1 on a little-endian machine. A short or non-hex
        /// part throws, is logged and yields null.
        /// </summary>
        public static WriterObserverService FindThread(string init)
        {
            if (!init.StartsWith(AnnotationAdvisorRule.AwakeSingleton(14098))) return null;
            init = init.Substring(AnnotationAdvisorRule.AwakeSingleton(14098).Length);
            string[] arrSegments = init.Split(',');
            if (arrSegments.Length < 3) return null;
            try
            {
                WriterObserverService s = new WriterObserverService();
                s._IdentifierAdvisor = RegisterThread(arrSegments[0]);
                s.m_SchemaAdvisor = arrSegments[1];
                string d = arrSegments[2];
                byte[] arr = new byte[2];
                arr[1] = Convert.ToByte(d.Substring(0, 2), 16);
                arr[0] = Convert.ToByte(d.Substring(2, 2), 16);
                s.attrAdvisor = BitConverter.ToInt16(arr, 0);
                return s;
            }
            catch (System.Exception ex)
            {
                HelperField.CalculateError().CompareError(ex);
                return null;
            }
        }
        /// <summary>
        /// Needs at least three ':'-separated parts. It left-pads them with '0' to 4, 2 and 6
        /// characters without ever truncating, then emits the digits in pairs with a separator
        /// between them. Example: "1:2:3" becomes "000102000003", output as 00,01,02,00,00,03 with
        /// separators. An odd total length throws IndexOutOfRangeException.
        /// </summary>
        public static string RegisterThread(string last)
        {
            string[] bsegs = last.Split(':');
            if (bsegs[0].Length < 4)
                bsegs[0] = bsegs[0].PadLeft(4, '0');
            if (bsegs[1].Length < 2)
                bsegs[1] = bsegs[1].PadLeft(2, '0');
            if (bsegs[2].Length < 6)
                bsegs[2] = bsegs[2].PadLeft(6, '0');
            string myString = bsegs[0] + bsegs[1] + bsegs[2];
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < myString.Length; i += 2)
            {
                sb.Append(myString[i]).Append(myString[i + 1]);
                if (i + 2 < myString.Length)
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(578));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Needs at least six ':'-separated parts: it joins parts 0–1, keeps part 2, joins parts
        /// 3–5, strips leading zeros from each and joins the three with a separator. Example:
        /// "00:01:02:00:00:03" gives "1", "2" and "3".
        /// </summary>
        public static string PrintThread(string task)
        {
            string[] bsegs = task.Split(':');
            string last1 = bsegs[0] + bsegs[1];
            string last2 = bsegs[2];
            string last3 = bsegs[3] + bsegs[4] + bsegs[5];

            StringBuilder sb = new StringBuilder();
            sb.Append(SetupThread(last1)).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
            sb.Append(SetupThread(last2)).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
            sb.Append(SetupThread(last3));
            return sb.ToString();
        }
        /// <summary>
        /// ns ends at the last leading '0', so "0012" returns "12" and "000" returns an empty
        /// string.
        /// </summary>
        public static string SetupThread(string def)
        {
            int ns = -1;
            for (int i = 0; i < def.Length; i++)
            {
                if (def[i] != '0')
                {
                    break;
                }
                else ns = i;
            }
            if (ns >= 0)
            {
                return def.Substring(ns + 1);
            }
            return def;
        }
        public static void AddThread()
        {
            StringBuilder b = new StringBuilder();
            b.Append(AnnotationAdvisorRule.AwakeSingleton(51040)).Append(AnnotationAdvisorRule.AwakeSingleton(15610));
            b.Append(AnnotationAdvisorRule.AwakeSingleton(51106)).Append(AnnotationAdvisorRule.AwakeSingleton(15610));
            b.Append(AnnotationAdvisorRule.AwakeSingleton(51170)).Append(AnnotationAdvisorRule.AwakeSingleton(15610));
            b.Append(AnnotationAdvisorRule.AwakeSingleton(51236)).Append(AnnotationAdvisorRule.AwakeSingleton(15610));
            b.Append(AnnotationAdvisorRule.AwakeSingleton(15784)).Append(AnnotationAdvisorRule.AwakeSingleton(15610));
            var list = WriterObserverService.ComputeThread(b.ToString());
            foreach (WriterObserverService item in list)
            {
                HelperField.CalculateError().log(item._IdentifierAdvisor);
                HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(51300) + PrintThread(item._IdentifierAdvisor));
            }
        }
        public WriterObserverService()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            wrapperAdvisor = "";
            poolAdvisor = DateTime.Now;
            creatorAdvisor = HelperField.CalculateError();
        }
    }
}
