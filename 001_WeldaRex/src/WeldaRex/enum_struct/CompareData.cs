/*
 * Compares two tables whose rows are column-to-value dictionaries: key_columns identify a row and
 * value_columns hold the data to compare. comapre_fullkey_same matches whole rows as a multiset
 * and deletes every matched pair from both inputs, so it changes the _listData of both arguments.
 * comapre can run that pass first so its per-key pass only sees rows that differ. It reports rows
 * only in A, rows only in B and keyed rows whose values differ as ComparedItem entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WeldaRex.ota_rd.compare;

namespace WeldaRex.enum_struct
{
    /// <summary>
    /// 用于比较两个包含二维表数据的对象
    /// </summary>
    public class CompareData
    {
        public string[] key_columns;
        public string[] value_columns;

        public List<Dictionary<string, string>> _listData =
            new List<Dictionary<string, string>>();

        /// <summary>
        /// 全key全值比较，都是相同则返回true
        /// </summary>
        public static bool comapre_fullkey_same(CompareData cda, CompareData cdb)
        {
            // The full key is A's key columns followed by A's value columns, in order and without
            // duplicates; B's column lists are not consulted here.
            List<string> lst = new List<string>();
            foreach(string cn in cda.key_columns)
            {
                if (!lst.Contains(cn))
                {
                    lst.Add(cn);
                }
            }
            foreach (string cn in cda.value_columns)
            {
                if (!lst.Contains(cn))
                {
                    lst.Add(cn);
                }
            }
            string[] full_key = lst.ToArray();
            foreach(string k in full_key)
            {
                Console.WriteLine("full_key="+k);
            }
            
            // Each A row consumes at most one equal B row, so duplicates count. A rows x, x, y
            // against B rows x, y, z match x and y, leave one x in lstNoExistInB and z in
            // lstOnlyB, and the result is false.
            List<string> lstOnlyB = new List<string>();
            foreach (Dictionary<string, string> db in cdb._listData)
            {
                string val = Utils.getVal(db, full_key);
                lstOnlyB.Add(val);
            }

            List<string> lstNoExistInB = new List<string>();
            List<string> lstExistInB = new List<string>();
            foreach (Dictionary<string, string> da in cda._listData)
            {
                string val = Utils.getVal(da, full_key);
                if (lstOnlyB.Contains(val))
                {
                    lstOnlyB.Remove(val);
                    lstExistInB.Add(val);
                }
                else
                {
                    lstNoExistInB.Add(val);
                }
            }

            // Rows that match are removed from both inputs even when the result is false, so only
            // the differences remain for a later comparison. Each match removes one row from each.
            List<string> lstMatchedInA = new List<string>(lstExistInB);
            // Both lists are walked backwards so RemoveAt does not shift rows not yet visited; in
            // the example above B keeps only z and A keeps one x.
            for (int i = cdb._listData.Count - 1; i >= 0; i--)
            {
                string val = Utils.getVal(cdb._listData[i], full_key);
                if (lstMatchedInA.Remove(val))
                {
                    cdb._listData.RemoveAt(i);
                }
            }
            for (int i = cda._listData.Count - 1; i >= 0; i--)
            {
                string val = Utils.getVal(cda._listData[i], full_key);
                if (lstExistInB.Remove(val))
                {
                    cda._listData.RemoveAt(i);
                }
            }
            // True only when every row found a partner in both directions; two empty inputs give
            // true.
            return lstOnlyB.Count == 0 && lstNoExistInB.Count == 0;
        }

        public static List<CompareImageData.ComparedItem> comapre(CompareData cda, CompareData cdb, bool isFullKeyCompareFirst)
        {
            List<CompareImageData.ComparedItem> ret = new List<CompareImageData.ComparedItem>();
            if (isFullKeyCompareFirst)
            {
                if (comapre_fullkey_same(cda, cdb))
                {
                    return ret;
                }
                else
                {
                    ret.Clear();
                }
            }
            // B rows are indexed by their key columns; when two B rows share a key the later one
            // wins.
            Dictionary<string, Dictionary<string, string>> dkey = new Dictionary<string, Dictionary<string, string>>();
            foreach (Dictionary<string, string> db in cdb._listData)
            {
                string key = Utils.getVal(db, cdb.key_columns);
                dkey[key] = db;
            }
            List<string> lstHas = new List<string>();
            foreach (Dictionary<string, string> da in cda._listData)
            {
                string keya = Utils.getVal(da, cda.key_columns);
                // An A key absent from B becomes an item listing all of A's value columns, with an
                // empty b_value.
                if (!dkey.ContainsKey(keya))
                {
                    CompareImageData.ComparedItem ci = new CompareImageData.ComparedItem();
                    ci.name = keya;
                    ci.a_value = toValue(da, cda.value_columns);
                    ci.b_value = "";
                    ret.Add(ci);
                    continue;
                }
                lstHas.Add(keya);
                Dictionary<string, string> db = dkey[keya];
                StringBuilder sba = new StringBuilder();
                StringBuilder sbb = new StringBuilder();
                // A matched pair only becomes an item when at least one value column differs.
                diff(da, db, cda.value_columns, sba, sbb);
                if (sba.Length > 0 || sbb.Length > 0)
                {
                    CompareImageData.ComparedItem ci = new CompareImageData.ComparedItem();
                    ci.name = keya;
                    ci.a_value = sba.ToString();
                    ci.b_value = sbb.ToString();
                    ret.Add(ci);
                }
            }
            // B rows whose key never appeared in A become items with an empty a_value, and their
            // values are listed using A's value columns.
            foreach (Dictionary<string, string> db in cdb._listData)
            {
                string keyb = Utils.getVal(db, cdb.key_columns);
                if (!lstHas.Contains(keyb))
                {
                    CompareImageData.ComparedItem ci = new CompareImageData.ComparedItem();
                    ci.name = keyb;
                    ci.a_value = "";
                    ci.b_value = toValue(db, cda.value_columns);
                    ret.Add(ci);
                    continue;
                }
            }
            return ret;
        }
        /// <summary>
        /// Appends a col=value pair to both builders for each column whose values differ, so the
        /// two texts name the same columns in the same order; v2 of 2 against 3 gives v2=2 and
        /// v2=3.
        /// </summary>
        private static void diff(
            Dictionary<string, string> dic1,
            Dictionary<string, string> dic2,
            string[] cns,
            StringBuilder sba, StringBuilder sbb)
        {
            foreach (string cn in cns)
            {
                string val1 = Utils.getVal(dic1, cn);
                string val2 = Utils.getVal(dic2, cn);
                if (!val1.Equals(val2))
                {
                    if (sba.Length > 0)
                    {
                        sba.Append(", ");
                    }
                    sba.Append(cn + "=" + val1);
                    if (sbb.Length > 0)
                    {
                        sbb.Append(", ");
                    }
                    sbb.Append(cn + "=" + val2);

                }
            }
        }

        /// <summary>
        /// Lists only the columns present in the row, joined with a comma and no space, unlike diff
        /// which uses a comma and space; a row with none of the columns gives an empty string.
        /// </summary>
        public static string toValue(Dictionary<string, string> dic, string[] cns)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string cn in cns)
            {
                if (dic.ContainsKey(cn))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(cn).Append("=").Append(Utils.getVal(dic, cn));
                }
            }
            return sb.ToString();
        }

    }
}
