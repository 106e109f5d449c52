/*
 * Splits the device's raw byte stream into frames, decodes them into ResMessage objects and wakes
 * threads waiting on ResReadInfo matches. Bytes are appended with addBuf, then readNextMsg pulls
 * every complete frame. Before decoding, it lets checkRxFrame and checkResReturn clear pending
 * transactions, pulse matched waiters, gather tracer text and count OTA replies. Fixed-format log
 * frames become text through an optional TracerDatabase, and log frames are checked for gaps in
 * their 6-bit sequence numbers. The byte buffer, sequence state and waiter list persist across
 * calls, and clearBuf resets them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WeldaRex
{
    public class ResBinParser
    {
        /// <summary>
        /// Unconsumed bytes; fetchNext removes complete frames from the front, so a partial frame
        /// waits here for more input.
        /// </summary>
        List<byte> _listBuf = new List<byte>();

        TracerDatabase _tdb;

        /// <summary>
        /// A null or empty path turns decoding off, after which every event-type-0 frame is
        /// reported with the [NOT_IN_TRACER_DATABASE] prefix. The database receives the logger set
        /// at load time, so setLog should come first.
        /// </summary>
        public void loadTracerDatabaes(String fn)
        {
            if (fn != null && fn.Length > 0)
            {
                _tdb = new TracerDatabase(fn);
                _tdb.setLog(_log);
                Console.WriteLine("loadTracerDatabaes=" + fn);
            }
            else
            {
                _tdb = null;
            }
        }

        /// <summary>
        /// Decodes a fixed-format log block of exactly 30 bytes: a 32-bit key at offset 2 and six
        /// 32-bit arguments at offsets 6, 10, 14, 18, 22 and 26, the last ending at byte 30. It
        /// returns null when there is no database, no data, a wrong length or a null from the
        /// database. Otherwise it returns a copy of rm re-tagged as event type 2 with the text.
        /// </summary>
        private ResMessage printf(ResMessage rm)
        {
            if (_tdb == null)
            {
                return null;
            }
            byte[] raw = rm.getData();
            if (raw == null)
            {
                return null;
            }
            if (raw.Length != 30)
            {
                _log.log("MCU_log_in_fixed_format length_error");
                return null;
            }

            uint h = BitConverter.ToUInt32(raw, 2);

            List<byte[]> list = new List<byte[]>();
            for (int i = 0; i < 6; i++)
            {
                int ii = 6 + i * 4;
                byte[] v = BitConverter.GetBytes(BitConverter.ToUInt32(raw, ii));
                list.Add(v);
            }
            string s = _tdb.printf(h, list.ToArray());
            if (s == null)
            {
                return null;
            }
            ResMessage rm2 = rm.copy();
            rm2.event_type = 2;
            rm2.msg = s;
            return rm2;
        }
        /// <summary>
        /// Byte 3 of a header keeps the sequence number (0 to 63) in its low six bits and the
        /// fragment flag in its top two. fflag_middle_fragments stays 0, so all four flag values
        /// are covered; for example, 0x85 is a first fragment with sequence 5.
        /// </summary>
        byte mask_sn = 0x3F;
        byte mask_fflag = 0xC0;
        byte fflag_single_frame = 0xC0;
        byte fflag_first_fragment = 0x80;
        byte fflag_last_fragment = 0x40;
        byte fflag_middle_fragments;


        LogBinMsg _log;

        /// <summary>
        /// -1 means no log frame seen since construction or clearBuf, which skips the gap check for
        /// the next one.
        /// </summary>
        int _pre_sequence_number = -1;

        public string TracerResponse
        {
            get
            {
                if (_sbTracerRes == null)
                {
                    return "";
                }
                else
                {
                    return _sbTracerRes.ToString();
                }
            }
        }

        bool _isTracerCmd = false;
        /// <summary>
        /// Setting true starts a fresh buffer and discards earlier text, while setting false drops
        /// the buffer, so TracerResponse must be read before collection is turned off.
        /// </summary>
        public bool IsTracerCmd
        {
            get
            {
                return _isTracerCmd;
            }
            set
            {
                _isTracerCmd = value;
                if (value)
                {
                    _sbTracerRes = new StringBuilder();
                }
                else
                {
                    _sbTracerRes = null;
                }
            }
        }
        StringBuilder _sbTracerRes;

        List<ResReadInfo> _listRRI = new List<ResReadInfo>();

        bool _isCountResponseOTA = false;
        /// <summary>
        /// Either assignment zeroes the counter, so each counting run starts from 0.
        /// </summary>
        public bool IsCountResponseOTA
        {
            get
            {
                return _isCountResponseOTA;
            }
            set
            {
                _isCountResponseOTA = value;
                _countResponseOTA = 0;
            }
        }


        int _countResponseOTA = 0;
        public int CountResponesOTA
        {
            get
            {
                return _countResponseOTA;
            }
        }


        public void setLog(LogBinMsg log)
        {
            _log = log;
        }

        public ResReadInfo addRRI_DSP()
        {
            return addRRI(4);
        }

        /// <summary>
        /// Like addRRI(6, transmission) except that the top bit of the transmission byte is forced
        /// before byte 11 is matched, so 0x05 matches a reply whose byte 11 is 0x85. The
        /// two-argument addRRI matches byte 11 exactly as given.
        /// </summary>
        public ResReadInfo addRRI_OTA_transmission(byte transmission)
        {
            transmission |= 0x80;
            ResReadInfo rri = new ResReadInfo();
            rri.match_seq = new int[] { 0, 1, 2, 10, 11 };
            rri.match_data = new byte[] { 0x50, 0x49, 0x01, 0x06, transmission };
            lock (this)
            {
                _listRRI.Add(rri);
            }
            return rri;
        }

        public ResReadInfo addRRI_OTA()
        {
            return addRRI(6);
        }

        public ResReadInfo addRRI_MMI()
        {
            return addRRI(7);
        }

        public ResReadInfo addRRI_TOUCH(byte cmd_id)
        {
            return addRRI(cmd_id);
        }


        public ResReadInfo addRRI(byte command_type, byte transmission)
        {
            ResReadInfo rri = new ResReadInfo();
            rri.match_seq = new int[] { 0, 1, 2, 10, 11 };
            rri.match_data = new byte[] { 0x50, 0x49, 0x01, command_type, transmission };
            lock (this)
            {
                _listRRI.Add(rri);
            }
            return rri;
        }



        /// <summary>
        /// Matches a frame with sync 0x50 0x49, event type 1 at byte 2 and the given task at byte
        /// 10; the shorthands pass 4 for DSP, 6 for OTA, 7 for MMI and the caller's id for touch.
        /// Only frames read after registration are tested, so register before sending. The
        /// 20-second expiry counts from when the ResReadInfo was created.
        /// </summary>
        public ResReadInfo addRRI(byte command_type)
        {
            ResReadInfo rri = new ResReadInfo();
            rri.match_seq = new int[] { 0, 1, 2, 10 };
            rri.match_data = new byte[] { 0x50, 0x49, 0x01, command_type };
            lock (this)
            {
                _listRRI.Add(rri);
            }
            return rri;
        }

        public void addRRI(ResReadInfo rri)
        {
            lock (this)
            {
                _listRRI.Add(rri);
            }
        }

        public void addBuf(byte[] buf)
        {
            _listBuf.AddRange(buf);
        }

        /// <summary>
        /// Pending waiters are dropped without a pulse, so threads blocked on them run until their
        /// own timeout.
        /// </summary>
        public void clearBuf()
        {
            _listBuf.Clear();
            _pre_sequence_number = -1;
            _listRRI.Clear();
        }


        public int getBufCount()
        {
            if (_log != null)
            {
                _log.log("buf_data=" + BitConverter.ToString(_listBuf.ToArray()));
            }
            return _listBuf.Count;
        }


        /// <summary>
        /// A tracer reply is an event-type-1 frame for task 2 with at least one byte after the
        /// 12-byte header.
        /// </summary>
        private bool isTracerRes(byte[] buf)
        {
            if (buf == null)
            {
                return false;
            }
            if (buf.Length <= 12)
            {
                return false;
            }
            if (buf[0] == 0x50 && buf[1] == 0x49 && buf[2] == 0x01 && buf[10] == 2)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An OTA reply is an event-type-1 frame for task 6 whose status byte 12 is 0; only these
        /// are counted.
        /// </summary>
        private bool isOTA(byte[] buf)
        {
            if (buf == null)
            {
                return false;
            }
            if (buf.Length < 13)
            {
                return false;
            }
            if (buf[0] == 0x50 && buf[1] == 0x49 && buf[2] == 0x01 && buf[10] == 6 && buf[12] == 0)
            {
                return true;
            }
            return false;
        }


        internal List<byte[]> _listFrameTrx = new List<byte[]>();

        /// <summary>
        /// Runs only while OTA counting is on. For each received frame, it takes byte 11 without
        /// its top bit and removes the most recently added pending entry whose byte 3 equals it, at
        /// most one per frame. For example, byte 11 0x85 clears an entry whose byte 3 is 0x05.
        /// </summary>
        void checkRxFrame(List<byte[]> listB)
        {
            if (!_isCountResponseOTA) return;
            lock (_listFrameTrx)
            {
                foreach (byte[] buf in listB)
                {
                    if (buf.Length>=13 && buf[0] == 0x50 && buf[1] == 0x49 && buf[2] == 0x01)
                    {
                        byte trx = (byte)(buf[11] & 0x7F);
                        for (int i = _listFrameTrx.Count - 1; i >= 0; i--)
                        {
                            if (_listFrameTrx[i][3] == trx)
                            {
                                _listFrameTrx.RemoveAt(i);
                                if(DeviceObj.HAS_LOG_MORE_FRAME)_log.log("remove_trx=0x" + trx.ToString("X").PadLeft(2, '0'));
                                break;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Tracer text is taken as ASCII from byte 12 on. Each pending ResReadInfo is tested
        /// against the whole batch: a match is pulsed while holding its own lock, as Monitor.Pulse
        /// requires, and is then removed. A waiter still unmatched after 20 seconds is removed
        /// without a pulse. Removals run after the loop because a List cannot change while it is
        /// enumerated. The return reports whether any waiter was pulsed.
        /// </summary>
        private bool checkResReturn(List<byte[]> listB)
        {
            bool hasPulse = false;


            if (_isTracerCmd)
            {
                foreach (byte[] buf in listB)
                {
                    if (isTracerRes(buf))
                    {
                        string v = Encoding.ASCII.GetString(buf, 12, buf.Length - 12);
                        _sbTracerRes.Append(v);
                    }
                }
            }

            bool isCountOTA = _isCountResponseOTA;

            // check all RRI
            if (_listRRI.Count > 0)
            {
                lock (this)
                {
                    List<ResReadInfo> list = new List<ResReadInfo>();
                    foreach (ResReadInfo rri in _listRRI)
                    {
                        if (rri.isOK(listB))
                        {
                            lock (rri)
                            {
                                System.Threading.Monitor.Pulse(rri);
                                list.Add(rri);
                            }
                            hasPulse = true;
                        }
                        else
                        {
                            // time out 20s
                            TimeSpan ts = DateTime.Now.Subtract(rri.start);
                            if (ts.TotalMilliseconds >= 20000)
                            {
                                list.Add(rri);
                            }

                        }
                    }
                    foreach (ResReadInfo rri in list)
                    {
                        _listRRI.Remove(rri);
                    }
                }
            }

            if (isCountOTA)
            {
                foreach (byte[] buf in listB)
                {
                    if (isOTA(buf))
                    {
                        _countResponseOTA++;
                    }
                }
            }

            return hasPulse;
        }


        /// <summary>
        /// hasPulse is written only when at least one frame was read; with no complete frame, the
        /// list comes back empty and the caller's value is untouched.
        /// </summary>
        public List<ResMessage> readNextMsg(ref bool hasPulse)
        {
            List<ResMessage> list = new List<ResMessage>();
            List<byte[]> listB = readNext();
            if (listB.Count == 0)
            {
                return list;
            }

            checkRxFrame(listB);
            hasPulse = checkResReturn(listB);

            foreach (byte[] buf in listB)
            {
                ResMessage rm = new ResMessage();
                // Frames under 12 bytes get only a hex dump and event type, skipping header
                // decoding and the sequence check.
                if (buf.Length < 12)
                {
                    rm.msg = BitConverter.ToString(buf);
                    rm.raw_data = buf;
                    rm.event_type = buf[2];
                    list.Add(rm);
                    continue;
                }
                // Header bytes 0 to 11 are: byte 2 event type, byte 3 sequence and flags, byte 10
                // task, byte 11 task level; the payload is everything after.
                byte[] buf_h = new byte[12];
                byte[] buf_p = new byte[buf.Length - 12];
                Array.Copy(buf, 0, buf_h, 0, 12);
                Array.Copy(buf, 12, buf_p, 0, buf_p.Length);
                rm.raw_data = buf;
                rm.header = BitConverter.ToString(buf_h);

                rm.event_type = buf_h[2];
                rm.task = buf_h[10];
                rm.task_level = buf_h[11];

                byte sfg = buf_h[3];

                rm.sequence_number = (byte)(sfg & mask_sn);

                byte ff = (byte)(sfg & mask_fflag);
                if (ff == fflag_single_frame)
                {
                    rm.ffalg = FrameFlag.single_frame;
                }
                else if (ff == fflag_first_fragment)
                {
                    rm.ffalg = FrameFlag.first_fragment;
                }
                else if (ff == fflag_last_fragment)
                {
                    rm.ffalg = FrameFlag.last_fragment;
                }
                else if (ff == fflag_middle_fragments)
                {
                    rm.ffalg = FrameFlag.middle_fragments;
                }

                if (rm.event_type == 7)
                {
                    rm.state = enum_struct.MMI_CALLBACK_STATE.toMMIState(rm.raw_data);
                    if (rm.state == MMI_P2P_STATE.PROFILE_UPDATE)
                    {
                        rm.state_profile = enum_struct.MMI_CALLBACK_STATE.getProfileState(rm.raw_data);
                    }
                    else if (rm.state == MMI_P2P_STATE.TR_ALL_STATE)
                    {
                        rm.state_all_279 = enum_struct.MMI_CALLBACK_STATE.toMMIState_279_all(rm.raw_data);
                    }
                }

                if (rm.event_type == 2)
                {
                    rm.msg = Encoding.ASCII.GetString(buf_p).Trim();
                }
                else if (rm.event_type == 0)
                {
                    // A fixed-format log is reported as event type 2 whether or not it decodes. On
                    // success, header byte 2 is also rewritten so the header text agrees.
                    rm.msg_fixed_log = BitConverter.ToString(buf_p);
                    ResMessage rm_ = printf(rm);
                    if (rm_ != null)
                    {
                        rm.event_type = 2;
                        rm.msg = rm_.msg;
                        buf_h[2] = 2;
                        rm.header = BitConverter.ToString(buf_h);
                    }
                    else
                    {
                        rm.event_type = 2;
                        rm.msg = "[NOT_IN_TRACER_DATABASE]" + rm.msg_fixed_log;
                    }

                }
                else
                {
                    rm.msg = BitConverter.ToString(buf_p);
                    if (rm.event_type == 7)
                    {
                        rm.msg += " MMI_STATE[" + enum_struct.MMI_CALLBACK_STATE.getStateText(rm) + "]";
                    }
                }


                // Sequence numbers wrap from 63 to 0, so 62 then 63, or 63 then 0, is in order,
                // while 5 then 7 is a loss. A loss adds a miss_data message with this frame's
                // header just before the frame itself.
                if (rm.event_type == 0 || rm.event_type == 2)
                {
                    bool lost = false;
                    if (_pre_sequence_number != -1)
                    {
                        if (rm.sequence_number == 0)
                        {
                            lost = !(_pre_sequence_number == 63);
                        }
                        else
                        {
                            lost = (rm.sequence_number - _pre_sequence_number != 1);
                        }
                    }
                    _pre_sequence_number = rm.sequence_number;
                    if (lost)
                    {
                        ResMessage rm2 = new ResMessage();
                        rm2.event_type = 2;
                        rm2.msg = "miss_data";
                        rm2.header = rm.header;
                        list.Add(rm2);
                    }
                }


                list.Add(rm);
            }
            return list;

        }
        /// <summary>
        /// Stops at the first null from fetchNext, possibly leaving bytes that the next call
        /// resumes from. With HAS_LOG_MORE_FRAME set, a frame that Utils.isSame finds equal to the
        /// previous one is logged as a repeat.
        /// </summary>
        public List<byte[]> readNext()
        {
            List<byte[]> list = new List<byte[]>();
            while (_listBuf.Count > 0)
            {
                byte[] buf = fetchNext();
                if (buf == null)
                {
                    break;
                }
                list.Add(buf);
                if (DeviceObj.HAS_LOG_MORE_FRAME)
                {
                    if (_pre_buf != null && Utils.isSame(buf, _pre_buf))
                    {
                        _log.log("response_repeat=" + BitConverter.ToString(buf));
                    }
                    _pre_buf = buf;
                }
            }
            return list;

        }
        byte[] _pre_buf;

        /// <summary>
        /// A frame is 0x50 0x49 followed by a 16-bit length at bytes 8 to 9, read in host byte
        /// order, that counts the bytes after byte 9. For example, a length of 4 means a 14-byte
        /// frame.
        /// </summary>
        private byte[] fetchNext()
        {
            if (_listBuf.Count < 10)
            {
                return null;
            }

            // Out of sync: everything before the first 0x50 0x49 pair is dropped and logged as
            // ERROR1. If no pair exists, all bytes go except a final 0x50, whose 0x49 may still
            // arrive.
            if (_listBuf[0] != 0x50 || _listBuf[1] != 0x49)
            {
                int ci = _listBuf.Count;
                for (int i = 0; i < _listBuf.Count - 1; i++)
                {
                    if (_listBuf[i] == 0x50 && _listBuf[i + 1] == 0x49)
                    {
                        ci = i;
                        break;
                    }
                }

                if (ci == _listBuf.Count && _listBuf[_listBuf.Count - 1] == 0x50)
                {
                    ci = _listBuf.Count - 1;
                }
                _log.log("[ERROR1]" + BitConverter.ToString(_listBuf.GetRange(0, ci).ToArray()));
                _listBuf.RemoveRange(0, ci);
            }


            if (_listBuf.Count < 10)
            {
                return null;
            }
            UInt16 len = BitConverter.ToUInt16(_listBuf.GetRange(8, 2).ToArray(), 0);


            // A length over 1024 is treated as a false header: its 10 bytes are dropped and
            // scanning resumes on the next call.
            if (len > 1024)
            {
                _log.log("[ERROR2]" + BitConverter.ToString(_listBuf.GetRange(0, 10).ToArray()));
                _listBuf.RemoveRange(0, 10);
                return null;
            }



            len += 10;
            if (_listBuf.Count >= len)
            {
                byte[] up = _listBuf.GetRange(0, len).ToArray();

                _listBuf.RemoveRange(0, len);
                return up;
            }
            return null;
        }

    }
}
