/*
 * Runs the serial link to the controller and the send-and-wait machinery that the other parts of
 * this class use. Each outgoing packet passes through FlushAnnotation, which resets reply state in
 * _ManagerAdvisor, records bytes 1 and 2 and writes to the port. The DataReceived handler
 * InterruptAnnotation passes each incoming chunk to _ManagerAdvisor.OrderAnnotation on the port's
 * event thread. Callers then block in a wait helper tied to one state object: EnableAnnotation for
 * command replies, StartAnnotation after 0x02 data packets, and ReadAnnotation for results set up
 * with taskAdvisor.ListProduct. Connection setup, chunked data writes and several LE commands
 * build on these.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using LantaDex.Models;
using WeldaRex.Services;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Maps;

namespace WeldaRex.Mappers
{
    public partial class RepositoryAdvisorMapper : ReaderSerializer
    {
        /// <summary>
        /// The port every packet is written to. Only MapAnnotation opens it, and FlushAnnotation
        /// throws while it is null.
        /// </summary>
        SerialPort proccesorAdvisor;
        HelperField facadeAdvisor;
        /// <summary>
        /// Shared reply state: InterruptAnnotation feeds it, the wait helpers wait on its member
        /// objects, and the command methods read their results from it.
        /// </summary>
        public RecordObserverService _ManagerAdvisor;

        /// <summary>
        /// Static, so one value applies to every instance. When true, connect also runs
        /// GetAnnotation with 247, and PushAnnotation cuts payloads into 244-byte pieces instead of
        /// 20-byte ones.
        /// </summary>
        public static bool m_TokenAdvisor = true;

        /// <summary>
        /// Two-byte value that TestAnnotation, and InstantiateAnnotation by default, place right
        /// after 0x52. It starts at 3, and connect replaces it with the value returned by
        /// IncludeAnnotation or CloneAnnotation.
        /// </summary>
        ushort _UtilsAdvisor;

        /// <summary>
        /// Null until RestartSingleton first runs; that call creates and seeds it, and later calls
        /// reuse it.
        /// </summary>
        public PredicateListenerMap.DicAdapter m_MethodAdvisor;

        static RepositoryAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Configures the port but does not open it: 8 data bits, one stop bit, no parity, the
        /// given baud rate (921600 by default) and 409600-byte buffers. It also subscribes
        /// InterruptAnnotation so that replies reach _ManagerAdvisor.
        /// </summary>
        public RepositoryAdvisorMapper(int size_info = 921600)
        {
            InvocationVisitorResolver.PopFilter();
            proccesorAdvisor = null;

            facadeAdvisor = HelperField.CalculateError();
            _ManagerAdvisor = new RecordObserverService();
            _UtilsAdvisor = 3;
            m_MethodAdvisor = null;


            proccesorAdvisor = new SerialPort();

            proccesorAdvisor.BaudRate = size_info; //921600;
            proccesorAdvisor.DataBits = 8;
            proccesorAdvisor.StopBits = StopBits.One;
            proccesorAdvisor.Parity = Parity.None;

            proccesorAdvisor.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(InterruptAnnotation);

            proccesorAdvisor.ReadBufferSize = 1024 * 400;
            proccesorAdvisor.WriteBufferSize = 1024 * 400;

        }

        /// <summary>
        /// Wraps a caller-supplied port as it is. Unlike the other constructor, it changes none of
        /// the port's settings and does not subscribe InterruptAnnotation to DataReceived.
        /// </summary>
        public RepositoryAdvisorMapper(SerialPort var1)
        {
            InvocationVisitorResolver.PopFilter();
            proccesorAdvisor = null;

            facadeAdvisor = HelperField.CalculateError();
            _ManagerAdvisor = new RecordObserverService();
            _UtilsAdvisor = 3;
            m_MethodAdvisor = null;

            proccesorAdvisor = var1;
        }

        public string AssetAnnotation() //Port Name
        {
            if (proccesorAdvisor != null)
                return proccesorAdvisor.PortName;
            return "";
        }
        public int InvokeAnnotation()
        {
            if (proccesorAdvisor != null)
                return proccesorAdvisor.BaudRate;
            return 0;
        }
        /// <summary>
        /// True only when a port exists and is open, so false before MapAnnotation and after
        /// ForgotAnnotation.
        /// </summary>
        public bool LoginAnnotation()
        {
            if ((proccesorAdvisor != null) && (proccesorAdvisor.IsOpen))
                return true;
            return false;
        }

        /// <summary>
        /// The baud rate is set before MapAnnotation opens the port, so the port opens at the new
        /// rate.
        /// </summary>
        public void ManageAnnotation(string task, int indexOf_b)
        {
            proccesorAdvisor.BaudRate = indexOf_b;
            MapAnnotation(task);
        }

        /// <summary>
        /// Calls _ManagerAdvisor.CountAnnotation before opening, then opens the port under the
        /// given name. Both buffers are discarded so that bytes already queued are dropped. Opening
        /// a port that is already open throws InvalidOperationException.
        /// </summary>
        public void MapAnnotation(string info)//Port Name
        {

            _ManagerAdvisor.CountAnnotation();
            proccesorAdvisor.PortName = info;

            proccesorAdvisor.Open();
            proccesorAdvisor.DiscardInBuffer();
            proccesorAdvisor.DiscardOutBuffer();

            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(51446) + proccesorAdvisor.PortName);
            facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(51446) + proccesorAdvisor.PortName + AnnotationAdvisorRule.AwakeSingleton(51460) + proccesorAdvisor.BaudRate.ToString());
        }

        /// <summary>
        /// Closes the port and logs its name; MapAnnotation can open it again later.
        /// </summary>
        public void ForgotAnnotation()
        {
            proccesorAdvisor.Close();
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(51484) + proccesorAdvisor.PortName);
            facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(51484) + proccesorAdvisor.PortName);
        }

        /// <summary>
        /// Sends OGF 0x05, OCF 0x05 with var1 as the parameters. It accepts only a 10-byte event
        /// whose byte 6 is zero, and returns the signed byte at offset 9 negated; any other length
        /// or status throws.
        /// </summary>
        public SByte DisableAnnotation(byte[] var1)
        {
            //HCI_VS_TRX_Test_STOP 
            byte OGF = 0x05;
            UInt16 OCF = 0x05;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //data_len
            cmd_Byte.AddRange(var1);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            // Patches the length byte to the real parameter count: a 2-byte var1 gives a 6-byte
            // packet, so the length is 6 − 4 = 2.
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);       //data_len

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51500));
            EnableAnnotation();


            if ((_ManagerAdvisor.m_MapperAdvisor.configurationHelper != null) && (_ManagerAdvisor.m_MapperAdvisor.configurationHelper.Length == (6 + 4)))
            {
                byte Status = _ManagerAdvisor.m_MapperAdvisor.configurationHelper[6];
                if (Status == 0x00)
                {
                    SByte r_rssi = (SByte)_ManagerAdvisor.m_MapperAdvisor.configurationHelper[9];
                    // The byte is read as signed and negated: 0xC4 (−60) returns 60. 0x80 (−128)
                    // stays −128, because +128 does not fit in an sbyte and the unchecked cast
                    // wraps it.
                    return (sbyte)(0 - r_rssi);
                }
                else
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(51544));
            }

            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(51544));
        }

        /// <summary>
        /// Sends a 0x02 data packet on the given handle that carries 0x02 and 247 (the MTU) after
        /// the 04 00 pair. It then waits for packet completion and for the taskAdvisor result, and
        /// throws unless resolverObserver ends up equal to 247.
        /// </summary>
        public void GetAnnotation(byte[] task)
        {
            UInt16 cfg_ch = 7;
            UInt16 number_of_bond_device = 3;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //cmd type

            cmd_Byte.AddRange(task);
            // The two UInt16 fields are byte counts of what follows them. The 7 covers the second
            // count, the 04 00 pair, the 0x02 byte and the MTU (2 + 2 + 1 + 2); the 3 covers the
            // last two items (1 + 2). Both must change together with the tail.
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_ch));  //Reporting and Monitoring
            cmd_Byte.AddRange(BitConverter.GetBytes(number_of_bond_device));

            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x02);
            cmd_Byte.AddRange(BitConverter.GetBytes((UInt16)247)); //MTU


            // Registered before the packet is written, because the DataReceived handler can
            // process a reply as soon as the bytes leave.
            _ManagerAdvisor.taskAdvisor.ListProduct(task, 3);
            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51572) + ((UInt16)247).ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));


            // The order matters: StartAnnotation waits on factoryAdvisor for the data packet, then
            // ReadAnnotation waits on taskAdvisor for the registered result. Either one throws on
            // timeout.
            StartAnnotation();
            ReadAnnotation();

            if (247 != _ManagerAdvisor.resolverObserver)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(51660) + _ManagerAdvisor.resolverObserver.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

        }

        /// <summary>
        /// Requires a 16-byte cont and sends it after the fixed range 0x0001 to 255. A fresh
        /// _VisitorObserver holding cont is stored before sending, and the same object is returned
        /// after both waits, carrying whatever the receive path filled in.
        /// </summary>
        public RecordObserverService.ClientHelper IncludeAnnotation(byte[] def, byte[] cont)
        {
            if (cont.Length != 16)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(51744));

            // Size fields for this layout: 25 = 2 + 2 + 1 + 2 + 2 + 16 bytes after the first
            // count, and 21 = 25 − 4 after the 04 00 pair.
            UInt16 cfg_ch = 25;
            UInt16 number_of_bond_device = 21;

            UInt16 start_handle = 0x0001;
            UInt16 end_handle = 255;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //cmd type

            cmd_Byte.AddRange(def);
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_ch));  //Reporting and Monitoring
            cmd_Byte.AddRange(BitConverter.GetBytes(number_of_bond_device));

            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x08);
            cmd_Byte.AddRange(BitConverter.GetBytes(start_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(end_handle));
            cmd_Byte.AddRange(cont);

            _ManagerAdvisor.taskAdvisor.ListProduct(def, 9);

            // Replaced before the write so that the receive path fills this request's object
            // rather than one left over from an earlier call.
            _ManagerAdvisor._VisitorObserver = new RecordObserverService.ClientHelper();
            _ManagerAdvisor._VisitorObserver.m_ItemHelper = cont;

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51796));

            StartAnnotation();
            ReadAnnotation();

            return _ManagerAdvisor._VisitorObserver;
        }

        /// <summary>
        /// Same request as IncludeAnnotation, but with a 2-byte value instead of 16 bytes, hence
        /// counts 11 and 7. The value is also stored in queueHelper of the new _VisitorObserver,
        /// which is returned after both waits.
        /// </summary>
        public RecordObserverService.ClientHelper CloneAnnotation(byte[] v, UInt16 version_ord)
        {
            UInt16 cfg_ch = 11;
            UInt16 number_of_bond_device = 7;

            UInt16 start_handle = 0x0001;
            UInt16 end_handle = 255;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //cmd type

            cmd_Byte.AddRange(v);
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_ch));  //Reporting and Monitoring
            cmd_Byte.AddRange(BitConverter.GetBytes(number_of_bond_device));

            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x08);
            cmd_Byte.AddRange(BitConverter.GetBytes(start_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(end_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(version_ord));

            _ManagerAdvisor.taskAdvisor.ListProduct(v, 9);

            _ManagerAdvisor._VisitorObserver = new RecordObserverService.ClientHelper();
            _ManagerAdvisor._VisitorObserver.queueHelper = version_ord;

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51796));

            StartAnnotation();
            ReadAnnotation();

            return _ManagerAdvisor._VisitorObserver;
        }


        /// <summary>
        /// Sends the range 0x0001 to 0xFFFF, the value 0x2803 and regamount (counts 13 and 9).
        /// Nothing is returned; results are left in _ManagerAdvisor.issuerObserver.
        /// </summary>
        public void ResolveAnnotation(byte[] param, ushort regamount)
        {
            UInt16 cfg_ch = 13;
            UInt16 number_of_bond_device = 9;

            UInt16 start_handle = 0x0001;
            UInt16 end_handle = 0xFFFF;

            UInt16 uuid_16 = 0x2803;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //cmd type

            cmd_Byte.AddRange(param);
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_ch));  //Reporting and Monitoring
            cmd_Byte.AddRange(BitConverter.GetBytes(number_of_bond_device));

            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x06);
            cmd_Byte.AddRange(BitConverter.GetBytes(start_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(end_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(uuid_16));
            cmd_Byte.AddRange(BitConverter.GetBytes(regamount));

            _ManagerAdvisor.taskAdvisor.ListProduct(param, 7);

            // The list is replaced with an empty one before sending, so it holds only entries
            // added for this request.
            _ManagerAdvisor.issuerObserver = new List<RecordObserverService.ClientHelper>();

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51864));

            StartAnnotation();
            ReadAnnotation();
        }

        /// <summary>
        /// Sends the range 0x0001 to 0xFFFF (counts 9 and 5), then returns the issuerObserver list
        /// that was emptied before sending and filled during the waits.
        /// </summary>
        public List<RecordObserverService.ClientHelper> find_information(byte[] connection_handle)
        {
            UInt16 cfg_ch = 9;
            UInt16 number_of_bond_device = 5;

            UInt16 start_handle = 0x0001;
            UInt16 end_handle = 0xFFFF;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //cmd type

            cmd_Byte.AddRange(connection_handle);
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_ch));  //Reporting and Monitoring
            cmd_Byte.AddRange(BitConverter.GetBytes(number_of_bond_device));

            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x04);
            cmd_Byte.AddRange(BitConverter.GetBytes(start_handle));
            cmd_Byte.AddRange(BitConverter.GetBytes(end_handle));

            _ManagerAdvisor.taskAdvisor.ListProduct(connection_handle, 5);

            _ManagerAdvisor.issuerObserver = new List<RecordObserverService.ClientHelper>();

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(51944));

            StartAnnotation();
            ReadAnnotation();
            List<RecordObserverService.ClientHelper> chr_info = _ManagerAdvisor.issuerObserver;
            return chr_info;
        }

        /// <summary>
        /// Appends var1, then mask and patch as two UInt16s, and patches the length as total − 4.
        /// The status is only logged, never thrown. A reply that is not exactly 9 bytes is ignored
        /// silently.
        /// </summary>
        public void CollectAnnotation(byte[] var1)
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x22;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            UInt16 mask = 0xFB;
            UInt16 patch = 0x083E;

            mask = 0xF0;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //length
            cmd_Byte.AddRange(var1);
            cmd_Byte.AddRange(BitConverter.GetBytes(mask));
            cmd_Byte.AddRange(BitConverter.GetBytes(patch));

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52020) + mask.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.configurationHelper != null) && (_ManagerAdvisor.m_MapperAdvisor.configurationHelper.Length == (6 + 3)))
            {
                byte Status = _ManagerAdvisor.m_MapperAdvisor.configurationHelper[6];
                // Bytes 7 and 8 of the 9-byte event are formatted as hex text only for the log
                // line.
                string Key_Exp = BitConverter.ToString(_ManagerAdvisor.m_MapperAdvisor.configurationHelper, 7, 2);
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(52098) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(52172) + Key_Exp);
            }
        }
        /// <summary>
        /// Parameterless command. When the event has at least 11 bytes, the UInt16 values at
        /// offsets 7 and 9 are logged in hex; the status at byte 6 is read but not checked.
        /// </summary>
        public void RateAnnotation()
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x23;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //length

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52214));

            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.configurationHelper != null) && (_ManagerAdvisor.m_MapperAdvisor.configurationHelper.Length >= (6 + 5)))
            {
                byte Status = _ManagerAdvisor.m_MapperAdvisor.configurationHelper[6];
                UInt16 pre_K = BitConverter.ToUInt16(_ManagerAdvisor.m_MapperAdvisor.configurationHelper, 7);
                UInt16 vdd = BitConverter.ToUInt16(_ManagerAdvisor.m_MapperAdvisor.configurationHelper, 9);

                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(52308) + pre_K.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) +
                    AnnotationAdvisorRule.AwakeSingleton(52448) + vdd.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            }
        }
        /// <summary>
        /// Sends two UInt16 parameters and, for an event of 11 or more bytes, only logs the status
        /// byte.
        /// </summary>
        public void ResetAnnotation()
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x24;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            UInt16 mask = 0xF0;
            UInt16 patch = 0x083E;
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //length
            cmd_Byte.AddRange(BitConverter.GetBytes(mask));
            cmd_Byte.AddRange(BitConverter.GetBytes(patch));

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52492));

            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.configurationHelper != null) && (_ManagerAdvisor.m_MapperAdvisor.configurationHelper.Length >= (6 + 5)))
            {
                byte Status = _ManagerAdvisor.m_MapperAdvisor.configurationHelper[6];
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(52588) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            }
        }

        /// <summary>
        /// Seven parameter bytes: 1 + 2 + 2 + 1 + 1. Each 200 goes out as C8 00 on a little-endian
        /// host. The reply is waited for but not inspected.
        /// </summary>
        public void MoveAnnotation()
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x0B;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);

            byte vol = 0x00;
            UInt16 Fa = 200;
            UInt16 Fb = 200;
            byte Fd = 0x00;
            byte Fe = 0x00;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //length

            cmd_Byte.Add(vol);
            cmd_Byte.AddRange(BitConverter.GetBytes(Fa));
            cmd_Byte.AddRange(BitConverter.GetBytes(Fb));
            cmd_Byte.Add(Fd);
            cmd_Byte.Add(Fe);


            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52700));

            EnableAnnotation();
        }
        /// <summary>
        /// Two parameter bytes: 1 or 0 from isdef, then a zero byte. The reply is waited for but
        /// not inspected.
        /// </summary>
        public void RemoveAnnotation(bool isdef)
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x0C;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);

            byte vol = (byte)(isdef ? 0x01 : 0x00);
            byte Fd = 0x00;
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //length

            cmd_Byte.Add(vol);
            cmd_Byte.Add(Fd);


            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52764) + isdef.ToString());

            EnableAnnotation();
        }

        /// <summary>
        /// Order matters here: MoveAnnotation first, a fixed 400 ms pause, then
        /// RemoveAnnotation(true).
        /// </summary>
        public void QueryAnnotation()
        {
            MoveAnnotation();

            System.Threading.Thread.Sleep(400);

            RemoveAnnotation(true);
        }
        public void ExcludeAnnotation()
        {
            RemoveAnnotation(false);
        }

        /// <summary>
        /// A null handle makes this a no-op. Otherwise the length becomes handle length + 1, so 3
        /// for a 2-byte handle. The reply status is not checked.
        /// </summary>
        public void disconnect(byte[] connection_handle)
        {
            if (connection_handle == null)
                return;

            byte OGF = 0x01;
            UInt16 OCF = 0x06;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);

            byte reason = 0x13; //Remote User Terminated Connection
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //data_len
            cmd_Byte.AddRange(connection_handle);
            cmd_Byte.Add(reason);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);       //data_len

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(52856));
            EnableAnnotation();

        }

        /// <summary>
        /// Clears _ProcAdvisor, opens the link via ListAnnotation and gets back handle bytes. When
        /// m_TokenAdvisor is set, it runs GetAnnotation. It then fills _UtilsAdvisor and
        /// requestAdvisor and returns the handle bytes, unless the handle appeared in _ProcAdvisor
        /// while this ran.
        /// </summary>
        public byte[] connect(byte[] bd_addr)
        {
            _ManagerAdvisor._ProcAdvisor.Clear();

            byte[] res = ListAnnotation(bd_addr);

            facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(5312) + BitConverter.ToString(bd_addr) + AnnotationAdvisorRule.AwakeSingleton(52902) + BitConverter.ToString(res));

            if (m_TokenAdvisor)
            {
                GetAnnotation(res);
            }

            byte[] def_hndl = new byte[] { 177, 252, 15, 227, 71, 213, 155, 133, 181, 174, 41, 209, 17, 181, 87, 65 }; //chs
            byte[] cont_hndl = new byte[] { 177, 252, 15, 227, 71, 213, 155, 133, 181, 174, 41, 209, 18, 181, 87, 65 }; //cts

            // Tries the 16-byte variant first. Any exception is logged, and both values are then
            // fetched with the 2-byte CloneAnnotation variant.
            try
            {
                _UtilsAdvisor = IncludeAnnotation(res, def_hndl).paramHelper;
                _ManagerAdvisor.requestAdvisor = IncludeAnnotation(res, cont_hndl).paramHelper;
            }
            catch (Exception ex)
            {
                facadeAdvisor.CompareError(ex);
                _UtilsAdvisor = CloneAnnotation(res, 0xB511).paramHelper;
                _ManagerAdvisor.requestAdvisor = CloneAnnotation(res, 0xB512).paramHelper;
            }

            facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(52944) + BitConverter.ToString(BitConverter.GetBytes(_UtilsAdvisor))); //record_service_handle
            facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(52978) + BitConverter.ToString(BitConverter.GetBytes(_ManagerAdvisor.requestAdvisor))); //notify_client_handle

            // The first two handle bytes, read in host byte order. _ProcAdvisor was cleared at the
            // start, so a match means the receive path added this handle during the connection
            // steps; the set is cleared and the method throws.
            ushort handle = BitConverter.ToUInt16(res, 0);
            if (_ManagerAdvisor._ProcAdvisor.Contains(handle))
            {
                _ManagerAdvisor._ProcAdvisor.Clear();
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53010));
            }

            return res;
        }

        /// <summary>
        /// Resets m_BridgeAdvisor and stores the address, then sends OGF 0x08, OCF 0x0D: two 512
        /// values, two zero bytes, the address, a zero byte and six UInt16 values. With a 6-byte
        /// address that is 25 parameter bytes. Returns collectionHelper once m_SetterHelper is set.
        /// </summary>
        private byte[] ListAnnotation(byte[] res)
        {
            _ManagerAdvisor.m_BridgeAdvisor.MoveProduct();
            _ManagerAdvisor.m_BridgeAdvisor.containerHelper = res;

            byte OGF = 0x08;
            UInt16 OCF = 0x0D;
            UInt16 Opcode = AdvisorObserver.SetRole(OGF, OCF);
            UInt16 cfg_min = 512;
            UInt16 cfg_min_max = 512;
            byte cfg_filter = 0;
            byte init = 0;
            byte[] address = res;
            byte peer_addr_type = 0;

            UInt16 conn_interval_min = 20;
            UInt16 conn_interval_max = 24;
            UInt16 conn_latency = 0;
            UInt16 supervision_timeout = 1000;

            UInt16 cfg_length_min = 1;
            UInt16 cfg_length_max = 1;



            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(Opcode));
            cmd_Byte.Add(0x00); //data_len
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_min));
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_min_max));
            cmd_Byte.Add(cfg_filter);
            cmd_Byte.Add(init);
            cmd_Byte.AddRange(address);
            cmd_Byte.Add(peer_addr_type);
            cmd_Byte.AddRange(BitConverter.GetBytes(conn_interval_min));
            cmd_Byte.AddRange(BitConverter.GetBytes(conn_interval_max));
            cmd_Byte.AddRange(BitConverter.GetBytes(conn_latency));
            cmd_Byte.AddRange(BitConverter.GetBytes(supervision_timeout));
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_length_min));
            cmd_Byte.AddRange(BitConverter.GetBytes(cfg_length_max));

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);       //data_len

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(53080));
            EnableAnnotation();

            // After the command reply, waits up to 10 s on m_BridgeAdvisor for a second signal.
            if (!_ManagerAdvisor.m_BridgeAdvisor.m_SetterHelper)
            {
                lock (_ManagerAdvisor.m_BridgeAdvisor)
                {
                    Monitor.Wait(_ManagerAdvisor.m_BridgeAdvisor, 10000);
                }
            }

            if (_ManagerAdvisor.m_BridgeAdvisor.m_SetterHelper)
            {
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53140) + BitConverter.ToString(res) + AnnotationAdvisorRule.AwakeSingleton(53214) + BitConverter.ToString(_ManagerAdvisor.m_BridgeAdvisor.collectionHelper));
                return _ManagerAdvisor.m_BridgeAdvisor.collectionHelper;
            }

            // On timeout the bridge state is reset before throwing, so the next attempt starts
            // clean.
            _ManagerAdvisor.m_BridgeAdvisor.MoveProduct();
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
        }


        /// <summary>
        /// Parameterless command that waits up to timeout ms. The reply content is not checked.
        /// </summary>
        public void reset(int timeout = 3000)
        {
            byte OGF = 0x03;
            UInt16 OCF = 0x03;
            UInt16 Opcode = AdvisorObserver.SetRole(OGF, OCF);


            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(Opcode));
            cmd_Byte.Add(0x00); //total data length

            byte[] cmd_Bytes = cmd_Byte.ToArray();

            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(53280));
            EnableAnnotation(timeout);
        }

        /// <summary>
        /// Payloads no longer than the piece size go out in one TestAnnotation call. Longer ones
        /// are cut into pieces in order: 500 bytes with m_TokenAdvisor set go out as 244, 244 and
        /// 12. Each piece waits for its completion before the next is built.
        /// </summary>
        public void PushAnnotation(byte[] spec, byte[] visitor)
        {
            //HCI_VS_TRX_DATA_RELAY_REQ
            int l = 20;
            if (m_TokenAdvisor)
                l = 244;
            if (visitor.Length > l)
            {
                var packet = new List<byte>();
                foreach (var h in visitor)
                {
                    packet.Add(h);
                    if (packet.Count == l)
                    {
                        TestAnnotation(spec, packet.ToArray());
                        packet.Clear();
                    }
                }

                if (packet.Count > 0)
                    TestAnnotation(spec, packet.ToArray());
            }
            else
                TestAnnotation(spec, visitor);
        }


        /// <summary>
        /// Builds the same 0x02 packet as TestAnnotation, but state replaces _UtilsAdvisor when
        /// given. It returns right after writing, without waiting for completion.
        /// </summary>
        public void InstantiateAnnotation(byte[] param, byte[] pred, byte[] state = null)
        {
            if (state == null)
                state = BitConverter.GetBytes(_UtilsAdvisor);

            UInt16 data_len = 0;
            UInt16 ind = 0;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //data type
            cmd_Byte.AddRange(param);

            cmd_Byte.AddRange(BitConverter.GetBytes(data_len));
            cmd_Byte.AddRange(BitConverter.GetBytes(ind));
            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x52);
            cmd_Byte.AddRange(state);
            cmd_Byte.AddRange(pred);

            //total data length
            data_len = (UInt16)(cmd_Byte.Count - 5);
            //packet length
            ind = (UInt16)(cmd_Byte.Count - 9);

            // Count − 5 counts the bytes from index 5 on, and Count − 9 those from index 9 on.
            // With a 2-byte param and state and a 10-byte pred, Count is 22, giving 17 and 13.
            // Indexes 3 to 6 are patched, so param must be 2 bytes.
            byte[] len_value = BitConverter.GetBytes(data_len);
            byte[] ind_value = BitConverter.GetBytes(ind);

            cmd_Byte[3] = len_value[0];
            cmd_Byte[4] = len_value[1];
            cmd_Byte[5] = ind_value[0];
            cmd_Byte[6] = ind_value[1];

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(53294));
        }

        /// <summary>
        /// Packet: type 0x02, the handle bytes, two length fields patched as in
        /// InstantiateAnnotation, 04 00, 0x52, _UtilsAdvisor and result. Then StartAnnotation waits
        /// up to 3000 ms for the factoryAdvisor signal.
        /// </summary>
        public void TestAnnotation(byte[] def, byte[] result)
        {
            byte[] pec = BitConverter.GetBytes(_UtilsAdvisor);

            UInt16 data_len = 0;
            UInt16 ind = 0;

            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x02); //data type
            cmd_Byte.AddRange(def);
            cmd_Byte.AddRange(BitConverter.GetBytes(data_len));
            cmd_Byte.AddRange(BitConverter.GetBytes(ind));
            cmd_Byte.AddRange(new byte[] { 0x04, 0x00 }); ;

            cmd_Byte.Add(0x52);
            cmd_Byte.AddRange(pec);
            cmd_Byte.AddRange(result);

            //total data length
            data_len = (UInt16)(cmd_Byte.Count - 5);
            //packet length
            ind = (UInt16)(cmd_Byte.Count - 9);

            byte[] len_value = BitConverter.GetBytes(data_len);
            byte[] ind_value = BitConverter.GetBytes(ind);

            cmd_Byte[3] = len_value[0];
            cmd_Byte[4] = len_value[1];
            cmd_Byte[5] = ind_value[0];
            cmd_Byte[6] = ind_value[1];



            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(53294));
            StartAnnotation();
        }

        /// <summary>
        /// Single exit for every outgoing packet. It first calls RemoveProduct and QueryProduct on
        /// the mapper and factory state, so their reset cannot race the reply to this write. It
        /// then stores bytes 1 and 2 for timeout logs: in merchantHelper for types 0x01 and 0x0B,
        /// in m_RecordHelper for 0x02.
        /// </summary>
        private void FlushAnnotation(byte[] ident, string second)
        {
            _ManagerAdvisor.m_MapperAdvisor.RemoveProduct();
            _ManagerAdvisor.factoryAdvisor.QueryProduct();

            if (ident[0] == 0x01 || ident[0] == 0x0B)
            {
                _ManagerAdvisor.m_MapperAdvisor.merchantHelper = new byte[2];
                _ManagerAdvisor.m_MapperAdvisor.merchantHelper[0] = ident[1];
                _ManagerAdvisor.m_MapperAdvisor.merchantHelper[1] = ident[2];
            }
            else if (ident[0] == 0x02)
            {
                _ManagerAdvisor.factoryAdvisor.m_RecordHelper = new byte[2];
                _ManagerAdvisor.factoryAdvisor.m_RecordHelper[0] = ident[1];
                _ManagerAdvisor.factoryAdvisor.m_RecordHelper[1] = ident[2];
            }

            // Checked after the state reset, so a missing port still leaves the reply slots
            // cleared.
            if (proccesorAdvisor == null)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53324));

            proccesorAdvisor.Write(ident, 0, ident.Length);

            if (_ManagerAdvisor.m_RegistryAdvisor)
            {
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(ident) + AnnotationAdvisorRule.AwakeSingleton(16496) + second + AnnotationAdvisorRule.AwakeSingleton(15762));
            }
        }

        /// <summary>
        /// Waits up to indexres ms on taskAdvisor unless _ProxyHelper is already set. If the flag
        /// is still unset afterwards, it throws _ImporterHelper's text when present, or a generic
        /// message otherwise. On success it calls ExcludeProduct before returning.
        /// </summary>
        private void ReadAnnotation(int indexres = 5000)
        {
            if (!_ManagerAdvisor.taskAdvisor._ProxyHelper)
            {
                lock (_ManagerAdvisor.taskAdvisor)
                {
                    Monitor.Wait(_ManagerAdvisor.taskAdvisor, indexres);
                }
            }

            if (RecordObserverService._ReponseAdvisor)
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53364));

            if (!_ManagerAdvisor.taskAdvisor._ProxyHelper)
            {
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53426) + _ManagerAdvisor.taskAdvisor._ExporterHelper.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                if (_ManagerAdvisor.taskAdvisor._ImporterHelper != null)
                    throw new Exception(_ManagerAdvisor.taskAdvisor._ImporterHelper);

                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53508));
            }

            _ManagerAdvisor.taskAdvisor.ExcludeProduct();
        }

        /// <summary>
        /// Waits up to ident_offset ms on factoryAdvisor unless _WriterHelper is already set. A
        /// timeout logs m_RecordHelper and throws m_CodeHelper's text or a generic message. On
        /// success it calls QueryProduct, the same call FlushAnnotation makes before a write.
        /// </summary>
        private void StartAnnotation(int ident_offset = 3000)
        {

            if (!_ManagerAdvisor.factoryAdvisor._WriterHelper)
            {
                lock (_ManagerAdvisor.factoryAdvisor)
                {
                    Monitor.Wait(_ManagerAdvisor.factoryAdvisor, ident_offset);
                }
            }

            if (RecordObserverService._ReponseAdvisor)
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53602));


            if (!_ManagerAdvisor.factoryAdvisor._WriterHelper)
            {
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53666) + (_ManagerAdvisor.factoryAdvisor.m_RecordHelper == null ? "" : BitConverter.ToString(_ManagerAdvisor.factoryAdvisor.m_RecordHelper)));
                if (_ManagerAdvisor.factoryAdvisor.m_CodeHelper != null)
                    throw new Exception(_ManagerAdvisor.factoryAdvisor.m_CodeHelper);

                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53508));
            }
            _ManagerAdvisor.factoryAdvisor.QueryProduct();
        }

        /// <summary>
        /// Waits up to res_Ptr ms on m_MapperAdvisor unless m_InterpreterHelper is already set. A
        /// timeout calls CalcAnnotation, logs the opcode bytes and throws. Any exception from this
        /// block is logged and then rethrown.
        /// </summary>
        private void EnableAnnotation(int res_Ptr = 3000)
        {
            try
            {
                if (!_ManagerAdvisor.m_MapperAdvisor.m_InterpreterHelper)
                {
                    lock (_ManagerAdvisor.m_MapperAdvisor)
                    {
                        Monitor.Wait(_ManagerAdvisor.m_MapperAdvisor, res_Ptr);
                    }
                }

                if (RecordObserverService._ReponseAdvisor)
                    facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53736));


                if (!_ManagerAdvisor.m_MapperAdvisor.m_InterpreterHelper)
                {
                    _ManagerAdvisor.CalcAnnotation();
                    facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53786) + (_ManagerAdvisor.m_MapperAdvisor.merchantHelper == null ? "" : BitConverter.ToString(_ManagerAdvisor.m_MapperAdvisor.merchantHelper)));
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(53508));
                }

                // A nonzero templateHelper is only logged, not thrown, so each caller must still
                // check the status bytes it reads.
                if (_ManagerAdvisor.m_MapperAdvisor.templateHelper != 0)
                {
                    facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(53836) + (_ManagerAdvisor.m_MapperAdvisor.merchantHelper == null ? "" : BitConverter.ToString(_ManagerAdvisor.m_MapperAdvisor.merchantHelper)) + AnnotationAdvisorRule.AwakeSingleton(53892) + _ManagerAdvisor.m_MapperAdvisor.templateHelper.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
                }
            }
            catch (Exception ex)
            {
                facadeAdvisor.CompareError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Runs on the port's event thread. It reads exactly the bytes available now and passes
        /// that chunk as-is, however the device split it, to OrderAnnotation; an event with nothing
        /// to read returns early.
        /// </summary>
        private void InterruptAnnotation(object def, SerialDataReceivedEventArgs visitor)
        {
            SerialPort spL = (SerialPort)def;
            int bufLen = spL.BytesToRead;
            if (bufLen == 0)
                return;

            var buf = new byte[bufLen];
            var ret = spL.Read(buf, 0, bufLen);

            if (ret <= 0)
                return;

            if (_ManagerAdvisor.m_RegistryAdvisor)
            {
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(51372) + BitConverter.ToString(buf));
            }

            try
            {
                _ManagerAdvisor.OrderAnnotation(buf);
            }
            catch (Exception ex)
            {
                facadeAdvisor.CompareError(ex);
            }
        }

        /// <summary>
        /// Holds the four values HCI_Read_Buffer_Size reads, in the order of the fields below.
        /// </summary>
        public class SingletonFieldWatcher
        {
            public ushort _CallbackHelper;
            public byte _MockHelper;
            public ushort _PrinterHelper;
            public ushort m_ValHelper;

            public SingletonFieldWatcher()
            {
                InvocationVisitorResolver.PopFilter();
            }
        }
    }
}
