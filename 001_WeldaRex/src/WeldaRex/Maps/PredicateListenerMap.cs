/*
 * Drives a target device over a framed request/response link and builds register, flash and
 * block-transfer operations on top of it. Every request starts with the two m_InstanceRole bytes,
 * then a command byte, a length and a payload. Replies are read from the m_PageRole of the
 * connector that _RulesRole.MoveParser hands out for that command. Single 32-bit register reads
 * and writes (InterruptBase, EnableBase) and a three-word command call (StartBase) carry most of
 * the higher methods: masked writes, bank accessors, erase, CRC and lock commands. AssetParser
 * runs the identification sequence that fills the shared DicAdapter, and later methods branch on
 * its values. The transfer methods keep byte counters and timing totals in fields of this class.
 */
using LantaDex.Composer;
using LantaDex.Connections;
using LantaDex.Models;
using LantaDex.Serialization;
using LantaDex.Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Threading;
using WeldaRex.Consumers;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace WeldaRex.Maps
{
    /// <summary>
    /// processRole, _RulesRole, iteratorRole, m_InfoRole, m_ReaderRole and m_ObjectRole are used
    /// throughout but are not declared in this class, so they come from the type it derives from.
    /// </summary>
    public class PredicateListenerMap : DecoratorRole, ReaderSerializer
    {

        /// <summary>
        /// Nothing in this class assigns this flag again, so ConnectSingleton takes its pipelined
        /// branch and returns before its plain page loop.
        /// </summary>
        private bool tagRole = true;

        /// <summary>
        /// m_InstanceRole opens every frame built here. The probe in CalculateBase repeats the same
        /// two bytes inside its fixed request.
        /// </summary>
        public static readonly byte[]
          m_InstanceRole = new byte[] { 0x50, 0x58 },
          parserRole = new byte[] { 0x70, 0x78 };

        /// <summary>
        /// Bank bases for the indexed register accessors at the end of the class. Each accessor
        /// adds index times four to its base. refRole also equals the literal base used by
        /// DefineParser, SetupParser, MapBase and ForgotBase.
        /// </summary>
        public static readonly uint
         baseRole = 0x4001C600,
         refRole = 0x4001CE00,
         _SystemRole = 0x4001C400,
         m_StatusRole = 0x4001CC00;

        /// <summary>
        /// productRole counts payload bytes sent by PushBase and ExcludeBase and is zeroed around
        /// each ValidateSingleton. ruleRole sums the raw payload lengths that ValidateSingleton has
        /// written and checked. InsertBase reports their total.
        /// </summary>
        private int productRole = 0, ruleRole = 0;

        /// <summary>
        /// Identification values shared by nearly every method. Until OrderParser fills them they
        /// are all zero, so family checks made before then see zero.
        /// </summary>
        private DicAdapter _ComparatorRole = new DicAdapter();

        /// <summary>
        /// Zeroes both byte counters; IncludeBase calls this before a full write so InsertBase
        /// starts from zero.
        /// </summary>
        public void InitParser()
        {
            productRole = 0; ruleRole = 0;
        }
        /// <summary>
        /// _SingletonRole sums the milliseconds PushBase spends after sending, and broadcasterRole
        /// counts PushBase calls. ConnectSingleton zeroes both, and ChangeBase divides one by the
        /// other.
        /// </summary>
        private double _SingletonRole = 0, broadcasterRole = 0;

        /// <summary>
        /// Counter total for progress reporting; for example, 240 bytes pushed in the current
        /// region plus 1000 already written gives 1240.
        /// </summary>
        public int InsertBase()
        {
            return productRole + ruleRole;
        }

        /// <summary>
        /// Returns the live adapter instance, so a caller that changes its fields changes what this
        /// class branches on.
        /// </summary>
        public DicAdapter SearchBase()
        {
            return _ComparatorRole;
        }
        public PredicateListenerMap()
        {
        }
        /// <summary>
        /// Stores the port in the inherited iteratorRole field; the parameterless constructor
        /// leaves it unset.
        /// </summary>
        public PredicateListenerMap(SerialPort instance)
        {
            this.iteratorRole = instance;
        }
        /// <summary>
        /// OrderParser must run before DefineParser, LogoutParser and InvokeParser, because each of
        /// those acts only for device families recognised from the adapter values it fills.
        /// RestartParser comes first and retries its first register read. With loadvalue true,
        /// FillParser may download an image or restart the device, and PrepareBase then demands a
        /// reply of 1.
        /// </summary>
        public void AssetParser(bool loadvalue = true)
        {
            RestartParser();
            OrderParser();

            DefineParser();
            LogoutParser();
            InvokeParser();
            if (loadvalue)
            {
                FillParser();
                PrepareBase();
            }

        }

        /// <summary>
        /// Acts only for the family accepted by ProcConsumer.SearchException. It logs one register,
        /// clears its bit 4 through a masked write and logs it again to show the change.
        /// </summary>
        private void DefineParser()
        {
            if (ProcConsumer.SearchException(_ComparatorRole.ResetComparator()))
            {
                // Same register that RestartParser changes at bit 3; the sum is refRole plus 0xA8.
                uint addr = (uint)(0x4001CE00 + 0x000000A8);
                uint value = common_read_register(addr);
                processRole.log("WK_CONTROL_GRP(" + addr.ToString("X"));
                processRole.log("READ(" + addr.ToString("X") + ")=" + value.ToString("X"));
                processRole.log("READ MASTP CONFIG=" + (value & 0x10));
                // With mask 0x10 and data 0 the read-modify-write clears only bit 4; a read of
                // 0x35 becomes 0x25.
                common_write_register(addr, 0, 0x10);
                value = common_read_register(addr);
                processRole.log("WK_CONTROL_GRP(" + addr.ToString("X"));
                processRole.log("READ(" + addr.ToString("X") + ")=" + value.ToString("X"));
                processRole.log("READ MASTP CONFIG=" + (value & 0x10));
            }
        }
        /// <summary>
        /// Runs only when the low byte of the connection value is 0xC8 and SearchException accepts
        /// the family value. It picks one of two four-register groups by bit 2 of a status register
        /// and saves that group. It plays a fixed write sequence, keeps the low byte read at group
        /// offset 0x18 in m_InitializerAdapter, then writes every saved value back.
        /// </summary>
        private void InvokeParser()
        {
            bool val = (_ComparatorRole.CollectComparator() & 0xff) == 0xC8;
            if (ProcConsumer.SearchException(_ComparatorRole.ResetComparator()) && val)
            {
                uint addr = 0x4001E0B4;
                uint value = common_read_register(addr);
                // Bit 2 selects the group; a read of 0x4 uses the group at 0x40002000, and 0 uses
                // the group at 0x4001DE00.
                bool pinvalue = ((value & 0x4) != 0);
                Dictionary<uint, uint> olddic = new Dictionary<uint, uint>();
                if (pinvalue)
                {
                    uint[] birds = new uint[]
                    {
                    0x4000200C,
                    0x40002000,
                    0x40002008,
                    0x40002010
                    };
                    // Snapshot taken before any write so the restore loop can put the group back
                    // after the sequence.
                    foreach (uint i in birds)
                    {
                        olddic[i] = common_read_register(i);
                    }
                    common_write_register(0x4000200C, 0x35430880);

                    common_write_register(0x40002000, 9);
                    // Sampled directly after the write of 9 to offset 0x00 and before the later
                    // writes; only the low 8 bits are kept.
                    _ComparatorRole.m_InitializerAdapter = (byte)(common_read_register(0x40002018) & 0xff);

                    common_write_register(0x4000200C, 0x05430880);
                    common_write_register(0x40002008, 0x80020306);
                    common_write_register(0x40002000, 11);
                    common_write_register(0x4000200C, 0x05402800);

                    common_write_register(0x40002010, 131073);
                    common_write_register(0x40002000, 7);
                }
                else
                {
                    uint[] birds = new uint[]
                    {
                    0x4001DE0C,
                    0x4001DE00,
                    0x4001DE08,
                    0x4001DE10
                    };

                    foreach (uint i in birds)
                    {
                        olddic[i] = common_read_register(i);
                    }
                    common_write_register(0x4001DE0C, 0x35430880);

                    common_write_register(0x4001DE00, 9);

                    _ComparatorRole.m_InitializerAdapter = (byte)(common_read_register(0x4001DE18) & 0xff);
                    common_write_register(0x4001DE0C, 0x05430880);
                    common_write_register(0x4001DE08, 0x80020306);
                    common_write_register(0x4001DE00, 11);
                    common_write_register(0x4001DE0C, 0x05402800);
                    common_write_register(0x4001DE10, 131073);
                    common_write_register(0x4001DE00, 7);
                }
                // Restores each saved register, so of the whole sequence only the captured byte in
                // m_InitializerAdapter remains.
                foreach (KeyValuePair<uint, uint> kv in olddic)
                {
                    common_write_register(kv.Key, kv.Value);
                }

                processRole.log("Pin Enter code:" + _ComparatorRole.m_InitializerAdapter.ToString("X"));

            }
        }
        /// <summary>
        /// For the family accepted by ViewException with connection low byte 0xC8, it applies a
        /// register script from an embedded text resource. Each usable line has at least four comma
        /// fields, and fields 1 to 3 are hex address, value and mask. For example, "W,40000000,1,1"
        /// gives a masked write of bit 0 at 0x40000000. Field 0 is ignored.
        /// </summary>
        private void LogoutParser()
        {
            bool val = (_ComparatorRole.CollectComparator() & 0xff) == 0xC8;
            if (ProcConsumer.ViewException(_ComparatorRole.ResetComparator()) && val)
            {
                string[] cmdLine = WeldaRex.Properties.Resources.GD_QuadModeEnable.Split('\n');
                foreach (string i in cmdLine)
                {
                    // Blank lines and whole-line comments are skipped; Trim also removes the '\r'
                    // that splitting on '\n' leaves on CRLF text.
                    if (i.Trim().Length == 0) continue;
                    if (i.Trim().StartsWith("//")) continue;
                    string cmds = i;
                    // Text after "//" on a line is dropped before the fields are split.
                    if(cmds.IndexOf("//")!=-1)
                    {
                        cmds = cmds.Substring(0, i.IndexOf("//"));
                    }
                    cmds = cmds.Trim();
                    string[] xyz = cmds.Split(',');
                    // Lines with fewer than four fields are skipped, but a field that is not valid
                    // hex makes Convert.ToUInt32 throw and stops the script.
                    if (xyz.Length < 4) continue;
                    uint Addr = Convert.ToUInt32(xyz[1].Trim(), 16);
                    uint value = Convert.ToUInt32(xyz[2].Trim(), 16);
                    uint mask = Convert.ToUInt32(xyz[3].Trim(), 16);
                    common_write_register(Addr, value, mask);
                }
            }
        }

        /// <summary>
        /// Bit 5 of the same status register whose bit 2 InvokeParser uses; a read of 0x20 returns
        /// true.
        /// </summary>
        public bool CountParser()
        {
            uint v = common_read_register(0x4001E0B4);
            v = (uint)((v >> 5) & 0x0001);
            return v != 0;
        }

        /// <summary>
        /// Index 60 in the refRole bank is 0x4001CE00 + 240 = 0x4001CEF0; bit 15 decides the
        /// result, which OrderParser stores as descriptorAdapter.
        /// </summary>
        public bool CalcParser()
        {
            UInt32 v = OrderSingleton(60);
            return (v & 0x00008000) != 0;
        }

        /// <summary>
        /// The order matters here. _TestsAdapter is read first because ForgotBase reads it back
        /// through ResetComparator, and MapBase receives it directly. MapBase throws for an
        /// unrecognised family value, so this method can leave the adapter partly filled.
        /// </summary>
        public void OrderParser()
        {
            // Clears every adapter field except m_InitializerAdapter, so a byte captured by
            // InvokeParser survives re-identification.
            _ComparatorRole.DisableComparator();
            _ComparatorRole._TestsAdapter = RevertSingleton();
            _ComparatorRole._ConnectionAdapter = ManageBase();
            _ComparatorRole._ServiceAdapter = ForgotBase();
            _ComparatorRole.dispatcherAdapter= MapBase(_ComparatorRole._TestsAdapter);
            _ComparatorRole.descriptorAdapter = CalcParser();
        }
        /// <summary>
        /// Waits 2 ms, then attempts the first read of 0x4001CE7C up to three times. If all
        /// attempts fail, the last exception is thrown. For the ViewException family, the low byte
        /// of 0x4001CF40 is set to 0xA5 around the two writes and to 0xFF after them. The writes
        /// clear bits 12 to 14 of 0x4001CE7C and bit 3 of 0x4001CEA8.
        /// </summary>
        public void RestartParser()
        {
            Thread.Sleep(2);
            byte[] v = null;
            Exception ex = null;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    v = InterruptBase(0, 0x4001CE7C);
                    // The logged count is the zero-based index of the attempt that succeeded.
                    processRole.log("read alpha regi trytimes:" + i);
                    break;
                }
                catch (Exception exx)
                {
                    ex = exx;
                }
            }
            // v stays null only when all three attempts threw, so ex is always set when this
            // throws.
            if (v == null) throw ex;
            _ComparatorRole._TestsAdapter = RevertSingleton();

            uint kk = 0;
            if (ProcConsumer.ViewException(_ComparatorRole._TestsAdapter))
            {
                byte[] cf = InterruptBase(0, 0x4001CF40);
                // Keeps the upper 24 bits and replaces the low byte; 0x12345678 becomes
                // 0x123456A5.
                kk = BitConverter.ToUInt32(cf, 0) & 0XFFFFFF00;
                kk = kk | 0xA5;
                EnableBase(0, 0x4001CF40, kk);
            }

            // Uses the value from the retried read; 0x0000F00F & 0xFFFF8FFF gives 0x0000800F.
            uint j = BitConverter.ToUInt32(v, 0) & 0xFFFF8FFF;
            EnableBase(0, 0x4001CE7C, j);

            v = InterruptBase(0, 0x4001CEA8);
            j = BitConverter.ToUInt32(v, 0) & 0xFFFFFFF7;
            EnableBase(0, 0x4001CEA8, j);

            if (ProcConsumer.ViewException(_ComparatorRole._TestsAdapter))
            {
                // kk still holds the value written above, so OR-ing 0xFF turns 0x123456A5 into
                // 0x123456FF while keeping the upper bits.
                kk = kk | 0xff;
                EnableBase(0, 0x4001CF40, kk);
            }
        }
        /// <summary>
        /// Command 0xA1 with payload length_item, role count, cust_Position and role bytes. The
        /// length byte is 3 plus the role length, and the cast keeps only its low 8 bits, so 253
        /// role bytes give 0. The reply is parsed like the other one-byte-length replies.
        /// </summary>
        public byte[] ValidateParser(byte length_item, Byte cust_Position, byte[] role)
        {

            IndexerPublisherConnector mm = _RulesRole.MoveParser(0xA1);

            int length = 3 + role.Length;
            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)length);
            v.Add(length_item);
            v.Add((byte)role.Length);
            v.Add(cust_Position);
            if (role.Length != 0)
            {
                v.AddRange(role);
            }
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            // publisherRole false after the wait counts as failure whatever the reply holds; every
            // command in this class checks it this way.
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");

            // Reply byte 3 is the data length and data starts at byte 4. Copying stops at that
            // count or at the end of the reply, so a short reply returns fewer bytes without
            // error. A length of 0 still copies one byte, because the check follows the Add.
            length = mm.m_PageRole[3];
            List<byte> vv = new List<byte>();
            for (int i = 4; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }
            return vv.ToArray();
        }

        /// <summary>
        /// Command 0xA0 with firstZ, a count byte and vis; the declared length is 2 plus
        /// vis.Length, and only the success flag is checked.
        /// </summary>
        public void ConnectParser(byte firstZ, byte[] vis)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0xA0);

            int length = 2 + vis.Length;
            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)length);
            v.Add(firstZ);
            v.Add((byte)vis.Length);
            if (vis.Length != 0)
            {
                v.AddRange(vis);
            }
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// Command 0x93 with a single byte payload.
        /// </summary>
        public void ComputeParser(byte first)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x93);
            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)1);
            v.Add(first);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// Command 0xA0's sibling 0x92: num_asset, a 16-bit value in host byte order (little-endian
        /// on usual .NET platforms) and comp. That is three fixed bytes, which is why the length is
        /// 3 plus comp.Length.
        /// </summary>
        public void FindParser(byte num_asset, UInt16 indexOford, byte[] comp)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x92);

            int length = 3 + comp.Length;
            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)length);
            v.Add(num_asset);
            v.AddRange(BitConverter.GetBytes(indexOford));
            v.AddRange(comp);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// Command 0x91 with fixed length 4: param, 16-bit position and indexOf_comp. The reply
        /// uses the same byte-3 length and byte-4 data layout as ValidateParser.
        /// </summary>
        public byte[] RegisterParser(byte param, UInt16 visitor_Position, byte indexOf_comp)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x91);

            int length = 4;
            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)length);
            v.Add(param);
            v.AddRange(BitConverter.GetBytes(visitor_Position));
            v.Add(indexOf_comp);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            length = mm.m_PageRole[3];

            List<byte> vv = new List<byte>();
            for (int i = 4; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }

            return vv.ToArray();
        }

        /// <summary>
        /// Command 0x90 with empty payload. It takes data the same way as ValidateParser but throws
        /// with a hex dump when fewer than four bytes come back.
        /// </summary>
        public byte[] PrintParser()
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x90);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)0);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            int length = mm.m_PageRole[3];


            List<byte> vv = new List<byte>();
            for (int i = 4; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }

            if (vv.Count < 4) throw new Exception("get base info error:" + BitConverter.ToString(vv.ToArray()));
            return vv.ToArray();
        }

        /// <summary>
        /// For the ViewException family the result is the upper 24 bits of 0x4001CEEC; ForgotBase
        /// uses that register's low byte. Otherwise three fields are packed: the low 16 bits of
        /// 0x4001CED4, bits 0 to 5 of 0x4001CED8 at bit 16, and bits 8 and 9 of 0x4001CED8 at bit
        /// 22.
        /// </summary>
        public uint SetupParser()
        {
            if (ProcConsumer.ViewException(_ComparatorRole.ResetComparator()))
            {
                const uint CDDC_base = 0x4001CE00;
                uint value = common_read_register(CDDC_base + 0xEC);
                return value >> 8;
            }
            else
            {
                const uint CMU_base = 0x4001CE00;
                uint v = common_read_register(CMU_base + 0xD4);
                uint value = common_read_register(CMU_base + 0xD8);
                uint v3 = value;
                v = v & 0x0000FFFF;

                value = (value >> 8) & 3;
                v3 = v3 & 0x3F;
                // Example: D4 = 0xABCD1234 and D8 = 0x0000032A give v = 0x1234, v3 = 0x2A, value =
                // 3, so 0x1234 | 0x2A0000 | 0xC00000 = 0xEA1234.
                return v | (v3 << 16) | (value << 22);
            }
        }

        /// <summary>
        /// Reads a 144-byte block from offset 0 with block type 1 and parses a header after its
        /// first four bytes. observerHelper then decides the record size. Value 2 reads 128 more
        /// bytes and builds from 16 + 256 bytes, value 1 builds from 16 + 128 bytes, and any other
        /// value throws. ispolling is computed from the family value and passed to the built
        /// object.
        /// </summary>
        public AdvisorVisitor RestartSingleton()
        {

            uint offset, size;
            offset = 0;
            size = 128 + 16;
            byte ispolling = WeldaRex.Rules.DatabaseAdvisorRule.IncludeException(_ComparatorRole.ResetComparator());

            List<byte> datalist = ComputeSingleton(offset, size);
            AdvisorVisitor.FieldHelper fs = null;
            using (BinaryReader br = new BinaryReader(new MemoryStream(datalist.ToArray())))
            {
                br.ReadBytes(4);
                fs = AdvisorVisitor.FieldHelper.PrepareProduct(br);
            }

            if (fs.observerHelper == 2)
            {
                // The second block starts at offset 144, directly after the first, and is appended
                // so both parses skip the same four leading bytes.
                List<byte> datalist2 = ComputeSingleton(size, 128);
                datalist.AddRange(datalist2);
                using (MemoryStream ms = new MemoryStream(datalist.ToArray()))
                {
                    BinaryReader br2 = new BinaryReader(ms);
                    br2.ReadBytes(4);
                    return new AdvisorVisitor(br2.ReadBytes(16 + 128 * 2), ispolling);
                }
            }
            else if (fs.observerHelper == 1)
            {

                using (MemoryStream ms = new MemoryStream(datalist.ToArray()))
                {
                    BinaryReader br2 = new BinaryReader(ms);
                    br2.ReadBytes(4);
                    // After skipping four bytes the stream holds at least 140 bytes.
                    // BinaryReader.ReadBytes returns fewer than 144 when the stream ends first.
                    return new AdvisorVisitor(br2.ReadBytes(16 + 128), ispolling);
                }
            }
            else
            {
                throw new Exception("Covenant type の変数 が取得できませんでした.値:" + fs.observerHelper);
            }
        }

        /// <summary>
        /// Downloads attr to info_Z between two SetBase calls. The first call uses the fixed
        /// parameter and the second passes the load address. CloneBase sends the block header and
        /// its pages.
        /// </summary>
        public void AddParser(uint info_Z, byte[] attr)
        {


            List<byte> dicdata = new List<byte>();
            dicdata.AddRange(attr);

            SetBase(false, 0);

            uint sd = (uint)(dicdata.Count);
            CloneBase(info_Z, sd, dicdata);

            SetBase(true, info_Z);

            processRole.log(m_InfoRole + "MD5 値の check 中...");
        }

        /// <summary>
        /// Branches on the family value. The exact m_MockPublisher value downloads one embedded
        /// image to 0x2001A000. The exact _PrinterPublisher value downloads another to 0x2001D000
        /// and then restarts with RemoveBase. The SearchException or ViewException families only
        /// restart. Any other value does nothing. Each download uses the same SetBase, CloneBase,
        /// SetBase order as AddParser.
        /// </summary>
        public void FillParser()
        {


            if (_ComparatorRole.ResetComparator() == ProcConsumer.m_MockPublisher)
            {
                SetBase(false, 0);

                byte[] dicdata = WeldaRex.Properties.Resources.PRU267C_plugin_20190507;
                uint addr = 0x2001A000;
                uint sd = (uint)(dicdata.Length);
                List<byte> dd = new List<byte>();
                dd.AddRange(dicdata);
                CloneBase(addr, sd, dd);

                SetBase(true, addr);

                processRole.log(m_InfoRole + "MD5 値の check 中...");
            }
            else if (_ComparatorRole.ResetComparator() == ProcConsumer._PrinterPublisher)
            {

                SetBase(false, 0);

                byte[] dicdata = WeldaRex.Properties.Resources.PRU267G_plugin_20190808;
                uint addr = 0x2001D000;
                uint sd = (uint)(dicdata.Length);
                List<byte> dd = new List<byte>();
                dd.AddRange(dicdata);
                CloneBase(addr, sd, dd);

                SetBase(true, addr);

                processRole.log(m_InfoRole + "MD5 値の check 中...");

                //再起動を行う
                RemoveBase();

                processRole.log(m_InfoRole + "再起動した！アプリケーション側から通信してください。");
            }
            else if (ProcConsumer.SearchException(_ComparatorRole.ResetComparator()) || ProcConsumer.ViewException(_ComparatorRole.ResetComparator()))
            {


                //再起動を行う
                RemoveBase();

                processRole.log(m_InfoRole + "再起動した！アプリケーション側から通信してください。");

            }

        }
        /// <summary>
        /// Downloads a further embedded image to 0x2001B000 through AddParser, with no restart
        /// afterwards.
        /// </summary>
        public void RevertParser()
        {
            byte[] dicdata = WeldaRex.Properties.Resources.PRU279C_plugin_20210318;
            uint addr = 0x2001B000;
            AddParser(addr, dicdata);
        }

        /// <summary>
        /// Three-word command 1 with zero parameters; the device must return the command id itself,
        /// otherwise this throws.
        /// </summary>
        internal void CancelBase()
        {
            uint cmdid = 0x1;
            uint param1 = 0;
            uint param2 = 0;
            uint res = StartBase(cmdid, param1, param2);
            if (res != cmdid) throw new Exception("BL_CMD_JUMP_TO_RAM");

            processRole.log("再起動中...");
        }
        /// <summary>
        /// Command 0 with a fixed first parameter; the second is flags_attr when iskey is true and
        /// a fixed value otherwise. A reply other than 0 throws, naming which form failed.
        /// </summary>
        private void SetBase(bool iskey, uint flags_attr)
        {
            const uint BL_CMD_PR_SET = (0x00);
            uint param1 = (0xBABEFACE);
            uint param2 = iskey ? flags_attr : (0xDEADFACE);
            uint res = StartBase(BL_CMD_PR_SET, param1, param2);
            if (res != 0) throw new Exception("PR_SET(" + iskey + ") failed");
        }
        /// <summary>
        /// Same command id 0 as SetBase but with both parameters zero; here success is a reply of
        /// 1, not 0.
        /// </summary>
        public void PrepareBase()
        {
            const uint BL_CMD_AM_SECURITY_EN = 0x00;
            uint param1 = 0;
            uint param2 = 0;
            uint res = StartBase(BL_CMD_AM_SECURITY_EN, param1, param2);
            if (res != 0x1) throw new Exception("BL_CMD_AM_SECURITY_EN");
        }

        /// <summary>
        /// Command 0 with parameters 0 and 4; it requires a reply of 1.
        /// </summary>
        public void SortBase()
        {
            const uint BL_CMD_AM_STATUS_LOCK = 0x00;
            uint param1 = 0;
            uint param2 = 4;
            uint res = StartBase(BL_CMD_AM_STATUS_LOCK, param1, param2);
            if (res != 0x1) throw new Exception("BL_CMD_AM_STATUS_LOCK");
        }
        /// <summary>
        /// Erases greedily from addr. A 64 KiB aligned address with more than 64 KiB left uses
        /// PopBase, and a 32 KiB aligned address with more than 32 KiB left uses CustomizeBase. Any
        /// other address erases one 4 KiB page through VerifyBase. Example: addr 0 and len 0x18000
        /// give one 64 KiB step, then eight pages, because exactly 0x8000 left is not more than
        /// 0x8000.
        /// </summary>
        public void common_flash_erase(uint addr, uint len, int timeout = 10000)
        {
            uint PAGE_ERASE_SZ = (0x00001000);

            uint SECTOR_ERASE_SZ = (0x00008000);
            uint CHIP_ERASE_SZ = (0x00010000);

            uint curAddr;

            for (curAddr = addr; ; )
            {
                uint lenRem = len - (curAddr - addr);

                uint eraseSz = PAGE_ERASE_SZ;

                if ((lenRem > CHIP_ERASE_SZ) && ((curAddr % CHIP_ERASE_SZ) == 0))
                {
                    eraseSz = CHIP_ERASE_SZ;
                    PopBase(curAddr);
                }
                else if ((lenRem > SECTOR_ERASE_SZ) && ((curAddr % SECTOR_ERASE_SZ) == 0))
                {
                    eraseSz = SECTOR_ERASE_SZ;
                    CustomizeBase(curAddr);
                }
                else
                {
                    VerifyBase(curAddr);
                }

                curAddr += eraseSz;

                // The last step may pass the end. For len 2244 (0x8C4) from 0, one page ends at
                // 0x1000 and the log shows 0x73C. Even len 0 erases one page, because the check
                // follows the first step.
                if (curAddr >= addr + len)
                {
                    Console.WriteLine("over erase range:" + (curAddr - (addr + len)).ToString("X"));
                    break;
                }
            }
        }
        /// <summary>
        /// Does nothing unless the low byte of the connection value is 0x85. Bits 8 to 15 then
        /// choose the mode: 0x60 calls CreateBase without polling, 0x42 with polling, and any other
        /// value does nothing. For example, 0x6085 selects 0x60.
        /// </summary>
        public void WriteBase(bool isi)
        {
            if ((_ComparatorRole.CollectComparator() & 0xff) != 0x85) return;
            uint protype = (_ComparatorRole.CollectComparator() >> 8) & 0xff;
            if (protype == 0x60)
            {
                bool pol = false;
                CreateBase(isi, pol);
            }
            else if (protype == 0x42)
            {
                bool pol = true;
                CreateBase(isi, pol);
            }
        }

        /// <summary>
        /// Command 0xFACB. param1 is 1 for polling and 0 otherwise. param2 is 0x80 (non-polling) or
        /// 0x10 (polling) when islast, else 0. In every branch the accepted reply equals the param2
        /// that was sent.
        /// </summary>
        public void CreateBase(bool islast, bool loadpol)
        {
            const uint BL_CMD_FLASH_CRITICAL = 0xFACB;
            uint param1 = loadpol ? (1U) : 0U;
            uint param2 = islast ? 0x80U : 0U;
            if (loadpol) param2 = (islast ? 0x10U : (uint)(0));

            uint res = StartBase(BL_CMD_FLASH_CRITICAL, param1, param2);
            if (islast)
            {
                if (loadpol)
                {
                    if (res != 0x10U) throw new Exception("BL_CMD_FLASH_CRITICAL(last,polling(" + (loadpol ? "true" : "false") + ")) failed");
                }
                else
                {
                    if (res != 0x80U) throw new Exception("BL_CMD_FLASH_CRITICAL(last,polling(" + (loadpol ? "true" : "false") + ")) failed");
                }

            }
            else
            {
                if (res != (uint)(0)) throw new Exception("BL_CMD_FLASH_CRITICAL(last,polling(" + (loadpol ? "true" : "false") + ")) failed");
            }
        }
        /// <summary>
        /// Command 0xFA with parameters 0 and 3, returning the raw reply. The same command with 0
        /// and 2 is ManageBase, and with the fixed value is DeleteBase.
        /// </summary>
        public uint PatchBase()
        {
            const uint BL_CMD_CFC_STATUS = (0x00FA);
            uint param1 = (uint)(0);
            uint param2 = (0x03);
            return StartBase(BL_CMD_CFC_STATUS, param1, param2);
        }

        /// <summary>
        /// Command 0xFA with sub-code 1 and an address; common_flash_erase uses it for single 4 KiB
        /// steps and requires a reply of 1.
        /// </summary>
        public void VerifyBase(uint setup)
        {
            const uint BL_CMD_CFC_STATUS = (0x00FA);
            uint param1 = (uint)(0x01);
            uint param2 = (uint)(setup);
            uint res = StartBase(BL_CMD_CFC_STATUS, param1, param2);
            if (res != 1) throw new Exception("common_flash_cache_push_page failed");
        }

        /// <summary>
        /// Sub-code 2 of command 0xFA, used by common_flash_erase for 32 KiB aligned steps; a reply
        /// other than 1 throws.
        /// </summary>
        public void CustomizeBase(uint asset)
        {
            const uint BL_CMD_CFC_STATUS = (0x00FA);
            uint param1 = (uint)(0x02);
            uint param2 = (uint)(asset);
            uint res = StartBase(BL_CMD_CFC_STATUS, param1, param2);
            if (res != 1) throw new Exception("common_flash_cache_write_8byte failed");
        }
        /// <summary>
        /// Sub-code 3 of command 0xFA, used by common_flash_erase for 64 KiB aligned steps; a reply
        /// other than 1 throws.
        /// </summary>
        public void PopBase(uint startspec)
        {
            const uint BL_CMD_CFC_STATUS = (0x00FA);
            uint param1 = (uint)(0x03);
            uint param2 = (uint)(startspec);
            uint res = StartBase(BL_CMD_CFC_STATUS, param1, param2);
            if (res != 1) throw new Exception("common_flash_cache_write_8byte failed");
        }

        /// <summary>
        /// Command 0xFA with sub-code 0 and a fixed second parameter. The wait is 10 s, raised to
        /// 32 s when InfoSerializer.RemoveProcess accepts the connection value. IncludeBase calls
        /// it first, because its later writes do not erase.
        /// </summary>
        public void DeleteBase()
        {
            const uint BL_CMD_CFC_STATUS = (0x00FA);
            uint param1 = (uint)(0x00);
            uint param2 = (0xBEEFFACE);
            int tt = 10000;
            if(InfoSerializer.RemoveProcess(this._ComparatorRole.CollectComparator())) tt = 32000;
            // The named argument sets StartBase's reply timeout, not a command field.
            uint res = StartBase(BL_CMD_CFC_STATUS, param1, param2,connection2_ID:tt);
            if (res != 1) throw new Exception("common_flash_cache_erase failed");
        }

        /// <summary>
        /// Command 0xFACC over addr and len, returning the device's checksum; ValidateSingleton
        /// compares it with a local VisitorVisitor.ManageDatabase value.
        /// </summary>
        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            const uint BL_CMD_FL_CRC16_STATUS = (0xFACC);
            uint param1 = (addr);
            uint param2 = (len);
            return StartBase(BL_CMD_FL_CRC16_STATUS, param1, param2,  timeout);
        }

        /// <summary>
        /// Delegates to AwakeBase, so the same 4-byte alignment rules apply.
        /// </summary>
        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            return AwakeBase(addr, len, timeout);
        }
        /// <summary>
        /// Both address and length must be multiples of 4; 0x1002 throws before anything is sent.
        /// Command 0xFACF then returns the device's CRC32 over the range.
        /// </summary>
        public uint AwakeBase(uint spec_counter, uint indexOf_b, int mean_dic = 3000)
        {
            if ((spec_counter % 4) != 0) throw new Exception("start(center,length) center is not 4 bytes align");
            if ((indexOf_b % 4) != 0) throw new Exception("start(center,length) length is not 4 bytes align");

            const uint BL_CMD_FL_CRC32_STATUS = (0xFACF);
            uint param1 = spec_counter;
            uint param2 = indexOf_b;
            return StartBase(BL_CMD_FL_CRC32_STATUS, param1, param2,  mean_dic);
        }
        /// <summary>
        /// Command 0xE0 with info_ID and a 16-bit value in host byte order, giving length 3; only
        /// the success flag is checked.
        /// </summary>
        public void LoginBase(byte info_ID, ushort flags_selection)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0xE0);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)3);
            v.Add(info_ID);
            v.AddRange(BitConverter.GetBytes(flags_selection));
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }
        /// <summary>
        /// OrderParser stores this reply as the connection value, whose low byte and next byte
        /// drive InvokeParser, LogoutParser and WriteBase.
        /// </summary>
        public uint ManageBase()
        {
            const uint BL_CMD_AM_STATUS = 0x00FA;
            uint param1 = 0;
            uint param2 = 2;
            return StartBase(BL_CMD_AM_STATUS, param1, param2);
        }

        /// <summary>
        /// Reads 0x4001E000 + 0x688; this is the family value that the ProcConsumer checks and
        /// exact comparisons work on.
        /// </summary>
        public uint RevertSingleton()
        {
            uint SIM_base = 0x4001E000;
            uint SIM_R1 = SIM_base + 0x688;
            return common_read_register(SIM_R1);
        }

        /// <summary>
        /// Exact matches are tested before the family predicates, so those two values never reach
        /// the predicate branches. Each branch takes a 4-bit field from its own register: bits 0 to
        /// 3 of +0xFC, bits 8 to 11 of +0xCC, or bits 28 to 31 of +0xE8. For example, 0xA0000000 at
        /// +0xE8 gives 0xA. The InsertException family returns 0xFF without a read, and anything
        /// else throws.
        /// </summary>
        public byte MapBase(uint previousconfig)
        {
            const uint CDDC_base = 0x4001CE00;
            if (previousconfig == ProcConsumer.m_MockPublisher)
            {
                //match_code
                uint reg = CDDC_base + 0xFC;
                uint v = common_read_register(reg);
                return (byte)(v & 0x0F);
            }
            else if (previousconfig == ProcConsumer._PrinterPublisher)
            {
                //system_model
                uint reg = CDDC_base + 0xCC;
                uint v = common_read_register(reg);
                return (byte)((v >> 8) & 0x0F);
            }
            else if (ProcConsumer.SearchException(previousconfig))
            {
                //system_model
                uint reg = CDDC_base + 0xCC;
                uint v = common_read_register(reg);
                return (byte)((v >> 8) & 0x0F);
            }
            else if (ProcConsumer.ViewException(previousconfig))
            {
                uint reg = CDDC_base + 0xE8;
                uint v = common_read_register(reg);
                return (byte)((v >> 28) & 0x0F);
            }
            else if (ProcConsumer.InsertException(previousconfig))
            {
                return 0xff;
            }
            else
            {
                throw new Exception("warning-get map_type value is  is unknown:" + previousconfig.ToString("X"));
            }
        }
        /// <summary>
        /// For the ViewException family it takes the low byte of +0xEC; otherwise it takes bits 5
        /// to 12 of +0xE0, so 0x00001FE0 gives 0xFF.
        /// </summary>
        public byte ForgotBase()
        {
            if (ProcConsumer.ViewException(_ComparatorRole.ResetComparator()))
            {
                const uint CDDC_base = 0x4001CE00;
                uint v = common_read_register(CDDC_base + 0xEC);
                return (byte)(v & 0XFF);
            }
            else
            {

                const uint CMU_base = 0x4001CE00;
                uint v = CMU_base;
                v = CMU_base + 0xE0;
                uint value = common_read_register(v);
                return (byte)((value >> 5) & 0xFF);
            }
        }

        /// <summary>
        /// Command 0xFC with one payload byte, waiting map milliseconds. A reply shorter than 8
        /// bytes throws, and everything from byte 5 onward is returned without using a length
        /// field.
        /// </summary>
        public byte[] DisableBase(byte param_amount = 1, int map = 2000)
        {

            IndexerPublisherConnector mm = _RulesRole.MoveParser(0xFc);
            List<byte> cmd = new List<byte>();
            {
                cmd.AddRange(m_InstanceRole);
                cmd.Add((byte)0xfc);
                cmd.Add((byte)1);
                cmd.Add(param_amount);
            }
            PublishParser(cmd.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(map);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            if (mm.m_PageRole.Length < 8) throw new Exception(mm.m_ThreadRole + " - has a failure length");
            List<byte> d = new List<byte>();
            for (int i = 5; i < mm.m_PageRole.Length; i++)
            {
                d.Add(mm.m_PageRole[i]);
            }
            return d.ToArray();
        }
        /// <summary>
        /// Writes the header record at address 0. It builds two 0xFF bytes, a 16-bit CRC from
        /// RuleFieldWatcher.CalculateParser and the key's bytes, passed through CalcSerializer. It
        /// then writes with block type 1, reads the same length back and compares
        /// VisitorVisitor.ManageDatabase checksums of both, logging both sides and throwing on
        /// mismatch.
        /// </summary>
        public void GetBase(AdvisorVisitor key,bool calcvis = true)
        {

            ushort crc16 = RuleFieldWatcher.CalculateParser(this, _ComparatorRole.ResetComparator());

            // When calcvis is true the first 2244 bytes are erased; per common_flash_erase that is
            // one 4 KiB page erase.
            if(calcvis) common_flash_erase(0, (uint)(2244), 10000);

            List<byte> config = new List<byte>();
            config.AddRange(new byte[2] { 0xff, 0xff });
            config.AddRange(BitConverter.GetBytes(crc16));
            config.AddRange(key.CheckDatabase());

            // ConnectSingleton rejects data whose length is not a multiple of 4, so the buffer
            // must leave this call with such a length.
            PrototypeObserverService.CalcSerializer(config, 4, 0xff);

            uint length = (uint)(config.Count);
            ConnectSingleton(0, config.ToArray(), 10000);

            List<byte> list = ComputeSingleton(0, length, 10000);
            uint mycrc = VisitorVisitor.ManageDatabase(config.ToArray());
            uint mycrc2 = VisitorVisitor.ManageDatabase(list.ToArray());

            if (mycrc != mycrc2)
            {
                processRole.log("write messg:" + BitConverter.ToString(config.ToArray()));
                processRole.log("reade messg:" + BitConverter.ToString(list.ToArray()));
                processRole.log("write crc=" + mycrc.ToString("X"));
                processRole.log("reade crc=" + mycrc2.ToString("X"));
                throw new Exception("write file data has failed,crc compare is mismatch");
            }
        }

        /// <summary>
        /// Full write, returning elapsed seconds. DeleteBase erases, WriteBase(true) opens the mode
        /// chosen from the connection value, and GetBase writes the header without its own erase.
        /// Each field is written without per-region erase, and WriteBase(false) comes last. The
        /// only erase on this path is the one in DeleteBase.
        /// </summary>
        public double IncludeBase(RepositoryField config)
        {
            //reset the error index
            InitParser();

            DateTime s = DateTime.Now;
            DeleteBase();
            WriteBase(true);

            AdvisorVisitor dt = config.CancelPage();

            GetBase(dt,false);

            //2つ目以降の文件を書き込みます
            AdvisorVisitor.ConnectionPageDeSerializer pb;
            foreach (RepositoryField.DatabaseHelper fl in config._RegField)
            {
                // Fields whose name has no entry in the header record are skipped silently rather
                // than failing the write.
                pb = dt.InsertDatabase(fl.errorHelper);
                if (pb == null)
                {
                    continue;
                }
                ValidateSingleton(pb,fl, false);
            }

            WriteBase(false);


            DateTime e = DateTime.Now;
            TimeSpan time = e.Subtract(s);
            return time.TotalSeconds;
        }

        /// <summary>
        /// Writes one field and verifies it. The target is the entry's classConsumer and
        /// _IndexerConsumer, unless cont.CustomizeProduct() moves it: the address gains
        /// paramsHelper._CodeAdapter and the size becomes proxyAdapter. For example, 0x8000 plus
        /// 0x200 gives 0x8200. The data, after CalcSerializer, must fit that size. Afterwards the
        /// raw payload length, not the processed one, is added to ruleRole.
        /// </summary>
        public void ValidateSingleton(AdvisorVisitor.ConnectionPageDeSerializer spec, RepositoryField.DatabaseHelper cont,  bool isstate = true)
        {
            //reset のインデックスを行う
            productRole = 0;


            List<byte> data = new List<byte>();
            data.AddRange(cont._PublisherHelper);
            PrototypeObserverService.CalcSerializer(data, 4, 0xff);

            Console.WriteLine("raw length=" + cont._PublisherHelper.Length);
            Console.WriteLine("cry length=" + data.Count);

            uint initAddr = spec.classConsumer;
            uint size = spec._IndexerConsumer;
            if (cont.CustomizeProduct())
            {
                // A relocated field needs a present and valid paramsHelper; either failure throws
                // before any write.
                if (cont.paramsHelper == null) throw new Exception("base info error " + cont.errorHelper + " where_descriptor:" + cont.AwakeProduct() + " index status=");
                if (!cont.paramsHelper.AwakeComparator()) throw new Exception("base info error " + cont.errorHelper + " where_descriptor:" + cont.AwakeProduct() + " index status=");
                initAddr += cont.paramsHelper._CodeAdapter;
                size = cont.paramsHelper.proxyAdapter;
            }


            if (data.Count > size)
            {
                throw new Exception("base info error " + cont.errorHelper +",datalength is " + data.Count.ToString("X") + " base in space size is:" + size.ToString("X") + " byte,not find valid space address!");
            }

            // Only when isstate is true is the target range erased here; IncludeBase passes false
            // and relies on DeleteBase.
            if (isstate)
            {
                //erase for write to advisor,avoid crc compare error
                common_flash_erase(initAddr, size, 10000);
            }

            uint usedlenth = (uint)(data.Count);
            ConnectSingleton(initAddr, data.ToArray(), 10000);


            // The SearchException, ViewException and InsertException families check with CRC32
            // through AwakeBase. There the address and written length must be multiples of 4 or
            // that call throws. Other families use the CRC16 command.
            if (ProcConsumer.SearchException(_ComparatorRole._TestsAdapter) || ProcConsumer.ViewException(_ComparatorRole._TestsAdapter) || ProcConsumer.InsertException(_ComparatorRole._TestsAdapter))
            {
                uint crc32 = CollectionResolver.ValidateListener(data.ToArray(), 0xFFFFFFFF);
                uint mcrc32 = common_flash_get_crc32(initAddr, usedlenth, 3000);
                Console.WriteLine("crc(local)=" + crc32.ToString("X"));
                Console.WriteLine("crc(monit)=" + mcrc32.ToString("X"));
                if (crc32 != mcrc32)
                {
                    processRole.log("write crc=" + crc32.ToString("X"));
                    processRole.log("reade crc=" + mcrc32.ToString("X"));
                    throw new Exception("crc check fail:" + cont.errorHelper);
                }
            }
            else
            {
                uint crc16 = VisitorVisitor.ManageDatabase(data.ToArray());
                uint mcrc16 = common_flash_get_crc16(initAddr, usedlenth, 3000);
                Console.WriteLine("crc16(local)=" + crc16.ToString("X"));
                Console.WriteLine("crc16(monit)=" + mcrc16.ToString("X"));
                if (crc16 != mcrc16)
                {
                    processRole.log("write crc=" + crc16.ToString("X"));
                    processRole.log("reade crc=" + mcrc16.ToString("X"));
                    throw new Exception("crc check fail:" + cont.errorHelper);
                }
            }
            //オフセットはインクリメントする
            ruleRole += cont._PublisherHelper.Length;

            //reset のインデックスを行う
            productRole = 0;
        }
        /// <summary>
        /// Sends a type 0 block header for min_reference and indexOf_connection, then each 240-byte
        /// page through PushBase with an acknowledgement. 240 stays under PushBase's 255-byte
        /// limit.
        /// </summary>
        public void CloneBase(uint min_reference, uint indexOf_connection, List<byte> third)
        {

            const int PAGE_MIN_LEN = 0X00F0;

            List<List<byte>> pages = PrototypeObserverService.ChangeSerializer(third.ToArray(), PAGE_MIN_LEN, false);

            TestBase(0, min_reference, indexOf_connection);

            foreach (List<byte> pg in pages)
            {
                PushBase(pg.ToArray());
            }
        }

        /// <summary>
        /// Requires a non-empty token whose length is a multiple of 4. It sends a type 1 header,
        /// then splits the token into 240-byte pages, or 512-byte pages sent with ExcludeBase for
        /// the SearchException and ViewException families. The pipelined branch sends the first two
        /// pages without waiting and the rest with waits. It then polls _RulesRole.EnableParser up
        /// to 400 times, 15 ms apart, until that count reaches the page count, and throws if it
        /// never does.
        /// </summary>
        public void ConnectSingleton(uint iLow, byte[] token, int offset_util = 10000)
        {
            if (token == null || token.Length == 0) throw new Exception("token is null");
            if ((token.Length % 4) != 0) throw new Exception("SetConfigData error");

            int PAGE_MIN_LEN = 0X00F0;

            bool isF160 = ProcConsumer.SearchException(_ComparatorRole._TestsAdapter) || ProcConsumer.ViewException(_ComparatorRole._TestsAdapter);
            if (isF160)
            {
                PAGE_MIN_LEN = 0X200;
            }
            List<List<byte>> pages = PrototypeObserverService.ChangeSerializer(token, PAGE_MIN_LEN, false);

            uint useBytes = (uint)token.Length;
            TestBase(1, iLow, useBytes);

            _SingletonRole = 0;
            broadcasterRole = 0;
            if (tagRole)
            {
                // The previous state is kept so the finally block can restore it and switch
                // ReadParser off even when a send or the final wait throws.
                bool statefor30 = _RulesRole.m_StateRole;
                try
                {
                    int win = 2;
                    _RulesRole.ReadParser(true);
                    _RulesRole.m_StateRole = AnnotationRole.m_AdapterRole;
                    for (int i = 0; i < win && i < pages.Count; i++)
                    {
                        if (isF160) ExcludeBase(pages[i].ToArray(), false); else PushBase(pages[i].ToArray(), false);
                    }
                    for (int i = win; i < pages.Count; i++)
                    {

                        if (isF160) ExcludeBase(pages[i].ToArray()); else PushBase(pages[i].ToArray());
                    }

                    for (int i = 0; i < 400; i++)
                    {
                        if (_RulesRole.EnableParser() >= pages.Count)
                        {
                            // The return still runs the finally block, so the pipeline settings
                            // are restored before leaving.
                            return;
                        }
                        Thread.Sleep(15);
                    }
                    throw new Exception(m_InfoRole + "some banch did not finish: left " + _RulesRole.EnableParser() + ":" + pages.Count);

                }
                finally
                {
                    _RulesRole.ReadParser(false);
                    _RulesRole.m_StateRole = statefor30;
                }
            }

            // Reached only when tagRole is false; each page then waits for its own
            // acknowledgement.
            foreach (List<byte> pg in pages)
            {
                if (isF160) ExcludeBase(pg.ToArray()); else PushBase(pg.ToArray());
            }
        }

        /// <summary>
        /// An address or length of all ones marks an entry that cannot be read, so both are
        /// rejected before reading the block with type 1.
        /// </summary>
        public List<byte> ResolveBase(AdvisorVisitor.ConnectionPageDeSerializer reference, int indexOf_attr = 10000)
        {
            if (reference.classConsumer == 0xFFFFFFFF) throw new Exception(reference.m_RegistryConsumer.ToString() + "\'s readblockbyaddr value is invalid");
            if (reference._IndexerConsumer == 0xFFFFFFFF) throw new Exception(reference.m_RegistryConsumer.ToString() + "\'s readblockbyaddr value is invalid");

            return ComputeSingleton(reference.classConsumer, reference._IndexerConsumer, indexOf_attr);
        }

        /// <summary>
        /// Type 1 block read, the same type byte ConnectSingleton uses for its write header;
        /// CollectBase below is the type 0 form.
        /// </summary>
        public List<byte> ComputeSingleton(uint param, uint predX, int consumer_X = 10000)
        {
            return RateBase(1, param, predX, consumer_X);
        }

        public List<byte> CollectBase(uint idx_first, uint columnconnection, int templateY = 10000)
        {
            return RateBase(0, idx_first, columnconnection, templateY);
        }

        /// <summary>
        /// Sends the read header with command 0x23, then pulls chunks through InstantiateBase until
        /// at least dic_amount bytes arrive. The last chunk can take the result past dic_amount.
        /// The timeout is checked after each chunk, so one slow chunk can overrun it by its own
        /// 2000 ms wait. On any failure the counter is logged, ExcludeParser is called and the
        /// exception rethrown.
        /// </summary>
        public List<byte> RateBase(byte instance_Position, uint map_Low, uint dic_amount, int visitor2_amount = 10000)
        {
            FlushBase(instance_Position, map_Low, dic_amount);

            List<byte> list = new List<byte>();

            DateTime s = DateTime.Now;
            bool is30PL = ProcConsumer.SearchException(_ComparatorRole._TestsAdapter);
            //慢速通知
            bool state160 = _RulesRole.m_StateRole;
            try
            {
                _RulesRole.m_StateRole = AnnotationRole.m_AdapterRole;
                while (true)
                {
                    byte[] tmp = InstantiateBase();

                    list.AddRange(tmp);
                    if (list.Count >= dic_amount) break;//通信終了

                    TimeSpan w = DateTime.Now.Subtract(s);
                    if (w.TotalMilliseconds > visitor2_amount) throw new Exception("ReadChunl 通信下タイムアウト");
                }
            }
            catch (Exception ex)
            {
                //error end
                processRole.log("{0901}CR_COUTER:" + _RulesRole.ListParser());
                _RulesRole.ExcludeParser();
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike, so the state switched for the read never
                // stays set.
                _RulesRole.m_StateRole = state160;
            }
            return list;
        }

        /// <summary>
        /// Command 0x4F with an empty payload; only the success flag is checked.
        /// </summary>
        public void ResetBase()
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x4f);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)0);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// Command 0x30 with length 1 and a payload byte of 1.
        /// </summary>
        internal void MoveBase()
        {
            IndexerPublisherConnector cm1 = _RulesRole.MoveParser(0x30);

            List<byte> pcc1 = new List<byte>();
            pcc1.AddRange(m_InstanceRole);
            pcc1.Add(cm1.serializerRole);
            pcc1.Add(01);
            pcc1.Add((byte)1);
            PublishParser(pcc1.ToArray(), cm1.m_ThreadRole, true);
            cm1.RateParser(2000);
            if (!cm1.publisherRole) throw new Exception(cm1.m_ThreadRole + " - has a failure return");
        }
        /// <summary>
        /// Command 0xF0 with empty payload; FillParser calls it and then logs that the device has
        /// restarted.
        /// </summary>
        public void RemoveBase()
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0xF0);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)0x00);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }
        /// <summary>
        /// Command 38 with a 16-bit length, so up to 512 bytes fit where one byte could not. The
        /// data must be a multiple of 16, so 32 bytes pass and 40 throw. The reply length is the
        /// 16-bit value at byte 3, and data starts at byte 5.
        /// </summary>
        public byte[] QueryBase(byte[] asset)
        {
            if (asset.Length > 512) throw new Exception("rawdata length should be less than 512");
            if ((asset.Length % 16) != 0) throw new Exception("rawdata length should be 16 bytes align");
            UInt16 len = (UInt16)(asset.Length);

            IndexerPublisherConnector mm = _RulesRole.MoveParser(38);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.AddRange(BitConverter.GetBytes(len));
            v.AddRange(asset);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            int length = BitConverter.ToInt16(mm.m_PageRole, 3);

            List<byte> vv = new List<byte>();
            for (int i = 5; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }

            return vv.ToArray();
        }

        /// <summary>
        /// Same command 38 and 512-byte limit as QueryBase but with no 16-byte alignment. It waits
        /// only when iscfg is true, which lets ConnectSingleton send its first two pages
        /// unacknowledged. Sent bytes are added to productRole.
        /// </summary>
        public void ExcludeBase(byte[] reference, bool iscfg = true)
        {
            if (reference.Length > 512) throw new Exception("rawdata length should be less than 512");
            UInt16 len = (UInt16)(reference.Length);

            IndexerPublisherConnector mm = _RulesRole.MoveParser(38);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.AddRange(BitConverter.GetBytes(len));
            v.AddRange(reference);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            if (iscfg)
            {
                mm.RateParser(2000);
                if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            }

            productRole += reference.Length;
        }
        /// <summary>
        /// Command 38 with a zero 16-bit length returns data using the same 16-bit length at byte 3
        /// as QueryBase; the counter is logged before throwing on failure.
        /// </summary>
        public byte[] ListBase()
        {

            IndexerPublisherConnector mm = _RulesRole.MoveParser(38);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)0);
            v.Add((byte)0);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole)
            {
                processRole.log("{0901}CR_COUTER:" + _RulesRole.ListParser());
                throw new Exception(mm.m_ThreadRole + " - has a failure return");
            }
            int length = BitConverter.ToInt16(mm.m_PageRole, 3);

            List<byte> vv = new List<byte>();
            for (int i = 5; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }

            return vv.ToArray();
        }

        /// <summary>
        /// Average milliseconds per PushBase since ConnectSingleton last reset the totals, rounded
        /// to four places; 30 ms over 4 calls gives 7.5, and no calls gives 0.
        /// </summary>
        public double ChangeBase()
        {
            if (broadcasterRole <= 0) return 0;
            return Math.Round(_SingletonRole / broadcasterRole, 4);
        }
        /// <summary>
        /// Command 36 with a one-byte length, so pages over 255 bytes throw before sending. Timing
        /// starts after the send, so a call with removeb false adds near zero time but still counts
        /// as one call.
        /// </summary>
        public void PushBase(byte[] info, bool removeb = true)
        {
            if (info.Length > 255) throw new Exception("rawdata length should be less than 128");

            IndexerPublisherConnector mm = _RulesRole.MoveParser(36);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)info.Length);
            v.AddRange(info);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            DateTime s = DateTime.Now;
            if (removeb)
            {
                mm.RateParser(2000);
                if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            }
            _SingletonRole += DateTime.Now.Subtract(s).TotalMilliseconds;
            broadcasterRole++;

           

            productRole += info.Length;
        }

        /// <summary>
        /// Command 36 with an empty payload fetches the next chunk of a read started by FlushBase.
        /// Its reply uses the one-byte length at byte 3 and data from byte 4.
        /// </summary>
        public byte[] InstantiateBase()
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(36);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)0);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            int length = mm.m_PageRole[3];

            List<byte> vv = new List<byte>();
            for (int i = 4; i < mm.m_PageRole.Length; i++)
            {
                vv.Add(mm.m_PageRole[i]);
                if (vv.Count >= length) break;
            }

            return vv.ToArray();
        }

        /// <summary>
        /// Write-direction block header, used by CloneBase with type 0 and ConnectSingleton with
        /// type 1.
        /// </summary>
        public void TestBase(byte sumvalue, uint removeCOLAt, uint filter_offset)
        {
            ReadBase(false, sumvalue, removeCOLAt, filter_offset);
        }
        /// <summary>
        /// Read-direction block header, used by RateBase before it pulls chunks.
        /// </summary>
        public void FlushBase(byte row_last, uint insertRESULTAt, uint pool_offset)
        {
            ReadBase(true, row_last, insertRESULTAt, pool_offset);
        }
        /// <summary>
        /// Command 0x23 for reads and 0x22 for writes, with a 9-byte payload of type, 32-bit
        /// address and 32-bit length. The reply must be at least 13 bytes and echo all three at
        /// bytes 4, 5 and 9, or a mismatch exception is thrown.
        /// </summary>
        public void ReadBase(bool valueinstall, byte ID_attr, uint meancontrol, uint first2_Position)
        {
            byte dir = valueinstall ? (byte)0x23 : (byte)0x22;

            IndexerPublisherConnector mm = _RulesRole.MoveParser(dir);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add(9);
            v.Add(ID_attr);
            v.AddRange(BitConverter.GetBytes(meancontrol));
            v.AddRange(BitConverter.GetBytes(first2_Position));
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            if (mm.m_PageRole.Length < 13) throw new Exception("get base info error(data length error)");
            if (ID_attr != mm.m_PageRole[4]) throw new Exception("get base info error(conf type error)");
            if (meancontrol != BitConverter.ToUInt32(mm.m_PageRole, 5)) throw new Exception("get base addrreess error:");
            if (first2_Position != BitConverter.ToUInt32(mm.m_PageRole, 9)) throw new Exception("get base length error");
        }

        /// <summary>
        /// Command 37 with three 32-bit words, 12 bytes in all, waiting connection2_ID
        /// milliseconds. The reply must be at least 20 bytes and echo the words at bytes 4, 8 and
        /// 12. The word at byte 16 is the command's result, which each caller checks in its own
        /// way.
        /// </summary>
        public uint StartBase(uint num_reference, uint remove_COUNTERAt, uint start_serv, int connection2_ID = 2000)
        {

            IndexerPublisherConnector mm = _RulesRole.MoveParser(37);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)12);
            v.AddRange(BitConverter.GetBytes(num_reference));
            v.AddRange(BitConverter.GetBytes(remove_COUNTERAt));
            v.AddRange(BitConverter.GetBytes(start_serv));
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(connection2_ID);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            if (mm.m_PageRole.Length < 20) throw new Exception(mm.m_ThreadRole + " - has a failure length");
            if (num_reference != BitConverter.ToUInt32(mm.m_PageRole, 4)) throw new Exception(mm.m_ThreadRole + " - has an error cmd id");
            if (remove_COUNTERAt != BitConverter.ToUInt32(mm.m_PageRole, 8)) throw new Exception(mm.m_ThreadRole + "get base addrreess error:");
            if (start_serv != BitConverter.ToUInt32(mm.m_PageRole, 12)) throw new Exception(mm.m_ThreadRole + "get base length error");
            return BitConverter.ToUInt32(mm.m_PageRole, 16);
        }

        /// <summary>
        /// Command 32 with a 9-byte payload of a flag byte, 32-bit address and 32-bit value; only
        /// the success flag is checked.
        /// </summary>
        public void EnableBase(byte info, uint vismin, uint remove_DICAt)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(32);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add(9);
            v.Add(info);
            v.AddRange(BitConverter.GetBytes(vismin));
            v.AddRange(BitConverter.GetBytes(remove_DICAt));
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(2000);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// A full mask writes data directly in one round trip. Any other mask reads first, takes
        /// the masked bits from data and keeps the rest. For example, 0xAABBCCDD with data 0x11 and
        /// mask 0xFF becomes 0xAABBCC11.
        /// </summary>
        public void common_write_register(uint addr, uint data, uint mask = 0xFFFFFFFF, int timeout = 2000)
        {
            if (mask == 0xFFFFFFFF)
            {
                EnableBase(0, addr, data);
            }
            else
            {
                uint v = common_read_register(addr, timeout);
                uint fd = (data & mask) | (v & (~mask));
                EnableBase(0, addr, fd);
            }
        }
        /// <summary>
        /// Takes the first four bytes that InterruptBase returns after the echoed address, in host
        /// byte order.
        /// </summary>
        public uint common_read_register(uint addr, int timeout = 2000)
        {
            byte[] buf = InterruptBase(0, addr, timeout);
            return BitConverter.ToUInt32(buf, 0);
        }

        /// <summary>
        /// Word index into the refRole bank; index 60 maps to 0x4001CEF0, and the mask and timeout
        /// pass through to the masked write.
        /// </summary>
        public void CalcSingleton(uint v, uint col_offset, uint thirdmax = 0xFFFFFFFF, int no__reference2 = 2000)
        {
            v = refRole + (v * 4);
            common_write_register(v, col_offset, thirdmax, no__reference2);
        }

        /// <summary>
        /// Reads word last_Y of the refRole bank; CalcParser uses index 60.
        /// </summary>
        public uint OrderSingleton(uint last_Y, int cont = 2000)
        {
            last_Y = refRole + (last_Y * 4);
            return common_read_register(last_Y, cont);
        }

        /// <summary>
        /// Command 0x21 with a 5-byte payload of a flag byte and address, waiting indexOfrole
        /// milliseconds. The reply must be at least 10 bytes and echo the address at byte 5.
        /// Everything from byte 9 on is returned.
        /// </summary>
        public byte[] InterruptBase(byte flags_asset, uint next_cust, int indexOfrole = 2000)
        {
            IndexerPublisherConnector mm = _RulesRole.MoveParser(0x21);

            List<byte> cmd = new List<byte>();
            {
                cmd.AddRange(m_InstanceRole);
                cmd.Add(0x21);
                cmd.Add(5);

                cmd.Add(flags_asset);
                cmd.AddRange(BitConverter.GetBytes(next_cust));
            }
            PublishParser(cmd.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(indexOfrole);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
            if (mm.m_PageRole.Length < 10) throw new Exception(mm.m_ThreadRole + " - has a failure length");
            uint addr = (uint)(BitConverter.ToUInt32(mm.m_PageRole, 5));
            if (next_cust != addr) throw new Exception(mm.m_ThreadRole + " - has an error address");
            List<byte> d = new List<byte>();
            for (int i = 9; i < mm.m_PageRole.Length; i++)
            {
                d.Add(mm.m_PageRole[i]);
            }

            return d.ToArray();
        }

        /// <summary>
        /// Command 253 with one byte, waiting only 500 ms rather than the usual 2000.
        /// </summary>
        public void CheckBase(byte column_value)
        {

            IndexerPublisherConnector mm = _RulesRole.MoveParser(253);

            List<byte> v = new List<byte>();
            v.AddRange(m_InstanceRole);
            v.Add(mm.serializerRole);
            v.Add((byte)1);
            v.Add(column_value);
            PublishParser(v.ToArray(), mm.m_ThreadRole, true);
            mm.RateParser(500);
            if (!mm.publisherRole) throw new Exception(mm.m_ThreadRole + " - has a failure return");
        }

        /// <summary>
        /// Registers a fresh connector, then sends a fixed 64-byte probe four times per round with
        /// 10 ms pauses. It stops once that connector reports success, once m_ReaderRole turns
        /// false, or once key_amount seconds pass. The default int.MaxValue leaves only the first
        /// two. It clears m_ReaderRole and returns the connector's success flag.
        /// </summary>
        public bool CalculateBase(int key_amount = int.MaxValue)
        {
            byte[] testReq = { 0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,
                  0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,
                  0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,
             0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00,0x50, 0x58, 0x00, 0x00
            };

            m_ReaderRole = true;
            IndexerPublisherConnector cons = new IndexerPublisherConnector(0);
            _RulesRole.ResetParser(cons);
            processRole.log(m_InfoRole + "接続準備のため、繰り返し通信のテスト中....");
            DateTime dateTime = DateTime.Now;
            while (m_ReaderRole)
            {
                PublishParser(testReq, "TryConnection", false);
                // Set after the first probe of each round and never cleared here.
                m_ObjectRole = true;
                PublishParser(testReq, "TryConnection", false);
                PublishParser(testReq, "TryConnection", false);
                PublishParser(testReq, "TryConnection", false);
                if (cons.publisherRole)
                {
                    break;
                }
                Thread.Sleep(10);
                if (DateTime.Now.Subtract(dateTime).TotalSeconds > key_amount)
                {
                    break;
                }
            }
            m_ReaderRole = false;
            return cons.publisherRole;
        }

        /// <summary>
        /// Word index into the _SystemRole bank; index 3 maps to 0x4001C40C.
        /// </summary>
        public void FindSingleton(uint indexOfconfig, uint no__vis, uint size_serv = 0xFFFFFFFF, int res2Low = 2000)
        {
            indexOfconfig = _SystemRole + (indexOfconfig * 4);
            common_write_register(indexOfconfig, no__vis, size_serv, res2Low);
        }

        /// <summary>
        /// Reads word res_Ptr of the _SystemRole bank.
        /// </summary>
        public uint RegisterSingleton(uint res_Ptr, int insert_BAt = 2000)
        {
            res_Ptr = _SystemRole + (res_Ptr * 4);
            return common_read_register(res_Ptr, insert_BAt);
        }

        /// <summary>
        /// Word index into the baseRole bank; index 2 maps to 0x4001C608.
        /// </summary>
        public void PrintSingleton(uint maxreference, uint result, uint position_state = 0xFFFFFFFF, int instance2_offset = 2000)
        {
            maxreference = baseRole + (maxreference * 4);
            common_write_register(maxreference, result, position_state, instance2_offset);
        }

        /// <summary>
        /// Reads word config_low of the baseRole bank.
        /// </summary>
        public uint SetupSingleton(uint config_low, int positionb = 2000)
        {
            config_low = baseRole + (config_low * 4);
            return common_read_register(config_low, positionb);
        }

        /// <summary>
        /// Word index into the m_StatusRole bank; index 1 maps to 0x4001CC04.
        /// </summary>
        public void AddSingleton(uint resmin, uint caller_max, uint flagsfield = 0xFFFFFFFF, int indexOf_ivk2 = 2000)
        {
            resmin = m_StatusRole + (resmin * 4);
            common_write_register(resmin, caller_max, flagsfield, indexOf_ivk2);
        }

        /// <summary>
        /// Reads word res of the m_StatusRole bank.
        /// </summary>
        public uint FillSingleton(uint res, int token_min = 2000)
        {
            res = m_StatusRole + (res * 4);
            return common_read_register(res, token_min);
        }
        #region SoftSW Version Define

        #region dic params Interface
        /// <summary>
        /// Holds the identification values. The outer class writes the internal fields directly,
        /// and the public methods give read access plus one setter for the family value.
        /// </summary>
        public class DicAdapter
        {
            internal UInt32 _ConnectionAdapter = 0,
                _TestsAdapter = 0;

            internal byte _ServiceAdapter = 0, dispatcherAdapter = 0;

            internal bool descriptorAdapter = false;

            internal byte m_InitializerAdapter = 0;

            /// <summary>
            /// Clears every value except m_InitializerAdapter, which only InvokeParser sets.
            /// </summary>
            public void DisableComparator()
            {
                _ConnectionAdapter = 0;
                _TestsAdapter = 0;
                _ServiceAdapter = 0;
                dispatcherAdapter = 0;
                descriptorAdapter = false;
            }
            public byte GetComparator() { return m_InitializerAdapter; }
            public bool CloneComparator() { return descriptorAdapter; }

            /// <summary>
            /// Low byte is tested against 0xC8 and 0x85, and bits 8 to 15 pick the WriteBase mode.
            /// </summary>
            public UInt32 CollectComparator()
            {
                return _ConnectionAdapter;
            }

            /// <summary>
            /// The family value that ProcConsumer checks and FillParser's exact comparisons read.
            /// </summary>
            public UInt32 ResetComparator() { return _TestsAdapter; }
            /// <summary>
            /// Overrides the family value, which changes every later family branch until
            /// OrderParser reads it again.
            /// </summary>
            public void MoveComparator(UInt32 lengthparam)
            {
                _TestsAdapter = lengthparam;
            }
            public byte QueryComparator() { return _ServiceAdapter; }

            public byte ListComparator() { return dispatcherAdapter; }
        }
        #endregion
        #endregion

    }
}
