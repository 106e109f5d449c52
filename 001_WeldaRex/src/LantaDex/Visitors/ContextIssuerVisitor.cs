/*
 * Drives a Bluetooth controller over a serial UART with HCI packets. It opens and configures the
 * port, builds command packets (type 0x01), ACL/ATT packets (type 0x02) and vendor packets (type
 * 0x0b) byte by byte, and sends them through PostExporter. It then blocks in MapExporter,
 * ComputeExporter or VerifyExporter until the serial-thread handler PatchExporter has fed the
 * reply into structStub and the matching flag is set, or until a timeout throws. On top of this it
 * offers LE scanning and connection setup, GATT discovery and writes, masked register access,
 * flash erase/write/read with CRC checks, and standard and vendor commands. All request/reply
 * state sits in the single shared structStub, which PostExporter resets before each send, so a
 * caller must finish one exchange and read its reply before sending the next.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.IO;
using LantaDex.Adapter;
using LantaDex.Roles;
using LantaDex.Writers;
using WeldaRex.Records;
using WeldaRex.Specifications;
using WeldaRex.Listeners;
using WeldaRex.Outcomes;
using WeldaRex.Common;


namespace LantaDex.Visitors
{
    /**
     * 
     * Ref1: HCI ACI UART interface document
     * */
    public class ContextIssuerVisitor : WeldaRex.Listeners.ObserverStubListener
    {
        /// <summary>
        /// The port every packet is written to. It is null only if the second constructor was given
        /// null; then the getters return defaults and PostExporter throws.
        /// </summary>
        SerialPort m_RegStub = null;
        /// <summary>
        /// Logger for all non-console log lines and, through PatchConnection, for exceptions caught
        /// in the wait and receive paths.
        /// </summary>
        ContextMessage _MappingStub = ContextMessage.PostConnection();
        /// <summary>
        /// Shared request/reply state. PostExporter resets its slots before each write, the serial
        /// handler feeds received bytes into it through IncludeFacade, and the wait methods lock on
        /// and poll its members.
        /// </summary>
        public CustomerExporterAdapter structStub = new CustomerExporterAdapter();
        /// <summary>
        /// Static, so it applies to every instance. When true, connect performs the 247-byte MTU
        /// exchange and RateExporter splits data into 244-byte pieces instead of 20.
        /// </summary>
        public static bool customerStub = true;

        /// <summary>
        /// ATT attribute handle used as the write target by InsertExporter, and by CompareExporter
        /// when no handle is passed. It starts at 3 and is replaced by the first handle found
        /// during connect.
        /// </summary>
        ushort _WatcherStub = 3;
        private System m_AdvisorStub;
        /// <summary>
        /// Created on first use by ListDatabase and then reused, so the register read that seeds it
        /// happens once per instance.
        /// </summary>
        public InvocationRuleRecord.ParamInterceptorSerializer mapperStub = null;
        public void DisableExporter(System reference) { structStub.ExcludeFacade(reference); }
        /// <summary>
        /// Sets up a port at the given baud rate (921600 by default) with 8 data bits, one stop bit
        /// and no parity. The port name is not set here; the port is named and opened later by
        /// ReadExporter.
        /// </summary>
        public ContextIssuerVisitor(int reference_end = 921600)
        {
            m_RegStub = new SerialPort();
            m_RegStub.BaudRate = reference_end;
            m_RegStub.DataBits = 8;
            m_RegStub.StopBits = StopBits.One;
            m_RegStub.Parity = Parity.None;
            // This subscription routes every received byte through PatchExporter into structStub;
            // without it no wait in this class could see a reply.
            m_RegStub.DataReceived += new SerialDataReceivedEventHandler(PatchExporter);
            // 4096 * 100 = 409600 bytes in each direction, so bursts of flash reads or ATT writes
            // are not limited by the driver's default buffer sizes.
            m_RegStub.ReadBufferSize = 4096 * 100;
            m_RegStub.WriteBufferSize = 4096 * 100;
        }
        /// <summary>
        /// Wraps a port built by the caller as is: no settings are changed and PatchExporter is not
        /// attached here, so replies reach structStub only if the caller wires the DataReceived
        /// event.
        /// </summary>
        public ContextIssuerVisitor(SerialPort first)
        {
            m_RegStub = first;
        }

        /// <summary>
        /// Returns the port name, or an empty string when there is no port object; the port does
        /// not have to be open.
        /// </summary>
        public string WriteFacade()
        {
            return (m_RegStub == null) ? "" : m_RegStub.PortName;
        }

        /// <summary>
        /// Returns the configured baud rate, or 0 when there is no port object.
        /// </summary>
        public int InterruptFacade()
        {
            return (m_RegStub == null) ? 0 : m_RegStub.BaudRate;
        }

        /// <summary>
        /// Reports whether the port is open; it returns false both when the port is closed and when
        /// there is no port object.
        /// </summary>
        public bool TestExporter()
        {
            return m_RegStub == null ? false : m_RegStub.IsOpen;
        }

        /// <summary>
        /// Sets the baud rate before opening. On a closed SerialPort, setting BaudRate only stores
        /// the value, so the new rate takes effect at the Open inside ReadExporter.
        /// </summary>
        public void InvokeExporter(string asset, int sum_ivk) {
            m_RegStub.BaudRate = sum_ivk;
            ReadExporter(asset);
        }

        public void ReadExporter(string task) {
            // Runs on structStub before the port opens, so whatever it prepares is in place before
            // the first byte can arrive.
            structStub.PushFacade();
            m_RegStub.PortName = task;
            // Open throws if the name is wrong or the port is in use; the discards and log lines
            // below then do not run.
            m_RegStub.Open();
            // Both buffers are emptied right after opening so leftover bytes are not parsed as the
            // reply to the first command.
            m_RegStub.DiscardInBuffer();
            m_RegStub.DiscardOutBuffer();
            Console.WriteLine(CallbackProduct.ConnectDatabase(51798) + m_RegStub.PortName);
            _MappingStub.log(CallbackProduct.ConnectDatabase(51798) + m_RegStub.PortName + CallbackProduct.ConnectDatabase(51812) + m_RegStub.BaudRate.ToString());
        }

        /// <summary>
        /// Closes the port. The DataReceived subscription stays, so reopening through ReadExporter
        /// resumes delivery to PatchExporter.
        /// </summary>
        public void NewExporter() {
            m_RegStub.Close();
            Console.WriteLine(CallbackProduct.ConnectDatabase(51836) + m_RegStub.PortName);
            _MappingStub.log(CallbackProduct.ConnectDatabase(51836) + m_RegStub.PortName);
        }


        /// <summary>
        /// Sends the command whose opcode StopFacade builds from 5 and 5, with the caller's bytes
        /// as parameters, and turns the returned signed byte into a positive value. With a 2-byte
        /// argument the packet is 01, opcode(2), length, arg(2), so the length byte becomes 6 - 4 =
        /// 2.
        /// </summary>
        public sbyte GetExporter(byte[] reference)
        {
            System.Byte indexOfassetModule = 0x05;
            System.UInt16 rateLength = 0x05;
            System.UInt16 eq = (ushort)DescriptorRuleRecord.StopFacade(indexOfassetModule, rateLength);


            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(eq));
            i.Add(0);
            i.AddRange(reference);
            byte[] visitor = i.ToArray();
            // The length byte is written after the list is built because it depends on the
            // argument length; index 3 counts every byte after the 4-byte header.
            visitor[3] = (byte)(visitor.Length - 4);


            PostExporter(visitor, CallbackProduct.ConnectDatabase(51852));
            // MapExporter blocks until the reply slot is filled or 3 seconds pass; the checks
            // below read the raw event it leaves in stubRule.
            MapExporter();

            // Only a 10-byte event is accepted, with the status at index 6 and the value at index
            // 9. Any other length, a missing event or a nonzero status falls through to the throw.
            if (structStub.stubRule.m_ConnectionImporter != null && structStub.stubRule.m_ConnectionImporter.Length == 10)
            {
                byte data = structStub.stubRule.m_ConnectionImporter[6];
                if (data == 0) // if successful
                {
                    // The raw byte is read as signed and negated: 0xC4 is -60 and is returned as
                    // 60. 0x80 (-128) stays -128 because the negation is cast back to sbyte.
                    sbyte power = (sbyte)structStub.stubRule.m_ConnectionImporter[9];
                    return (sbyte)-power;
                }
            }
            throw new Exception(CallbackProduct.ConnectDatabase(51896));
        }


        /// <summary>
        /// Sends an ATT Exchange MTU request over ACL on the given connection handle, asking for
        /// 247 (0x00f7). It fails unless structStub.serverRule reports 247 afterwards.
        /// </summary>
        public void ResetExporter(byte[] reference)
        {
            // ACL payload length 7 = 4-byte L2CAP header + 3-byte ATT body; the L2CAP length 3 is
            // opcode 0x02 plus the two-byte MTU.
            ushort dictionary = 7;
            ushort sum_connection = 3; // Length of body
            List<byte> o = new List<byte>();
            o.Add(2);
            o.AddRange(reference);
            o.AddRange(BitConverter.GetBytes(dictionary));
            o.AddRange(BitConverter.GetBytes(sum_connection));
            // Channel 0x0004 is the L2CAP channel that carries ATT; every ACL packet built in this
            // class uses it.
            o.AddRange(new byte[] { 0x04, 0x00 });
            o.Add(2);
            o.AddRange(BitConverter.GetBytes((ushort)0x00f7));

            // Primes m_ParserRule with the handle before sending. The 3 passed here equals the ATT
            // opcode of an Exchange MTU response; the other ATT calls likewise pass the opcode of
            // their own response.
            structStub.m_ParserRule.RateTemplate(reference, 3); // reference (Handle)
        

            byte[] indexer = o.ToArray();
            PostExporter(indexer, CallbackProduct.ConnectDatabase(51924)  + 0x00f7.ToString(CallbackProduct.ConnectDatabase(2202)));
            // Waits twice in a fixed order: up to 3 s on structStub.ruleRule, then up to 5 s on
            // m_ParserRule. A timeout in either one throws before the MTU check.
            ComputeExporter();
            VerifyExporter();    

            // The request was 247, so any other value reported by the peer raises an exception
            // with the received value formatted.
            if (0x00f7 != structStub.serverRule)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(52012) + structStub.serverRule.ToString(CallbackProduct.ConnectDatabase(2202))); 
            }
        }

        /// <summary>
        /// Sends an ATT Read By Type request for a 128-bit type over handles 0x0001-0x00ff and
        /// returns the record that structStub fills while the reply is parsed.
        /// </summary>
        public CustomerExporterAdapter.ImporterImporter ReflectExporter(byte[] asset, byte[] reg)
        {
            // The type must be exactly 16 bytes because both length fields below are fixed for a
            // 128-bit UUID.
            if (reg.Length != 16) throw new Exception(CallbackProduct.ConnectDatabase(52096));

            ushort eq = 0x19; //GATT_READ_VALUE_BY_TYPE
            // L2CAP length 21 = opcode(1) + start(2) + end(2) + UUID(16); the ACL length 0x19 = 25
            // adds the 4-byte L2CAP header.
            ushort sum_connection = 0x15; //CMD length = 21,  0x15
            ushort startHandle = 0x0001;
            ushort endHandle = 0x00ff;

            List<byte> o = new List<byte>();
            o.Add(2);
            o.AddRange(asset);
            o.AddRange(BitConverter.GetBytes(eq));
            o.AddRange(BitConverter.GetBytes(sum_connection));
            o.AddRange(new byte[] { 0x04, 0x00 });
            o.Add(8);
            o.AddRange(BitConverter.GetBytes(startHandle));
            o.AddRange(BitConverter.GetBytes(endHandle));
            o.AddRange(reg);

            structStub.m_ParserRule.RateTemplate(asset, 9 /*index_connection_handle*/ );


            // A fresh record holding the requested type is installed before sending. The reply
            // handling writes into this object, and the caller gets it back once both waits
            // succeed.
            structStub._ConfigurationRule = new CustomerExporterAdapter.ImporterImporter();
            structStub._ConfigurationRule.m_ProductImporter = reg;
            byte[] payload = o.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(52148));
            ComputeExporter();
            VerifyExporter();    
            return structStub._ConfigurationRule;
        }


        /// <summary>
        /// The same request as ReflectExporter but with a 16-bit type; connect uses it as its
        /// fallback. Lengths: L2CAP 7 = 1 + 2 + 2 + 2, and ACL 11 = 7 + 4.
        /// </summary>
        public CustomerExporterAdapter.ImporterImporter LogoutExporter(byte[] asset, ushort attributeMap)
        {
            ushort eq = 11;
            ushort sum_connection = 7;
            ushort startHandle = 1;
            ushort endHandle = 255;

            List<byte> o = new List<byte>();
            o.Add(2);
            o.AddRange(asset);
            o.AddRange(BitConverter.GetBytes(eq));
            o.AddRange(BitConverter.GetBytes(sum_connection));
            o.AddRange(new byte[] { 0x04, 0x00 });
            o.Add(8);
            o.AddRange(BitConverter.GetBytes(startHandle));
            o.AddRange(BitConverter.GetBytes(endHandle));
            o.AddRange(BitConverter.GetBytes(attributeMap));
            structStub.m_ParserRule.RateTemplate(asset, 9/*index_connection_handle*/ );

            structStub._ConfigurationRule = new CustomerExporterAdapter.ImporterImporter();
            // The 16-bit type is stored in the new record, before the request is sent.
            structStub._ConfigurationRule.m_DispatcherImporter = attributeMap;
            byte[] payload = o.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(52148));
            ComputeExporter();
            VerifyExporter();   
            return structStub._ConfigurationRule;
        }



        /// <summary>
        /// Sends an ATT Find By Type Value request (opcode 6) over handles 1-65535 with attribute
        /// type 0x2803 and a two-byte value. L2CAP length 9 = 1 + 2 + 2 + 2 + 2; ACL length 13 = 9
        /// + 4.
        /// </summary>
        public void UpdateExporter(byte[] key, ushort ID_vis)
        {
            ushort eq = 13;
            ushort sum_connection = 9;
            ushort startHandle = 1;
            ushort endHandle = 65535;
            ushort attributeMap = 0x2803;

            List<byte> i = new List<byte>();
            i.Add(2);
            i.AddRange(key);
            i.AddRange(BitConverter.GetBytes(eq));
            i.AddRange(BitConverter.GetBytes(sum_connection));
            i.AddRange(new byte[] { 0x04, 0x00 });
            i.Add(6);
            i.AddRange(BitConverter.GetBytes(startHandle));
            i.AddRange(BitConverter.GetBytes(endHandle));
            i.AddRange(BitConverter.GetBytes(attributeMap));
            i.AddRange(BitConverter.GetBytes(ID_vis));

            structStub.m_ParserRule.RateTemplate(key, 7/*index_connection_handle*/ );

            // The list is replaced with an empty one before sending. Results land in
            // structStub.m_CreatorRule, which this method does not return, so callers read that
            // field afterwards.
            structStub.m_CreatorRule = new List<CustomerExporterAdapter.ImporterImporter>();
            byte[] payload = i.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(52216));
            ComputeExporter();
            VerifyExporter();   

        }

        /// <summary>
        /// Sends an ATT Find Information request (opcode 4) over handles 1-65535 and returns the
        /// list structStub collected. L2CAP length 5 = 1 + 2 + 2; ACL length 9.
        /// </summary>
        public List<CustomerExporterAdapter.ImporterImporter> find_information(byte[] connection_handle)
        {

            ushort eq = 9; //GATT_Find_Information_Request
            ushort sum_connection = 5;
            ushort startHandle = 1;
            ushort endHandle = 65535;

            List<byte> o = new List<byte>();
            o.Add(2);
            o.AddRange(connection_handle);
            o.AddRange(BitConverter.GetBytes(eq));
            o.AddRange(BitConverter.GetBytes(sum_connection));
            o.AddRange(new byte[] { 0x04, 0x00 });
            o.Add(4);
            o.AddRange(BitConverter.GetBytes(startHandle));
            o.AddRange(BitConverter.GetBytes(endHandle));
            structStub.m_ParserRule.RateTemplate(connection_handle, 5/*index_connection_handle*/ );

            // A new list is installed before sending, so the returned list holds only entries from
            // this request; it comes back empty if no entry arrives but both waits succeed.
            structStub.m_CreatorRule = new List<CustomerExporterAdapter.ImporterImporter>();
            byte[] payload = o.ToArray();

            PostExporter(payload, CallbackProduct.ConnectDatabase(52296));
            ComputeExporter();
            VerifyExporter();   

            return structStub.m_CreatorRule;
        }


        /// <summary>
        /// Sends the command StopFacade builds from 8 and 0x22, with the handle followed by 0x00F0
        /// (240) and 0x083E (2110). If a 9-byte event arrives, its status and the two bytes after
        /// it are logged.
        /// </summary>
        public void QueryExporter(byte[] instance)
        {
            byte b = 0x08;
            ushort c = 0x22;
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(b, c);
            UInt16 index_instance = 0x00FB;
            ushort counter = 0x083E;

            index_instance = 0x00F0;

            List<byte> o = new List<byte>();
            o.Add(0x01);
            o.AddRange(BitConverter.GetBytes (e));
            o.Add(0x00);
            o.AddRange (instance);
            o.AddRange(BitConverter.GetBytes(index_instance));
            o.AddRange(BitConverter.GetBytes(counter));
            byte[] payload = o.ToArray();
            // With a 2-byte handle the packet is 4 + 2 + 2 + 2 = 10 bytes, so the length byte
            // becomes 6.
            payload[3] = (byte)(payload.Length - 4);

            PostExporter(payload, CallbackProduct.ConnectDatabase(52372) +index_instance.ToString(CallbackProduct.ConnectDatabase(2202)));
            MapExporter(3000);

            // A reply of any other length is ignored silently; only MapExporter's timeout can make
            // this method throw.
            if (structStub.stubRule.m_ConnectionImporter != null && structStub.stubRule.m_ConnectionImporter.Length == 9)
            {
                byte status = structStub.stubRule.m_ConnectionImporter[6];
                // Bytes 7 and 8 of the event are logged in BitConverter's text form, such as
                // "F0-00".
                string msg = BitConverter.ToString(structStub.stubRule.m_ConnectionImporter, 7,2);
                _MappingStub.log(CallbackProduct.ConnectDatabase(52450) +status.ToString(CallbackProduct.ConnectDatabase(2202)) +CallbackProduct.ConnectDatabase(52524) + msg);
            }
        }



        /// <summary>
        /// Sends the command built from 8 and 0x23 with no parameters and logs two 16-bit values
        /// from the reply.
        /// </summary>
        public void ChangeExporter() {
            byte b = 0x08;
            ushort c = 0x23;
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(b, c);
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(0x00);
            byte[] i = visitor.ToArray();
            // There are no parameters, so the length byte becomes 4 - 4 = 0.
            i[3] = (byte)(i.Length - 4);

            PostExporter(i, CallbackProduct.ConnectDatabase(52566));
            MapExporter(3000);
            // At least 11 bytes are needed: the status at 6 and two 16-bit values at 7-8 and 9-10.
            // Shorter replies are ignored.
            if (structStub.stubRule.m_ConnectionImporter != null && structStub.stubRule.m_ConnectionImporter.Length >= 11)
            {
                byte status = (byte)structStub.stubRule.m_ConnectionImporter[6];
                UInt16 tx_phys_channels_map = BitConverter.ToUInt16(structStub.stubRule.m_ConnectionImporter, 7);
                UInt16 rx_phys_channels_map = BitConverter.ToUInt16(structStub.stubRule.m_ConnectionImporter, 9);
                _MappingStub.log(CallbackProduct.ConnectDatabase(52660) +tx_phys_channels_map.ToString(CallbackProduct.ConnectDatabase(2202)) + CallbackProduct.ConnectDatabase(52800) + rx_phys_channels_map.ToString(CallbackProduct.ConnectDatabase(2202)));
            }
        }
        /// <summary>
        /// Sends the command built from 8 and 0x24 with 240 and 2110 as its two 16-bit parameters
        /// (length byte 4). Only the status byte is logged, and only when a reply of 11 or more
        /// bytes arrives.
        /// </summary>
        public void SetExporter()
        {
            byte b = 0x08;
            ushort c = 0x24;
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(b, c);
            UInt16 tx_phys_channels_map = 0x00f0;
            UInt16 rx_phys_channels_map = 0x083E;
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes((ushort)e));
            visitor.Add(0x00);
            visitor.AddRange(BitConverter.GetBytes((ushort)tx_phys_channels_map));
            visitor.AddRange(BitConverter.GetBytes((ushort)rx_phys_channels_map));
            byte[] i = visitor.ToArray();
            i[3] = (byte)(i.Length - 4);
            PostExporter(i, CallbackProduct.ConnectDatabase(52844));
            MapExporter(3000);
            if (structStub.stubRule.m_ConnectionImporter != null && structStub.stubRule.m_ConnectionImporter.Length >= 11)
            {
                byte status = (byte)structStub.stubRule.m_ConnectionImporter[6];
            
                _MappingStub.log(CallbackProduct.ConnectDatabase(52940) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
            }
        }

        /// <summary>
        /// Sets scan parameters: active scanning (1), interval and window both 200 units, own
        /// address type 0 and filter policy 0. In 0.625 ms units, 200 is 125 ms; a window equal to
        /// the interval means the controller listens the whole time.
        /// </summary>
        public void SetupExporter()
        {
            byte b = 0x08;
            ushort c = 0x0b;
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(b, c);
            byte scan_type = 0x01;
            UInt16 scan_interval = 200;
            UInt16 scan_window = 200;
            byte own_address_type = 0x00;
            byte filter_policy = 0x00;


            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(0x00);
            visitor.Add(scan_type);
            visitor.AddRange(BitConverter.GetBytes(scan_interval));
            visitor.AddRange(BitConverter.GetBytes(scan_window));
            visitor.Add(own_address_type);
            visitor.Add(filter_policy);
            
            byte[] i = visitor.ToArray();
            // The parameter length is 1 + 2 + 2 + 1 + 1 = 7.
            i[3] = (byte)(i.Length - 4);
            PostExporter(i, CallbackProduct.ConnectDatabase(53052));
            MapExporter(3000);
        }

        /// <summary>
        /// Sends scan enable with the enable byte taken from the flag and the second byte 0; the
        /// parameter length is 2.
        /// </summary>
        public void ForgotExporter(bool isdef)
        {
            byte indexOfassetModule = 0x08;
            ushort c, e;
            c = 0x0c;
            e = (ushort)DescriptorRuleRecord.StopFacade(indexOfassetModule, c);
            byte asset = (byte)(isdef ? 1 : 0);

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(0);
            visitor.Add(asset);
            visitor.Add( 0);
            
            byte[] payload = visitor.ToArray();
            payload[3] = (byte)(payload.Length - 4);
            
            PostExporter(payload, CallbackProduct.ConnectDatabase(53116) + isdef.ToString());
            MapExporter(3000);
        }

        /// <summary>
        /// Scan parameters are sent before enabling because the standard does not allow them to
        /// change while scanning is enabled; a 400 ms pause separates the two commands.
        /// </summary>
        public void PublishExporter()
        {
            SetupExporter();
            System.Threading.Thread.Sleep(400);
            ForgotExporter(true);
        }

        /// <summary>
        /// Stops scanning by sending the enable command with 0; no parameters are resent.
        /// </summary>
        public void CancelExporter()
        {
            ForgotExporter(false);
        }
        
        /// <summary>
        /// Sends a disconnect for the handle with reason 0x13. A null handle returns at once
        /// without sending anything.
        /// </summary>
        public void disconnect(byte[] connection_handle)
        {
            if (connection_handle == null ) return;
            ushort payload_length = DescriptorRuleRecord.StopFacade(1, 6);
            // 0x13 is the standard reason code for a connection terminated by the remote user.
            byte reason = 0x13;
 
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes((ushort)payload_length));
            visitor.Add(0x00);
            visitor.AddRange(connection_handle);
            visitor.Add(reason);
            byte[] payload = visitor.ToArray();
            // With a 2-byte handle the length byte becomes 3: the handle plus the reason.
            payload[3] = (byte)(payload.Length - 4);

            PostExporter(payload, CallbackProduct.ConnectDatabase(53208));

            // Only the reply to the command itself is awaited; a later disconnection event is not
            // waited for here.
            MapExporter();
        }



        /// <summary>
        /// Connects to a peer and prepares it for writes: create connection, an optional MTU
        /// exchange, lookup of two attribute handles, then a check of m_ConnectionRule. Returns the
        /// connection handle bytes reported by the controller.
        /// </summary>
        public byte[] connect(byte[] bd_addr,byte addr_type)
        {
            // Clearing first means the check near the end sees only entries added while this
            // connect runs.
            structStub.m_ConnectionRule.Clear(); // Clear any CMD context, we might not receive connection_handle if there is error
        
            byte[] connection_handle = ListExporter(bd_addr, addr_type);
            _MappingStub.log(CallbackProduct.ConnectDatabase(6292) +BitConverter.ToString(bd_addr) + CallbackProduct.ConnectDatabase(53254) + BitConverter.ToString(connection_handle));

            // customerStub is static and true by default; when it is false the link keeps its
            // default MTU and RateExporter uses 20-byte pieces.
            if (customerStub)
            {
                ResetExporter(connection_handle);
            }


            // Each lookup throws on a timeout or a missing reply. Any exception from the 128-bit
            // lookups switches to the 16-bit lookups in the catch, and an exception there escapes
            // connect.
            try
            {
                
                byte[] gatt_client_uuid =    {0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85,
                                              0xB5, 0xAE, 0x29, 0xD1, 0x11, 0xB5, 0x57, 0x41};


                byte[] gap_phy_attribute =    {0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85,
                                       0xB5, 0xAE, 0x29, 0xD1, 0x12, 0xB5, 0x57, 0x41};

                // The first handle becomes the default write target of InsertExporter and
                // CompareExporter; the second is kept on structStub.
                _WatcherStub = ReflectExporter(connection_handle, gatt_client_uuid).requestImporter;
                structStub._WorkerRule = ReflectExporter(connection_handle, gap_phy_attribute).requestImporter;
            }
            catch (Exception e)
            {

                // The failure is only logged; both handles are then looked up again with the
                // 16-bit types 0xB511 and 0xB512.
                _MappingStub.PatchConnection(e);
                _WatcherStub   = LogoutExporter(connection_handle, 0xB511).requestImporter;
                structStub._WorkerRule  = LogoutExporter(connection_handle, 0xB512).requestImporter;
            }

            // Each handle is logged as its two BitConverter bytes; for example 0x0025 shows as
            // "25-00".
            _MappingStub.log(CallbackProduct.ConnectDatabase(53296) + BitConverter.ToString(BitConverter.GetBytes(_WatcherStub)));
            _MappingStub.log(CallbackProduct.ConnectDatabase(53330) + BitConverter.ToString(BitConverter.GetBytes(structStub._WorkerRule)));


            // The handle bytes are read as a 16-bit value to match the ushort entries of
            // m_ConnectionRule.
            ushort h = BitConverter.ToUInt16(connection_handle, 0);
            // m_ConnectionRule was cleared at the start, so a match here was added during this
            // connect. The set is cleared again and an exception is thrown instead of returning
            // the handle.
            if (structStub.m_ConnectionRule.Contains(h))
            {
                structStub.m_ConnectionRule.Clear();
                throw new Exception(CallbackProduct.ConnectDatabase(53362));
            }

            return connection_handle;
        }



        /// <summary>
        /// Sends an LE connection request for the given address and address type, then waits up to
        /// 10 s for m_MessageRule to report the connection. Returns the handle bytes from
        /// m_MessageImporter, or throws.
        /// </summary>
        private byte[] ListExporter(byte[] item, byte result) {
            // m_MessageRule is reset and the target address stored before the command is sent, so
            // a completion for this address can be recorded while this method waits.
            structStub.m_MessageRule.ForgotTemplate();
            structStub.m_MessageRule.m_WorkerImporter = item;

            ushort b = (ushort)DescriptorRuleRecord.StopFacade(8, 13);
            // The scan interval and window are both 512 units (320 ms at 0.625 ms), so the
            // controller listens the whole time while connecting.
            UInt16 clk_min = 512; 
            UInt16 clk_max = 512;
            byte asset = 0;
            byte result2 = result; /* Public or random peer addres */
            byte[] packet = item;
            byte grp_idx = (byte)0;


            // Connection interval 20-24 units of 1.25 ms (25-30 ms), latency 0, supervision
            // timeout 1000 units of 10 ms (10 s), and 1 for both of the last two values.
            ushort inmapper = 20;
            ushort indicator = 24;
            ushort exporterInlet = 0;
            ushort filter3 = 1000;
            ushort substitute = 0x0001;
            ushort h = 0x0001;

            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(b));
            i.Add(0);
            i.AddRange(BitConverter.GetBytes(clk_min));
            i.AddRange(BitConverter.GetBytes(clk_max));

            i.Add(asset);
            i.Add(result2);
            i.AddRange(packet);
            i.Add(grp_idx);

            i.AddRange(BitConverter.GetBytes(inmapper)); /* Connection interval minimum */
            i.AddRange(BitConverter.GetBytes(indicator)); /* Connection interval maximum */
            i.AddRange(BitConverter.GetBytes(exporterInlet));
            i.AddRange(BitConverter.GetBytes(filter3)); /* Supervision timeout */
            i.AddRange(BitConverter.GetBytes(substitute));
            i.AddRange(BitConverter.GetBytes(h));

            byte[] visitor = i.ToArray();
            // With a 6-byte address the parameters take 2+2+1+1+6+1+2+2+2+2+2+2 = 25 bytes, so
            // index 3 becomes 25.
            visitor[3] = (byte)(visitor.Length - 4);

            PostExporter(visitor, CallbackProduct.ConnectDatabase(53432));
            // MapExporter covers only the reply to the command; the connection is reported later,
            // which is why a second wait follows.
            MapExporter();

            // The flag is checked first so a connection that was already recorded does not cost a
            // 10 s wait.
            if (!structStub.m_MessageRule.m_WrapperImporter)
            {
                // Monitor.Wait needs the lock on m_MessageRule. It releases the lock while waiting
                // and returns when another thread pulses that object or after 10 s.
                lock (structStub.m_MessageRule)
                {
                    System.Threading.Monitor.Wait(structStub.m_MessageRule, 10000);
                }
            }

            if (structStub.m_MessageRule.m_WrapperImporter)
            {
                _MappingStub.log(CallbackProduct.ConnectDatabase(53492) + BitConverter.ToString(item) + CallbackProduct.ConnectDatabase(53566) + BitConverter.ToString(structStub.m_MessageRule.m_MessageImporter));
                return structStub.m_MessageRule.m_MessageImporter;
            }
            else
            {
                // On timeout the slot is reset again before the exception is thrown.
                structStub.m_MessageRule.ForgotTemplate();
                throw new Exception(CallbackProduct.ConnectDatabase(1012));
            }
        }

        /// <summary>
        /// Sends a reset (StopFacade(3, 3)) with no parameters and waits for the reply for the
        /// given time, 3 s by default. The length byte is already 0, so no patch is needed.
        /// </summary>
        public void reset(int timeout = 3000)
        {
            /* Send reset */
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(3, 3);
            List<byte> o = new List<byte>();
            o.Add(0x01);
            o.AddRange(BitConverter.GetBytes(e));
            o.Add(0x00);
            byte[] payload = o.ToArray();


            PostExporter(payload, CallbackProduct.ConnectDatabase(53632));
            MapExporter(timeout);
        }



        /// <summary>
        /// Sends data as ATT write commands split to fit the MTU. A piece of 20 is the default
        /// 23-byte ATT MTU minus 3 header bytes; 244 is the 247 requested by ResetExporter minus 3.
        /// </summary>
        public void RateExporter(byte[] instance, byte[] second)
        {
            int exporterE = 20;
            if (customerStub)
            {
                exporterE = 244;
            }
            // With a limit of 244, 500 bytes go out as 244, 244 and 12. Data of exactly 244 bytes
            // takes the else branch and goes out in one piece; an empty array is sent as one write
            // with no value bytes.
            if (second.Length > exporterE)
            {
                List<byte> t = new List<byte>();
                foreach (byte i in second)
                {
                    t.Add(i);
                    if (t.Count == exporterE)
                    {
                        // Each piece waits inside InsertExporter before the next is built, so
                        // pieces leave in order.
                        InsertExporter(instance, t.ToArray());
                        t.Clear();
                    }
                }
                if (t.Count > 0)
                {
                    InsertExporter(instance, t.ToArray());
                }
            }
            else
            {
                InsertExporter(instance, second);
            }
        }


        /// <summary>
        /// Builds an ATT write command with an optional explicit handle and sends it without
        /// waiting for any reply, unlike InsertExporter.
        /// </summary>
        public void CompareExporter(byte[] setup, byte[] visitor, byte[] comp = null)
        {
            // Without an explicit handle, the handle found by connect is used.
            if (comp == null) comp = BitConverter.GetBytes(_WatcherStub);


            ushort sum_handle = 0;
            ushort q = 0;
            List<byte> t = new List<byte>();
            t.Add(0x02);
            t.AddRange(setup);
            // Both length fields start as zero placeholders and are overwritten once the full size
            // is known.
            t.AddRange(BitConverter.GetBytes(sum_handle));
            t.AddRange(BitConverter.GetBytes(q));
            t.AddRange(new byte[] { 0x04, 0x00 });
            t.Add((byte)0x52); /* ATT_WRITE_CMD */
            t.AddRange(comp);
            t.AddRange(visitor);
           
            
            // Subtracting 5 skips the type byte, the connection handle and the ACL length field;
            // subtracting 9 also skips the L2CAP length and channel. For a 20-byte value the
            // packet is 1+2+2+2+2+1+2+20 = 32 bytes, giving ACL length 27 and L2CAP length 23.
            sum_handle = (ushort)(t.Count - 5); /* opcode to attribute value len */
            q = (ushort)(t.Count - 9); /* att opcode to attribute value len */
            byte[] o = BitConverter.GetBytes(sum_handle);
            byte[] click = BitConverter.GetBytes(q);
            // Indices 3-4 hold the ACL length and 5-6 the L2CAP length, in BitConverter byte
            // order.
            t[3] = o[0];
            t[4] = o[1];
            t[5] = click[0];
            t[6] = click[1];

            PostExporter(t.ToArray(), CallbackProduct.ConnectDatabase(53646));
        }



        /// <summary>
        /// Builds the same packet as CompareExporter, always aimed at _WatcherStub. It then waits
        /// up to 3 s on structStub.ruleRule and throws on timeout.
        /// </summary>
        public void InsertExporter(byte[] item, byte[] cfg)
        {
            byte[] b = BitConverter.GetBytes(_WatcherStub);
            ushort sum_handle = 0;
            ushort q = 0;


            List<byte> i = new List<byte>();
            i.Add(0x02);
            i.AddRange(item);
            i.AddRange(BitConverter.GetBytes(sum_handle));
            i.AddRange(BitConverter.GetBytes(q));
            i.AddRange(new byte[] { 0x04, 0x00 });
            i.Add((byte)0x52); /* ATT_WRITE_CMD */
            i.AddRange(b);
            i.AddRange(cfg);

            sum_handle = (ushort)(i.Count - 5); /* opcode to attribute value len */
            q = (ushort)(i.Count - 9); /* att opcode to attribute value len */
            byte[] o = BitConverter.GetBytes(sum_handle);
            byte[] s = BitConverter.GetBytes(q);
            i[3] = o[0];
            i[4] = o[1];
            i[5] = s[0];
            i[6] = s[1];

            PostExporter(i.ToArray(), CallbackProduct.ConnectDatabase(53646));
            ComputeExporter();
        }


		/// <summary>
		/// Post = Send to UART
		/// </summary>
		private void PostExporter( byte[] ident,string token)
        {
            // Every send goes through here. Both reply slots are reset first, so flags left by an
            // earlier exchange cannot satisfy the wait that follows.
            structStub.stubRule.PublishTemplate();
            structStub.ruleRule.CancelTemplate();

            // For command packets (type 1) and vendor packets (type 11), bytes 1-2 are stored in
            // stubRule; for ACL packets (type 2) they go to ruleRule. These are the opcode or the
            // connection handle, and MapExporter and ComputeExporter print them on timeout.
            if (1 == ident[0] || 11 == ident[0])
            {
                structStub.stubRule.m_ItemImporter = new byte[2];
                structStub.stubRule.m_ItemImporter[0] = ident[1];
                structStub.stubRule.m_ItemImporter[1] = ident[2];
            }
            else if (2 == ident[0])
            {
                structStub.ruleRule._ConfigurationImporter = new byte[2];
                structStub.ruleRule._ConfigurationImporter[0] = ident[1];
                structStub.ruleRule._ConfigurationImporter[1] = ident[2];
            }

            // This check runs after the slots are reset, so a missing port throws with the slots
            // already cleared.
            if (m_RegStub == null) throw new Exception(CallbackProduct.ConnectDatabase(53676));
            
            // The write happens on the caller's thread; the reply arrives later on the serial
            // event thread.
            m_RegStub.Write(ident, 0, ident.Length);
            // structStub._ValueStub turns per-packet logging on; the packet is logged as hex
            // together with the caller's token.
            if (structStub._ValueStub)
            {
                _MappingStub.log(CallbackProduct.ConnectDatabase(14808) + BitConverter.ToString(ident) +  CallbackProduct.ConnectDatabase(15686)+ token +CallbackProduct.ConnectDatabase(14952));
            }
        }

        /// <summary>
        /// Waits up to the given time (5 s by default) for m_ParserRule.facadeImporter. On timeout
        /// it throws with m_ParserRule's own error text when that is set, otherwise with a generic
        /// message. On success it calls ListTemplate on m_ParserRule.
        /// </summary>
        private void VerifyExporter(int indexOf_instance = 5000)
        {
 
            if (!structStub.m_ParserRule.facadeImporter)
            {
                // Monitor.Wait must be called while holding the lock. It releases the lock while
                // waiting and returns on a pulse of the same object or at the timeout.
                lock (structStub.m_ParserRule)
                {
                    System.Threading.Monitor.Wait(structStub.m_ParserRule, indexOf_instance);
                }
            }

            if (CustomerExporterAdapter._IdentifierStub  ) _MappingStub.log(CallbackProduct.ConnectDatabase(53716));
            // The flag is read again because Wait returns on timeout as well as on a pulse.
            if (!structStub.m_ParserRule.facadeImporter)
            {
                // issuerImporter is logged in hex form before the exception is built.
                _MappingStub.log(CallbackProduct.ConnectDatabase(53778) + structStub.m_ParserRule.issuerImporter.ToString(CallbackProduct.ConnectDatabase(2202)));
                if (structStub.m_ParserRule._IndexerImporter != null)
                    throw new Exception(structStub.m_ParserRule._IndexerImporter);
                else
                    throw new Exception(CallbackProduct.ConnectDatabase(53860));
            }

            structStub.m_ParserRule.ListTemplate();
        }
        /// <summary>
        /// The ACL-slot version of VerifyExporter: it waits up to 3 s for ruleRule.serverImporter,
        /// throws with ruleRule's error text or a generic message, and resets the slot with
        /// CancelTemplate on success.
        /// </summary>
        private void ComputeExporter(int maxinit = 3000)
        {
            if (!structStub.ruleRule.serverImporter)
            {
                lock (structStub.ruleRule)
                {
                    System.Threading.Monitor.Wait(structStub.ruleRule, maxinit);
                }
            }

            if (CustomerExporterAdapter._IdentifierStub ) _MappingStub.log(CallbackProduct.ConnectDatabase(53954));
            if (!structStub.ruleRule.serverImporter)
            {
                // The handle bytes PostExporter stored are logged, or an empty string if this
                // exchange stored none.
                _MappingStub.log(CallbackProduct.ConnectDatabase(54018) + ((structStub.ruleRule._ConfigurationImporter != null) ? BitConverter.ToString(structStub.ruleRule._ConfigurationImporter) : ""));
                if (structStub.ruleRule._InterceptorImporter != null)
                    throw new Exception(structStub.ruleRule._InterceptorImporter);
                else
                    throw new Exception(CallbackProduct.ConnectDatabase(53860));
            }
            structStub.ruleRule.CancelTemplate();
        }

        /// <summary>
        /// The wait every command and vendor call here makes after PostExporter. A timeout calls
        /// ResolveFacade and then throws. A nonzero parserImporter is only logged, so callers that
        /// care about status check the reply bytes themselves.
        /// </summary>
        private void MapExporter(int instance_counter = 3000)
        {
            try
            {
                if (!structStub.stubRule.ruleImporter)
                {
                    lock (structStub.stubRule)
                    {
                        System.Threading.Monitor.Wait(structStub.stubRule, instance_counter);
                    }
                }

                if (CustomerExporterAdapter._IdentifierStub)_MappingStub.log(CallbackProduct.ConnectDatabase(54088) );
                if (!structStub.stubRule.ruleImporter)
                {
                    // ResolveFacade on structStub runs before the timeout is logged and the
                    // exception is thrown.
                    structStub.ResolveFacade();
                    _MappingStub.log(CallbackProduct.ConnectDatabase(54138) + ((structStub.stubRule.m_ItemImporter == null) ? "" : BitConverter.ToString(structStub.stubRule.m_ItemImporter)));
                    throw new Exception(CallbackProduct.ConnectDatabase(53860));
                }
                // Check the real response
                if (structStub.stubRule.parserImporter != 0)
                {
                    _MappingStub.log(CallbackProduct.ConnectDatabase(54188) + ((structStub.stubRule.m_ItemImporter == null) ? "" : BitConverter.ToString(structStub.stubRule.m_ItemImporter)) + CallbackProduct.ConnectDatabase(54244) + structStub.stubRule.parserImporter.ToString(CallbackProduct.ConnectDatabase(2202)));
                }
            }
            catch (Exception ef)
            {
                // Every exception in the block is logged through PatchConnection and rethrown, so
                // the caller still sees the failure.
                _MappingStub.PatchConnection(ef);
                throw ef;
            }
        }

        /// <summary>
        /// This handler is the call back by Serial PORT reading thread(not main thread)
        /// </summary>
        private void PatchExporter( object def, SerialDataReceivedEventArgs cont)
        {
            // Runs on the port's event thread, not the caller's. It reads whatever is buffered and
            // hands it to structStub.IncludeFacade, which fills the slots the wait methods block
            // on.
            SerialPort i = (SerialPort)def;
            int o = i.BytesToRead;
            // The event can fire with nothing left to read if an earlier call drained the buffer;
            // both zero checks then return without touching structStub.
            if (o == 0) return;
            byte[] s = new byte[o];
            int v = i.Read(s, 0, o);
            if (v <= 0) return;

            if (structStub._ValueStub)
            {
                _MappingStub.log(CallbackProduct.ConnectDatabase(51724) + BitConverter.ToString(s));
            }

            // Parse exceptions are logged and swallowed so they do not escape on the serial event
            // thread; the waiting caller then runs into its own timeout.
            try
            {
                structStub.IncludeFacade(s);
            }
            catch (Exception ef)
            {
                _MappingStub.PatchConnection(ef);
            }
        }



        /// <summary>
        /// Clears the low 8 bits of the registers at 0x4001E008 and 0x4001E00C: data 0 under mask
        /// 255 leaves the upper bits unchanged.
        /// </summary>
        public void AssetExporter()
        {
            common_write_register(0x4001E008, 0, 255, 2000);
            common_write_register(0x4001E00C, 0, 255, 2000);
        }

        /// <summary>
        /// LoginExporter, SearchExporter, ConcatExporter and StartExporter set or clear bits 0-3 of
        /// the register written by RevertExporter.
        /// </summary>
        public void LoginExporter(bool extractinfo)
        {
            RevertExporter(0, extractinfo);
        }

        public void SearchExporter(bool isinit)
        {
            RevertExporter(1, isinit);
        }

        public void ConcatExporter(bool isitem)
        {
            RevertExporter(2, isitem);
        }

        public void StartExporter(bool isasset)
        {
            RevertExporter(3, isasset);
        }

        /// <summary>
        /// These five methods set or clear bits 0-4 of the register written by ConnectFacade.
        /// </summary>
        public void CheckExporter(bool calcvar1)
        {
            ConnectFacade(0, calcvar1);
        }

        public void OrderExporter(bool readinit)
        {
            ConnectFacade(1, readinit);
        }

        public void InstantiateExporter(bool isreference)
        {
            ConnectFacade(2, isreference);
        }

        public void RemoveExporter(bool isspec)
        {
            ConnectFacade(3, isspec);
        }

        public void CountExporter(bool usekey)
        {
            ConnectFacade(4, usekey);
        }

        /// <summary>
        /// Clears the bits under mask 0x0FFF at 0x4001E040 and under mask 0x7FF8 at 0x4001E04C,
        /// since the data is 0 in both writes.
        /// </summary>
        public void SelectExporter()
        {
            UInt32 b = 0x0FFF;
            UInt32 b1 = 0x0000;
            common_write_register(0x4001E040, b1, b, 2000);

            
            b = 0x7FF8;
            b1 = 0x0000;
            common_write_register(0x4001E04C, b1, b, 2000);
        }


        /// <summary>
        /// Sets or clears one bit at 0x4001E000 through the mask. row_key 3 gives mask 8 and data 8
        /// when the flag is true, 0 when it is false, so only bit 3 changes. Math.Pow returns a
        /// double; keys 0-31 fit in UInt32.
        /// </summary>
        public void RevertExporter(int row_key, bool removepol)
        {
            UInt32 b = (UInt32)Math.Pow(2, row_key);
            UInt32 data = (UInt32)(removepol ? b : 0);
            common_write_register(0x4001E000, data, b, 2000);
        }

        /// <summary>
        /// The same single-bit update as RevertExporter, applied to 0x4001E004.
        /// </summary>
        public void ConnectFacade(int version_instance, bool forcesecond)
        {
            UInt32 b = (UInt32)Math.Pow(2, version_instance);
            UInt32 data = (UInt32)(forcesecond ? b : 0);
            common_write_register(0x4001E004, data, b, 2000);
        }


        /// <summary>
        /// The same single-bit update, applied to 0x4001E008, the first register AssetExporter
        /// clears.
        /// </summary>
        public void RestartFacade(int versioninfo, bool requirescont)
        {
            UInt32 q = (UInt32)Math.Pow(2, versioninfo);
            UInt32 cfg = (UInt32)(requirescont ? q : 0);
            common_write_register(0x4001E008, cfg, q, 2000);
        }

        /// <summary>
        /// The same single-bit update, applied to 0x4001E00C, the second register AssetExporter
        /// clears.
        /// </summary>
        public void DefineFacade(int length_var1, bool iscust)
        {
            UInt32 cfg = (UInt32)Math.Pow(2, length_var1);
            UInt32 data = (UInt32)(iscust ? cfg : 0);
            common_write_register(0x4001E00C, data, cfg, 2000);
        }




        /* PXI register functions */
        public ServiceWrapperSpec ListDatabase()
        {
            /* Prepare to Get data from module */
            UInt32 assetLow = 0x0000;
            // Reads a 0x90-byte (144-byte) block from flash address 0, drops its first 4 bytes,
            // and builds a ServiceWrapperSpec from the remaining 140 bytes and a chip byte derived
            // through mapperStub.
            UInt32 eachhigh = 0x00000090;
            // mapperStub is created and fed the register value from LoginDatabase only on the
            // first call; later calls reuse it.
            if (mapperStub == null) { mapperStub = new InvocationRuleRecord.ParamInterceptorSerializer(); mapperStub.PushTokenizer(LoginDatabase()); }
            Byte chipID = PrototypeWrapperSpec.RestartCode(mapperStub.ExcludeTokenizer());

            
            // 144 is below the 240-byte piece size, so InsertDatabase issues a single read.
            List<byte> data = InsertDatabase(assetLow, eachhigh, 10000);

            using (MemoryStream res = new MemoryStream(data.ToArray()))
            {
                BinaryReader br = new BinaryReader(res);
                br.ReadBytes(4); // skip sequence number 0x00000000              

                return new ServiceWrapperSpec(br.ReadBytes(0x90 - 4),chipID);
            }
        }

        /// <summary>
        /// Reads the 32-bit register at 0x4001E688 with a 2 s timeout.
        /// </summary>
        public UInt32 LoginDatabase()
        {
            UInt32 assetLow = 0x4001E688;
            return common_read_register(assetLow, 2000);
        }



        /// <summary>
        /// Writes a data image into a flash region and verifies it by checksum. The image is
        /// prepared by CalculateServer, checked against the region size, optionally erased, and
        /// written in 240-byte pieces. The device then computes a CRC32 or CRC16 over the written
        /// bytes, and it must match the value computed here.
        /// </summary>
        public void RateDatabase(ServiceWrapperSpec.WriterItemWriter i, ReponseMessage.ProcessProccesorRole cfg, bool istemplate = true)
        {
            List<byte> visitor = new List<byte>();
            visitor.AddRange(cfg.m_ModelIndexer);
            // CompareDatabase rejects lengths that are not a multiple of 4, so the list must have
            // such a length after this call.
            ListenerStubListener.CalculateServer(visitor, 4, 0xff);

            Console.WriteLine(CallbackProduct.ConnectDatabase(54266) + cfg.m_ModelIndexer.Length.ToString());
            Console.WriteLine(CallbackProduct.ConnectDatabase(54306) + visitor.Count.ToString());
            // m_ParamIndexer bounds the image; a larger image is refused before anything is erased
            // or written.
            if (visitor.Count > i.m_ParamIndexer)
                throw new Exception(CallbackProduct.ConnectDatabase(54346));

            // The erase covers the whole region, so its start and size must both be multiples of
            // 4096 or common_flash_erase throws. Passing false writes without erasing.
            if (istemplate)
            {
                common_flash_erase(i._BroadcasterIndexer, i.m_ParamIndexer, 5000);
            }

            uint q1_len = (uint)visitor.Count;
            CompareDatabase(i._BroadcasterIndexer, visitor.ToArray(), 10000);
            
            // m_ProducerIndexer selects the checksum. One value selects a CRC32 computed here with
            // seed 0xffffffff; any other value selects the CRC16 form. Either way the device
            // computes the same kind over q1_len bytes from the region start, and a mismatch
            // throws.
            if (cfg.m_ProducerIndexer == ReaderProccesorRole.m_ObserverServer )
            {
                UInt32 indexerSys = ObserverItemWriter.PopItem(visitor.ToArray(), 0xffffffff); // Verify the right of written data
                UInt32 ds = common_flash_get_crc32(i._BroadcasterIndexer, q1_len);

                Console.WriteLine(CallbackProduct.ConnectDatabase(54440) + indexerSys.ToString(CallbackProduct.ConnectDatabase(2202)));
                Console.WriteLine(CallbackProduct.ConnectDatabase(54464) + ds.ToString(CallbackProduct.ConnectDatabase(2202)));
                if (indexerSys != ds)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(54488) + cfg.descriptorIndexer.ToString());
                }
            }
            else
            {
                UInt32 indexerBroadcaster = BroadcasterProccesorRole.ViewItem(visitor.ToArray()); // Verify the right of written data
                UInt32 ds = common_flash_get_crc16(i._BroadcasterIndexer, q1_len);

                Console.WriteLine(CallbackProduct.ConnectDatabase(54516) + indexerBroadcaster.ToString(CallbackProduct.ConnectDatabase(2202)));
                Console.WriteLine(CallbackProduct.ConnectDatabase(54540) + ds.ToString(CallbackProduct.ConnectDatabase(2202)));
                if (indexerBroadcaster != ds)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(54488) + cfg.descriptorIndexer.ToString());
                }
            }
        }

         /// <summary>
         /// Write 4 byte alignment data to flash, first 240byte then the remainning if reamin!=0
         /// Datasheet => the flash address must 4byte alignment, size must 1 byte alignment, but comsidering DMA minimual unit is 4 bytes, so i treat: both align to 4 
         /// </summary>
         /// <param name="itemlow"></param>
         /// <param name="second"></param>
         /// <param name="thirdoffset"></param>
        public void CompareDatabase(uint itemlow, byte[] second, int thirdoffset = 10000)
        {
            // The length check runs before any write, so a bad length leaves flash untouched.
            if (second.Length % 4 != 0) throw new Exception(CallbackProduct.ConnectDatabase(54564));

            int b = 240;
            // LoginCreator is given the 240-byte limit. Each list it returns is written at the
            // running address, which then advances by that list's size; lists of 240, 240 and 120
            // bytes go to A, A+240 and A+480.
            List<List<byte>> c = ListenerStubListener.LoginCreator(second, b, false);
            UInt32 e = itemlow;
            foreach (List<byte> visitor in c)
            {
                aw_write_flash(e, visitor.ToArray(), 3000);
                e += (UInt32)visitor.Count;
            }
        }

        /// <summary>
        /// Erases len bytes at addr; both must be multiples of 4096, so erases cover whole 4 KB
        /// blocks. The packet uses the literal bytes 0x8b, 0xFF after the type, and its length 8
        /// covers the two 32-bit values.
        /// </summary>
        public void common_flash_erase(UInt32 addr /* physical address */, UInt32 len, int timeout = 5000)
        {
            if (addr % 4096 != 0) throw new Exception(CallbackProduct.ConnectDatabase(54674));
            if (len % 4096 != 0) throw new Exception(CallbackProduct.ConnectDatabase(54772));
            List<byte> visitor = new List<byte>();
            visitor.AddRange(new byte[] { 0x01, 0x8b, 0xFF, 0x08 });
            visitor.AddRange(BitConverter.GetBytes(addr));
            visitor.AddRange(BitConverter.GetBytes(len));
            PostExporter(visitor.ToArray(), CallbackProduct.ConnectDatabase(54868));

            MapExporter(timeout);

            // The reply must be a 7-byte event with a zero status at index 6; anything else
            // throws.
            byte[] cfg = structStub.stubRule.m_ConnectionImporter;
            if (cfg.Length != 7) throw new Exception(CallbackProduct.ConnectDatabase(54908));
            if (cfg[6] != 0) throw new Exception(CallbackProduct.ConnectDatabase(54954));
            return;
        }

        /// <summary>
        /// Asks the device for a CRC16 over len bytes at addr. The reply must be 9 bytes, and the
        /// 16-bit value at index 7 is returned widened to UInt32.
        /// </summary>
        public UInt32 common_flash_get_crc16(uint addr /* physical address */, uint len /* length in bytes */, int timeout = 3000)
        {
            List<byte> visitor = new List<byte>();
            visitor.AddRange(new byte[] { 0x01, 0x8c, 0xFF, 0x08 });
            visitor.AddRange(BitConverter.GetBytes(addr));
            visitor.AddRange(BitConverter.GetBytes(len));
            PostExporter(visitor.ToArray(), CallbackProduct.ConnectDatabase(55004));

            MapExporter(timeout);

            byte[] cfg = structStub.stubRule.m_ConnectionImporter;
            if (cfg.Length != 9) throw new Exception(CallbackProduct.ConnectDatabase(55052));

            ushort result = BitConverter.ToUInt16(cfg, 7);
            return result;
        }

        /// <summary>
        /// Asks for a CRC32 over a 4-byte-aligned range. The opcode comes from StopFacade(0x3f,
        /// 0x38e), and the reply must be 11 bytes with the value at index 7.
        /// </summary>
        public UInt32 common_flash_get_crc32(uint addr /* physical address */, uint len /* length in bytes */, int timeout = 3000)
        {
            if (addr % 4 != 0) throw new Exception(CallbackProduct.ConnectDatabase(55132));
            if (len % 4 != 0) throw new Exception(CallbackProduct.ConnectDatabase(55212));

            byte indexOfassetModule = 0x3f;
            ushort e, c;
            c = 0x38e;
            e = (ushort)DescriptorRuleRecord.StopFacade(indexOfassetModule, c);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(e));
            // 0x08 is the parameter length: the 4-byte address plus the 4-byte length.
            i.Add(0x08);
            i.AddRange(BitConverter.GetBytes(addr));
            i.AddRange(BitConverter.GetBytes(len));
            PostExporter(i.ToArray(), CallbackProduct.ConnectDatabase(55296) );

            MapExporter(timeout);

            byte[] o = structStub.stubRule.m_ConnectionImporter;
            if (o.Length != 11) throw new Exception(CallbackProduct.ConnectDatabase(55344));

            uint s = BitConverter.ToUInt32(o, 7);
            return s;
        }

        /// <summary>
        /// Writes data into the register at addr under mask, using a type 0x0b packet. The fourth
        /// byte, 0x0d = 13, counts the next byte plus the address, mask and data, 4 bytes each. The
        /// mask comes before the data on the wire.
        /// </summary>
        public void common_write_register(UInt32 addr, UInt32 data, UInt32 mask, int timeout = 2000)
        {
            List<byte> o = new List<byte>(); o.AddRange(new byte[] { 0x0b, 0x03, 0xFD, 0x0d, 0x01 });
            o.AddRange(BitConverter.GetBytes(addr));
            o.AddRange(BitConverter.GetBytes(mask));
            o.AddRange(BitConverter.GetBytes(data));
            PostExporter(o.ToArray(), CallbackProduct.ConnectDatabase(55426));
            MapExporter(timeout);
        }
        /******************Advanced Function, CAll HL PXI register */


        private void aw_write_flash(UInt32 addr, byte[] data, int timeout = 3000)
        {
            // At most 240 data bytes per packet, which keeps the length byte, 8 + 240 = 248,
            // within one byte.
            if (data.Length > 240) throw new Exception(CallbackProduct.ConnectDatabase(55472) + data.Length.ToString());

            // The parameter length counts the 4-byte address, the 4-byte size and the data.
            byte b = (byte)((byte)8 + data.Length);
            UInt32 c = (UInt32)data.Length;

            List<byte> visitor = new List<byte>();
            visitor.AddRange(new byte[] { 0x01, 0x84, 0xFF });
            visitor.Add(b);
            visitor.AddRange(BitConverter.GetBytes(addr));
            visitor.AddRange(BitConverter.GetBytes(c));
            visitor.AddRange(data);
            PostExporter(visitor.ToArray(), CallbackProduct.ConnectDatabase(55562));

            MapExporter(timeout);

            // Success is a 7-byte reply with a zero status at index 6.
            byte[] cfg = structStub.stubRule.m_ConnectionImporter;
            if (cfg.Length != 7) throw new Exception(CallbackProduct.ConnectDatabase(55594));
            if (cfg[6] != 0) throw new Exception(CallbackProduct.ConnectDatabase(55632));

            return;
        }
        /// <summary>
        /// Reads up to 240 bytes of flash at addr and returns the reply bytes from index 7 onward.
        /// </summary>
        private byte[] aw_read_flash(UInt32 addr, UInt32 len, int timeout = 3000)
        {
            if (len > 240) throw new Exception(CallbackProduct.ConnectDatabase(55674) + len.ToString());

            List<byte> visitor = new List<byte>();
            visitor.AddRange(new byte[] { 0x01, 0x83, 0xFF, 0x08 });

            visitor.AddRange(BitConverter.GetBytes(addr));
            visitor.AddRange(BitConverter.GetBytes(len));
            PostExporter(visitor.ToArray(), CallbackProduct.ConnectDatabase(55762));

            MapExporter(timeout);

            byte[] cfg = structStub.stubRule.m_ConnectionImporter;
            // Byte 2 of the reply is its parameter length, and minus 4 it must equal the requested
            // count. For 240 bytes that byte is 244, the reply is 3 + 244 = 247 bytes, and 240
            // bytes are returned.
            if (cfg[2] - 4 != len)
                throw new Exception(CallbackProduct.ConnectDatabase(55792) + len.ToString());
            List<byte> readdata = new List<byte>();
            for (int i = 7; i < cfg.Length; i++)
            {
                readdata.Add(cfg[i]);
            }
            return readdata.ToArray();
        }

        /// <summary>
        /// Reads startcounter bytes from the given address in pieces of up to 240 and joins them.
        /// 500 bytes become reads of 240, 240 and 20 at addr, addr+240 and addr+480; a count of 0
        /// returns an empty list without sending anything.
        /// </summary>
        public List<byte> InsertDatabase(uint indexOf_reference, uint startcounter, int cstart = 10000)
        {
            UInt32 newcounter = 240;
            List<byte> data = new List<byte>();
            UInt32 assetLow = indexOf_reference;
            UInt32 insecounter = startcounter;
            
            while (insecounter != 0)
            {
                UInt32 nexthigh = (insecounter > newcounter) ? newcounter : insecounter;
                byte[] chunk = aw_read_flash(assetLow, nexthigh, 3000);
                data.AddRange(chunk);
                insecounter -= nexthigh;
                assetLow += nexthigh;
            }
            return data;
        }


        /// <summary>
        /// Reads a 32-bit register with a type 0x0b packet; 0x05 counts the next byte plus the
        /// 4-byte address. The reply must be 11 bytes, with the value at index 7.
        /// </summary>
        public UInt32 common_read_register(UInt32 addr, int timeout = 2000)
        {
            List<byte> visitor = new List<byte>(); visitor.AddRange(new byte[] { 0x0b, 0x04, 0xFD, 0x05, 0x01 });
            visitor.AddRange(BitConverter.GetBytes(addr));
            PostExporter(visitor.ToArray(), CallbackProduct.ConnectDatabase(55864));
            MapExporter(timeout);
            byte[] cfg = structStub.stubRule.m_ConnectionImporter;
            if (cfg == null || cfg.Length != 11) throw new Exception(CallbackProduct.ConnectDatabase(55908));
            return BitConverter.ToUInt32(cfg, 7);
        }


        /// <summary>
        /// Register index i maps to serviceFacade + i * 4, so index 3 is base + 12. The default
        /// mask 0xffffffff replaces the whole register.
        /// </summary>
        public void PublishDatabase(uint assetLow, uint nextsecond, uint versionrole = 0xffffffff, int previous_reference2 = 2000)
        {
            assetLow = InvocationRuleRecord.serviceFacade + assetLow * 4;
            common_write_register(assetLow, nextsecond, versionrole, previous_reference2);
        }

        /// <summary>
        /// Reads register index versionitem of the serviceFacade block, at base + index * 4.
        /// </summary>
        public UInt32 CancelDatabase(uint versionitem, int visitor_high = 2000)
        {
            versionitem = InvocationRuleRecord.serviceFacade + versionitem * 4;
            return common_read_register(versionitem, visitor_high);
        }
        /// <summary>
        /// The same indexed write, based at _DefinitionFacade.
        /// </summary>
        public void PostDatabase(uint info_counter, uint visitoroffset, uint res_offset = 0xffffffff, int ident2_counter = 2000)
        {
            info_counter = InvocationRuleRecord._DefinitionFacade + info_counter * 4;
            common_write_register(info_counter, visitoroffset, res_offset, ident2_counter);
        }
        /// <summary>
        /// The same indexed read, based at _DefinitionFacade.
        /// </summary>
        public UInt32 VerifyDatabase(uint v_size, int counter = 2000)
        {
            v_size = InvocationRuleRecord._DefinitionFacade + v_size * 4;
            return common_read_register(v_size , counter);
        }



        /// <summary>
        /// The same indexed write, based at annotationFacade.
        /// </summary>
        public void ComputeDatabase(uint var1_Z,uint size_second, uint max_tag=0xffffffff, int min_second2 = 2000)
        {
            var1_Z = InvocationRuleRecord.annotationFacade + var1_Z*4;
            common_write_register(var1_Z, size_second, max_tag, min_second2);
        }
        /// <summary>
        /// The same indexed read, based at annotationFacade.
        /// </summary>
        public UInt32 MapDatabase( uint setupcount, int insertSELECTIONAt = 2000)
        {
            setupcount =InvocationRuleRecord.annotationFacade + setupcount*4;
            return common_read_register( setupcount , insertSELECTIONAt);
        }



        /// <summary>
        /// The same indexed write, based at m_InterpreterFacade.
        /// </summary>
        public void PatchDatabase(uint spec_X, uint meanb, uint dicID = 0xffffffff, int size_map2 = 2000)
        {
            spec_X = InvocationRuleRecord.m_InterpreterFacade + spec_X*4;
            common_write_register(spec_X, meanb, dicID, size_map2);
        }
        /// <summary>
        /// The same indexed read, based at m_InterpreterFacade.
        /// </summary>
        public UInt32 AssetDatabase( uint nextres, int cfg_amount = 2000)
        {
            nextres = InvocationRuleRecord.m_InterpreterFacade + nextres*4;
            return common_read_register( nextres , cfg_amount);
        }


        /// <summary>
        /// HCI command list V2.13
        /// </summary>
        /* 2.5 HCI_Read_Loopback_Mode*/
        public byte HCI_Read_Loopback_Mode()
        {
            // Sends StopFacade(6, 1) with no parameters and returns byte 1 of the return
            // parameters, which must have at least 2 bytes.
            byte asset = 0x06; /* control/base band */
            ushort b = 1;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
	        i.Add(1);
	        i.AddRange(BitConverter.GetBytes(c));
	        i.Add(0);
            byte[] payload = i.ToArray();
            payload[3] = (byte)(payload.Length - 4);

            PostExporter(payload, CallbackProduct.ConnectDatabase(55992));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length < 2) throw new Exception(CallbackProduct.ConnectDatabase(56040));

            // m_CreatorImporter holds the reply's return parameters. The other commands treat
            // index 0 as the status, and index 1 here is the returned mode.
            byte mode = structStub.stubRule.m_CreatorImporter[1];
            return mode;
        }



        /* 2.6 HCI_Write_Loopback_Mode*/
        public void HCI_Write_Loopback_Mode(byte loopback_mode)
        {
            // Sends StopFacade(6, 2) with a one-byte mode. The length byte is written as 1
            // directly rather than patched, and a nonzero first return byte throws.
            byte asset = 0x06;
            ushort b = 2;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>(); 
	        i.Add(1);
	        i.AddRange(BitConverter.GetBytes(c));
	        i.Add(1);//len
	        i.Add(loopback_mode);
            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(56124));
            MapExporter(3000);
 


           // Response Event: HCI_Command_Complete_Event or HCI_Command_Status_Event
           byte status = structStub.stubRule.m_CreatorImporter[0];
           if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(56174) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
           return;
        }

        /* 2.8 HCI_Enable_Device_Under_Test_Mode*/
        public void HCI_Enable_Device_Under_Test_Mode()
        {
            // Sends StopFacade(6, 3) with no parameters. Only MapExporter's timeout can make this
            // fail; the reply bytes are not checked.
            byte asset = 0x06;
            ushort b = 3;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));
            i.Add(0);


            byte[] payload = i.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(56246));
            MapExporter(3000);
        }

        /* 2.10 HCI_Write_Simple_Pairing_Debug_Mode*/
        public void HCI_Write_Simple_Pairing_Debug_Mode(byte simple_pairing_debug_mode)
        {
            // Sends StopFacade(6, 4) with a one-byte mode; a nonzero first return byte throws with
            // that value formatted.
            byte asset = 0x06; 
            ushort b = 4;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));

            i.Add(1);
            i.Add(simple_pairing_debug_mode);
            byte[] payload = i.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(56316));
            MapExporter(3000);
            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(56390) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
        }

        /* 2.21 HCI_Write_Scan_Enable*/
        public void HCI_Write_Scan_Enable(byte scan_enable)
        {
            // Sends StopFacade(3, 0x1A) with one byte and checks the first return byte the same
            // way.
            byte asset = 0x03;
            ushort b = 0x1A;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange( BitConverter.GetBytes(c));

            i.Add(1);
            i.Add(scan_enable);

            byte[] payload = i.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(56486));
            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(56532) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
        }

        /* 2.39 HCI_Read_Buffer_Size*/
        public ExporterItemReader HCI_Read_Buffer_Size()
        {
            // Sends StopFacade(4, 5) with no parameters and parses a 14-byte reply. The first 7
            // bytes are the type, event code, length, packet count, 2 opcode bytes and status; the
            // last 7 are 2 + 1 + 2 + 2 bytes of sizes.
            byte asset = 0x04; /* informational parameter */
            ushort b = 0x05;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
 
            List<byte> i = new List<byte>();
	        i.Add(0x01);
	        i.AddRange(BitConverter.GetBytes(c));
	        i.Add(0);
            byte[] payload = i.ToArray();
            payload[3] = (byte)(payload.Length - 4);

            PostExporter(payload, CallbackProduct.ConnectDatabase(56600 ));
            MapExporter(3000);
            //Response Event: HCI_Command_Complete_Event

            if (structStub.stubRule.m_ConnectionImporter != null && structStub.stubRule.m_ConnectionImporter.Length == 14)
            {
                System.IO.BinaryReader reader = new BinaryReader(new System.IO.MemoryStream(structStub.stubRule.m_ConnectionImporter));
                reader.ReadByte(); // package  type
                byte indexOfusercode = reader.ReadByte();
                byte indexOfmodule = reader.ReadByte();
                byte asset2 = reader.ReadByte();
                byte[] assetArr = reader.ReadBytes(2); // skip opcode

                // The status is only logged; a 14-byte reply with a nonzero status still returns
                // the parsed values.
                byte status = reader.ReadByte();
                ExporterItemReader info = new ExporterItemReader();
                info._IdentifierIndexer = reader.ReadUInt16();
                info.m_ValueIndexer = reader.ReadByte();
                info._BridgeIndexer = reader.ReadUInt16();
                info.procIndexer = reader.ReadUInt16();

                _MappingStub.log(CallbackProduct.ConnectDatabase(56644) + status.ToString() );
                _MappingStub.log(CallbackProduct.ConnectDatabase(56662) + info._IdentifierIndexer.ToString());
                _MappingStub.log(CallbackProduct.ConnectDatabase(56712) + info.m_ValueIndexer.ToString());

                _MappingStub.log(CallbackProduct.ConnectDatabase(56778) + info._BridgeIndexer.ToString());

                _MappingStub.log(CallbackProduct.ConnectDatabase(56836) + info.procIndexer.ToString());

                return info;
            }
            else
            {
                // A reply of any other length, including none, throws.
                throw new Exception(CallbackProduct.ConnectDatabase(56910));
            }
        }

        /* 2.41 HCI_Set_Event_Filter*/
        public void HCI_Set_Event_Filter(byte filter_type, byte filter_condition_type, byte condition)
        {
            /*
                Filter_Type    Filter_Condition_Type
                0               N/A (must not exist)
                1               Page 115
                2               Page 115
             */
            byte asset = 0x03; /* Control & Baseband */
            // HCI_SET_EVENT_FILTER_OPCODE
            ushort   b = 0x05;
            // Sends StopFacade(3, 5). With filter_type 0 the parameters are just the type;
            // otherwise they are the type, the condition type and the condition.
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);

            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));
	
            // In the first branch the 1 added already equals the parameter count; in the second a
            // 0 placeholder is added. Both are overwritten by the patch at index 3, giving 1 or 3.
            if (filter_type == 0)
            {
		        /* Clear All Event Filters Event Filter */
	            i.Add((byte) 1);
		        i.Add(filter_type);
                
            }
            else
            {
                i.Add(0);
		        /* Inquiry Result Event Filter */
		        i.Add(filter_type);
		        i.Add(filter_condition_type);
		        i.Add(condition);
	        }

            i[3] = (byte)(i.Count - 4);
            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(57008));

            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57052) + status.ToString(CallbackProduct.ConnectDatabase(2202)));

        }


        /* 2.65 HCI_Write_Authentication_Enable*/
        public void HCI_Write_Authentication_Enable(byte authentication_enable)
        {
            // Sends StopFacade(3, 0x20) with one byte; a nonzero status throws.
            byte asset = 0x03; 
             ushort b = 0x20;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));

            i.Add(1);
            i.Add(authentication_enable);


            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(57118));

            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57184) + status.ToString(CallbackProduct.ConnectDatabase(2202)));

        }
        /* 2.69 HCI_Write_Voice_Setting*/
        public void HCI_Write_Voice_Setting(byte[] voice_setting)
        {
            // Sends StopFacade(3, 0x26) with the length fixed at 2, so voice_setting must be
            // exactly two bytes for the packet to match its length byte.
            byte asset = 0x03; /* Control & Baseband  */
            ushort b = 0x26;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));

            i.Add(2);
            i.AddRange(voice_setting);
            byte[] payload = i.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(57272));
            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57322) 
                + status.ToString(CallbackProduct.ConnectDatabase(2202)));

        }

        /* 2.76 HCI_Write_Connection_Accept_Timeout*/
        public void HCI_Write_Connection_Accept_Timeout( ushort connection_accept_timeout = 0x1FA0)
        {
            // Sends StopFacade(3, 0x16) with a 16-bit timeout. The default 0x1FA0 = 8096 units of
            // 0.625 ms is about 5.06 s.
            byte asset = 0x03;
             ushort b = 0x16;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>(); 
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));
            i.Add(2);
            i.AddRange(BitConverter.GetBytes(connection_accept_timeout));
            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(57394));

            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57468) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
        }

        /* 2.78 HCI_Write_Page_Timeout*/
        public void HCI_Write_Page_Timeout(ushort page_timeout = 8192)
        {
            // Sends StopFacade(3, 0x18). The default of 8192 units of 0.625 ms is 5.12 s.
            byte asset = 0x03; /* Control & Baseband  */
            ushort b = 0x18;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>(); 
            i.Add(0x01);
            i.AddRange(BitConverter.GetBytes(c));
            i.Add(2);
            i.AddRange(BitConverter.GetBytes(page_timeout));
            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(57564));
            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57612) + status.ToString(CallbackProduct.ConnectDatabase(2202)));

        }



        /* 2.79 HCI_Read_BD_ADDR*/
        public byte[] HCI_Read_BD_ADDR()
        {
            // Sends StopFacade(4, 9) with no parameters. After a zero status, the six bytes at 1-6
            // are copied out as the address, in the order received.
            byte asset = 0x04;
            ushort b = 0x09;
            ushort c = DescriptorRuleRecord.StopFacade(asset, b);
            List<byte> i = new List<byte>();
	        i.Add(0x01);
	        i.AddRange(BitConverter.GetBytes(c));
	        i.Add(0);

            byte[] visitor = i.ToArray();
            PostExporter(visitor, CallbackProduct.ConnectDatabase(57682));
            MapExporter(3000);

            byte status = structStub.stubRule.m_CreatorImporter[0];
            if (status != 0) throw new Exception(CallbackProduct.ConnectDatabase(57718) + status.ToString(CallbackProduct.ConnectDatabase(2202)));
            if (structStub.stubRule.m_CreatorImporter.Length < 7) throw new Exception(CallbackProduct.ConnectDatabase(57776));

            byte[] bd_addr = new byte[6];
            Array.Copy(structStub.stubRule.m_CreatorImporter, 1, bd_addr, 0, bd_addr.Length);
            return bd_addr;
        }



        /* 2.131.11 HCI_MAGNITUDE_MEASURE_ENABLE*/
        public void HCI_MAGNITUDE_MEASURE_ENABLE(bool tone_gen_en,  byte mic_init_waiting_time, byte spk_r_tone, byte spk_l_tone, byte spk_r_gain, byte spk_l_gain)
        {
            // Vendor command 0x0380 with an 18-byte body: a count byte 1, the 32-bit value 0x2d, a
            // byte 3, then three 32-bit words; 1 + 4 + 1 + 4 + 4 + 4 = 18.
            byte b = 0x3f; /* 63 OGF_VENDOR_CMD */
            ushort c = 0x0380; /* CSR_MAGNITUDE_MEASURE_ENABLE_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);

            byte i = 0x12; /* length of response */

            byte o = 1; /* Num_HCI_Command_Packets */
            UInt32 s = 0x2d;
            byte v = 3; /* length of cmd */
            byte x = (byte)(tone_gen_en ? 1 : 0);

            // The waiting time fills the low bits and the tone flag goes to bit 15; a wait of 10
            // with the tone on gives 0x800A.
            UInt32 parameter = (UInt32)((UInt32)mic_init_waiting_time | (UInt32)x << 15);
            // The left tone occupies bits 0-7 and the right tone bits 8-15.
            UInt32 tone_parameter = (UInt32)((UInt32)spk_l_tone | (UInt32)spk_r_tone << 8);
            // Each gain is masked to 5 bits (0-31); a gain of 40 is sent as 40 & 0x1f = 8, with
            // the right gain shifted to bits 8-12.
            UInt32 gain_parameter = (UInt32)((UInt32)spk_l_gain & 0x1f | (UInt32)(spk_r_gain & 0x1f) << 8);


            List<byte> y = new List<byte>();
            y.Add(0x01);
            y.AddRange(BitConverter.GetBytes(e));
            y.Add(i);
            y.Add(o);
            y.AddRange(BitConverter.GetBytes(s));
            y.Add(v);
            y.AddRange(BitConverter.GetBytes(parameter));

            y.AddRange(BitConverter.GetBytes(tone_parameter));
            y.AddRange(BitConverter.GetBytes(gain_parameter));
            byte[] payload = y.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(57860));
            MapExporter(3000);
            // Success means exactly 2 return bytes with the first one zero.
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 2 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(57920));
        }


        /* 2.131.12 HCI_MAGNITUDE_MEASURE_DISABLE*/
        public void HCI_MAGNITUDE_MEASURE_DISABLE() 
        {
            // Uses the same opcode as the enable call, with a one-byte body of 0.
            byte b = 0x3f; /* 63 OGF_VENDOR_CMD */
            ushort c = 0x0380; /* CSR_MAGNITUDE_MEASURE_ENABLE_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 1;
            byte o = 0;


            List<byte> s = new List<byte>();
            s.Add(0x01);
            s.AddRange(BitConverter.GetBytes(e));
            s.Add(i);
            s.Add(o);
            byte[] payload = s.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(58012));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 2 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(57920));
        }



        /*Link TX Testing API*/
        /* 3.131.6 HCI_CMD_LE_TRANSMITTER_TEST_v1 */
        public void HCI_CMD_LE_TRANSMITTER_TEST_v1(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload)
        {
            // Sends StopFacade(8, 0x1E) with channel, data length and payload byte (3 bytes);
            // success is a single zero return byte.
            byte b = 0x08; /* SUBGROUP_MBI */
            ushort c = 0x1E; /* HCI_LE_TRANSMITTER_TEST_v1_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte output = 3;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(output);
            visitor.Add(TX_Channel);
            visitor.Add(Test_Data_Length);
            visitor.Add(Packet_Payload);
            byte[] i = visitor.ToArray();
            PostExporter(i, CallbackProduct.ConnectDatabase(58074));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58138));
        }
        /* 3.131.6 HCI_CMD_LE_TRANSMITTER_TEST_v2 */
        public void HCI_CMD_LE_TRANSMITTER_TEST_v2(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload, byte PHY)
        {
            // Version 2 adds a PHY byte, so the length is 4.
            byte b = 0x08; /* SUBGROUP_MBI */
            ushort c = 0x34; /* HCI_LE_TRANSMITTER_TEST_v2_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte outputg = 4;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(outputg);
            visitor.Add(TX_Channel);
            visitor.Add(Test_Data_Length);
            visitor.Add(Packet_Payload);
            visitor.Add(PHY);

            byte[] i = visitor.ToArray();
            PostExporter(i, CallbackProduct.ConnectDatabase(58232));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58296));
        }
        /* 3.131.6 HCI_CMD_LE_RECEIVER_TEST_v1 */
        public void HCI_CMD_LE_RECEIVER_TEST_v1(byte RX_Channel)
        {
            // Receiver test version 1 sends only the channel, 1 byte.
            byte b = 0x08; /* SUBGROUP_MBI */
            ushort c = 0x1D; /* HCI_LE_RECEIVER_TEST_v1_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 1;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(RX_Channel);

            byte[] o = visitor.ToArray();
            PostExporter(o, CallbackProduct.ConnectDatabase(58390));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58448));
        }
        /* 3.131.6 HCI_CMD_LE_RECEIVER_TEST_v2 */
        public void HCI_CMD_LE_RECEIVER_TEST_v2(byte RX_Channel, byte PHY, byte Modulation_Index)
        {
            // Version 2 adds PHY and modulation index, for 3 bytes.
            byte b = 0x08; /* SUBGROUP_MBI */
            ushort c = 0x33; /* HCI_LE_RECEIVER_TEST_v2_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 3;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(RX_Channel);
            visitor.Add(PHY);
            visitor.Add(Modulation_Index);
            byte[] o = visitor.ToArray();
            PostExporter(o, CallbackProduct.ConnectDatabase(58536));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58594));
        }

        /* 3.131.6 HCI_CMD_LE_TEST_END */
        public UInt16 HCI_CMD_LE_TEST_END()
        {
            // Needs a 3-byte reply with a zero first byte and returns the 16-bit value at index 1;
            // per the standard this is the count of packets received.
            byte b = 0x08; /* SUBGROUP_MBI */
            ushort c = 0x1F; /* HCI_LE_TEST_END_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 0;

            List<byte> visitor = new List<byte> ();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);

            byte[] o = visitor.ToArray();
            PostExporter(o, CallbackProduct.ConnectDatabase(58682));
            MapExporter(3000);

            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 3 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58724));
            return BitConverter.ToUInt16(structStub.stubRule.m_CreatorImporter, 1);
        }

        //====================================================
        /* Vnedor defined*/
        /* Transmit or Receive */
        public void HCI_VS_TRX_Test(byte test_Sceno, byte hoppingMode, byte freq, byte pkt_type, ushort payloadsize, byte[] addr, byte Interval)
        {
            // Vendor command 0x00F4 with a fixed 28-byte body: four 0x80 bytes, five one-byte
            // settings (Interval placed before pkt_type), the 16-bit payload size, the address,
            // 0x01 and ten fixed bytes. 4 + 5 + 2 + 1 + 10 = 22, so addr must be 6 bytes for the
            // body to reach 28.
            byte b = 0x3f; /* 63 */
            ushort c = 0x00F4; /* CSR_VENDOR_TEST_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);

            byte tree = 0x80;
            byte diagrams = 0x80;
            byte indent = 0x80;
            byte vars = 0x80;
            byte b0 = 0x01;
            byte i = 28;
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(tree);
            visitor.Add(diagrams);
            visitor.Add(indent);
            visitor.Add(vars);


            visitor.Add(test_Sceno);
            visitor.Add(hoppingMode);
            visitor.Add(freq);
            visitor.Add(Interval);
            visitor.Add(pkt_type);
            visitor.AddRange(BitConverter.GetBytes(payloadsize));
            visitor.AddRange(addr);
            visitor.Add(b0);
            visitor.AddRange(new byte[] {
																0xFF,0xFF,
																0xFF,0xFF,
																0xFF,0xFF,
																0xFF,0xFF,
																0xFF,0x7F });
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(58796));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58830));
        }

        /// <summary>
        /// The same packet as HCI_VS_TRX_Test, but the first setting byte is fixed at 0xFF. The
        /// other fields go out in the order indexOford, filter_size, selection5length, selection2Y,
        /// previousmap3, and reg4 must also be 6 bytes.
        /// </summary>
        public void PrepareFacade(byte indexOf_instance, byte indexOford, byte filter_size, byte selection2Y, ushort previousmap3, byte[] reg4, byte selection5length)
        {
            byte b = 0x3f; /* 63 */
            ushort c = 0x00F4; /* CSR_VENDOR_TEST_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);

            byte a = 0x80;
            byte bym = 0x80;
            byte cdm = 0x80;
            byte dam = 0x80;
            byte b0 = 0x01;
            byte i = 28;
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(a);
            visitor.Add(bym);
            visitor.Add(cdm);
            visitor.Add(dam);
            visitor.Add(0xFF);
            visitor.Add(indexOford);
            visitor.Add(filter_size);
            visitor.Add(selection5length);
            visitor.Add(selection2Y);
            visitor.AddRange(BitConverter.GetBytes(previousmap3));
            visitor.AddRange(reg4);
            visitor.Add(b0);
            visitor.AddRange(new byte[] {
        				                        0xFF,0xFF,
        				                        0xFF,0xFF,
        				                        0xFF,0xFF,
        				                        0xFF,0xFF,
        				                        0xFF,0x7F });
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(58796));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58830));
        }

        /* PXI_LOOP_BACK_TEST_CMD_OPCODE */
        public void HCI_CMD_PXI_AUDIO_LOOP_BACK_TEST(byte on, byte in_path_spk1, byte in_path_spk2, int spk_gain, int amic_gain, int dmic_gain)
        {
            // Vendor command 0x03b1: three one-byte settings and three 32-bit gains, 3 + 12 = 15
            // bytes.
            byte b = 0x3f; /* 63 defined by Ceva */
            ushort c = 0x03b1; /* PXI_LOOP_BACK_TEST_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 15;
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(on);
            visitor.Add(in_path_spk1);
            visitor.Add(in_path_spk2);
            visitor.AddRange(BitConverter.GetBytes(spk_gain));
            visitor.AddRange(BitConverter.GetBytes(amic_gain));
            visitor.AddRange(BitConverter.GetBytes(dmic_gain));

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(58894));
            MapExporter(3000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(58962));
             
        }


        //                                  PXI_BLE_TRX_START / STOP
        public void RunFacade(byte indexOftask, int ord_max = 3000)
        {
            // Vendor command 0x0393 with a single byte; the caller can pass a longer wait than the
            // 3 s default.
            byte b = 0x3f; /* 63 defined by Ceva */
            ushort c = 0x0393; /* PXI_BLE_TRX_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 1; 
            // number of bytes 
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);

            visitor.AddRange(BitConverter.GetBytes(e));
            
            visitor.Add(e1);
            visitor.Add(indexOftask);
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(59060));
            MapExporter(ord_max);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(59132));
        }

        /* PXI_BLE_TRX_RX_GET_STATISTICS */
        public byte[] DestroyFacade(byte value_high, ushort mean_counter, ushort end_c, int next_ord2 = 5000)
        {
            // Vendor command 0x0391 with a byte and two 16-bit values (5 bytes). The reply must
            // have a zero status followed by exactly end_c bytes, which are returned without the
            // status.
            byte b = 0x3f; /* 63 defined by Ceva */
            ushort c = 0x0391; /* PXI_BLE_TRX_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);

            byte e1 = 5;
            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            visitor.Add(value_high);
            visitor.AddRange(BitConverter.GetBytes(mean_counter));
            visitor.AddRange(BitConverter.GetBytes(end_c));
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(59234));
            MapExporter(next_ord2);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(59304));
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            // For end_c 16 the reply must be 17 bytes long.
            if (zll.Length != end_c + 1) throw new Exception(CallbackProduct.ConnectDatabase(59404) + end_c.ToString());

            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++)
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();
        } 

        /// <summary>
        /// Vendor command 0x0392: a byte, a 16-bit value, the 16-bit length of util, then util
        /// itself, so the length byte is 5 + util.Length. util must stay at 250 bytes or fewer for
        /// that byte to hold the length.
        /// </summary>
        public void FindFacade(byte reference_end, ushort mincaller, byte[] util, int remove_POL2At = 5000)
        {
            byte b = 0x3f; /* 63 defined by Ceva */
            ushort c = 0x0392; /* PXI_BLE_TRX_CMD_OPCODE */
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            ushort util_len = (ushort)util.Length;
            byte output = (byte)(5 + util.Length);


            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(output);

            visitor.Add(reference_end);
            visitor.AddRange(BitConverter.GetBytes(mincaller));
            visitor.AddRange(BitConverter.GetBytes(util_len));
            visitor.AddRange(util);
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(59492));
            MapExporter(remove_POL2At);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(59564));
        }
        //                                  PXI_BLE_TRX_TX_START / PXI_BLE_TRX_TX_STOP / PXI_BLE_TRX_RX_SET_ADDRESS
        //                                  PXI_BLE_TRX_RX_START/  PXI_BLE_TRX_RX_STOP / PXI_BLE_TRX_RX_GET_STATISTICS

        //dynamic flash read OTP
        public byte[] HCI_VS_info_flash_otp(int timeout = 5000)
        {
            // Vendor command 0x0390 with no parameters. A reply with a zero status and at least 4
            // bytes is returned without its status byte.
            byte b = 0x3f; /* params 63 defined by Ceva */
            ushort c = 0x0390; /*  OPCODE*/
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 0;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(59666));
            MapExporter(timeout);

            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0) throw new Exception(CallbackProduct.ConnectDatabase(59712));
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            if (zll.Length < 4) throw new Exception(CallbackProduct.ConnectDatabase(59788) + 4.ToString());

            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++)
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();

        }

        /* PXI_NVDS_GET_CMD_OPCODE */
        public byte[] HCI_CMD_PXI_READ_NVDS_COMMAND(byte nvds_id, int timeout=3000)
        {
            // Reads one stored entry by id and returns every byte after the zero status, whatever
            // length the device sends.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0398; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 1;
            // number of bytes

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            visitor.Add(nvds_id);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(59876));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(59938));
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++) // ignore the respones code
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();
        }


        /* PXI_NVDS_SET_CMD_OPCODE */
        public void HCI_CMD_PXI_WRITE_NVDS_COMMAND(byte nvds_id, byte[] data, int timeout = 3000)
        {
            // Writes one entry: the body is the id plus up to 240 data bytes, so the length byte
            // is 1 + data.Length. Success is a single zero byte.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0399; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            if (data.Length > 240)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(60030) + data.Length.ToString());
            }
            byte e1 = (byte)(1 + data.Length);

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);
            visitor.Add(nvds_id);
            visitor.AddRange(data);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60136));
            MapExporter(timeout);

            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(60200));
            }
        }

        /* PXI_LIC_GET_INFO_CMD_OPCODE */
        public byte[] HCI_CMD_PXI_GET_LIC_INFO_COMMAND(int timeout = 3000)
        {
            // Vendor command 0x0371 with no parameters. On failure, the message includes the first
            // return byte in hex when there is one.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0371; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 0;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60294));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string extra = "";
                if (structStub.stubRule.m_CreatorImporter != null && structStub.stubRule.m_CreatorImporter.Length != 0)
                {
                    extra = structStub.stubRule.m_CreatorImporter[0].ToString(CallbackProduct.ConnectDatabase(2202));
                }

                throw new Exception(CallbackProduct.ConnectDatabase(60362) + extra);
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++) // ignore the respones code
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();
        }
        /* PXI_LIC_GET_COUNT_CMD_OPCODE */
        public UInt32 HCI_CMD_PXI_GET_LIC_COUNT_COMMAND(int timeout = 3000)
        {
            // Needs exactly 5 return bytes: a zero status followed by a 32-bit count read from
            // index 1.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0372; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 0;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60466));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 5 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string extra = "";
                if (structStub.stubRule.m_CreatorImporter != null && structStub.stubRule.m_CreatorImporter.Length != 0)
                {
                    extra = structStub.stubRule.m_CreatorImporter[0].ToString(CallbackProduct.ConnectDatabase(2202));
                }

                throw new Exception(CallbackProduct.ConnectDatabase(60536) + extra);
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            UInt32 count = BitConverter.ToUInt32(zll, 1);
            return count;
        }


        /* PXI_LIC_GEN_MFID_KEY_CMD_OPCODE */
        public byte[] HCI_CMD_PXI_GEN_LIC_KEY_COMMAND(UInt32 mfid, int timeout = 3000) // 4 bytes
        {
            // Sends the 32-bit argument as 4 parameter bytes and returns the bytes after a zero
            // status.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0373; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 4;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);
            visitor.AddRange(BitConverter.GetBytes(mfid));

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60642));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string extra = "";
                if (structStub.stubRule.m_CreatorImporter != null && structStub.stubRule.m_CreatorImporter.Length != 0)
                {
                    extra = structStub.stubRule.m_CreatorImporter[0].ToString(CallbackProduct.ConnectDatabase(2202));
                }

                throw new Exception(CallbackProduct.ConnectDatabase(60708) + extra);
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++) // ignore the respones code
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();
        }
        /* PXI_LIC_ACTIVATE_CMD_OPCODE */
        public byte[] HCI_CMD_PXI_ACTIVATE_LIC_COMMAND(UInt32 key, int timeout = 3000) // 4 bytes
        {
            // The same shape as the previous command, with opcode 0x0370.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x0370; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 4;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);
            visitor.AddRange(BitConverter.GetBytes(key));

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60810));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string extra = "";
                if (structStub.stubRule.m_CreatorImporter != null && structStub.stubRule.m_CreatorImporter.Length != 0)
                {
                    extra = structStub.stubRule.m_CreatorImporter[0].ToString(CallbackProduct.ConnectDatabase(2202));
                }

                throw new Exception(CallbackProduct.ConnectDatabase(60878) + extra);
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            List<byte> lst = new List<byte>();
            for (int i = 1; i < zll.Length; i++) // ignore the respones code
            {
                lst.Add(zll[i]);
            }
            return lst.ToArray();
        }

        /* PXI_I2C_MASTER_WRITE_OPCODE */
        public void HCI_CMD_PXI_I2C_MASTER_WRITE(byte slave_addr, byte[] data, int timeout = 5000)
        {
            // Vendor command 0x0387: slave address, data length and data, so the length byte is 2
            // + data.Length and data must stay at 253 bytes or fewer. Failure messages are built
            // by PopFacade from the status byte.
            byte b = 0x3F; /* 63 defined by Ceva */
            ushort c = 0x0387; /*  OPCODE*/
            ushort e = (ushort)DescriptorRuleRecord.StopFacade(b, c);
            byte i = (byte)data.Length;
            byte o = (byte)(2 + data.Length);

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes((ushort)e));
            visitor.Add(o);
            visitor.Add(slave_addr);
            visitor.Add(i);
            visitor.AddRange(data);
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(60982));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string info = CallbackProduct.ConnectDatabase(61042);
                byte indexOfasset = structStub.stubRule.m_CreatorImporter[0];
                string err = PopFacade(info, indexOfasset);
                throw new Exception(err);
            }
        }
        /* PXI_I2C_MASTER_RANDOM_READ_OPCODE */
        public byte[] HCI_CMD_PXI_I2C_MASTER_RANDOM_READ(byte slave_addr, ushort addr, byte addr_size, byte read_len, int timeout = 5000)
        {
            // Vendor command 0x0388: slave address, a 16-bit register address, its size and the
            // count, 5 bytes in all. The reply must be read_len + 1 bytes with a zero status, and
            // the bytes after the status are returned.
            byte b = 0x3F; /* 63 defined by Ceva */
            ushort c = 0x0388; /*  OPCODE*/
           
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 5;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.Add(slave_addr);

            visitor.AddRange(BitConverter.GetBytes(addr));
            visitor.Add(addr_size);
            visitor.Add(read_len);
            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(61116));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length == 0 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                string info = CallbackProduct.ConnectDatabase(61188);
                byte indexOfasset = structStub.stubRule.m_CreatorImporter[0];
                string err = PopFacade(info, indexOfasset);
                throw new Exception(err);
            }
            byte[] zll = structStub.stubRule.m_CreatorImporter;
            if (zll.Length != read_len + 1) throw new Exception(CallbackProduct.ConnectDatabase(61274) + read_len.ToString());


            List<byte> lst = new List<byte>();
            for (int i1 = 1; i1 < zll.Length; i1++) // ignore the respones code
            {
                lst.Add(zll[i1]);
            }
            return lst.ToArray(); 
        }


        /* I2C Speed set config, PXI_SET_I2C_SPEED*/
        public void HCI_PXI_SET_I2C_SPEED_COMMAND(UInt32 speed, int timeout = 5000)
        {
            // Vendor command 0x0389 with the speed as a 32-bit value; success is a single zero
            // byte.
            byte b = 0x3F; /* 63 defined by Ceva */
            ushort c = 0x0389; /*  OPCODE*/
            
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte i = 4;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(i);
            visitor.AddRange(BitConverter.GetBytes(speed));

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(61388));
            MapExporter(timeout);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(61450));
            }
        }


        /// <summary>
        /// Appends text chosen by status code to the base message. Codes 32, 33 and 34 each have
        /// their own format and any other code a general one; in every case the code itself is
        /// formatted in.
        /// </summary>
        private string PopFacade(string asset, byte sum_connection)
        {
            string addr = asset;

            if (32 == sum_connection)
            {
                addr += string.Format(CallbackProduct.ConnectDatabase(61542), sum_connection);
            }
            else if (33 == sum_connection)
            {
                addr += string.Format(CallbackProduct.ConnectDatabase(61634), sum_connection);
            }
            else if (34 == sum_connection)
            {
                addr += string.Format(CallbackProduct.ConnectDatabase(61722), sum_connection);
            }
            else
            {
                addr += string.Format(CallbackProduct.ConnectDatabase(61804), sum_connection);
            }
            return addr;

        }

        /* PXI_MEMORY_TEST_CMD_OPCODE 946 */
        public void HCI_CMD_PXI_AUDIO_VP_TEST()
        {
            // Vendor command 0x03b2 with no parameters, waiting only 1 s, shorter than the other
            // commands.
            byte b = 0x3f; // 63 defined by Ceva 
            ushort c = 0x03b2; // OPCODE 
            ushort e = DescriptorRuleRecord.StopFacade(b, c);
            byte e1 = 0;

            List<byte> visitor = new List<byte>();
            visitor.Add(0x01);
            visitor.AddRange(BitConverter.GetBytes(e));
            visitor.Add(e1);

            byte[] payload = visitor.ToArray();
            PostExporter(payload, CallbackProduct.ConnectDatabase(61818));
            MapExporter(1000);
            if (structStub.stubRule.m_CreatorImporter == null || structStub.stubRule.m_CreatorImporter.Length != 1 || structStub.stubRule.m_CreatorImporter[0] != 0)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(61872));
            }
        }
        /// <summary>
        /// Holds the four values HCI_Read_Buffer_Size reads after the status byte, in the order
        /// they appear in the reply.
        /// </summary>
        public class ExporterItemReader
        {
            public UInt16 _IdentifierIndexer; /* HC ACL Data Packet Length (little-endian). Maximum ACL Data Packet length*/
            public Byte m_ValueIndexer; /* HC Synchronous Data Packet Length(Byte). Maximum Synchronous Data length */
            public UInt16 _BridgeIndexer; /* HC Total Num ACL Data Packets (little-endian) to fill queue buffer*/
            public UInt16 procIndexer; /* HC Total Num Synchronous Data Packets (little-endian) to fill queue buffer*/

            public ExporterItemReader() { }
        }

    }
}
