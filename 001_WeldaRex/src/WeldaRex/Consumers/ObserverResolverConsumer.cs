/*
 * Aligns and combines sampled curves and plots them on chart series. Each point has an abscissa
 * (_RulesParams) and two values (m_ObjectParams, m_ReaderParams). Point lists are built from text
 * lines by ListTag, or from TagConsumer.ReadTag by ExcludeTag. RemoveTag trims one list to the
 * abscissa range of another and pairs each kept point with the other list linearly interpolated by
 * QueryTag; ResetTag sums those pairs. Within RemoveTag, QueryTag's ref cursor is shared across
 * calls, so lookups must come in ascending abscissa order.
 */
using LantaDex;
using LantaDex.Definitions;
using System;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace WeldaRex.Consumers
{
    public class ObserverResolverConsumer
    {
        public class ExceptionParams
        {
            public double _RulesParams;
            public double m_ObjectParams;
            public double m_ReaderParams;

            /// <summary>
            /// Equality is exact on all three doubles, so values that differ only by rounding are
            /// unequal, and a NaN field never compares equal.
            /// </summary>
            public override bool Equals(object key)
            {
                if (!(key is ExceptionParams)) return false;
                ExceptionParams m = (ExceptionParams)key;
                return this._RulesParams == m._RulesParams && this.m_ObjectParams == m.m_ObjectParams && this.m_ReaderParams == m.m_ReaderParams;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Rewrites m_ReaderParams in place into [-180, 180]. The remainder keeps its sign, then
        /// values beyond ±180 are shifted by 360: 270 becomes -90 and -270 becomes 90, while
        /// exactly ±180 (e.g. 540 % 360) is left as is.
        /// </summary>
        public static void RateTag(List<ExceptionParams> config)
        {
            if (config.Count == 0) return;
            foreach (ExceptionParams p in config)
            {
                double a = p.m_ReaderParams;
                a %= 360.0;
                if (a > 180.0)
                {
                    a = -180.0 + (a - 180.0);
                }
                else if (a < -180.0)
                {
                    a = 180.0 - (-180.0 - a);
                }
                p.m_ReaderParams = a;
            }
        }
        /// <summary>
        /// Pairs each point of pol inside init's range with init interpolated at the same abscissa
        /// (via RemoveTag) and returns new points whose values are the sums. For example, (10, 0.2,
        /// 1.5) with interpolated (10, 3.0, 4.0) gives (10, 3.2, 5.5). Neither input list is
        /// modified.
        /// </summary>
        public static List<ExceptionParams> ResetTag(List<ExceptionParams> init, List<ExceptionParams> pol)
        {
            List<ExceptionParams> l = new List<ExceptionParams>();
            List<List<ExceptionParams>> g = RemoveTag(init, pol);
            List<ExceptionParams> o = g[0];
            List<ExceptionParams> t = g[1];
            // RemoveTag builds o and t in lockstep, so index i refers to the same abscissa in
            // both.
            for (int i = 0; i < o.Count; i++)
            {
                ExceptionParams p = new ExceptionParams();
                p._RulesParams = o[i]._RulesParams;
                p.m_ObjectParams = o[i].m_ObjectParams + t[i].m_ObjectParams;
                p.m_ReaderParams = o[i].m_ReaderParams + t[i].m_ReaderParams;
                l.Add(p);
            }
            return l;
        }
        /// <summary>
        /// Spot check that two lists share abscissae. It is true only for equal, non-zero counts
        /// whose first, middle (num / 2) and last _RulesParams match exactly; with 5 points that is
        /// indices 0, 2 and 4, and other points are not compared.
        /// </summary>
        public static bool MoveTag(List<ExceptionParams> source, List<ExceptionParams> vis)
        {
            if (source.Count != vis.Count) return false;
            int num = source.Count;
            if (num == 0) return false;
            return source[0]._RulesParams == vis[0]._RulesParams && source[num / 2]._RulesParams == vis[num / 2]._RulesParams && source[num - 1]._RulesParams == vis[num - 1]._RulesParams;
        }
        /// <summary>
        /// Returns two parallel lists: points of col (plus any inserted boundary points) within
        /// [start, end], and instance interpolated at each of their abscissae. When either bound is
        /// NaN the range comes from col, so col and instance must then be non-empty; both should be
        /// sorted ascending by abscissa.
        /// </summary>
        public static List<List<ExceptionParams>> RemoveTag(List<ExceptionParams> instance, List<ExceptionParams> col, double serv = double.NaN, double pol2 = double.NaN)
        {
            double startT = serv;
            double endT = pol2;
            int tag = 1;
            List<ExceptionParams> l = new List<ExceptionParams>();
            l.AddRange(col);
            if (double.IsNaN(serv) || double.IsNaN(pol2))
            {
                startT = col[0]._RulesParams;
                endT = col[col.Count - 1]._RulesParams;
                // A leading abscissa of exactly 0 is skipped when another point exists, so that
                // first point falls below the range and is dropped.
                if (startT == 0.0 && col.Count > 1) startT = col[1]._RulesParams;
                // If col starts before instance, the start is clamped to instance's first abscissa
                // and col is interpolated there, so the kept range still begins with a point. The
                // end is handled the same way below.
                if (startT < instance[0]._RulesParams)
                {
                    startT = instance[0]._RulesParams;
                    tag = 1;
                    ExceptionParams ii = QueryTag(col, startT, ref tag);
                    if (ii != null)
                    {
                        l.Insert(0, ii);
                    }
                }
                if (endT > instance[instance.Count - 1]._RulesParams)
                {
                    endT = instance[instance.Count - 1]._RulesParams;
                    tag = 1;
                    ExceptionParams ii = QueryTag(col, endT, ref tag);
                    if (ii != null)
                    {
                        l.Add(ii);
                    }
                }
            }
            List<ExceptionParams> o1 = new List<ExceptionParams>();
            List<ExceptionParams> o2 = new List<ExceptionParams>();
            // The cursor is reset once and then carried across every lookup, so each search
            // resumes at the last interpolated segment; this depends on l being ascending.
            tag = 1;
            for (int i = 0; i < l.Count; i++)
            {
                double tt = l[i]._RulesParams;
                if (tt < startT) continue;
                if (tt > endT) continue;
                ExceptionParams p1 = l[i];
                ExceptionParams p2 = QueryTag(instance, tt, ref tag);
                // Points with no covering segment in instance are dropped from both outputs,
                // keeping them the same length.
                if (p2 == null) continue;
                o1.Add(p1);
                o2.Add(p2);
            }
            List<List<ExceptionParams>> r = new List<List<ExceptionParams>>();
            r.Add(o1);
            r.Add(o2);
            // Reports how many instance points were evaluated and how many of col's points were
            // kept.
            CustomerPublisherDef.OrderListener("从样条点" + instance.Count + "评估，共计获取有效误差点数：" + o2.Count);
            CustomerPublisherDef.OrderListener("原始误差点数：" + col.Count + ",删除无效误差后保留误差点数：" + o1.Count);
            return r;
        }
        /// <summary>
        /// Linearly interpolates both values of init at abscissa reg, searching segments from index
        /// tag onward (minimum 1). An exact hit on a segment end copies that point and leaves tag
        /// unchanged; an interior hit sets tag to the segment index. Returns null when reg lies in
        /// no later segment or init has fewer than two points. Example: (0, 0, 0) and (10, 2, 20)
        /// at reg 5 give (5, 1, 10).
        /// </summary>
        public static ExceptionParams QueryTag(List<ExceptionParams> init, double reg, ref int tag)
        {
            if (tag < 1) tag = 1;
            ExceptionParams o = new ExceptionParams();
            o._RulesParams = reg;
            for (int i = tag; i < init.Count; i++)
            {
                double xd1 = init[i - 1]._RulesParams;
                double xd2 = init[i]._RulesParams;
                if (reg == xd1)
                {
                    o.m_ObjectParams = init[i - 1].m_ObjectParams;
                    o.m_ReaderParams = init[i - 1].m_ReaderParams;
                    return o;
                }
                if (reg == xd2)
                {
                    o.m_ObjectParams = init[i].m_ObjectParams;
                    o.m_ReaderParams = init[i].m_ReaderParams;
                    return o;
                }
                // On ascending data, a reg below the current segment never matches a later one, so
                // values behind the cursor end in null.
                if (reg < xd1) continue;
                if (reg > xd2) continue;
                double yd1 = init[i - 1].m_ObjectParams;
                double yd2 = init[i].m_ObjectParams;
                o.m_ObjectParams = (yd2 - yd1) * (reg - xd1) / (xd2 - xd1) + yd1;
                yd1 = init[i - 1].m_ReaderParams;
                yd2 = init[i].m_ReaderParams;
                o.m_ReaderParams = (yd2 - yd1) * (reg - xd1) / (xd2 - xd1) + yd1;
                tag = i;
                return o;
            }
            return null;
        }
        /// <summary>
        /// Reads the same lines twice, with ReadTag's flag true and then false, and merges the
        /// results by position. The abscissa and m_ObjectParams come from the first result and
        /// m_ReaderParams from the second. Only the counts are checked; the abscissae of the two
        /// results are not compared.
        /// </summary>
        public static List<ExceptionParams> ExcludeTag(string[] ident)
        {
            List<double[]> l1 = TagConsumer.ReadTag(ident, true);
            List<double[]> l2 = TagConsumer.ReadTag(ident, false);
            if (l1.Count != l2.Count) throw new Exception("正反序数据条数不相等");
            List<ExceptionParams> l = new List<ExceptionParams>();
            for (int i = 0; i < l1.Count; i++)
            {
                ExceptionParams p = new ExceptionParams();
                p._RulesParams = l1[i][0];
                p.m_ObjectParams = l1[i][1];
                p.m_ReaderParams = l2[i][1];
                l.Add(p);
            }
            return l;
        }
        public static List<ExceptionParams> ListTag(string[] instance)
        {
            List<ExceptionParams> lst = new List<ExceptionParams>();
            foreach (string str in instance)
            {
                if (str.Trim().Length == 0) continue;
                string[] vvvs = PrototypeObserverService.StartSerializer(str);
                if (vvvs.Length < 3) continue;
                try
                {
                    ExceptionParams p = new ExceptionParams();
                    p._RulesParams = Convert.ToDouble(vvvs[0].Trim());
                    p.m_ObjectParams = Convert.ToDouble(vvvs[1].Trim());
                    p.m_ReaderParams = Convert.ToDouble(vvvs[2].Trim());
                    lst.Add(p);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return lst;
        }
        /// <summary>
        /// Plots (abscissa, m_ObjectParams) onto the series, skipping points with a non-positive or
        /// non-finite value. For lists over 500 points, once an abscissa above 10000 is reached the
        /// loop advances by 4 from then on, so only every fourth later point is visited.
        /// </summary>
        public static void PushTag(Series last, List<ExceptionParams> token)
        {
            if (token.Count == 0) return;
            int step = 1;
            bool opp = token.Count > 500;
            for (int i = 0; i < token.Count; i += step)
            {
                ExceptionParams param = token[i];
                double t = param._RulesParams;
                double x = param.m_ObjectParams;
                if (t <= 0) continue;
                if (t > 10000 && opp) step = 4;
                if (double.IsInfinity(t) || double.IsNaN(t) || double.IsInfinity(x) || double.IsNaN(x)) continue;
                last.Points.AddXY(t, x);
            }
        }
        /// <summary>
        /// Plots (abscissa, m_ReaderParams wrapped into [-180, 180] as in RateTag) without changing
        /// the list, after clearing the series Tag. Points that are non-finite or have an abscissa
        /// ≤ 0 are skipped. After the first abscissa above 1000, only every fourth point is
        /// visited, whatever the list size.
        /// </summary>
        public static void InstantiateTag(Series value, List<ExceptionParams> pred)
        {
            if (pred.Count == 0) return;
            value.Tag = null;
            int step = 1;
            for (int i = 0; i < pred.Count; i += step)
            {
                ExceptionParams t = pred[i];
                double t2 = t._RulesParams;
                double y = t.m_ReaderParams;
                if (double.IsInfinity(t2) || double.IsNaN(t2) || double.IsInfinity(y) || double.IsNaN(y)) continue;
                y %= 360.0;
                if (y > 180.0)
                {
                    y = -180.0 + (y - 180.0);
                }
                else if (y < -180.0)
                {
                    y = 180.0 - (-180.0 - y);
                }
                if (t2 <= 0.0) continue;
                if (t2 > 1000.0) step = 4;
                value.Points.AddXY(t2, y);
            }
        }
    }
}
