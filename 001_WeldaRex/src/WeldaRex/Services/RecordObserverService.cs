/*
 * Splits an incoming byte stream into framed messages, rebuilds payloads that arrive in pieces,
 * and turns the decoded messages into state changes and wake-ups for threads waiting on shared
 * holder objects. OrderAnnotation appends raw bytes to a buffer and repeatedly asks
 * RestartAnnotation for the next complete frame. ValidateAnnotation sends 0x04 frames to
 * FindAnnotation and 0x02 frames to ConnectAnnotation; ConnectAnnotation gathers pieces per masked
 * id until the announced length is reached, then hands the payload to ComputeAnnotation. Results
 * go into the nested holders (m_BridgeAdvisor, m_MapperAdvisor, factoryAdvisor, taskAdvisor),
 * which are signalled with Monitor.Pulse, or out through the two events. The list of accepted ids
 * is shared by the framing and the handlers: code-5 messages remove an id, while code-62 messages
 * and 0x02 frames add one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Services
{
    /// <summary>
    /// All parsing runs on the thread that calls OrderAnnotation. Monitor.Pulse is used only on the
    /// four holder objects, each time inside a lock on that same object.
    /// </summary>
    public class RecordObserverService
    {
        /// <summary>
        /// When true (the constructor sets it), ValidateAnnotation logs every split frame in hex
        /// before dispatching it.
        /// </summary>
        internal bool m_RegistryAdvisor;
        private HelperField _ContextAdvisor;
        /// <summary>
        /// Static, so it switches the detailed logging in ConnectAnnotation, ComputeAnnotation and
        /// FindAnnotation for every instance at once.
        /// </summary>
        public static bool _ReponseAdvisor;
        /// <summary>
        /// Receive buffer. Bytes from OrderAnnotation wait here until a whole frame is present, and
        /// RestartAnnotation removes each frame from the front as it is taken.
        /// </summary>
        private List<byte> m_ClassAdvisor;
        /// <summary>
        /// Compared with the leading ushort of a type-27 payload; only a match raises _AlgoAdvisor.
        /// The constructor sets it to 6.
        /// </summary>
        internal ushort requestAdvisor;
        internal PrototypeVisitorResolver m_BridgeAdvisor;
        internal UtilsDatabaseComp m_MapperAdvisor;
        internal EventObserverService factoryAdvisor;
        internal AttributeSerializerReader taskAdvisor;
        /// <summary>
        /// Masked ids that RestartAnnotation accepts for 0x02 frames; a frame with any other id
        /// empties the whole buffer. ConnectAnnotation and code-62 request-1 messages add ids, and
        /// code-5 messages remove them.
        /// </summary>
        public List<ushort> _DefinitionAdvisor;
        /// <summary>
        /// Collects every id removed by a code-5 message. Nothing in this class removes entries, so
        /// a repeated id is added again.
        /// </summary>
        public List<ushort> _ProcAdvisor;
        /// <summary>
        /// Receives the entries of a type-5 result-1 payload. It is null from the constructor, and
        /// while it stays null the entries are only logged.
        /// </summary>
        public List<ClientHelper> issuerObserver;
        /// <summary>
        /// Replaced by the ushort of a type-3 payload; it holds 23 until then.
        /// </summary>
        public ushort resolverObserver;
        /// <summary>
        /// When the caller sets it, a type-9 payload writes its ushort into this object's
        /// paramHelper.
        /// </summary>
        public ClientHelper _VisitorObserver;
        /// <summary>
        /// Partly received payloads keyed by masked id. An entry lives from its first piece until
        /// the piece that makes the byte count equal the announced length.
        /// </summary>
        private Dictionary<ushort, BroadcasterFieldWatcher> _FieldObserver;
        /// <summary>
        /// Drops every buffered byte, including a half-received frame, so the next OrderAnnotation
        /// call must start on a frame boundary.
        /// </summary>
        public void CountAnnotation()
        {
            m_ClassAdvisor.Clear();
        }

        /// <summary>
        /// Logs the buffered bytes in hex and returns how many are still waiting for the rest of
        /// their frame.
        /// </summary>
        public int CalcAnnotation()
        {
            if (_ContextAdvisor != null)
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(41602) + BitConverter.ToString(m_ClassAdvisor.ToArray()));
            return m_ClassAdvisor.Count;
        }

        /// <summary>
        /// Frames may arrive split or joined together: bytes are appended, and each pass of the
        /// loop takes at most one complete frame. A null or empty result means the rest is either
        /// incomplete (kept for the next call) or was discarded (buffer cleared), so the method
        /// returns. The loop also ends once the buffer is empty.
        /// </summary>
        public void OrderAnnotation(byte[] last)
        {
            m_ClassAdvisor.AddRange(last);
            while (m_ClassAdvisor.Count > 0)
            {
                List<List<byte>> init = RestartAnnotation();
                if (init == null || init.Count == 0)
                    return;
                ValidateAnnotation(init);
            }
        }

        /// <summary>
        /// Reads one frame from the front of the buffer without checking for an empty buffer, so
        /// callers must ensure at least one byte is present; OrderAnnotation's loop does. Returns a
        /// one-element list, or null when more bytes are needed or when the buffer was cleared
        /// because of an unknown type byte, an unaccepted id, or a zero length or zero second byte.
        /// </summary>
        public List<List<byte>> RestartAnnotation()
        {
            List<List<byte>> b = new List<List<byte>>();
            int cnt = 0;
            if (m_ClassAdvisor[0] == 0x02)  //Income message
            {
                if (m_ClassAdvisor.Count < 5)
                    return null;

                byte type = m_ClassAdvisor[0];
                // BitConverter uses machine byte order. On a little-endian machine, 02 41 11 06 00
                // gives id 0x1141 and len 6, and the frame needs 5 + 6 = 11 bytes.
                ushort id = BitConverter.ToUInt16(m_ClassAdvisor.GetRange(1, 2).ToArray(), 0);
                ushort len = BitConverter.ToUInt16(m_ClassAdvisor.GetRange(3, 2).ToArray(), 0);

                if (m_ClassAdvisor.Count < 5 + len)
                    return null;

                // The mask keeps bits 0-7 and 9-11 and drops bit 8 and the top four bits, which
                // carry the kind read in ConnectAnnotation; 0x1141 becomes 0x0041.
                ushort id2 = (ushort)(id & 0x0EFF);
                // An unknown id drops everything buffered, including any frames that follow it.
                if (!_DefinitionAdvisor.Contains(id2))
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61466) + BitConverter.ToString(m_ClassAdvisor.ToArray()));
                    m_ClassAdvisor.Clear();
                    return null;
                }
                List<byte> d = m_ClassAdvisor.GetRange(0, 5 + len);
                b.Add(d);
                cnt = 5 + len;

            }
            else if (m_ClassAdvisor[0] == 0x04) //Outcome message
            {
                // The header is the type byte, a second byte and a one-byte length, and the frame
                // is 3 + len bytes; 04 0F 05 followed by five bytes makes an eight-byte frame.
                if (m_ClassAdvisor.Count < 4)
                    return null;

                byte type = m_ClassAdvisor[0];
                byte id1 = m_ClassAdvisor[1];
                byte len = m_ClassAdvisor[2];

                // A zero length or zero second byte empties the buffer instead of waiting for more
                // bytes.
                if (len == 0 || id1 == 0)
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61486) + BitConverter.ToString(m_ClassAdvisor.ToArray()));
                    m_ClassAdvisor.Clear();
                    return null;
                }

                if (m_ClassAdvisor.Count < 3 + len)
                    return null;
                List<byte> ec = m_ClassAdvisor.GetRange(0, 3 + len);
                b.Add(ec);
                cnt = 3 + len;
            }
            else
            {
                // Any other first byte also empties the buffer, because no frame length can be
                // read from it.
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(41790) + BitConverter.ToString(m_ClassAdvisor.ToArray()));
                m_ClassAdvisor.Clear();
                return null;
            }

            // Only the bytes of the returned frame are removed; the bytes after it stay for the
            // next pass of OrderAnnotation's loop.
            if (cnt > 0)
            {
                m_ClassAdvisor.RemoveRange(0, cnt);
            }
            return b;
        }

        /// <summary>
        /// Frames are dispatched by their first byte. Exceptions from 0x02 handling are logged and
        /// swallowed, so the loop goes on. Exceptions from FindAnnotation reach the caller of
        /// OrderAnnotation after the frame has already been taken off the buffer, and the remaining
        /// bytes stay buffered.
        /// </summary>
        private void ValidateAnnotation(List<List<byte>> config)
        {
            foreach (List<byte> l in config)
            {
                if (m_RegistryAdvisor)
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(l.ToArray()));
                }

                byte type = l[0];
                if (type == 0x04)
                {
                    FindAnnotation(l);
                }
                else if (type == 0x02)
                {
                    try
                    {
                        ConnectAnnotation(l);
                    }
                    catch (Exception exc)
                    {
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61506));
                        _ContextAdvisor.CompareError(exc);
                    }
                }

            }
        }

        /// <summary>
        /// Handles one piece of a 0x02 frame. Bits 12-13 of the id give the kind: kind 1 continues
        /// a pending payload, and any other kind (0, 2 or 3) starts a new one, whose first four
        /// body bytes are the announced payload length and a second ushort.
        /// </summary>
        private void ConnectAnnotation(List<byte> value)
        {
            // BinaryReader always reads little-endian, while RestartAnnotation used BitConverter;
            // the two agree on little-endian hardware.
            BinaryReader init = new BinaryReader(new MemoryStream(value.ToArray()));
            byte mt = init.ReadByte();  //type
            ushort id = init.ReadUInt16();
            ushort len = init.ReadUInt16();

            ushort id2 = (ushort)(id & 0x0EFF);
            // These bytes become valueHelper, the key that the stored ids of waiters are compared
            // with at the end of ComputeAnnotation.
            byte[] id2s = BitConverter.GetBytes(id2);

            if (_ReponseAdvisor)
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61568) + BitConverter.ToString(id2s));

            ushort btype = (ushort)(id & 0x3000);
            ushort eType = (ushort)(id & 0xC000);
            // This replaces the value taken from 0xC000, so only bits 12-13 decide the kind. For
            // id 0x1141, 0x1000 >> 12 gives 1.
            eType = (ushort)(btype >> 12);
            if (_ReponseAdvisor)
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61610) + eType.ToString());

            ushort cid = id2;
            // Keeps the id accepted for the frames that follow.
            if (!_DefinitionAdvisor.Contains(cid))
            {
                _DefinitionAdvisor.Add(cid);
            }

            if (eType == 1)
            {
                if (_ReponseAdvisor)
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61646) + _FieldObserver.Count.ToString());
                // A continuation for an id with no pending entry is only logged, and its bytes are
                // dropped.
                if (_FieldObserver.ContainsKey(cid))
                {
                    BroadcasterFieldWatcher cev = _FieldObserver[cid];
                    cev.m_SchemaHelper.AddRange(init.ReadBytes(len));
                    if (_ReponseAdvisor)
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61668) + cev.m_ProducerHelper.ToString() + AnnotationAdvisorRule.AwakeSingleton(61706) + cev.m_SchemaHelper.Count.ToString());
                    // Completion needs an exact match. With an announced length of 10 and 6 bytes
                    // from the first piece, a 4-byte continuation completes it; a count that
                    // passes the length leaves the entry pending.
                    if (cev.m_ProducerHelper == cev.m_SchemaHelper.Count)
                    {
                        ComputeAnnotation(cev);
                        // Removing the entry after processing lets a new first piece for this id
                        // start fresh.
                        _FieldObserver.Remove(cid);
                    }
                    if (_ReponseAdvisor)
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61646) + _FieldObserver.Count.ToString());
                }
                else
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61750));
                }
            }
            else
            {
                // First piece: the body is the announced length, a second ushort, then len - 4
                // payload bytes. A body under 4 bytes makes ReadBytes throw, and
                // ValidateAnnotation catches it.
                BroadcasterFieldWatcher next = new BroadcasterFieldWatcher();
                next.valueHelper = id2s;
                next.m_ProducerHelper = init.ReadUInt16();
                next._IdentifierHelper = init.ReadUInt16();
                next.m_SchemaHelper.AddRange(init.ReadBytes(len - 4));
                if (next.m_ProducerHelper == next.m_SchemaHelper.Count)
                {
                    ComputeAnnotation(next);
                }
                else
                {
                    // Assigning by indexer replaces any earlier incomplete payload for the same
                    // id.
                    _FieldObserver[cid] = next;
                }
            }
        }

        /// <summary>
        /// Interprets a complete payload by its first byte. After any branch that returns normally,
        /// it checks whether taskAdvisor is waiting on this id and type, so waiters wake only after
        /// the fields above have been updated.
        /// </summary>
        private void ComputeAnnotation(RecordObserverService.BroadcasterFieldWatcher task)
        {
            BinaryReader init = new BinaryReader(new MemoryStream(task.m_SchemaHelper.ToArray()));
            byte mt = init.ReadByte();
            if (_ReponseAdvisor)
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(61872) + mt.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(61912) + task.m_ProducerHelper.ToString());

            if (mt == 5)
            {
                try
                {
                    byte resuldId = init.ReadByte();
                    if (resuldId == 1)
                    {
                        // Each entry is two ushorts (4 bytes). The announced length also counts
                        // the type and result bytes, so a length of 10 gives 10 / 4 = 2 entries,
                        // and the two leftover bytes are those header bytes.
                        int count = task.m_ProducerHelper / 4;
                        for (int i = 0; i < count; i++)
                        {
                            ClientHelper vv = new ClientHelper();
                            vv.paramHelper = init.ReadUInt16();
                            vv.queueHelper = init.ReadUInt16();

                            // Only these three values get a label; any other value leaves
                            // m_EventHelper null.
                            if (vv.queueHelper == 10240)
                                vv.m_EventHelper = AnnotationAdvisorRule.AwakeSingleton(61940);
                            else if (vv.queueHelper == 10243)
                                vv.m_EventHelper = AnnotationAdvisorRule.AwakeSingleton(61974);
                            else if (vv.queueHelper == 10498)
                                vv.m_EventHelper = AnnotationAdvisorRule.AwakeSingleton(62030);

                            if (issuerObserver != null)
                            {
                                issuerObserver.Add(vv);
                            }
                        
                            _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62104) + vv.paramHelper.ToString() + AnnotationAdvisorRule.AwakeSingleton(62126) + BitConverter.ToString(BitConverter.GetBytes(vv.queueHelper)));
                        }
                    }
                    else if (resuldId == 2)
                    {
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62142) + resuldId.ToString() + AnnotationAdvisorRule.AwakeSingleton(62240) + BitConverter.ToString(task.m_SchemaHelper.ToArray()));
                    }
                }
                catch (Exception x)
                {
                    _ContextAdvisor.CompareError(x);
                }
            }
            else if (mt == 27)
            {
                ushort initex = init.ReadUInt16();
                // Three bytes (the type and the ushort) come before the data, so an announced
                // length of 10 gives 7 data bytes.
                int memUsed = task.m_ProducerHelper - 3;
                byte[] configt = init.ReadBytes(memUsed);
                if (_ReponseAdvisor)
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62256) + BitConverter.ToString(task.valueHelper) + AnnotationAdvisorRule.AwakeSingleton(62240) + BitConverter.ToString(configt));
                // The event receives the masked id's bytes and the data. With no subscriber, the
                // data is only logged.
                if (requestAdvisor == initex && _AlgoAdvisor != null)
                {
                    _AlgoAdvisor(task.valueHelper, configt);
                }
            }
            else if (mt == 3)
            {
                resolverObserver = init.ReadUInt16();
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62338) + resolverObserver.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            }
            else if (mt == 1)
            {
                byte reqId = init.ReadByte();
                byte[] contractId = init.ReadBytes(2);
                byte connId = init.ReadByte();
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62430) + reqId.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(62520) + connId.ToString() + AnnotationAdvisorRule.AwakeSingleton(62548) + BitConverter.ToString(contractId));
            }
            else if (mt == 9)
            {
                // The first byte is read only to reach the ushort that follows it.
                byte ver = init.ReadByte();
                ushort clientId = init.ReadUInt16();
                if (_VisitorObserver != null)
                {
                    _VisitorObserver.paramHelper = clientId;
                }
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62606) + clientId.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            }
            else
            {
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62714) + mt.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(62240) + BitConverter.ToString(task.m_SchemaHelper.ToArray()));
            }

            // ListProduct arms taskAdvisor with an id and an expected type byte. When
            // RatePublisher accepts the stored id against this payload's id and the types match,
            // success is recorded and one thread waiting on taskAdvisor is woken. Pulse must be
            // called while holding the lock, hence the lock block.
            if (PrototypeObserverService.RatePublisher(taskAdvisor.invocationHelper, task.valueHelper))
            {
                if (taskAdvisor._ExporterHelper == mt)
                {
                    taskAdvisor._ProxyHelper = true;
                    lock (taskAdvisor)
                    {
                        System.Threading.Monitor.Pulse(taskAdvisor);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a 0x04 frame: the type, a code byte, a length byte, then a body laid out by
        /// code. Codes 0x0E and 0x0F report to m_MapperAdvisor through RegisterAnnotation. Code 5
        /// withdraws an id and notifies taskAdvisor and factoryAdvisor. Code 62 has sub-requests,
        /// and code 19 reports ids to factoryAdvisor.
        /// </summary>
        private void FindAnnotation(List<byte> value)
        {
            BinaryReader init = new BinaryReader(new MemoryStream(value.ToArray()));
            byte mt = init.ReadByte();
            byte code = init.ReadByte();
            byte len = init.ReadByte();

            if (code == 0x0E)
            {
                byte ind = init.ReadByte();
                byte[] cid = init.ReadBytes(2);
                // len counts the leading byte and the two id bytes, so the remaining len - 3 bytes
                // are the result.
                byte[] resp1 = init.ReadBytes(len - 3);
                if (_ReponseAdvisor)
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(62756) + BitConverter.ToString(cid));

                // Zero is passed as the selector, and the whole frame and the result bytes go to
                // m_MapperAdvisor.
                byte loc = 0;
                RegisterAnnotation(cid, loc, value.ToArray(), resp1);

            }
            else if (code == 5)
            {
                byte reqId = init.ReadByte();
                ushort cidByte = init.ReadUInt16();
                byte flag = init.ReadByte();
                // Removing the id makes RestartAnnotation discard any later 0x02 frame carrying
                // it, and clear the buffer, until the id is added again.
                _DefinitionAdvisor.Remove(cidByte);


                _ProcAdvisor.Add(cidByte);
                // The label reaches waiters through taskAdvisor._ImporterHelper and
                // factoryAdvisor.m_CodeHelper. A flag value not listed gets a label with the flag
                // formatted after it.
                string flagType = AnnotationAdvisorRule.AwakeSingleton(62814);
                if (flag == 0x08)
                    flagType = AnnotationAdvisorRule.AwakeSingleton(62830);
                else if (flag == 0x13)
                    flagType = AnnotationAdvisorRule.AwakeSingleton(62870);
                else if (flag == 0x3E)
                    flagType = AnnotationAdvisorRule.AwakeSingleton(62940);
                else if (flag == 0x16)
                    flagType = AnnotationAdvisorRule.AwakeSingleton(63062);
                else if (flag == 0x22)
                    flagType = AnnotationAdvisorRule.AwakeSingleton(63136);
                else
                    flagType = AnnotationAdvisorRule.AwakeSingleton(63224) + flag.ToString(AnnotationAdvisorRule.AwakeSingleton(2022));

                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63286) + BitConverter.ToString(BitConverter.GetBytes(cidByte)) + AnnotationAdvisorRule.AwakeSingleton(5332) + flagType);

                byte[] cidByte1 = BitConverter.GetBytes(cidByte);
                // Each waiter whose stored id RatePublisher accepts is marked unsuccessful, given
                // the label, and pulsed under its own lock.
                if (PrototypeObserverService.RatePublisher(taskAdvisor.invocationHelper, cidByte1))
                {
                    taskAdvisor._ProxyHelper = false;
                    taskAdvisor._ImporterHelper = flagType;
                    lock (taskAdvisor)
                    {
                        System.Threading.Monitor.Pulse(taskAdvisor);
                    }
                }
                if (PrototypeObserverService.RatePublisher(factoryAdvisor.m_RecordHelper, cidByte1))
                {
                    factoryAdvisor._WriterHelper = false;
                    factoryAdvisor.m_CodeHelper = flagType;
                    lock (factoryAdvisor)
                    {
                        System.Threading.Monitor.Pulse(factoryAdvisor);
                    }
                }

            }
            else if (code == 62)
            {
                byte reqId = init.ReadByte();

                if (reqId == 1)
                {
                    // PushProduct reads 18 bytes.
                    PublisherAdvisorRule resp = PublisherAdvisorRule.PushProduct(init);
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63356) + resp);

                    // A zero first byte, together with RatePublisher accepting the 6-byte field
                    // against containerHelper, hands the 2-byte id to the waiter. It also accepts
                    // that id for 0x02 frames, using the same machine-order conversion as
                    // RestartAnnotation.
                    if (resp.attrHelper == 0)
                    {
                        if (PrototypeObserverService.RatePublisher(m_BridgeAdvisor.containerHelper, resp.m_DicHelper))
                        {
                            m_BridgeAdvisor.collectionHelper = resp._WrapperHelper;
                            m_BridgeAdvisor.m_SetterHelper = true;
                            _DefinitionAdvisor.Add(BitConverter.ToUInt16(resp._WrapperHelper, 0));
                            lock (m_BridgeAdvisor)
                            {
                                System.Threading.Monitor.Pulse(m_BridgeAdvisor);
                            }
                        }
                    }
                }
                else if (reqId == 2)
                {
                    // Each parsed entry is logged and passed to m_IndexerAdvisor subscribers, with
                    // this service as the sender.
                    List<DescriptorHelper> resp = DescriptorHelper.InstantiateProduct(init);
                    foreach (DescriptorHelper tls in resp)
                    {
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63414) + tls);
                        if (m_IndexerAdvisor != null)
                        {
                            m_IndexerAdvisor(this, tls);
                        }
                    }

                }
                else if (reqId == 11)
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63456) + BitConverter.ToString(value.ToArray()));
                    // Layout: a count byte, then 1 + 1 + 6 + 1 + 6 + 1 = 16 bytes per entry, read
                    // in order; the frame itself was logged above.
                    byte Nd1 = init.ReadByte();
                    for (int j = 0; j < Nd1; j++)
                    {
                        byte zeroBased = init.ReadByte();
                        byte Nd2 = init.ReadByte();
                        byte[] RelExchId1 = init.ReadBytes(6);

                        byte profondeur = init.ReadByte();
                        byte[] RelExchId2 = init.ReadBytes(6);
                        byte Nd4 = init.ReadByte();
                    }
                }
                else if (reqId == 7)
                {
                    // Two bytes followed by four ushorts, all written to the log in one line.
                    byte[] resp1 = init.ReadBytes(2);
                    ushort mhz = init.ReadUInt16();
                    ushort vhz = init.ReadUInt16();
                    ushort gHz = init.ReadUInt16();
                    ushort smz = init.ReadUInt16();
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63536) + BitConverter.ToString(resp1) + AnnotationAdvisorRule.AwakeSingleton(63632) + mhz.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(63662) + vhz.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(63688) + gHz.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(63718) + smz.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                }
                else
                {
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63744) + reqId.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(41320) + BitConverter.ToString(value.ToArray()));
                }
            }
            else if (code == 0x0F)
            {
                // Unlike code 0x0E, the first body byte becomes the selector, and no frame or
                // result bytes are passed on.
                byte req1 = init.ReadByte();
                byte ok = init.ReadByte();
                byte[] resp1 = init.ReadBytes(2);
                byte[] resp2 = null;
                if (_ReponseAdvisor)
                    _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63814) + BitConverter.ToString(resp1) + AnnotationAdvisorRule.AwakeSingleton(63894) + req1.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

                RegisterAnnotation(resp1, req1, null, resp2);
            }
            else if (code == 19)
            {
                // A count byte, then a 2-byte id and a ushort per entry. Every entry whose id
                // RatePublisher matches against factoryAdvisor's id sets success and pulses it, so
                // several matching entries pulse it several times.
                byte len1 = init.ReadByte();
                for (int i = 0; i < len1; i++)
                {
                    byte[] resp1 = init.ReadBytes(2);
                    ushort index = init.ReadUInt16();

                    if (_ReponseAdvisor)
                        _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(63914) + len1.ToString() + AnnotationAdvisorRule.AwakeSingleton(63984) + BitConverter.ToString(resp1) + AnnotationAdvisorRule.AwakeSingleton(64028) + index.ToString());

                    byte[] unlib = resp1;
                    if (PrototypeObserverService.RatePublisher(unlib, factoryAdvisor.m_RecordHelper))
                    {
                        factoryAdvisor._WriterHelper = true;
                        lock (factoryAdvisor)
                        {
                            System.Threading.Monitor.Pulse(factoryAdvisor);
                        }
                    }
                }
            }
            else if (code == 16)
            {
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(64086) + BitConverter.ToString(value.ToArray()));
            }
            else //other codes
            {
                _ContextAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(64130) + BitConverter.ToString(value.ToArray()));
            }
        }

        /// <summary>
        /// Completes the request held in m_MapperAdvisor. Nothing happens unless it holds a 2-byte
        /// id equal to init; then the selector and both arrays are stored (either array may be
        /// null), and one waiter is pulsed. UtilsDatabaseComp starts with a null id, so the caller
        /// must set merchantHelper before any message can match.
        /// </summary>
        private void RegisterAnnotation(byte[] init, byte selection_max, byte[] comp, byte[] reg2)
        {
            if (m_MapperAdvisor.merchantHelper == null)
                return;
            if (m_MapperAdvisor.merchantHelper.Length == 2 && init.Length == 2)
            {
                if (m_MapperAdvisor.merchantHelper[0] == init[0] && m_MapperAdvisor.merchantHelper[1] == init[1])
                {
                    m_MapperAdvisor.m_InterpreterHelper = true;
                    m_MapperAdvisor.templateHelper = selection_max;
                    m_MapperAdvisor.configurationHelper = comp;
                    m_MapperAdvisor.m_PrototypeHelper = reg2;
                    lock (m_MapperAdvisor)
                    {
                        System.Threading.Monitor.Pulse(m_MapperAdvisor);
                    }
                }
            }
        }

        /// <summary>
        /// Both id lists start empty, so RestartAnnotation discards every 0x02 frame until an id is
        /// added, either by a code-62 message or by the caller through the public
        /// _DefinitionAdvisor.
        /// </summary>
        public RecordObserverService()
        {
            InvocationVisitorResolver.PopFilter();
            m_RegistryAdvisor = true;
            _ContextAdvisor = HelperField.CalculateError();

            m_ClassAdvisor = new List<byte>();
            requestAdvisor = 6;
            m_BridgeAdvisor = new PrototypeVisitorResolver();
            m_MapperAdvisor = new UtilsDatabaseComp();
            factoryAdvisor = new EventObserverService();
            taskAdvisor = new AttributeSerializerReader();
            _DefinitionAdvisor = new List<ushort>();
            _ProcAdvisor = new List<ushort>();
            issuerObserver = null;
            resolverObserver = 23;
            _VisitorObserver = null;

            _FieldObserver = new Dictionary<ushort, BroadcasterFieldWatcher>();
        }

        /// <summary>
        /// Raised once for each entry of a code-62 request-2 message, on the thread that called
        /// OrderAnnotation.
        /// </summary>
        public event StructHelper m_IndexerAdvisor;

        public delegate void StructHelper(object sender, DescriptorHelper e);

        /// <summary>
        /// Raised for a type-27 payload whose leading ushort equals requestAdvisor.
        /// </summary>
        public event GlobalListenerMap _AlgoAdvisor;

        public delegate void GlobalListenerMap(byte[] connection, byte[] data);

        /// <summary>
        /// Wait slot for a code-62 request-1 message. The caller sets containerHelper to the 6-byte
        /// value to match, and FindAnnotation fills collectionHelper and sets m_SetterHelper before
        /// pulsing.
        /// </summary>
        public class PrototypeVisitorResolver
        {
            public bool m_SetterHelper;
            public byte[] containerHelper;
            public byte[] collectionHelper;

            /// <summary>
            /// Resets the slot; containerHelper becomes null here, while the constructor starts it
            /// as an empty array.
            /// </summary>
            public void MoveProduct()
            {
                m_SetterHelper = false;
                containerHelper = null;
                collectionHelper = null;
            }

            public PrototypeVisitorResolver()
            {
                InvocationVisitorResolver.PopFilter();
                m_SetterHelper = false;
                containerHelper = new byte[] { };
            }
        }

        /// <summary>
        /// Wait slot for code 0x0E and 0x0F messages, matched on the 2-byte merchantHelper.
        /// </summary>
        public class UtilsDatabaseComp
        {
            public bool m_InterpreterHelper;
            public byte templateHelper;
            public byte[] merchantHelper;
            public byte[] configurationHelper;
            public byte[] m_PrototypeHelper;

            /// <summary>
            /// m_PrototypeHelper keeps its last value.
            /// </summary>
            public void RemoveProduct()
            {
                m_InterpreterHelper = false;
                templateHelper = 0x00;
                merchantHelper = null;
                configurationHelper = null;
            }

            public UtilsDatabaseComp()
            {
                InvocationVisitorResolver.PopFilter();
                m_InterpreterHelper = false;
                templateHelper = 0x00;
            }
        }

        /// <summary>
        /// Wait slot matched on m_RecordHelper. Code 19 reports success, and code 5 reports failure
        /// with a label in m_CodeHelper.
        /// </summary>
        public class EventObserverService
        {
            public bool _WriterHelper;
            public byte[] m_RecordHelper;
            public string m_CodeHelper;

            public void QueryProduct()
            {
                _WriterHelper = false;
                m_RecordHelper = null;
                m_CodeHelper = null;
            }

            public EventObserverService()
            {
                InvocationVisitorResolver.PopFilter();
                _WriterHelper = false;
                m_CodeHelper = null;
            }
        }

        /// <summary>
        /// Wait slot for payload results: ListProduct arms it, and ComputeAnnotation or a code-5
        /// message fills it and pulses.
        /// </summary>
        public class AttributeSerializerReader
        {
            public bool _ProxyHelper;
            public byte[] invocationHelper;
            public byte _ExporterHelper;
            public string _ImporterHelper;

            public void ExcludeProduct()
            {
                _ProxyHelper = false;
                invocationHelper = null;
                _ExporterHelper = 0x00;
                _ImporterHelper = null;
            }

            /// <summary>
            /// Arms a new request: stores the id to match and the byte that ComputeAnnotation
            /// compares with a payload's first byte, and clears the previous result. It has to run
            /// before the answer arrives, since matching happens on the receiving thread.
            /// </summary>
            public void ListProduct(byte[] res, byte ivk_length)
            {
                _ProxyHelper = false;
                _ImporterHelper = null;
                invocationHelper = res;
                _ExporterHelper = ivk_length;
            }

            public AttributeSerializerReader()
            {
                InvocationVisitorResolver.PopFilter();
                _ProxyHelper = false;
                _ImporterHelper = null;
            }
        }

        /// <summary>
        /// One entry of a type-5 result-1 payload; this class never sets m_ItemHelper.
        /// </summary>
        public class ClientHelper
        {
            public ushort paramHelper;
            public ushort queueHelper;
            public string m_EventHelper;
            public byte[] m_ItemHelper;

            public override string ToString()
            {
                StringBuilder ejx = new StringBuilder();
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(199264) + paramHelper.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(62126) + queueHelper.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(5332) + m_EventHelper);
                return ejx.ToString();
            }

            public ClientHelper()
            {
                InvocationVisitorResolver.PopFilter();
            }
        }

        /// <summary>
        /// Rebuild state for one masked id: valueHelper holds its bytes, m_ProducerHelper the
        /// announced payload length, and m_SchemaHelper the bytes gathered so far.
        /// </summary>
        public class BroadcasterFieldWatcher
        {
            public byte[] valueHelper;
            public ushort m_ProducerHelper;
            public ushort _IdentifierHelper;
            public List<byte> m_SchemaHelper;

            public BroadcasterFieldWatcher()
            {
                InvocationVisitorResolver.PopFilter();
                m_SchemaHelper = new List<byte>();
            }
        }

        public class PublisherAdvisorRule
        {
            public byte attrHelper;
            public byte[] _WrapperHelper;
            public byte m_PoolHelper;
            public byte creatorHelper;
            public byte[] m_DicHelper;
            public byte[] _ConnectionHelper;
            public byte[] m_TestsHelper;
            public byte[] m_ServiceHelper;
            public byte dispatcherHelper;

            /// <summary>
            /// Reads 18 bytes in declaration order from the reader's position. On a short stream,
            /// ReadByte throws EndOfStreamException, while ReadBytes returns fewer bytes.
            /// </summary>
            public static PublisherAdvisorRule PushProduct(BinaryReader reader)
            {
                PublisherAdvisorRule rule = new PublisherAdvisorRule();
                rule.attrHelper = reader.ReadByte();
                rule._WrapperHelper = reader.ReadBytes(2);
                rule.m_PoolHelper = reader.ReadByte();
                rule.creatorHelper = reader.ReadByte();
                rule.m_DicHelper = reader.ReadBytes(6);
                rule._ConnectionHelper = reader.ReadBytes(2);
                rule.m_TestsHelper = reader.ReadBytes(2);
                rule.m_ServiceHelper = reader.ReadBytes(2);
                rule.dispatcherHelper = reader.ReadByte();
                return rule;
            }

            /// <summary>
            /// Shows only the 2-byte id, the 6-byte field and the first byte.
            /// </summary>
            public override string ToString()
            {
                StringBuilder ejx = new StringBuilder();
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(199282) + BitConverter.ToString(_WrapperHelper));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(199322) + BitConverter.ToString(m_DicHelper));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(63894) + attrHelper.ToString());
                return ejx.ToString();
            }

            public PublisherAdvisorRule()
            {
                InvocationVisitorResolver.PopFilter();
            }
        }

        public class DescriptorHelper
        {
            public byte m_InitializerHelper;
            public byte m_TokenizerHelper;
            public byte[] authenticationHelper;
            public byte _InterceptorHelper;
            public byte[] _StubHelper;
            public sbyte _RepositoryHelper;
            public string _ExpressionHelper;

            /// <summary>
            /// A count byte, then per entry: two bytes, a 6-byte field, a length byte and that many
            /// bytes, and finally a signed byte stored negated, so -60 becomes 60. Under default
            /// unchecked arithmetic, -128 stays -128.
            /// </summary>
            public static List<DescriptorHelper> InstantiateProduct(BinaryReader i)
            {
                List<DescriptorHelper> f = new List<DescriptorHelper>();
                byte fll = i.ReadByte();
                for (int h = 0; h < fll; h++)
                {
                    DescriptorHelper g = new DescriptorHelper();
                    g.m_InitializerHelper = i.ReadByte();
                    g.m_TokenizerHelper = i.ReadByte();
                    g.authenticationHelper = i.ReadBytes(6);
                    g._InterceptorHelper = i.ReadByte();
                    g._StubHelper = i.ReadBytes((int)g._InterceptorHelper);
                    g._RepositoryHelper = i.ReadSByte();
                    g._RepositoryHelper = (sbyte)-g._RepositoryHelper;

                    f.Add(g);
                }
                return f;
            }

            /// <summary>
            /// InstantiateProduct never fills _ExpressionHelper, so it prints as the empty string
            /// set by the constructor.
            /// </summary>
            public override string ToString()
            {
                StringBuilder ejx = new StringBuilder();
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + m_InitializerHelper + AnnotationAdvisorRule.AwakeSingleton(15762));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + m_TokenizerHelper + AnnotationAdvisorRule.AwakeSingleton(15762));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + BitConverter.ToString(authenticationHelper) + AnnotationAdvisorRule.AwakeSingleton(15762));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + _ExpressionHelper + AnnotationAdvisorRule.AwakeSingleton(15762));
                ejx.Append(AnnotationAdvisorRule.AwakeSingleton(16496) + _RepositoryHelper + AnnotationAdvisorRule.AwakeSingleton(15762));
                return ejx.ToString();
            }

            public DescriptorHelper()
            {
                InvocationVisitorResolver.PopFilter();
                _ExpressionHelper = "";
            }
        }
    }
}
