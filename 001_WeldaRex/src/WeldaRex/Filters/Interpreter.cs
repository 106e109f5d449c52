/*
 * Drives a device attached to a serial port and layers register and flash access over that link.
 * SetVisitor must run first: it opens the port, creates the `list` logger that most methods use,
 * power-cycles the device through the RTS and DTR lines, finds a baud rate it answers at, sends
 * setup commands and registers the device's own address. Every text command goes through
 * CustomizeVisitor, which resets the shared m_Merchant, records the command and the expected
 * reply, writes the command and waits on m_Merchant. RevertResolver appends received text to
 * m_Merchant and pulses it once m_Merchant reports completion. DeleteVisitor is the polling step
 * that hands found items to the static _Code. The register helpers turn an index into an address
 * as base + index * 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using WeldaRex.Common;
using System.Diagnostics;
using WeldaRex.Consumers;
using LantaDex.Models;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;

using System.Net.Sockets;
using LantaDex.Listeners;
using LantaDex.Composer;
using LantaDex.Connections;
using WeldaRex.Maps;
using WeldaRex.Mappers;

using LantaDex.Objects;
using LantaDex.Definitions;
using System.IO.Ports;

namespace WeldaRex.Filters
{
    public partial class Interpreter : ReaderSerializer
    {
        /// <summary>
        /// Set to true by SetVisitor once the port is open and the power cycle is about to start.
        /// AwakeObserver returns it.
        /// </summary>
        bool template = false;

        /// <summary>
        /// Shared exchange state for text commands. It is reset before each command and holds the
        /// sent command, the expected reply and the reply text gathered so far. It is also the lock
        /// object used for Monitor.Pulse.
        /// </summary>
        public SingletonListenerMap m_Merchant;
        /// <summary>
        /// Keeps a trailing partial line between CancelVisitor calls, so a line split across two
        /// reads is still matched as a whole.
        /// </summary>
        StringBuilder configuration = new StringBuilder();
        /// <summary>
        /// Counts consecutive failed probes in DeleteVisitor. Any successful probe or poll resets
        /// it to 0.
        /// </summary>
        int prototype = 0;
        /// <summary>
        /// Number of consecutive probe failures after which DeleteVisitor reopens the port.
        /// SetVisitor sets it from minreference3, which defaults to 3.
        /// </summary>
        int m_Writer;
        /// <summary>
        /// Wait factor for the poll command. DeleteVisitor waits record * 1000 ms, and SetVisitor
        /// overwrites this start value.
        /// </summary>
        int record = 5000;

        /// <summary>
        /// Static sink shared by all instances. It takes found items through DestroyThread, hands
        /// pending ones out through UpdateThread, and has the own address registered through
        /// SearchThread.
        /// </summary>
        public static ConfigurationAdvisor _Code;

        string m_Proxy;
        /// <summary>
        /// Pending items that PopVisitor merges into a task list while holding a lock on this list,
        /// then clears.
        /// </summary>
        List<WriterObserverService> _Invocation;

        /// <summary>
        /// True when the last DeleteVisitor call returned a non-empty list, false after a failed
        /// probe or an empty poll.
        /// </summary>
        bool exporter = false;

        /// <summary>
        /// Baud rates probed in this order. Index 0 (9600) is the target rate that CreateVisitor
        /// and PatchVisitor switch the device to.
        /// </summary>
        int[] importer = new int[] { 9600, 28800, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// Own id built from AwakeVisitor's reply. SetVisitor clears it to "", and while it is
        /// non-empty PrepareVisitor does nothing.
        /// </summary>
        string _Client;
        /// <summary>
        /// Milliseconds hc05_offon sleeps after setting DTR true and RTS false.
        /// </summary>
        public int queue = 300;

        /// <summary>
        /// Milliseconds hc05_offon sleeps after raising RTS again.
        /// </summary>
        public int m_Event = 500;
        /// <summary>
        /// When true, CreateVisitor sends a rate-change command and reopens the port at importer[0]
        /// after finding the device at another rate.
        /// </summary>
        bool item = false;

        public double _Producer = 0;
        public double m_Identifier = 0;
        public bool m_Attr = false;

        private bool _Wrapper = false;

        XPathAxis m_Creator;
        MSGFLT _Dic = null;
        uint tests;

        AdvisorVisitor dispatcher;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private InitializerRoleAuth m_Descriptor;
        public bool m_Initializer = false;
        /// <summary>
        /// True only while AddResolver or common_flash_erase is running. Each clears it in a
        /// finally block, so it is also cleared when they throw.
        /// </summary>
        private bool _Authentication;
        public static bool _Interceptor = false;
        int _Stub;
        int repository;

        public Dictionary<String, object> _Expression = new Dictionary<String, object>();

        protected int m_Reg = 0;
        string model;
        /// <summary>
        /// Open port used by all text commands. WriteVisitor creates it, and SortVisitor closes it
        /// and sets it to null.
        /// </summary>
        public SerialPort proccesor;

        /// <summary>
        /// Logger created in SetVisitor. It is null until then, so most methods need SetVisitor to
        /// have run first.
        /// </summary>
        WeldaRex.Rules.HelperField list;

        /// <summary>
        /// Supplies the TemplateField objects that capture replies to the flash CRC requests.
        /// SetVisitor passes it the logger.
        /// </summary>
        private AttributeField _Order;

        /// <summary>
        /// Serial port name passed to SetVisitor.
        /// </summary>
        string facade;
        /// <summary>
        /// Baud rate WriteVisitor opens the port with. PatchVisitor overwrites it before reopening.
        /// </summary>
        int m_Manager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private QueueObserverService _Token;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ModelConsumer m_Utils;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DispatcherResolverFilter m_Method;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RefConsumerListener _Reponse;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MessageConsumer registry;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ConfigurationVisitorResolver context;
        public bool test = false;

        private bool m_Class;

        private bool m_Indexer = false;
        private bool algo = false;

        private bool _Request = false;
        private bool m_Bridge = false;

        private bool _Mapper = false;

        List<PrinterCustomerObject> m_Task;

        public TraceSourceKind _Definition;
        public StateObserver _Proc;
        byte _IssuerResolver = 0;

        public RepositoryAdvisorMapper resolverResolver;

        byte[] visitorResolver = null;

        ListDatabaseComp _FieldResolver;
        MockObserver advisorResolver;
        NetworkStream observerResolver;
        bool listenerResolver;
        Thread m_DatabaseResolver;
        internal int errorResolver;
        internal int m_SerializerResolver;
        public int publisherResolver;
        public int pageResolver;
        public DateTime m_ThreadResolver;
        byte m_AnnotationResolver;
        bool roleResolver;
        bool _CustomerResolver;
        bool consumerResolver;
        ResolverAdvisorRule m_HelperResolver;
        BridgeConsumer candidateResolver;
        ValidationResult m_StateResolver;
        bool _AdapterResolver;
        List<string> m_ParamsResolver;
        static bool _DecoratorResolver;
        /// <summary>
        /// Writes a register at refRole + index * 4; for example, index 3 gives refRole + 12. The
        /// default mask of all ones writes the whole word without reading it first.
        /// </summary>
        public void CalcSingleton(uint previous_asset, uint version_counter, uint row_pool = uint.MaxValue, int cust2_offset = 2000)
        {
            previous_asset = PredicateListenerMap.refRole + previous_asset * 4;
            common_write_register(previous_asset, version_counter, row_pool, cust2_offset);
        }
        /// <summary>
        /// Reads the register at refRole + index * 4, the read counterpart of CalcSingleton.
        /// </summary>
        public uint OrderSingleton(uint key_min, int bY = 2000)
        {
            key_min = PredicateListenerMap.refRole + key_min * 4;
            return common_read_register(key_min, bY);
        }
        public AdvisorVisitor RestartSingleton()
        {
            return VerifyField();
        }
        /// <summary>
        /// Copies token._PublisherHelper into a new list and passes it to StopField with true.
        /// </summary>
        public void ValidateSingleton(AdvisorVisitor.ConnectionPageDeSerializer res, RepositoryField.DatabaseHelper token, bool containsproc = true)
        {
            List<byte> codigo = new List<byte>();
            codigo.AddRange(token._PublisherHelper);
            StopField(codigo, true);
        }
        /// <summary>
        /// Writes a whole image: first the header that FillResolver builds from CancelPage, then
        /// each block at the address InsertDatabase maps its key to. repository sums the bytes
        /// sent; for example, blocks of 100 and 200 bytes give 300. The optional callback receives
        /// progress text.
        /// </summary>
        public void AddResolver(RepositoryField asset, Action<string> connection = null)
        {
            repository = 0;
            _Stub = 0;
            _Authentication = true;
            // The static _Interceptor flag keeps _Authentication false for the whole transfer.
            if (_Interceptor) _Authentication = false;
            try
            {
                AdvisorVisitor c = asset.CancelPage();
                if (connection != null) connection(AnnotationAdvisorRule.AwakeSingleton(13610));

                FillResolver(c);

                foreach (RepositoryField.DatabaseHelper db in asset._RegField)
                {
                    AdvisorVisitor.ConnectionPageDeSerializer cfg = c.InsertDatabase(db.errorHelper);
                    // Blocks whose key has no mapping are skipped silently and are not counted in
                    // repository.
                    if (cfg == null) continue;
                    if (connection != null) connection(cfg.m_RegistryConsumer.ToString() + AnnotationAdvisorRule.AwakeSingleton(13668));
                    ConnectSingleton(cfg.classConsumer, db._PublisherHelper, 10000);
                    repository += db._PublisherHelper.Length;
                }
            }
            finally
            {
                _Authentication = false;
            }
        }
        /// <summary>
        /// Builds the header frame: two 0xFF bytes, then 255 as a ushort in host byte order (FF 00
        /// on a little-endian machine), then the CheckDatabase bytes. CalcSerializer is then
        /// applied to the list with 4 and 255, and the result is written to address 0.
        /// </summary>
        public void FillResolver(AdvisorVisitor setup)
        {
            ushort size = (ushort)255;
            List<byte> setuptemp = new List<byte>();
            setuptemp.AddRange(new byte[] { (byte)0xff, 0xff });
            setuptemp.AddRange(BitConverter.GetBytes(size));

            setuptemp.AddRange(setup.CheckDatabase());

            PrototypeObserverService.CalcSerializer(setuptemp, 4, 255);
            ConnectSingleton(0, setuptemp.ToArray(), 10000);
        }
        /// <summary>
        /// Copies the bytes into a list and hands it to RestartField with size_config as the
        /// address.
        /// </summary>
        public void ConnectSingleton(uint size_config, byte[] connection, int state_end = 10000)
        {
            List<byte> cfg = new List<byte>();
            cfg.AddRange(connection);
            RestartField(size_config, cfg);
        }
        /// <summary>
        /// Erases flash only in whole 4096-byte pages. For example, addr 0x2000 passes, while
        /// 0x2100 throws because 0x2100 % 4096 = 256. A len of 0 passes the check.
        /// </summary>
        public void common_flash_erase(uint addr, uint len, int timeout = 3000)
        {
            uint FLASH_PAGE_SIZE = 4096;
            if ((addr % FLASH_PAGE_SIZE) != 0)
                throw (new Exception(AnnotationAdvisorRule.AwakeSingleton(13696) + addr.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))));
            if ((len % FLASH_PAGE_SIZE) != 0)
                throw (new Exception(AnnotationAdvisorRule.AwakeSingleton(13754) + len.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))));
            try
            {
                _Authentication = true;
                FillField(addr, len, timeout);
            }
            finally
            {
                _Authentication = false;
            }
        }
        public uint common_flash_get_crc16(uint addr, uint len, int timeout = 3000)
        {
            // The reply holder is taken before the request is sent, so the answer can be captured
            // into it.
            TemplateField objmsg = _Order.OrderError();
            // Request layout: 11 fixed bytes, then addr and len as 4 bytes each in host order, 19
            // bytes in total.
            var pkg = new byte[] { (byte)'P', (byte)'A', 6, 0x00, 13, 0x00, 37, 0xCC, 0xFA, 0, 0 };
            List<byte> arrayList = new List<byte>();
            arrayList.AddRange(pkg);

            arrayList.AddRange(BitConverter.GetBytes(addr));
            arrayList.AddRange(BitConverter.GetBytes(len));

            pkg = arrayList.ToArray();

            AssetAdvisor(pkg, AnnotationAdvisorRule.AwakeSingleton(13806), true);
            objmsg.RemoveSerializer(timeout, false);

            // The reply must be flagged as received and hold at least 15 bytes. The value is the
            // UInt16 in bytes 13 and 14.
            if (!objmsg.configurationField || objmsg.codeField.Length < 15)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(13874));
            }
            return BitConverter.ToUInt16(objmsg.codeField, 13);
        }
        public uint common_flash_get_crc32(uint addr, uint len, int timeout = 3000)
        {
            TemplateField objmsg = _Order.OrderError();
            // Same request as common_flash_get_crc16 except byte 7, which is 0xCF here instead of
            // 0xCC.
            var pkg = new byte[] { (byte)'P', (byte)'A', 6, 0x00, 13, 0x00, 37, 0xCF, 0xFA, 0, 0 };
            List<byte> arrayList = new List<byte>();
            arrayList.AddRange(pkg);

            arrayList.AddRange(BitConverter.GetBytes(addr));
            arrayList.AddRange(BitConverter.GetBytes(len));

            pkg = arrayList.ToArray();

            AssetAdvisor(pkg, AnnotationAdvisorRule.AwakeSingleton(13946), true);
            objmsg.RemoveSerializer(timeout, false);

            // Needs at least 17 bytes because the result is the UInt32 in bytes 13 to 16.
            if (!objmsg.configurationField || objmsg.codeField.Length < 17)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(14014));
            }
            return BitConverter.ToUInt32(objmsg.codeField, 13);
        }
        public List<byte> ComputeSingleton(uint i_max, uint counter, int indexOf_dic = 10000)
        {
            return VisitField(i_max, counter, indexOf_dic);
        }
        /// <summary>
        /// With a partial mask this is a read-modify-write. For example, regval 0xAABBCCDD, data
        /// 0x11 and mask 0xFF give 0x11 | 0xAABBCC00 = 0xAABBCC11. The default full mask writes
        /// data directly, with no read.
        /// </summary>
        public void common_write_register(uint addr, uint data, uint mask = uint.MaxValue, int timeout = 2000)
        {
            if (mask == uint.MaxValue)
            {
                ChangeField(addr, data, timeout);
            }
            else
            {
                uint regval = common_read_register(addr, timeout);
                uint datat = (data & mask) | (regval & (~mask));
                ChangeField(addr, datat, timeout);
            }
        }
        /// <summary>
        /// Reads one 4-byte word. When the command code from WriteField matches either ProcConsumer
        /// check, ReflectVisitor reads it with a fixed 3000 ms instead of timeout. Otherwise the
        /// four bytes from PublishField are decoded in host byte order.
        /// </summary>
        public uint common_read_register(uint addr, int timeout = 2000)
        {
            uint len = 4;
            uint cmdcode = WriteField();
            if (ProcConsumer.SearchException(cmdcode) || ProcConsumer.ViewException(cmdcode))
            {
                return ReflectVisitor(addr, 3000);
            }
            var regdata = PublishField(addr, len, timeout);
            return BitConverter.ToUInt32(regdata.ToArray(), 0);
        }
        /// <summary>
        /// Same as CalcSingleton, with _SystemRole as the base address.
        /// </summary>
        public void FindSingleton(uint position_res, uint cont_Z, uint control_Z = uint.MaxValue, int first2low = 2000)
        {
            position_res = PredicateListenerMap._SystemRole + position_res * 4;
            common_write_register(position_res, cont_Z, control_Z, first2low);
        }
        /// <summary>
        /// Reads the register at _SystemRole + index * 4.
        /// </summary>
        public uint RegisterSingleton(uint tasklow, int counter = 2000)
        {
            tasklow = PredicateListenerMap._SystemRole + tasklow * 4;
            return common_read_register(tasklow, counter);
        }
        /// <summary>
        /// Writes a register at baseRole + index * 4.
        /// </summary>
        public void PrintSingleton(uint indexOf_value, uint attr_end, uint consumer_Y = uint.MaxValue, int t2 = 2000)
        {
            indexOf_value = PredicateListenerMap.baseRole + indexOf_value * 4;
            common_write_register(indexOf_value, attr_end, consumer_Y, t2);
        }
        /// <summary>
        /// Reads the register at baseRole + index * 4.
        /// </summary>
        public uint SetupSingleton(uint previous_setup, int mean_cfg = 2000)
        {
            previous_setup = PredicateListenerMap.baseRole + previous_setup * 4;
            return common_read_register(previous_setup, mean_cfg);
        }
        /// <summary>
        /// Writes a register at m_StatusRole + index * 4.
        /// </summary>
        public void AddSingleton(uint flags_init, uint second_High, uint indexOftemp = uint.MaxValue, int result2_start = 2000)
        {
            flags_init = PredicateListenerMap.m_StatusRole + flags_init * 4;
            common_write_register(flags_init, second_High, indexOftemp, result2_start);
        }
        /// <summary>
        /// Reads the register at m_StatusRole + index * 4.
        /// </summary>
        public uint FillSingleton(uint next_ident, int insert_PREDAt = 2000)
        {
            next_ident = PredicateListenerMap.m_StatusRole + next_ident * 4;
            return common_read_register(next_ident, insert_PREDAt);
        }

        public string CreateObserver() {
            return _Client;
        }
        /// <summary>
        /// 蓝牙地址
        /// </summary>
        public string BD_ADDR {
            get {
                return m_Proxy;
            }
        }

        public int CustomizeObserver() {
            return m_Writer;
        }

        public void PopObserver(int last_X) {
            this.m_Writer = last_X;
        }
        public bool AwakeObserver() {
            return template;
        }
        /// <summary>
        /// Handles received bytes. It decodes them as UTF-8, appends the text to m_Merchant's reply
        /// buffer and scans it for complete lines. When m_Merchant.FillThread reports completion,
        /// it sets m_DicAdvisor and, under the lock, wakes one thread waiting on m_Merchant's
        /// monitor.
        /// </summary>
        private void RevertResolver(byte[] info)
        {
            String data = Encoding.UTF8.GetString(info);
            list.log(AnnotationAdvisorRule.AwakeSingleton(14086) + data);
            m_Merchant.connectionAdvisor.Append(data);
            CancelVisitor(data);
            if (m_Merchant.FillThread())
            {
                m_Merchant.m_DicAdvisor = true;
                lock (m_Merchant)
                {
                    Monitor.Pulse(m_Merchant);
                }
            }
        }
        /// <summary>
        /// Joins the new text to any buffered partial line and splits it on '\n'. Each line that
        /// starts and ends with the two marker strings leads to a FindThread lookup, and a non-null
        /// result goes to _Code.DestroyThread as a one-item list.
        /// </summary>
        private void CancelVisitor(String def)
        {
            configuration.Append(def);
            String[] arr = configuration.ToString().Split('\n');
            foreach (String line in arr)
            {
                if (line.StartsWith(AnnotationAdvisorRule.AwakeSingleton(14098)) && line.EndsWith(AnnotationAdvisorRule.AwakeSingleton(14112)))
                {
                    WriterObserverService s = WriterObserverService.FindThread(def);
                    if (s != null)
                    {
                        List<WriterObserverService> list = new List<WriterObserverService>();
                        list.Add(s);
                        _Code.DestroyThread(list);
                    }
                }
            }
            // The buffer is rebuilt so that only an unterminated last fragment is carried over to
            // the next call; for example, with "X\nY", "Y" is kept when it lacks the end marker.
            configuration = new StringBuilder();
            String lastLine = arr[arr.Length - 1];
            if (!lastLine.EndsWith(AnnotationAdvisorRule.AwakeSingleton(14112)))
            {
                configuration.Append(lastLine);
            }
        }
        /// <summary>
        /// Full start-up sequence. It stores the port settings and resets state, opens the port,
        /// finds a working baud rate, runs initHC05, sends one command and checks its reply for a
        /// marker (retrying once), then registers the own address. It returns true or throws. Any
        /// exception is logged, the port is closed and the exception is rethrown.
        /// </summary>
        public bool SetVisitor(String i, int result_amount, String @field = "5,24", String init2 = "0000", int minreference3 = 3)
        {
            try
            {
                this.facade = i;
                this.m_Manager = result_amount;
                this.m_Writer = minreference3;
                this._Client = "";
                this.m_StateResolver = ValidationResult.AWSPP;
                m_Indexer = false;
                m_Class = false;
                _DecoratorResolver = false;
                list = WeldaRex.Rules.HelperField.CalculateError();
                _Order.CountError(list);
                // Uses the second comma-separated number: "5,24" gives 24 * 1.28 = 30.72,
                // truncated to 30. A value with no comma, or a part that is not a number, throws
                // and goes through the catch block.
                this.record = (int)(Convert.ToInt32(@field.Split(',')[1]) * 1.28);
                list.log(AnnotationAdvisorRule.AwakeSingleton(14118) + this.record);

                this.WriteVisitor();
                log(AnnotationAdvisorRule.AwakeSingleton(14156) + i + AnnotationAdvisorRule.AwakeSingleton(14172) + result_amount);
                template = true;
                this.CreateVisitor();
                this.initHC05(field, init2);

                this.CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14206), 3000, AnnotationAdvisorRule.AwakeSingleton(14232));

                // The reply text is searched for the marker. A second miss throws with the
                // collected text in the message.
                if (m_Merchant.connectionAdvisor.ToString().IndexOf(AnnotationAdvisorRule.AwakeSingleton(14278)) == -1)
                {
                    this.CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14206), 3000, AnnotationAdvisorRule.AwakeSingleton(14232));
                    if (m_Merchant.connectionAdvisor.ToString().IndexOf(AnnotationAdvisorRule.AwakeSingleton(14278)) == -1)
                    {
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(14306) + m_Merchant.connectionAdvisor.ToString());
                    }
                }
                this.PrepareVisitor();
                return true;
            }
            catch (Exception err)
            {
                PublishAdvisor(err);
                if (proccesor != null)
                {
                    proccesor.Close();
                }
                throw err;
            }
        }
        /// <summary>
        /// Once _Client is set, this does nothing. An empty address leaves _Client empty, so a
        /// later call tries again. Errors are logged and not thrown.
        /// </summary>
        public void PrepareVisitor()
        {
            try
            {
                if (_Client.Length > 0) return;
                String addr = this.AwakeVisitor();
                if(addr.Length > 0) {
                    _Client = WriterObserverService.RegisterThread(addr);
                    _Code.SearchThread(_Client);
                }
            }
            catch (Exception ee)
            {
                list.CompareError(ee);
            }
        }

        /// <summary>
        /// The DataReceived handler is removed before closing, so no event fires on the disposed
        /// port. Setting the field to null lets WriteVisitor create a new port.
        /// </summary>
        private void SortVisitor()
        {
            proccesor.DataReceived -= DestroyAdvisor;
            list.log(AnnotationAdvisorRule.AwakeSingleton(14352) + facade);
            proccesor.Close();
            proccesor.Dispose();
            proccesor = null;
            list.log(AnnotationAdvisorRule.AwakeSingleton(14396) + facade);
        }
        /// <summary>
        /// Opens the port as 8 data bits, no parity, one stop bit, with 400 KiB (409600-byte)
        /// buffers and 3-second timeouts. Stale bytes in both directions are discarded before
        /// DestroyAdvisor is attached, so they never reach the reply handling.
        /// </summary>
        private void WriteVisitor()
        {
            proccesor = new SerialPort(facade, m_Manager, Parity.None, 8, StopBits.One);
            log(AnnotationAdvisorRule.AwakeSingleton(14438) + facade + AnnotationAdvisorRule.AwakeSingleton(14500) + m_Manager);
            proccesor.ReadBufferSize = 400 * 1024;
            log(AnnotationAdvisorRule.AwakeSingleton(14526) + proccesor.ReadBufferSize);
            proccesor.WriteBufferSize = 400 * 1024;
            log(AnnotationAdvisorRule.AwakeSingleton(14570) + proccesor.WriteBufferSize);
            proccesor.WriteTimeout = 3000;
            proccesor.ReadTimeout = 3000;
            proccesor.Open();
            log(AnnotationAdvisorRule.AwakeSingleton(14616));
            proccesor.DiscardInBuffer();
            proccesor.DiscardOutBuffer();
            proccesor.DataReceived += DestroyAdvisor;
        }

        /// <summary>
        /// Power-cycle sequence: RTS goes false and DTR true, then it waits `queue` ms; RTS goes
        /// true, then it waits `m_Event` ms. With the defaults this blocks the caller for 800 ms.
        /// </summary>
        public void hc05_offon()
        {
            list.log(AnnotationAdvisorRule.AwakeSingleton(14642) + queue + AnnotationAdvisorRule.AwakeSingleton(14682) + m_Event);

            proccesor.RtsEnable = false;
            proccesor.DtrEnable = true;

            list.log(AnnotationAdvisorRule.AwakeSingleton(14724) + proccesor.RtsEnable);
            list.log(AnnotationAdvisorRule.AwakeSingleton(14758) + proccesor.DtrEnable);

            list.log(AnnotationAdvisorRule.AwakeSingleton(14792));
            list.log(AnnotationAdvisorRule.AwakeSingleton(14826));
            Thread.Sleep(queue);

            proccesor.RtsEnable = true;
            list.log(AnnotationAdvisorRule.AwakeSingleton(14724) + proccesor.RtsEnable);
            list.log(AnnotationAdvisorRule.AwakeSingleton(14854));
            Thread.Sleep(m_Event);
            list.log(AnnotationAdvisorRule.AwakeSingleton(14886));
        }
        /// <summary>
        /// Probes at the current rate with a 500 ms wait. If there is no answer, it tries each rate
        /// in importer order and stops at the first one that answers. If the device answers at
        /// importer[0], nothing more is done. If it answers at another rate, it stays there unless
        /// `item` is set, in which case the device is told to switch and the port is reopened. If
        /// no rate answers, it throws.
        /// </summary>
        private void CreateVisitor()
        {
            hc05_offon();
            this.MapVisitor();


            bool suc;
            if (CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14910), 500))
            {
                if (proccesor.BaudRate == importer[0])
                {
                    list.log(AnnotationAdvisorRule.AwakeSingleton(14918) + proccesor.BaudRate);
                }
                else if (item)
                {
                    // The empty third argument means no reply text is expected for the rate-change
                    // command.
                    CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14960) + importer[0] + AnnotationAdvisorRule.AwakeSingleton(14980), 3000, "");
                    PatchVisitor(importer[0]);
                }
            }
            else
            {
                suc = false;
                foreach (int baud in importer)
                {
                    proccesor.BaudRate = baud;
                    list.log(AnnotationAdvisorRule.AwakeSingleton(14992) + baud);
                    if (CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14910), 500))
                    {
                        list.log(AnnotationAdvisorRule.AwakeSingleton(14918) + proccesor.BaudRate);
                        // Reaching the target rate inside the loop returns at once, so no switch
                        // is needed.
                        if (importer[0] == baud) return;
                        if (item)
                        {
                            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14960) + importer[0] + AnnotationAdvisorRule.AwakeSingleton(14980), 3000, "");
                        }
                        suc = true;
                        break;
                    }
                }
                if (suc)
                {
                    if (item)
                    {
                        PatchVisitor(importer[0]);
                    }
                }
                else
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15022));
                }
            }
        }
        /// <summary>
        /// Reopens the port at value_offset and power-cycles the device, then probes every rate
        /// starting with importer[0] and keeps the first that answers. It throws if none does.
        /// DeleteVisitor also calls it with the current m_Manager after repeated probe failures.
        /// </summary>
        private void PatchVisitor(int value_offset)
        {
            list.log(AnnotationAdvisorRule.AwakeSingleton(15054) + value_offset);
            this.m_Manager = value_offset;
            SortVisitor();
            WriteVisitor();
            hc05_offon();
            MapVisitor();
            
            foreach (int baud in importer)
            {
                proccesor.BaudRate = baud;
                list.log(AnnotationAdvisorRule.AwakeSingleton(15090) + baud);
                if (CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14910), 500))
                {
                    list.log(AnnotationAdvisorRule.AwakeSingleton(15134) + proccesor.BaudRate);
                    return;
                }
            }
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15190));
        }
        /// <summary>
        /// Sends two parameter commands that must each be confirmed within 3 seconds, or it throws.
        /// The third command joins two fields with a separator, waits 1 second, and its result is
        /// ignored.
        /// </summary>
        public void setHC05Param(ContainerAdvisor param)
        {
            list.log(AnnotationAdvisorRule.AwakeSingleton(15226));
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15254) + param._CollectionAdvisor, 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15274));
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15304) + param.merchantAdvisor, 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15326));
            String INQM_param = param.m_InterpreterAdvisor + AnnotationAdvisorRule.AwakeSingleton(5332) + param._TemplateAdvisor;
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15358) + INQM_param, 1000);
        }
        /// <summary>
        /// Setup sequence run by SetVisitor. Commands guarded by `if (!...)` throw when not
        /// confirmed within 3 seconds. The others, including the final INQM_param command with a
        /// 1-second wait, ignore failure.
        /// </summary>
        public void initHC05(String INQM_param = "5,24", String PSWD = "0000")
        {
            list.log(AnnotationAdvisorRule.AwakeSingleton(15382));
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15402), 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15424));
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15460), 3000);
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15254) + PSWD, 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15274));
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15478), 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15326));
            if (!CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15502), 3000))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(15526));
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15556), 3000);
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15574), 3000);
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15358) + INQM_param, 1000);
        }
        /// <summary>
        /// Wakes one thread waiting on m_Merchant's monitor, but only while the last command sent
        /// is the poll command that DeleteVisitor sends with its long record * 1000 ms wait.
        /// </summary>
        public void VerifyVisitor()
        {
            if (m_Merchant.serviceAdvisor.Equals(AnnotationAdvisorRule.AwakeSingleton(15594))) {
                lock (m_Merchant)
                {
                    Monitor.Pulse(m_Merchant);
                }
            }
        }
        /// <summary>
        /// Sends one text command and waits up to length_vis ms for m_Merchant to confirm. The
        /// reset comes first, so reply text from an earlier command does not count. m_Merchant
        /// holds only one pending command, so calls must not overlap. Callers read the reply from
        /// m_Merchant.connectionAdvisor afterwards.
        /// </summary>
        public bool CustomizeVisitor(String i, int length_vis = 3000, String dir = "")
        {
            m_Merchant.reset();
            m_Merchant.serviceAdvisor = i;
            m_Merchant.dispatcherAdvisor = dir;
            Byte[] data = Encoding.ASCII.GetBytes(i + AnnotationAdvisorRule.AwakeSingleton(15610));
            proccesor.Write(data, 0, data.Length);
            list.PublishError(AnnotationAdvisorRule.AwakeSingleton(15618) + i);
            return m_Merchant.RevertThread(length_vis);
        }
        /// <summary>
        /// Appends pending _Invocation entries to task, skipping any whose _IdentifierAdvisor is
        /// already present. For example, task {A} with pending {A, B, B} becomes {A, B}. The same
        /// list instance is returned, and the pending list is cleared.
        /// </summary>
        private List<WriterObserverService> PopVisitor(List<WriterObserverService> task)
        {
            if (_Invocation.Count == 0) return task;
            List<String> ss = new List<String>(); ;
            foreach (WriterObserverService model in task)
            {
                ss.Add(model._IdentifierAdvisor);
            }
            lock (_Invocation)
            {
                foreach (WriterObserverService merge in _Invocation)
                {
                    if (ss.Contains(merge._IdentifierAdvisor)) continue;
                    task.Add(merge);
                    ss.Add(merge._IdentifierAdvisor);
                    list.log(AnnotationAdvisorRule.AwakeSingleton(15630) + merge);
                }
                _Invocation.Clear();
            }
            return task;
        }
        /// <summary>
        /// One polling cycle. A failed probe returns an empty list; after m_Writer consecutive
        /// failures, the port is reopened. Items already pending in _Code are returned without
        /// polling. Otherwise the poll command is sent with a record * 1000 ms wait, the reply is
        /// parsed into _Code, and whatever _Code then holds is returned.
        /// </summary>
        public List<WriterObserverService> DeleteVisitor()
        {
            bool issend = false;
            try
            {
                list.log(AnnotationAdvisorRule.AwakeSingleton(15662));
                //检测模块通道是否有效
                if (CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(14910), 3000))
                {
                    prototype = 0;
                }
                else
                {
                    prototype++;
                    // With m_Writer = 3, the first two failures only count up, and the third
                    // reopens the port and resets the count.
                    if (prototype >= m_Writer)
                    {
                        PatchVisitor(m_Manager);
                        prototype = 0;
                    }

                    exporter = false;
                    return new List<WriterObserverService>();
                }

                List<WriterObserverService> services = _Code.UpdateThread();
                if (services.Count > 0)
                {
                    exporter = true;
                    return services;
                }
                if (CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15594), record * 1000))
                {
                    issend = true;
                    prototype = 0;
                    List<WriterObserverService> l = WriterObserverService.ComputeThread(m_Merchant.connectionAdvisor.ToString());
                    _Code.DestroyThread(l);
                    services = _Code.UpdateThread();
                    if (services.Count > 0)
                    {
                        exporter = true;
                    }
                    return services;
                }
                exporter = false;

                return new List<WriterObserverService>();
            }
            finally
            {
                // The follow-up command is sent only after a confirmed poll. Because it sits in
                // the finally block, it is sent even when parsing the reply throws.
                if (issend)
                {
                    CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15678), 3000);
                }
            }
        }

        /// <summary>
        /// Queries the device and extracts its address from the reply text. Reading starts 7
        /// characters past the start of the first marker (a marker at index 10 gives text from 17).
        /// It ends at the second marker or else at the first newline, and the result is trimmed. A
        /// missing marker gives "". A reply too short for the 7-character skip throws inside the
        /// try, is logged, and also gives "".
        /// </summary>
        public String AwakeVisitor()
        {
            CustomizeVisitor(AnnotationAdvisorRule.AwakeSingleton(15696), 3000, AnnotationAdvisorRule.AwakeSingleton(15716));
            list.log(AnnotationAdvisorRule.AwakeSingleton(15730) + m_Merchant.connectionAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));

            String result = m_Merchant.connectionAdvisor.ToString();
            try
            {
                int i = result.IndexOf(AnnotationAdvisorRule.AwakeSingleton(15768));
                if (i == -1) return "";
                result = result.Substring(i + 7);
                i = result.IndexOf(AnnotationAdvisorRule.AwakeSingleton(15784));
                if (i != -1)
                {
                    result = result.Substring(0, i);
                }
                else
                {
                    i = result.IndexOf('\n');
                    if (i != -1)
                    {
                        result = result.Substring(0, i);
                    }
                }
                list.log(AnnotationAdvisorRule.AwakeSingleton(15792) + result.Trim() + AnnotationAdvisorRule.AwakeSingleton(15762));
                return result.Trim();
            }
            catch (Exception ee)
            {
                list.CompareError(ee);
            }
            return "";
        }
    }

}
