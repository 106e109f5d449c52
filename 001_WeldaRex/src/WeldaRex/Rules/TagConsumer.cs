/*
 * Loads two-column numeric tables from files or line arrays and merges two of them into rows of
 * [x, first y, second y]. The rows are kept in ruleConsumer and as comma-separated text in
 * productConsumer. A boolean flag picks which of a source's two tables is read. EnableTag first
 * takes the first contiguous block of comma rows from columns 0–1 or 2–3; only if that yields
 * nothing does StartTag fall back to DescriptorRoleAuth parsing. FlushTag (file path) and ReadTag
 * (lines) wrap this fallback and throw when both stages find nothing. Both constructors finish
 * through TestTag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LantaDex.Authentication;
using LantaDex;
using WeldaRex.Rules;

namespace WeldaRex.Rules
{
    public class TagConsumer
    {
        /// <summary>
        /// CSV text of the merged rows, one per line, replaced on each TestTag call.
        /// </summary>
        public string productConsumer;
        /// <summary>
        /// Rows of [x, first value, second value], appended by TestTag.
        /// </summary>
        public List<double[]> ruleConsumer;
        /// <summary>
        /// Reads the file's table for flag true and for flag false and merges them; read or parse
        /// failures from FlushTag propagate out of the constructor.
        /// </summary>
        public TagConsumer(string instance)
        {
            productConsumer = "";
            this.ruleConsumer = new List<double[]>();
            this.ruleConsumer.Clear();
            List<double[]> o = FlushTag(instance, true);
            List<double[]> x = FlushTag(instance, false);
            TestTag(o, x);
        }
        /// <summary>
        /// Builds both tables as differences across three files. For each flag, pred and helper are
        /// aligned onto info's rows through VerifyTag and subtracted from info. cfg2 is added back
        /// only in the flag-true table: y 5, pred 1, helper 2 and cfg2 0.5 give 5 − (3 − 0.5) =
        /// 2.5, while the flag-false table gives 5 − 3 = 2.
        /// </summary>
        public TagConsumer(string info, string pred, string helper, double cfg2)
        {
            productConsumer = "";
            this.ruleConsumer = new List<double[]>();
            this.ruleConsumer.Clear();
            List<double[]> l = FlushTag(info, true);
            List<double[]> p = FlushTag(pred, true);
            List<double[]> q = FlushTag(helper, true);
            // Element [1] of VerifyTag's result is indexed by info's positions below, so it must
            // have at least l.Count rows.
            p = DescriptorRoleAuth.VerifyTag(p, l)[1];
            q = DescriptorRoleAuth.VerifyTag(q, l)[1];
            List<double[]> l2 = new List<double[]>();
            for (int i = 0; i < l.Count; i++)
            {
                double xd = l[i][0];
                double yd = l[i][1];
                double yd1 = p[i][1];
                double yd2 = q[i][1];
                double dtd = yd - (yd1 + yd2 - cfg2);
                l2.Add(new double[] { xd, dtd });
            }
            // The same subtraction for the flag-false tables, without cfg2.
            l = FlushTag(info, false);
            p = FlushTag(pred, false);
            q = FlushTag(helper, false);
            p = DescriptorRoleAuth.VerifyTag(p, l)[1];
            q = DescriptorRoleAuth.VerifyTag(q, l)[1];
            List<double[]> l1 = new List<double[]>();
            for (int i = 0; i < l.Count; i++)
            {
                double xd = l[i][0];
                double yd = l[i][1];
                double yd1 = p[i][1];
                double yd2 = q[i][1];
                double dtd = yd - (yd1 + yd2);
                l1.Add(new double[] { xd, dtd });
            }
            TestTag(l2, l1);
        }
        /// <summary>
        /// Aligns col onto first's rows and appends one [x, y1, y2] row per entry of first, taking
        /// the abscissa only from first. StringBuilder.Append formats the doubles with the current
        /// culture.
        /// </summary>
        private void TestTag(List<double[]> first, List<double[]> col)
        {
            col = DescriptorRoleAuth.VerifyTag(col, first)[1];
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < first.Count; i++)
            {
                double xd = first[i][0];
                double dt = first[i][1];
                double dt2 = col[i][1];
                this.ruleConsumer.Add(new double[] { xd, dt, dt2 });
                sb.Append(xd).Append(",").Append(dt).Append(",").Append(dt2).Append(Environment.NewLine);
            }
            productConsumer = sb.ToString();
        }
        /// <summary>
        /// Reads every line of the file at ident (file I/O errors propagate) and applies the same
        /// two-stage parse as ReadTag, without logging.
        /// </summary>
        public static List<double[]> FlushTag(string ident, bool verifyconnection)
        {
            string[] sConsumer = System.IO.File.ReadAllLines(ident);
            List<double[]> l;

            l = EnableTag(sConsumer, verifyconnection);
            if (l.Count > 0) return l;
            l = StartTag(sConsumer, verifyconnection);
            if (l.Count == 0) throw new Exception("无法计算补偿误差信息，文件：" + ident);
            return l;
        }
        /// <summary>
        /// Tries EnableTag, then StartTag, logging each stage, and throws when neither finds rows.
        /// </summary>
        public static List<double[]> ReadTag(string[] i, bool explicitvis)
        {
            HelperField.CalculateError().log("【==】Tag的第一种获取方式");
            List<double[]> f = EnableTag(i, explicitvis);
            if (f.Count > 0) return f;
            HelperField.CalculateError().log("【==】Tag的第一种获取方式失败！！");
            f = StartTag(i, explicitvis);
            if (f.Count == 0) throw new Exception("Tag标识为空！");
            HelperField.CalculateError().log("【==】Tag的第二种获取方式成功");
            return f;
        }
        /// <summary>
        /// Parses all lines with DescriptorRoleAuth.CancelTag and lets FillStatus split the rows
        /// into two lists; returns the first for true and the second for false.
        /// </summary>
        public static List<double[]> StartTag(string[] setup, bool hascounter)
        {
            List<double[]> l = DescriptorRoleAuth.CancelTag(setup);
            List<double[]> l1 = new List<double[]>();
            List<double[]> l2 = new List<double[]>();
            DescriptorRoleAuth.FillStatus(l, l1, l2);

            List<double[]> l3 = hascounter ? l1 : l2;
            return l3;
        }
        /// <summary>
        /// The flag is inverted before parsing, so true reads columns 0 and 1 and false reads
        /// columns 2 and 3. Only the first run of parseable lines is kept. Blank lines are skipped
        /// anywhere, failing lines before the run are ignored, and the first failing line after it
        /// ends the scan. For example, lines "head", "1,2", "3,4", "tail", "5,6" return two rows.
        /// </summary>
        public static List<double[]> EnableTag(string[] reference, bool isconnection)
        {
            bool v = !isconnection;
            bool b = false;
            List<double[]> l = new List<double[]>();
            HelperField.CalculateError().log("【==】开始解析Tag");
            foreach (string str in reference)
            {
                if (str.Trim().Length == 0) continue;
                string[] items = str.Split(',');
                double[] dd = InterruptTag(items, v);
                if (dd != null)
                {
                    if (!b)
                    {
                        b = true;
                    }
                    l.Add(dd);
                }
                else
                {
                    if (b) break;
                }
            }
            HelperField.CalculateError().log("【==】解析Tag结束");
            return l;
        }
        /// <summary>
        /// Returns [x, y] from columns 2–3 when countivk is set (at least 4 fields needed),
        /// otherwise from columns 0–1. Missing or empty fields and double.Parse failures all give
        /// null, which EnableTag treats as a non-data line.
        /// </summary>
        private static double[] InterruptTag(string[] asset, bool countivk)
        {
            try
            {
                if (asset == null) return null;
                if (countivk)
                {
                    if (asset.Length < 4) return null;
                    if (asset[2] == null || asset[2].Trim().Length == 0) return null;
                    if (asset[3] == null || asset[3].Trim().Length == 0) return null;
                    return new double[] { double.Parse(asset[2].Trim()), double.Parse(asset[3].Trim()) };
                }
                else
                {
                    if (asset.Length < 2) return null;
                    if (asset[0] == null || asset[0].Trim().Length == 0) return null;
                    if (asset[1] == null || asset[1].Trim().Length == 0) return null;
                    return new double[] { double.Parse(asset[0].Trim()), double.Parse(asset[1].Trim()) };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Collects the rows that follow one of two exact header lines (p1 for ordopen true, p2 for
        /// false). Each section takes lines of exactly four fields until the first line that does
        /// not parse. A header line itself fails to parse, so it closes a running section and is
        /// then recognized in the same pass.
        /// </summary>
        private List<double[]> CheckTag(string first, bool ordopen)
        {
            string[] sConsumer = System.IO.File.ReadAllLines(first);
            string p1 = "补偿前得到的对尺数据：";
            string p2 = "补偿后得到的对尺数据：";
            bool b1 = false;
            bool b2 = false;
            List<double[]> lst1 = new List<double[]>();
            List<double[]> lst2 = new List<double[]>();
            foreach (string val2 in sConsumer)
            {
                string[] ssss = val2.Split(',');
                // The section flags are tested before the header check, so a header line that
                // opens a section is not parsed as data.
                if (b1)
                {
                    double[] sss2 = CalculateTag(ssss);
                    if (sss2 != null) lst1.Add(sss2);
                    else
                    {
                        b1 = false;
                    }
                }
                if (b2)
                {
                    double[] sss2 = CalculateTag(ssss);
                    if (sss2 != null) lst2.Add(sss2);
                    else
                    {
                        b2 = false;
                    }
                }
                if ((!b1 && !b2))
                {
                    if (val2.Trim().Equals(p1))
                    {
                        b1 = true;
                    }
                    if (val2.Trim().Equals(p2))
                    {
                        b2 = true;
                    }
                }
            }
            List<double[]> l = (ordopen ? lst1 : lst2);
            // When the chosen section is empty, falls back to CancelTag rows, pairing column 0
            // with column 1 (ordopen true) or column 2 (false); each row needs at least three
            // values.
            if (l.Count == 0)
            {
                List<double[]> lst = DescriptorRoleAuth.CancelTag(System.IO.File.ReadAllLines(first));
                if (lst.Count == 0) throw new Exception("无法计算补偿误差信息，文件：" + first);
                if (!DescriptorRoleAuth.RevertStatus(l))
                {
                    throw new Exception("由于文件没有按照内容写，当前方法无效");
                }
                foreach (double[] vvvv in lst)
                {
                    double v1 = vvvv[0];
                    double v2 = vvvv[1];
                    double v3 = vvvv[2];
                    l.Add(new double[] { v1, (ordopen ? v2 : v3) });
                }
            }
            if (l.Count == 0) throw new Exception("无法计算补偿误差信息，文件：" + first);
            return l;
        }
        /// <summary>
        /// Data-row test for CheckTag: a line with exactly four fields gives [x, y] from columns 2
        /// and 3; anything else gives null.
        /// </summary>
        private double[] CalculateTag(string[] item)
        {
            if (item.Length != 4) return null;
            try
            {
                return new double[] { double.Parse(item[2].Trim()), double.Parse(item[3].Trim()) };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
