/*
 * Turns a raw HCI byte stream into Bluetooth LE events. processing appends incoming bytes to
 * _listBuf and uses getNext to cut off one complete ACL (0x02) or event (0x04) packet at a time,
 * and processRX dispatches each packet by type. ACL fragments are reassembled per connection
 * handle in _dicACL, and each complete ATT PDU is decoded; notifications on _handleNotify are
 * forwarded through onDataNotification. Event packets update _listConnectionHandle and fill the
 * shared slots _cr, _res, _cp and _are, then call Monitor.Pulse on that slot, which wakes a thread
 * blocked in Monitor.Wait on the same object. A waiter must arm its slot (expected address, opcode
 * or handle) before the reply is parsed, or the match is missed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WeldaRex.ble267
{

    /// <summary>
    /// Each instance keeps its own receive buffer, handle lists, partial PDUs and result slots, so
    /// one instance corresponds to one byte stream.
    /// </summary>
    public class HciBleParser
    {
        #region field

        /// <summary>
        /// Static, so one switch turns verbose per-packet logging on or off for every instance.
        /// </summary>
        public static bool IS_DEBUG = false;
        /// <summary>
        /// Called on a separate thread for each disconnection whose reason is not 0x16.
        /// </summary>
        private IDisconnectedListener _disconnectedListener = null;

        #endregion
        /// <summary>
        /// Replaces any earlier listener; passing null stops disconnect callbacks.
        /// </summary>
        public void setDisconnectedListener(IDisconnectedListener l)
        {
            _disconnectedListener = l;
        }

        #region variable
        /// <summary>
        /// Gates the "[RX]" line that processRX writes for every extracted packet.
        /// </summary>
        internal bool _isLogTxRx = true;
        LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Only whole packets are removed from the front, so a packet split across reads stays here
        /// until its remaining bytes arrive.
        /// </summary>
        List<byte> _listBuf = new List<byte>();//RX数据缓存

        /// <summary>
        /// Only ATT notifications for this attribute handle are passed to onDataNotification;
        /// notifications for other handles are dropped after optional debug logging.
        /// </summary>
        internal ushort _handleNotify = 6;

        #region flag
        /// <summary>
        /// Slot for a pending connect: bd_addr is the expected peer address, and an LE Connection
        /// Complete with status 0 and that address stores the handle, sets IS_OK and pulses the
        /// object.
        /// </summary>
        public class ConnectionResult
        {
            public bool IS_OK = false;
            public byte[] connection_handle;
            public byte[] bd_addr = new byte[] { };

            public void clear()
            {
                IS_OK = false;
                // clear sets bd_addr to null, not to the empty array it starts with, so the
                // address must be assigned again before the next connect is matched.
                bd_addr = null;
                connection_handle = null;
            }
        }

        /// <summary>
        /// Slot for a pending HCI command: OP_Code holds the expected two-byte opcode, and
        /// nulseOpCode fills Status, buf and return_param when a matching Command Complete or
        /// Command Status arrives.
        /// </summary>
        public class ResponseOpCode
        {
            public bool IS_OK = false;
            public byte Status = 0x00;
            public byte[] OP_Code;
            public byte[] buf;
            public byte[] return_param;

            /// <summary>
            /// return_param is not reset here, so it keeps its last value until the next matching
            /// event overwrites it.
            /// </summary>
            public void clear()
            {
                IS_OK = false;
                Status = 0x00;
                OP_Code = null;
                buf = null;
            }
        }

        /// <summary>
        /// Slot for waiting on a sent ACL packet: a Number Of Completed Packets entry for
        /// connection_handle sets IS_OK, and a disconnection of that handle clears IS_OK and sets
        /// DisConnectionMsg.
        /// </summary>
        public class CompletedPackets
        {
            public bool IS_OK = false;
            public byte[] connection_handle;
            public string DisConnectionMsg = null;

            public void clear()
            {
                IS_OK = false;
                connection_handle = null;
                DisConnectionMsg = null;
            }
        }
        /// <summary>
        /// Slot for waiting on an ATT response: it is woken when a PDU with
        /// Reponse_Attribute_Opcode arrives on connection_handle, or with IS_OK false when that
        /// handle disconnects.
        /// </summary>
        public class AttReponseEvent
        {
            public bool IS_OK = false;
            public byte[] connection_handle;
            public byte Reponse_Attribute_Opcode = 0x00;
            public string DisConnectionMsg = null;

            public void clear()
            {
                IS_OK = false;
                connection_handle = null;
                Reponse_Attribute_Opcode = 0x00;
                DisConnectionMsg = null;
            }

            /// <summary>
            /// Resets the result fields while arming, so the outcome of an earlier exchange is not
            /// read as the result of this one.
            /// </summary>
            public void set(byte[] cn, byte opcode)
            {
                IS_OK = false;
                DisConnectionMsg = null;
                connection_handle = cn;
                Reponse_Attribute_Opcode = opcode;
            }

        }
        /// <summary>
        /// One entry of a Find Information Response in the 16-bit UUID format; the parser here
        /// fills only handle, UUID and description.
        /// </summary>
        public class HandleUUID
        {
            public ushort handle;
            public ushort UUID;
            public string description = null;
            public byte[] UUID_128b;

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                // Handle and UUID print in hex without padding, and description is empty for UUIDs
                // outside the three that are named.
                sb.Append("handle=" + handle.ToString("X") + ",UUID=" + UUID.ToString("X") + "," + description);
                return sb.ToString();
            }
        }

        #endregion
        /// <summary>
        /// These four objects are both the result slots and the monitors that waiters block on, so
        /// a waiter must lock the same instance it reads.
        /// </summary>
        internal ConnectionResult _cr = new ConnectionResult();
        internal ResponseOpCode _res = new ResponseOpCode();
        internal CompletedPackets _cp = new CompletedPackets();
        internal AttReponseEvent _are = new AttReponseEvent();

        /// <summary>
        /// Null by default, so discovered handles are only collected after a caller assigns a list.
        /// </summary>
        public List<HandleUUID> _listHandleUUID = null;
        /// <summary>
        /// Receives the first handle of a Read By Type Response, but only when a caller has set it.
        /// </summary>
        public HandleUUID _AttributeHandle = null;

        /// <summary>
        /// getNext discards the whole buffer on an ACL packet whose handle is not listed, so a
        /// handle has to be added here by a successful connection complete before its data is
        /// accepted.
        /// </summary>
        public List<ushort> _listConnectionHandle = new List<ushort>();
        /// <summary>
        /// Appended on every disconnection and never trimmed by this class.
        /// </summary>
        public List<ushort> _listDisConnectionHandle = new List<ushort>();

        /// <summary>
        /// Starts at 23, the default ATT MTU, and is replaced by the value in an Exchange MTU
        /// Response.
        /// </summary>
        public ushort _MTU_Size = 23;

        /// <summary>
        /// Holds at most one unfinished L2CAP PDU per connection handle.
        /// </summary>
        Dictionary<ushort, ACL_Data> _dicACL = new Dictionary<ushort, ACL_Data>();
        #endregion


        #region parser

        /// <summary>
        /// Drops any partial packet bytes waiting for the rest of the packet.
        /// </summary>
        public void clearBuf()
        {
            _listBuf.Clear();
        }

        /// <summary>
        /// Writes the whole pending buffer to the log on each call before returning its length.
        /// </summary>
        public int getBufCount()
        {
            if (_log != null) _log.log("buf_data=" + BitConverter.ToString(_listBuf.ToArray()));
            return _listBuf.Count;
        }

        /// <summary>
        /// Extracts and handles as many complete packets as the buffer holds. For example,
        /// appending 04 0F 04 00 01 05 04 yields one 7-byte Command Status packet and leaves the
        /// buffer empty; if only the first five bytes have arrived, they stay buffered.
        /// </summary>
        public void processing(byte[] buf)
        {
            _listBuf.AddRange(buf);
            while (true)
            {
                // Checked first because getNext reads _listBuf[0] without checking for an empty
                // list.
                if (_listBuf.Count == 0)
                {
                    break;
                }
                // Null means either wait for more bytes or the buffer was just discarded; in both
                // cases the loop stops.
                List<List<byte>> listR = getNext();
                if (listR == null)
                {
                    break;
                }
                if (listR.Count == 0)
                {
                    break;
                }
                processRX(listR);
            }
        }


        /// <summary>
        /// Returns a list holding exactly one packet, or null when the packet is incomplete or the
        /// buffer was thrown away after an unexpected byte or handle.
        /// </summary>
        public List<List<byte>> getNext()
        {
            List<List<byte>> listR = new List<List<byte>>();
            int offset_clear = 0;
            // ACL header layout: indicator, two bytes of handle and flags, then a two-byte data
            // length. For example, 02 40 20 07 00 gives A=0x2040, handle 0x040 and length 7, so
            // the packet is complete only once 12 bytes are buffered.
            if (_listBuf[0] == 0x02)
            {
                if (_listBuf.Count < 5)
                {
                    return null;
                }
                _listBuf[0].ToString("X");
                // BitConverter follows host byte order, which matches the little-endian HCI fields
                // on a little-endian host.
                UInt16 A = BitConverter.ToUInt16(_listBuf.GetRange(1, 2).ToArray(), 0);
                UInt16 DataTotalLength = BitConverter.ToUInt16(_listBuf.GetRange(3, 2).ToArray(), 0);
                if (_listBuf.Count < 5 + DataTotalLength)
                {
                    return null;
                }


                UInt16 connection_handle = (UInt16)(A & 0x0FFF);

                // An unknown handle discards not just this packet but every byte behind it in the
                // buffer.
                if (!_listConnectionHandle.Contains(connection_handle))
                {
                    _log.log("[ERROR3]" + BitConverter.ToString(_listBuf.ToArray()));
                    _listBuf.Clear();
                    return null;
                }


                // GetRange returns a shallow copy, so the RemoveRange below does not alter the
                // packet that is handed on.
                List<byte> buf = _listBuf.GetRange(0, 5 + DataTotalLength);
                listR.Add(buf);

                offset_clear = 5 + DataTotalLength;

            }
            else if (_listBuf[0] == 0x04)
            {
                // The event header is three bytes, so at least one parameter byte is required
                // before lengths are trusted.
                if (_listBuf.Count < 4)
                {
                    return null;
                }
                _listBuf[0].ToString("X2");
                // This is the byte that processHCI_Event_packet reads as event_code; a zero in it
                // or in the length discards the whole buffer.
                byte DataLength = _listBuf[1];
                byte Event_Parameters_Total_Length = _listBuf[2];
                if ((Event_Parameters_Total_Length == 0) || (DataLength == 0))
                {
                    _log.log("[ERROR2]" + BitConverter.ToString(_listBuf.ToArray()));
                    _listBuf.Clear();
                    return null;

                }
                // The length counts only the parameters, so the packet spans 3 + length bytes; for
                // example, length 4 needs 7 bytes.
                if (_listBuf.Count < 3 + Event_Parameters_Total_Length)
                {
                    return null;
                }
                List<byte> buf = _listBuf.GetRange(0, 3 + Event_Parameters_Total_Length);
                listR.Add(buf);
                offset_clear = 3 + Event_Parameters_Total_Length;
            }
            else
            {
                // Any other leading byte clears everything, because nothing here searches forward
                // for the next packet indicator.
                _log.log("[ERROR1]" + BitConverter.ToString(_listBuf.ToArray()));
                _listBuf.Clear();
                return null;
            }

            if (offset_clear > 0)
                _listBuf.RemoveRange(0, offset_clear);
            return listR;
        }


        /// <summary>
        /// Exceptions from ACL decoding are caught and logged so the processing loop continues,
        /// while exceptions from event decoding reach the caller of processing.
        /// </summary>
        private void processRX(List<List<byte>> listR)
        {
            foreach (List<byte> buf in listR)
            {
                if (_isLogTxRx) _log.log("[RX]" + BitConverter.ToString(buf.ToArray()));


                byte packet_type = buf[0];
                switch (packet_type)
                {
                    case 0x04:
                        processHCI_Event_packet(buf);
                        break;
                    case 0x02:
                        try
                        {
                            processACL_Data_packet(buf);
                        }
                        catch (Exception ex)
                        {
                            _log.log("[processACL_Data_packet_fail]");
                            _log.writeError(ex);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// PDU_length is the L2CAP payload length taken from the first fragment; listBuf collects
        /// the payload bytes after the channel ID across fragments.
        /// </summary>
        public class ACL_Data
        {
            public byte[] connection_handle;
            public UInt16 PDU_length;
            public UInt16 channel_ID;
            public List<byte> listBuf = new List<byte>();
        }

        /// <summary>
        /// connection carries the handle as two bytes from BitConverter.GetBytes; data is the
        /// notified attribute value.
        /// </summary>
        public delegate void DataNotification(byte[] connection, byte[] data);
        public event DataNotification onDataNotification;

        /// <summary>
        /// Reads the ACL header, then either starts a new L2CAP PDU or appends a continuation
        /// fragment, and passes each PDU on once all of its bytes are present.
        /// </summary>
        private void processACL_Data_packet(List<byte> listBuf)
        {
            MemoryStream ms = new MemoryStream(listBuf.ToArray());
            BinaryReader br = new BinaryReader(ms);
            byte packet_type = br.ReadByte();
            // The handle sits in the low 12 bits, the packet boundary flag in bits 12–13 and the
            // broadcast flag in bits 14–15.
            UInt16 A = br.ReadUInt16();

            UInt16 PDU_length = br.ReadUInt16();

            UInt16 connection_handle = (UInt16)(A & 0x0FFF);
            byte[] brConnection_handle = BitConverter.GetBytes(connection_handle);

            if (IS_DEBUG) _log.log("\tconnection_handle=" + BitConverter.ToString(brConnection_handle));
            UInt16 PB = (UInt16)(A & 0x3000);

            UInt16 BC = (UInt16)(A & 0xC000);
            // This overwrites BC with the packet boundary flag, so the branch below tests bits
            // 12–13: A=0x1040 gives 1 (a continuation fragment) and A=0x2040 gives 2 (a first
            // fragment).
            BC = (UInt16)(PB >> 12);
            if (IS_DEBUG) _log.log("\tBroadcast_Flag=" + BC.ToString());

            UInt16 key = connection_handle;
            if (!_listConnectionHandle.Contains(key))
            {
                _listConnectionHandle.Add(key);
            }

            // A continuation fragment has no L2CAP header, so all PDU_length bytes of the ACL
            // payload are appended.
            if (BC == 1)
            {
                if (IS_DEBUG) _log.log("\t_dicACL=" + _dicACL.Count);
                //PB的参数指示 把两包数据合成一包完整数据
                if (_dicACL.ContainsKey(key))
                {
                    ACL_Data acld = _dicACL[key];
                    acld.listBuf.AddRange(br.ReadBytes(PDU_length));
                    if (IS_DEBUG) _log.log("\tacld.PDU_length=" + acld.PDU_length + ",acld.listBuf.Count=" + acld.listBuf.Count);
                    // The PDU is dispatched and forgotten only when the collected count equals the
                    // L2CAP length exactly.
                    if (acld.PDU_length == acld.listBuf.Count)
                    {
                        processACL_Data_packet_opcode(acld);
                        _dicACL.Remove(key);
                    }
                    if (IS_DEBUG) _log.log("\t_dicACL=" + _dicACL.Count);

                }
                else
                {
                    // A continuation with no stored first fragment is logged and its bytes are
                    // dropped.
                    _log.log("ERROR ERROR ERROR ERROR ERROR ERROR ERROR ERROR ERROR ERROR");
                }
            }
            else
            {
                // A first fragment begins with the 4-byte L2CAP header. For example, an ACL length
                // of 27 with an L2CAP length of 30 stores 23 bytes here and waits for 7 more.
                ACL_Data acld = new ACL_Data();
                acld.connection_handle = brConnection_handle;
                acld.PDU_length = br.ReadUInt16();
                acld.channel_ID = br.ReadUInt16();
                acld.listBuf.AddRange(br.ReadBytes(PDU_length - 4));
                if (acld.PDU_length == acld.listBuf.Count)
                {
                    processACL_Data_packet_opcode(acld);
                }
                else
                {

                    // Replaces any unfinished PDU already stored for this handle.
                    _dicACL[key] = acld;
                }
            }

        }

        /// <summary>
        /// Decodes one complete ATT PDU by its first byte, then wakes an armed _are waiter when the
        /// handle and opcode match; this happens for unknown opcodes too.
        /// </summary>
        void processACL_Data_packet_opcode(ACL_Data acld)
        {
            MemoryStream ms = new MemoryStream(acld.listBuf.ToArray());
            BinaryReader br = new BinaryReader(ms);
            byte attribute_opcode = br.ReadByte();
            if (IS_DEBUG) _log.log("\tattribute_opcode=" + attribute_opcode.ToString("X") + ",PDU_length=" + acld.PDU_length);
            switch (attribute_opcode)
            {
                // A Find Information Response; format 1 means pairs of a 2-byte handle and a
                // 16-bit UUID.
                case 0x05:
                    try
                    {
                        byte format_opcode = br.ReadByte();
                        if (format_opcode == 0x01)
                        {
                            // PDU_length includes the opcode and format bytes, so the division
                            // still gives the pair count: 2 + 4×3 = 14 bytes, and 14/4 = 3.
                            int num = acld.PDU_length / 4;
                            for (int i = 0; i < num; i++)
                            {
                                HandleUUID huuid = new HandleUUID();
                                huuid.handle = br.ReadUInt16();
                                huuid.UUID = br.ReadUInt16();
                                if (huuid.UUID == 0x2800) huuid.description = "Primary Service";
                                else if (huuid.UUID == 0x2803) huuid.description = "Characteristic Declaration";
                                else if (huuid.UUID == 0x2902) huuid.description = "Client Characteristic Configuration";
                                if (_listHandleUUID != null) _listHandleUUID.Add(huuid);
                                _log.log("\t\thandle=" + huuid.handle + ",UUID=" + BitConverter.ToString(BitConverter.GetBytes(huuid.UUID)));
                            }
                        }
                        else if (format_opcode == 0x02)
                        {
                            _log.log("\tATTR_OPCODE_Find_Information_Response, format=" + format_opcode + ",data=" + BitConverter.ToString(acld.listBuf.ToArray()));
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.writeError(ex);
                    }
                    break;
                // A Handle Value Notification: the opcode and handle take 3 bytes, so a PDU_length
                // of 8 leaves a 5-byte value.
                case 0x1B:
                    UInt16 attribute_handle = br.ReadUInt16();
                    int att_value = acld.PDU_length - 3;
                    byte[] att_value_b = br.ReadBytes(att_value);
                    if (IS_DEBUG) _log.log("\tvalue_notification, connection_handle=" + BitConverter.ToString(acld.connection_handle) + ",data=" + BitConverter.ToString(att_value_b));
                    // Forwarded only for the configured handle and only when a subscriber exists;
                    // the call runs on the parsing thread.
                    if ((_handleNotify == attribute_handle) && (onDataNotification != null))
                    {
                        onDataNotification(acld.connection_handle, att_value_b);
                    }
                    break;
                // An Exchange MTU Response: the peer's MTU replaces _MTU_Size directly.
                case 0x03:
                    _MTU_Size = br.ReadUInt16();
                    _log.log("\tATTR_OPCODE_Exchange_MTU_Response,MTU_Size=" + _MTU_Size.ToString("X"));
                    break;
                // An Error Response is only logged, and because the wake-up check below compares
                // its own opcode 0x01, a waiter armed for another response opcode is not woken by
                // it.
                case 0x01:

                    byte Request_Opcode_In_Error = br.ReadByte();
                    byte[] Attribute_Handle_In_Error = br.ReadBytes(2);
                    byte Error_Code = br.ReadByte();
                    _log.log("\tError Response, Request_Opcode_In_Error=0x" + Request_Opcode_In_Error.ToString("X") + ",Error_Code=" + Error_Code + ",Attribute_Handle_In_Error=" + BitConverter.ToString(Attribute_Handle_In_Error));

                    break;
                // A Read By Type Response: the length byte is skipped and only the first returned
                // handle is kept.
                case 0x09:
                    br.ReadByte();
                    UInt16 Attribute_Handle = br.ReadUInt16();
                    if (_AttributeHandle != null) _AttributeHandle.handle = Attribute_Handle;
                    _log.log("\tATTR_OPCODE_Read_By_Type_Response,Attribute_Handle=" + Attribute_Handle.ToString("X"));
                    break;
                default:
                    _log.log("UNKNOW_ATTR_OPCODE=" + attribute_opcode.ToString("X") + ",data=" + BitConverter.ToString(acld.listBuf.ToArray()));
                    break;
            }


            if (Utils.isSame(_are.connection_handle, acld.connection_handle))
            {
                if (_are.Reponse_Attribute_Opcode == attribute_opcode)
                {
                    // IS_OK is set before Pulse so the woken waiter sees the result.
                    _are.IS_OK = true;
                    lock (_are)
                    {
                        System.Threading.Monitor.Pulse(_are);
                    }
                }
            }
        }



        #region hci event

        /// <summary>
        /// The LE Enhanced Connection Complete subevent (0x0A), read field by field in wire order;
        /// multi-byte fields are kept as raw little-endian byte arrays.
        /// </summary>
        public class ConnectionComplete_enhance
        {
            public byte Status;
            public byte[] Connection_Handle;
            public byte Role;
            public byte Peer_Address_Type;
            public byte[] BD_ADDR;
            public byte[] Local_Resolvable_Private_Address;
            public byte[] Peer_Resolvable_Private_Address;
            public byte[] Conn_Interval;
            public byte[] Conn_Latency;
            public byte[] Supervision_Timeout;
            public byte Master_Clock_Accuracy;

            public static ConnectionComplete_enhance read(BinaryReader br)
            {
                return new ConnectionComplete_enhance()
                {
                    Status = br.ReadByte(),
                    Connection_Handle = br.ReadBytes(2),
                    Role = br.ReadByte(),
                    Peer_Address_Type = br.ReadByte(),
                    BD_ADDR = br.ReadBytes(6),
                    Local_Resolvable_Private_Address = br.ReadBytes(6),
                    Peer_Resolvable_Private_Address = br.ReadBytes(6),
                    Conn_Interval = br.ReadBytes(2),
                    Conn_Latency = br.ReadBytes(2),
                    Supervision_Timeout = br.ReadBytes(2),
                    Master_Clock_Accuracy = br.ReadByte(),
                };
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Connection_Handle=" + BitConverter.ToString(Connection_Handle));
                sb.Append(",BD_ADDR=" + BitConverter.ToString(BD_ADDR));
                sb.Append(",Status=" + Status);
                return sb.ToString();
            }
        }

        /// <summary>
        /// The LE Connection Complete subevent (0x01), in the same layout minus the two resolvable
        /// private addresses.
        /// </summary>
        public class ConnectionComplete
        {
            public byte Status;
            public byte[] Connection_Handle;
            public byte Role;
            public byte Peer_Address_Type;
            public byte[] Peer_Address;
            public byte[] Conn_Interval;
            public byte[] Conn_Latency;
            public byte[] Supervision_Timeout;
            public byte Master_Clock_Accuracy;

            public static ConnectionComplete read(BinaryReader br)
            {
                return new ConnectionComplete()
                {
                    Status = br.ReadByte(),
                    Connection_Handle = br.ReadBytes(2),
                    Role = br.ReadByte(),
                    Peer_Address_Type = br.ReadByte(),
                    Peer_Address = br.ReadBytes(6),
                    Conn_Interval = br.ReadBytes(2),
                    Conn_Latency = br.ReadBytes(2),
                    Supervision_Timeout = br.ReadBytes(2),
                    Master_Clock_Accuracy = br.ReadByte(),
                };
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Connection_Handle=" + BitConverter.ToString(Connection_Handle));
                sb.Append(",Peer_Address=" + BitConverter.ToString(Peer_Address));
                sb.Append(",Status=" + Status);
                return sb.ToString();
            }
        }

        #region LE Advertising Report
        public class AdvertisingReport
        {
            public byte Event_Type;
            public byte Address_Type;
            public byte[] Address;
            public byte Length;
            public byte[] Data;
            public sbyte RSSI;
            public sbyte max_rssi;// 收到最大的信号
            public string name = "";

            /// <summary>
            /// Reads Num_Report reports one after another, each with its fields in sequence; Data
            /// takes exactly Length bytes.
            /// </summary>
            public static List<AdvertisingReport> read(BinaryReader br)
            {
                List<AdvertisingReport> listA = new List<AdvertisingReport>();
                byte Num_Report = br.ReadByte();
                for (int i = 0; i < Num_Report; i++)
                {
                    AdvertisingReport A = new AdvertisingReport();
                    A.Event_Type = br.ReadByte();
                    A.Address_Type = br.ReadByte();
                    A.Address = br.ReadBytes(6);
                    A.Length = br.ReadByte();
                    A.Data = br.ReadBytes(A.Length);

                    A.RSSI = br.ReadSByte();
                    // The RSSI is stored with its sign flipped: a raw 0xC4 (-60) becomes 60, while
                    // a raw 0x80 (-128) stays -128 because 128 does not fit in sbyte.
                    A.RSSI = (sbyte)(-A.RSSI);
                    // Starts equal to this report's RSSI; nothing in this class raises it later.
                    A.max_rssi = A.RSSI;
                    listA.Add(A);
                }
                return listA;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[").Append(Event_Type).Append("]");
                sb.Append("[").Append(Address_Type).Append("]");
                sb.Append("[").Append(BitConverter.ToString(Address)).Append("]");
                sb.Append("[").Append(name).Append("]");
                sb.Append("[").Append(RSSI).Append("]");
                return sb.ToString();
            }
        }
        #endregion

        public delegate void ScanResponseEventHandler(Object sender, AdvertisingReport e);
        /// <summary>
        /// Raised once per advertising report on the parsing thread, in the order the reports
        /// appear in the event.
        /// </summary>
        public event ScanResponseEventHandler BLEEventGAPScanResponse;
        /// <summary>
        /// Dispatches one event packet by its code and updates handle lists and result slots; after
        /// the lines that use them, the indicator and length bytes go unused.
        /// </summary>
        private void processHCI_Event_packet(List<byte> listBuf)
        {
            string msg;

            MemoryStream ms = new MemoryStream(listBuf.ToArray());
            BinaryReader br = new BinaryReader(ms);
            byte packet_type = br.ReadByte();
            byte event_code = br.ReadByte();
            byte parameter_total_length = br.ReadByte();
            if (event_code == HCI_EVENT.HCI_EVENT_CMD_COMPLETE)
            {
                byte Num_HCI_Command_Packets = br.ReadByte();
                byte[] Command_Opcode = br.ReadBytes(2);
                // The parameters minus the count and opcode bytes form the return parameters: a
                // parameter length of 4 leaves 1 byte.
                byte[] return_param = br.ReadBytes(parameter_total_length - 3);
                if (IS_DEBUG) _log.log("\tHCI_Event, Command_Opcode=" + BitConverter.ToString(Command_Opcode));

                // Command Complete always reports status 0 here; any command-specific status is
                // left inside return_param.
                byte status = 0x00;
                nulseOpCode(Command_Opcode, status, listBuf.ToArray(), return_param);
            }
            else if (event_code == HCI_EVENT.HCI_EVENT_DISCONNECTION_COMPLETE)
            {
                // The handle is read little-endian and removed from the accepted list, so later
                // ACL bytes for it cause getNext to discard the buffer.
                byte Status = br.ReadByte();
                byte[] btConnection_Handle = br.ReadBytes(2);
                UInt16 Connection_Handle = BitConverter.ToUInt16(btConnection_Handle, 0);
                _listConnectionHandle.Remove(Connection_Handle);
                _listDisConnectionHandle.Add(Connection_Handle);
                byte[] Reason = br.ReadBytes(1);
                msg = "unknow";
                // Maps a few reason codes to text; the numeric reason is appended in hex in every
                // case.
                if (Reason[0] == 0x08)
                {
                    msg = "CONNECTION TIMEOUT";
                }
                else if (Reason[0] == 0x13)
                {
                    msg = "REMOTE USER TERMINATED CONNECTION";
                }
                else if (Reason[0] == 0x3E)
                {
                    msg = "CONNECTION FAILED TO BE ESTABLISHED SYNCHRONIZATION TIMEOUT";
                }
                else if (Reason[0] == 0x16)
                {
                    msg = "CONNECTION TERMINATED BY LOCAL HOST";
                }
                else if (Reason[0] == 0x22)
                {
                    msg = "LMP RESPONSE TIMEOUT / LL RESPONSE TIMEOUT";
                }
                else
                {
                    msg = "DISCONNECTION";
                }
                msg = msg + "(reason=0x" + Reason[0].ToString("X") + ")";
                // Reason 0x16 (termination by the local host) is not reported, and the listener
                // runs on its own thread so it does not hold up parsing.
                if (_disconnectedListener != null
                    && Reason[0] != 0x16)
                {
                    try
                    {
                        System.Threading.Thread dis = new System.Threading.Thread(() =>
                        {
                            _disconnectedListener.onDeviceDisconnected(msg);
                        });
                        dis.Start();
                    }
                    catch (Exception ex)
                    {
                        _log.writeError(ex);
                    }
                }
                _log.log("DISCONNECTION, Connection_Handle=" + BitConverter.ToString(btConnection_Handle) + "," + msg);


                // Waiters on this handle are woken with IS_OK false and the reason text instead of
                // waiting for a reply that will not come.
                if (Utils.isSame(_are.connection_handle, btConnection_Handle))
                {
                    _are.IS_OK = false;
                    _are.DisConnectionMsg = msg;
                    lock (_are)
                    {
                        System.Threading.Monitor.Pulse(_are);
                    }
                }

                if (Utils.isSame(_cp.connection_handle, btConnection_Handle))
                {
                    _cp.IS_OK = false;
                    _cp.DisConnectionMsg = msg;
                    lock (_cp)
                    {
                        System.Threading.Monitor.Pulse(_cp);
                    }
                }
            }
            else if (event_code == HCI_EVENT.HCI_EVENT_LE)
            {
                byte Subevent_Code = br.ReadByte();
                if (Subevent_Code == 0x01)
                {
                    ConnectionComplete cc = ConnectionComplete.read(br);
                    _log.log("HCI_LE_Connection_Complete=" + cc);
                    // Only a successful connection to the armed address is recorded; other
                    // connections are logged but their handles are not added, so their ACL packets
                    // are rejected.
                    if (cc.Status == 0x00 && Utils.isSame(_cr.bd_addr, cc.Peer_Address))
                    {
                        _cr.connection_handle = cc.Connection_Handle;
                        _cr.IS_OK = true;
                        _listConnectionHandle.Add(BitConverter.ToUInt16(cc.Connection_Handle, 0));
                        lock (_cr)
                        {
                            System.Threading.Monitor.Pulse(_cr);
                        }
                    }
                }
                else if (Subevent_Code == 0x0A)
                {
                    ConnectionComplete_enhance cc = ConnectionComplete_enhance.read(br);
                    _log.log("HCI_LE_Connection_Complete_enhance=" + cc);
                    if (cc.Status == 0x00 && Utils.isSame(_cr.bd_addr, cc.BD_ADDR))
                    {
                        _cr.connection_handle = cc.Connection_Handle;
                        _cr.IS_OK = true;
                        _listConnectionHandle.Add(BitConverter.ToUInt16(cc.Connection_Handle, 0));
                        lock (_cr)
                        {
                            System.Threading.Monitor.Pulse(_cr);
                        }
                    }
                }
                else if (Subevent_Code == 0x02)
                {
                    // Every report in the event is logged and passed to subscribers.
                    List<AdvertisingReport> listAR = AdvertisingReport.read(br);
                    foreach (AdvertisingReport AR in listAR)
                    {
                        _log.log("\tAdvertisingReport=" + AR);
                        if (BLEEventGAPScanResponse != null)
                        {
                            BLEEventGAPScanResponse(this, AR);
                        }
                    }
                }
                else if (Subevent_Code == 0x0B)
                {
                    // The directed reports are read only to step through them; nothing is stored
                    // or raised.
                    _log.log("\tLE Directed Advertising Report event=" + BitConverter.ToString(listBuf.ToArray()));
                    byte Num_Reports = br.ReadByte();
                    for (int i = 0; i < Num_Reports; i++)
                    {
                        byte Event_Type = br.ReadByte();
                        byte Address_Type = br.ReadByte();
                        byte[] bAddress = br.ReadBytes(6);
                        byte Direct_Address_Type = br.ReadByte();
                        byte[] bDirect_Address = br.ReadBytes(6);
                        sbyte RSSI = br.ReadSByte();
                    }
                }
                else if (Subevent_Code == 0x07)
                {
                    // The new data lengths are only logged; _MTU_Size is not changed.
                    byte[] Connection_Handle = br.ReadBytes(2);
                    UInt16 MaxTxOctets = br.ReadUInt16();
                    UInt16 MaxTxTime = br.ReadUInt16();
                    UInt16 MaxRxOctets = br.ReadUInt16();
                    UInt16 MaxRxTime = br.ReadUInt16();
                    _log.log("\tHCI_LE_Data_Length_Change, Connection_Handle=" + BitConverter.ToString(Connection_Handle) + ",MaxTxOctets=" + MaxTxOctets.ToString("X") + ",MaxTxTime=" + MaxTxTime.ToString("X") + ",MaxRxOctets=" + MaxRxOctets.ToString("X") + ",MaxRxTime=" + MaxRxTime.ToString("X"));
                }
                else
                {
                    _log.log("unknow_HCI_EVENT_LE_subenve_code=" + Subevent_Code.ToString("X") + ", data=" + BitConverter.ToString(listBuf.ToArray()));
                }
            }
            else if (event_code == HCI_EVENT.HCI_EVENT_CMD_STATUS)
            {
                // Command Status reports the controller's status and has no return parameters, so
                // buf and return_param are passed as null.
                byte Status = br.ReadByte();
                byte Num_HCI_Command_Packets = br.ReadByte();
                byte[] Command_Opcode = br.ReadBytes(2);
                byte[] return_param = null;
                if (IS_DEBUG) _log.log("\tHCI_EVENT_CMD_STATUS, Command_Opcode=" + BitConverter.ToString(Command_Opcode) + ",Status=" + Status.ToString("X"));
                nulseOpCode(Command_Opcode, Status, null, return_param);
            }
            else if (event_code == HCI_EVENT.HCI_EVENT_NUMBER_OF_COMPLETED_PACKETS)
            {
                // _cp is pulsed once for every listed entry whose handle matches the armed one.
                byte Num_Handles = br.ReadByte();
                for (int i = 0; i < Num_Handles; i++)
                {
                    byte[] Connection_Handle = br.ReadBytes(2);
                    UInt16 num_of_completed_packets = br.ReadUInt16();
                    if (IS_DEBUG) _log.log("\tHCI_Number_Of_Completed_Packets=" + Num_Handles + ", connection_handle=" + BitConverter.ToString(Connection_Handle) + ", num_of_completed_packets=" + num_of_completed_packets);
                    if (Utils.isSame(Connection_Handle, _cp.connection_handle))
                    {
                        _cp.IS_OK = true;
                        lock (_cp)
                        {
                            System.Threading.Monitor.Pulse(_cp);
                        }
                    }
                }
            }
            else if (event_code == 0x10)//硬件错误
            {
                // The hardware error event is only logged; no slot is woken.
                _log.log("\tHCI_EVENT_HW_ERROR=" + BitConverter.ToString(listBuf.ToArray()));
            }
            else
            {
                _log.log("Unknow_HCI_event=" + BitConverter.ToString(listBuf.ToArray()));
            }
        }
        #endregion

        /// <summary>
        /// Matches the two-byte opcode against the armed _res.OP_Code and, on a match, stores the
        /// results and pulses _res. Nothing happens when no opcode is armed or either opcode is not
        /// two bytes, and _res stays armed, so a later event with the same opcode overwrites the
        /// stored result.
        /// </summary>
        void nulseOpCode(byte[] op_code, byte status, byte[] buf, byte[] return_param)
        {
            if (_res.OP_Code == null) return;
            if (_res.OP_Code.Length == 2 && op_code.Length == 2)
                if (_res.OP_Code[0] == op_code[0])
                    if (_res.OP_Code[1] == op_code[1])
                    {
                        _res.IS_OK = true;
                        _res.Status = status;
                        _res.buf = buf;
                        _res.return_param = return_param;
                        lock (_res)
                        {
                            System.Threading.Monitor.Pulse(_res);
                        }
                    }
        }

        #endregion
    }
}
