/*
 * Schedules scanned Bluetooth devices, keyed by BD_ADDR, for one-at-a-time processing and writes
 * one CSV row per finished device. Scan results enter through appendBdAddr, which filters them and
 * merges them into a waiting list. nextBdAddr hands out the strongest waiting device, marks it
 * running and puts it on a timed black list so later scans skip it. writeRecord, removeRunning and
 * insertWaitingFirst later clear those marks. All lists and dictionaries are shared state guarded
 * by lock(this). writeHeader must run before writeRecord, because it opens the report writer and
 * resets every list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace WeldaRex.hc05
{
    public class HC05Manager
    {
        /// <summary>
        /// Addresses registered through addHC05Addr; filter drops any scan result that matches one
        /// of them.
        /// </summary>
        private List<String> _listHC05Addr = new List<string>();
        private List<HC05ScanResult> _listWaiting = new List<HC05ScanResult>();
        /// <summary>
        /// Running devices and when they started; appendBdAddr drops an entry once it is more than
        /// 600 s old.
        /// </summary>
        private Dictionary<string, DateTime> _dicRunningBdAddrTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Black-listed devices and when they were listed; filter hides a device until
        /// _inBlackListTime seconds have passed.
        /// </summary>
        private Dictionary<string, DateTime> _dicBlackBdAddrTime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Devices passed to insertJustCompletedList; filter hides them for 10 s after that call.
        /// </summary>
        private Dictionary<string, DateTime> _dicJustCompletedBdAddrTime = new Dictionary<string, DateTime>();
        private int _inBlackListTime = 300;
        /// <summary>
        /// When this list is non-empty, only addresses in it survive filter. resetList clears it,
        /// so writeHeader clears it too.
        /// </summary>
        public List<String> BD_ADDR_WhiteList = new List<string>();
        private int _rssi_low_limit = -50;

        public int RSSILowLimit
        {
            get { return _rssi_low_limit; }
            set { _rssi_low_limit = value; }
        }

        LogBinMsg _log = LogBinMsg.getLog();
        System.IO.TextWriter _writerText;
        int _no;
        public static bool IS_LOG_COM_PORT = false;
        /// <summary>
        /// Holds one report row; ToString must list the fields in the same order as the column
        /// header built in writeHeader.
        /// </summary>
        public class OTAInfo
        {
            public string COM = "";
            public string PN_NUMBER = "";
            public string BD_ADDR = "";
            public string Time = "";
            public double Duration = 0;
            public string Result = "";
            public string MCU_Version = "";
            public string DSP_Version = "";
            public string DSP2_Version = "";
            public string Cust_Version = "";
            public string DSP_PARAM_Version = "";
            public string DUT_RX_RSSI = "";
            public string BAT_VOLTAGE = "";
            public string DUT_TX_RSSI = "";
            public string Remark = "";

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                // The COM column appears only while IS_LOG_COM_PORT is set. The flag must keep the
                // value it had when writeHeader ran, or the columns shift.
                if (IS_LOG_COM_PORT)
                {
                    sb.Append(COM).Append(",");
                }
                sb.Append(PN_NUMBER).Append(",");
                sb.Append(BD_ADDR).Append(",");
                sb.Append(Time).Append(",");
                sb.Append(Duration).Append(",");
                sb.Append(Result).Append(",");
                sb.Append(MCU_Version).Append(",");
                sb.Append(DSP_Version).Append(",");
                sb.Append(DSP2_Version).Append(",");
                sb.Append(Cust_Version).Append(",");
                sb.Append(DSP_PARAM_Version).Append(",");
                sb.Append(DUT_RX_RSSI).Append(",");
                sb.Append(BAT_VOLTAGE).Append(",");
                sb.Append(DUT_TX_RSSI).Append(",");
                sb.Append(Remark);
                return sb.ToString();
            }
        }


        public HC05Manager()
        {
        }
        
        public void addHC05Addr(string bd_addr)
        {
            if (!_listHC05Addr.Contains(bd_addr))
            {
                if (bd_addr.Length > 0)
                {
                    _listHC05Addr.Add(bd_addr);
                    _log.log("addHC05Addr=" + bd_addr);
                }
            }
        }

        public int BlackListTime
        {
            get
            {
                return _inBlackListTime;
            }
            set
            {
                _inBlackListTime = value;
                _log.log("_inBlackListTime=" + _inBlackListTime);
            }
        }

        /// <summary>
        /// Returns the black-list size plus, in parentheses, up to three of the longest times
        /// listed, in seconds. For example, entries listed 1 to 5 s ago give "5 (5,4,3)", and two
        /// entries give "2 (2,1)".
        /// </summary>
        public string BlackListInfo()
        {
            StringBuilder sb = new StringBuilder();
            lock (this)
            {
                sb.Append(_dicBlackBdAddrTime.Count);
                if (_dicBlackBdAddrTime.Count > 0)
                {
                    sb.Append(" (");
                    DateTime dt = DateTime.Now;
                    List<double> ls = new List<double>();
                    foreach (var pair in _dicBlackBdAddrTime)
                    {
                        ls.Add(Math.Round(dt.Subtract(pair.Value).TotalSeconds, 2));
                    }
                    ls.Sort();
                    // Walks the sorted list from its end, so the largest elapsed time comes first.
                    // It puts commas only between printed values, never after the third or the
                    // last.
                    for (int i = ls.Count - 1, j = 0; i >= 0 && j < 3; i--,j++)
                    {
                        sb.Append(ls[i]);
                        if (i > 0 && j < 2)
                        {
                            sb.Append(",");
                        }
                    }
                    sb.Append(")");

                }
            }
            return sb.ToString();
        }
        bool _isCheckBD_ADDR_range = false;
        UInt64 _bd_addr_from;
        UInt64 _bd_addr_to;

        public void clear_BD_ADDR_range()
        {
            _isCheckBD_ADDR_range = false;
        }
        /// <summary>
        /// format 2019:03:124410
        /// </summary>
        public void setBD_ADDR_range(string bd_addr_from, string bd_addr_to)
        {
            try
            {

                // Turns the check off first, so that empty input or a parse error leaves no range
                // active. The flag is set only after both ends have parsed.
                _isCheckBD_ADDR_range = false;
                if (bd_addr_from == null || bd_addr_from.Trim().Length == 0)
                {
                    return;
                }
                if (bd_addr_to == null || bd_addr_to.Trim().Length == 0)
                {
                    return;
                }
                // Removing the colons turns an address into one hex number; for example,
                // "20:19:04:12:12:34" becomes 0x201904121234.
                _bd_addr_from = Convert.ToUInt64(bd_addr_from.Replace(":", ""), 16);
                _bd_addr_to = Convert.ToUInt64(bd_addr_to.Replace(":", ""), 16);
                _isCheckBD_ADDR_range = true;
                // Swaps the bounds when given in reverse, so the check can always test from <= x
                // <= to.
                if (_bd_addr_from > _bd_addr_to)
                {
                    var t = _bd_addr_from;
                    _bd_addr_from = _bd_addr_to;
                    _bd_addr_to = t;
                }
                _log.log("bd_addr_ragne=" + _bd_addr_from + "-" + _bd_addr_to);
            }
            catch (Exception exp)
            {
                _log.writeError(exp);
            }
        }
        /// <summary>
        /// Removes, in place, each scan result that must not be queued. The checks run in this
        /// order: own modules, whitelist, address range, black list, then the just-completed
        /// window. The loop runs backwards so RemoveAt does not skip the next item.
        /// </summary>
        private void filter(List<HC05ScanResult> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var sr = list[i];
                if (_listHC05Addr.Contains(sr.BD_ADDR))
                {
                    _log.log("near_by_hc05=" + sr.BD_ADDR);
                    list.RemoveAt(i);
                    continue;
                }
                if (BD_ADDR_WhiteList.Count > 0)
                {
                    if (!BD_ADDR_WhiteList.Contains(sr.BD_ADDR))
                    {
                        _log.log("not_in_WhiteList=" + sr.BD_ADDR);
                        list.RemoveAt(i);
                        continue;
                    }
                }
                if (_isCheckBD_ADDR_range)
                {
                    // A malformed BD_ADDR makes this conversion throw, and nothing here catches
                    // it, so it reaches the caller of appendBdAddr.
                    var intAddr = Convert.ToUInt64(sr.BD_ADDR.Replace(":", ""), 16);
                    if (intAddr < _bd_addr_from || intAddr > _bd_addr_to)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                }

                if (_dicBlackBdAddrTime.ContainsKey(sr.BD_ADDR))
                {
                    var dt = _dicBlackBdAddrTime[sr.BD_ADDR];
                    var duration = DateTime.Now.Subtract(dt);
                    // An expired black-list entry is deleted and the device stays in the list. So
                    // its first sighting after expiry can queue it again.
                    if (duration.TotalSeconds > _inBlackListTime)
                    {
                        _dicBlackBdAddrTime.Remove(sr.BD_ADDR);
                        _log.log("\tremove_backlist=" + sr.BD_ADDR);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        _log.log("\tin_black_list=" + sr.BD_ADDR + ",time=" + duration.TotalSeconds);
                        continue;
                    }
                }
                // This check uses a fixed 10 s window and ignores _inBlackListTime.
                if (_dicJustCompletedBdAddrTime.ContainsKey(sr.BD_ADDR))
                {
                    var dt = _dicJustCompletedBdAddrTime[sr.BD_ADDR];
                    var duration = DateTime.Now.Subtract(dt);
                    if (duration.TotalSeconds > 10)
                    {
                        _dicJustCompletedBdAddrTime.Remove(sr.BD_ADDR);
                        _log.log("\tremove_just_completed_list=" + sr.BD_ADDR);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        _log.log("\tin_just_completed_list=" + sr.BD_ADDR + ",time=" + duration.TotalSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// Moves every waiting device out to a new list and leaves the waiting list empty.
        /// </summary>
        public List<HC05ScanResult> getAllWaitingList()
        {
            List<HC05ScanResult> list = new List<HC05ScanResult>();
            lock (this)
            {
                foreach (var hsr in _listWaiting)
                {

                    list.Add(hsr);
                }
                _listWaiting.Clear();
            }
            return list;
        }

        
        public List<HC05ScanResult> nextBdAddr()
        {
            List<HC05ScanResult> list = new List<HC05ScanResult>();
            lock (this)
            {
                // Sorts by RSSI with the strongest first; for example, -40 comes before -60.
                // Subtracting two Int16 values as int cannot overflow.
                _listWaiting.Sort(new Comparison<HC05ScanResult>((x, y) => { return y.RSSI - x.RSSI; }));
                for (int i = 0; i < _listWaiting.Count; i++)
                {
                    var sr = _listWaiting[i];
                    _log.log("nextBdAddr_table," + i + "=" + sr.BD_ADDR + " [" + sr.RSSI + "]");
                }
                // Returns at most one device, or an empty list when nothing is waiting.
                if (_listWaiting.Count > 0)
                {
                    var hr = _listWaiting[0];
                    list.Add(hr);
                    _listWaiting.RemoveAt(0);
                    _dicRunningBdAddrTime[hr.BD_ADDR] = DateTime.Now;
                    _log.log("next_addr=" + hr.BD_ADDR);

                    // Black-lists the device as it is handed out, so scans during its run cannot
                    // queue it again. A black-list time of 0 or less turns this off.
                    if (_inBlackListTime > 0)
                    {
                        if (_dicBlackBdAddrTime.ContainsKey(hr.BD_ADDR))
                        {
                            _log.log("ERROR_ERROR=" + hr.BD_ADDR);
                        }
                        if (!_dicBlackBdAddrTime.ContainsKey(hr.BD_ADDR))
                        {
                            _dicBlackBdAddrTime[hr.BD_ADDR] = DateTime.Now;
                        }

                    }
                }
            }
            return list;
        }

        

        /// <summary>
        /// Merges filtered scan results into the waiting list. A new address is added once, using
        /// the caller's own object. An address already waiting only gets its RSSI updated. An
        /// address that is running but not waiting is ignored.
        /// </summary>
        public void appendBdAddr(List<HC05ScanResult> list)
        {
            lock (this)
            {
                filter(list);
                // When nothing survives filter, the method returns here, so stale running entries
                // are only pruned on calls that bring at least one new result.
                if (list.Count == 0)
                {
                    return;
                }

                List<string> listAllAddr = new List<string>();
                foreach (var sr in _listWaiting)
                {
                    listAllAddr.Add(sr.BD_ADDR);
                    _log.log("\twaiting=" + sr.BD_ADDR + " [" + sr.RSSI + "]");
                }
                List<string> listRemove = new List<string>();
                // Running entries older than 600 s are dropped and left out of listAllAddr, so a
                // device stuck that long can be queued again in this same call.
                foreach (var pair in _dicRunningBdAddrTime)
                {
                    if (DateTime.Now.Subtract(pair.Value).TotalSeconds > 600)
                    {
                        listRemove.Add(pair.Key);
                    }
                    else
                    {
                        listAllAddr.Add(pair.Key);
                        _log.log("\trunning=" + pair.Key);
                    }
                }
                foreach (var v in listRemove)
                {
                    if (_dicRunningBdAddrTime.ContainsKey(v))
                    {
                        _dicRunningBdAddrTime.Remove(v);
                    }
                    _log.log("\trunning_too_long=" + v);
                }
                List<string> listMark = new List<string>();
                foreach (var sr in list)
                {
                    // listMark only records addresses added in this call. A repeated address in
                    // the input is therefore added once, and later copies are skipped.
                    if (!listMark.Contains(sr.BD_ADDR))
                    {
                        if (listAllAddr.Contains(sr.BD_ADDR))
                        {
                            foreach (var sr1 in _listWaiting)
                            {
                                if (sr1.BD_ADDR.Equals(sr.BD_ADDR))
                                {
                                    if (sr1.RSSI == sr.RSSI)
                                    {

                                    }
                                    else
                                    {
                                        _log.log("\t" + sr1.BD_ADDR + " update_RSSI_from [" + sr1.RSSI + "] to [" + sr.RSSI + "]");
                                        sr1.RSSI = sr.RSSI;
                                    }
                                    break;
                                }
                            }
                        }
                        else
                        {
                            _listWaiting.Add(sr);
                            listMark.Add(sr.BD_ADDR);
                            _log.log("\tnew_to_waiting=" + sr.BD_ADDR);
                        }
                    }
                }
            }

        }

        public void resetList()
        {
            lock (this)
            {
                BD_ADDR_WhiteList.Clear();
                _listWaiting.Clear();
                _dicRunningBdAddrTime.Clear();
                _dicBlackBdAddrTime.Clear();
                _dicJustCompletedBdAddrTime.Clear();
            }
        }

        /// <summary>
        /// Starts a new report file named report\OTA_&lt;timestamp&gt;.csv and closes any earlier
        /// one. It also resets the row counter and all device lists, including the whitelist. The
        /// caller's header lines come first, then the column row.
        /// </summary>
        public void writeHeader(List<string> listHeader)
        {
            LogBinMsg.getLog().log("write_header");
            if (!Directory.Exists("report"))
            {
                Directory.CreateDirectory("report");
            }
            resetList();
            _no = 0;
            string filename = "report\\OTA_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
            if (_writerText != null)
            {
                _writerText.Close();
            }
            _writerText = new StreamWriter(filename);
            // Wraps the writer so that calls to WriteLine from several threads are serialized.
            _writerText = TextWriter.Synchronized(_writerText);
            foreach (var str in listHeader)
            {
                _writerText.WriteLine(str);
            }

            StringBuilder sb = new StringBuilder();
            // The leading NO column matches the row number that writeRecord puts before each
            // OTAInfo row.
            sb.Append("NO,");
            if (IS_LOG_COM_PORT)
            {
                sb.Append("COM,");
            }
            sb.Append("PN_NUMBER,");
            sb.Append("BD_ADDR,");
            sb.Append("Time,");
            sb.Append("Duration,");
            sb.Append("Result,");
            sb.Append("MCU_Version,");
            sb.Append("DSP_Version,");
            sb.Append("DSP2_Version,");
            sb.Append("Cust_Version,");
            sb.Append("DSP_PARAM_Version,");
            sb.Append("DUT_RX_RSSI,");
            sb.Append("BAT_VOLTAGE,");
            sb.Append("DUT_TX_RSSI,");
            sb.Append("Remark");

            _writerText.WriteLine(sb.ToString());
            _writerText.Flush();
        }

        /// <summary>
        /// Clears only the running mark; unlike removeRunning, it leaves the black list alone.
        /// </summary>
        public void removeBdAddr(string bd_addr)
        {
            lock (this)
            {
                if (_dicRunningBdAddrTime.ContainsKey(bd_addr))
                {
                    _dicRunningBdAddrTime.Remove(bd_addr);
                    _log.log("\tremoveBdAddr1=" + bd_addr);
                }
            }
        }

        public void insertJustCompletedList(HC05ScanResult sr)
        {
            lock (this)
            {
                _dicJustCompletedBdAddrTime[sr.BD_ADDR] = DateTime.Now;
                _log.log("insertJustCompletedList=" + sr.BD_ADDR);
            }
        }

        /// <summary>
        /// Puts a device back at the head of the waiting list and clears its running and black-list
        /// marks. nextBdAddr still sorts by RSSI, so the device is not guaranteed to come out next.
        /// </summary>
        public void insertWaitingFirst(HC05ScanResult sr)
        {
            lock (this)
            {
                if (_dicRunningBdAddrTime.ContainsKey(sr.BD_ADDR))
                {
                    _dicRunningBdAddrTime.Remove(sr.BD_ADDR);
                    _log.log("\tremoveBdAddr=" + sr.BD_ADDR);
                }
                _listWaiting.Insert(0, sr);
                _log.log("insertWaitingFirst=" + sr.BD_ADDR);
                if (_dicBlackBdAddrTime.ContainsKey(sr.BD_ADDR))
                {
                    _dicBlackBdAddrTime.Remove(sr.BD_ADDR);
                    _log.log("\tremoveBlackList3=" + sr.BD_ADDR);
                }
            }
        }

        /// <summary>
        /// Ends a device's run without writing a row, and clears its black-list entry so the next
        /// scan can queue it again.
        /// </summary>
        public void removeRunning(string bd_addr)
        {
            lock (this)
            {
                if (_dicRunningBdAddrTime.ContainsKey(bd_addr))
                {
                    _dicRunningBdAddrTime.Remove(bd_addr);
                    _log.log("\tremoveBdAddr2=" + bd_addr);
                }
                if (_dicBlackBdAddrTime.ContainsKey(bd_addr))
                {
                    _dicBlackBdAddrTime.Remove(bd_addr);
                    _log.log("\tremoveBlackList=" + bd_addr);
                }
            }

        }

        /// <summary>
        /// Marks a device as running without touching the waiting list.
        /// </summary>
        public void addBdAddr(string bd_addr)
        {
            lock (this)
            {
                _dicRunningBdAddrTime[bd_addr] = DateTime.Now;
            }
        }

        public void putBlackList(string bd_addr)
        {
            lock (this)
            {
                _dicBlackBdAddrTime[bd_addr] = DateTime.Now;
                _log.log("put into black list : " + bd_addr);

            }
        }

        public void removeBlackList(string bd_addr)
        {
            lock (this)
            {
                if (_dicBlackBdAddrTime.ContainsKey(bd_addr))
                {
                    _dicBlackBdAddrTime.Remove(bd_addr);
                    _log.log("remove from black list : " + bd_addr);
                }
            }
        }

        /// <summary>
        /// Needs a writer opened by writeHeader; after close or before the first header,
        /// _writerText is null. A result of "OK" or "PASS" lifts the black listing, so only failed
        /// devices stay blocked for the black-list time.
        /// </summary>
        public void writeRecord(OTAInfo otai)
        {
            _no = _no + 1;
            removeBdAddr(otai.BD_ADDR);
            if (otai.Result.Equals("OK") || otai.Result.Equals("PASS"))
            {
                removeBlackList(otai.BD_ADDR);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(_no).Append(",");
            sb.Append(otai.ToString());
            _writerText.WriteLine(sb.ToString());
            _writerText.Flush();
        }

        /// <summary>
        /// Closes and drops the writer; writeRecord cannot be used until writeHeader runs again.
        /// </summary>
        public void close()
        {
            if (_writerText != null)
            {
                _writerText.Close();
                _writerText = null;
            }
        }

        public static void testBD_ADDR_range()
        {
            var bd_addr_from = "20:19:04:12:12:34";
            var bd_addr_to = "20:19:04:12:56:78";
            // Prints the range ends as hex, here 201904121234 and 201904125678, to show how
            // colon-separated addresses compare as numbers.
            var intAddr = Convert.ToUInt64(bd_addr_from.Replace(":", ""), 16);
            Console.WriteLine(intAddr.ToString("X"));
            Console.WriteLine(Convert.ToUInt64(bd_addr_to.Replace(":", ""), 16).ToString("X"));
        }
    }
}
