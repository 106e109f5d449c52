/*
 * Drives a device over a serial port using a small framed protocol: each request starts with a
 * byte count, a two-byte address with the high byte first, and a command byte (0xa0 read, 0xa1
 * two-byte read, 0x20 paced write, 0x21 unpaced write, 0x25 three-bank write). DisableAdapter
 * opens the port and hooks ReadAdapter, which runs on the port's event thread and routes incoming
 * bytes by the current mode in _MerchantDatabase. Every framed request first calls FlushAdapter,
 * which waits for a 0xc5 acknowledgement. Read requests then switch the mode and block on a
 * monitor until ReadAdapter has gathered the expected count. Block loops build full 24 KiB image
 * reads, writes and verifies on top, counting progress in templateDatabase.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Management;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Services
{
    public partial class ExporterObserverService
    {
        /// <summary>
        /// The open port, or null before DisableAdapter and after EnableAdapter; every request
        /// method writes through it without a null check.
        /// </summary>
        public SerialPort m_SetterDatabase;

        /// <summary>
        /// Target of every log and CompareError call in this class, including exceptions caught on
        /// the receive thread.
        /// </summary>
        private HelperField _ContainerDatabase;

        /// <summary>
        /// Port name kept only so log lines can show which port was opened or closed.
        /// </summary>
        private string collectionDatabase;

        /// <summary>
        /// When true, each frame sent and each chunk received is logged; it is checked on every
        /// send and receive.
        /// </summary>
        public bool m_InterpreterDatabase = true;
        /// <summary>
        /// Progress counter in bytes, reset to zero at the start of each block operation and
        /// readable through SearchAdapter while it runs.
        /// </summary>
        private int templateDatabase;

        /// <summary>
        /// Receive mode that tells ReadAdapter how to treat the next bytes; request methods set it
        /// before they write, so a reply is never routed under a stale mode.
        /// </summary>
        private ContainerOptions _MerchantDatabase = ContainerOptions.None;
        /// <summary>
        /// Set by ReadAdapter when a 0xaa byte arrives in None mode; GetAdapter and IncludeAdapter
        /// poll it without a monitor.
        /// </summary>
        private bool _ConfigurationDatabase;
        /// <summary>
        /// Set by ReadAdapter when the 0xc5 acknowledgement arrives; FlushAdapter waits on
        /// _WriterDatabase for it.
        /// </summary>
        private bool _PrototypeDatabase;
        private Object _WriterDatabase = new Object();
        /// <summary>
        /// Completion flag and buffer for ListAdapter's two-byte reply; the list also serves as the
        /// monitor ReadAdapter pulses.
        /// </summary>
        private bool _RecordDatabase;
        private List<Byte> _CodeDatabase = new List<byte>();

        /// <summary>
        /// Byte count CollectAdapter expects; ReadAdapter compares the growing buffer against it.
        /// </summary>
        private byte m_ProxyDatabase;
        /// <summary>
        /// Completion flag and buffer for CollectAdapter replies; the list doubles as the monitor
        /// object.
        /// </summary>
        private Boolean invocationDatabase = false;
        private List<Byte> m_ExporterDatabase = new List<Byte>();

        /// <summary>
        /// Keeps GetAdapter's loop running; clearing it from another thread stops the loop.
        /// </summary>
        protected bool importerDatabase = false;
        /// <summary>
        /// Chooses which payload ResolveAdapter writes.
        /// </summary>
        public bool m_ClientDatabase = false;

        #region Public API
                
         /// <summary>
         /// Leaves the port null, so DisableAdapter must run before any request method.
         /// </summary>
         public ExporterObserverService()
        {                       
            InvocationVisitorResolver.PopFilter();

            m_SetterDatabase = null;
            _ContainerDatabase = HelperField.CalculateError(); 
        }
        

        #region Check

        /// <summary>
        /// Passing false ends a running GetAdapter loop after its current attempt.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void CheckAdapter(bool instanceneeded)
        {
            importerDatabase = instanceneeded;
        }


        [System.Runtime.CompilerServices.SpecialName]
        public Boolean InterruptAdapter()
        {
            return importerDatabase;
        }
        #endregion
        #region Forget

        /// <summary>
        /// Returns the live port, which is null outside the DisableAdapter to EnableAdapter span.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SerialPort InsertAdapter()
        {
            return this.m_SetterDatabase;
        }


        /// <summary>
        /// Reads the progress counter, e.g. 4096 after 256 sixteen-byte blocks of RateAdapter.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public int SearchAdapter()
        {
            return templateDatabase;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void CompareAdapter(int offset_ident)
        {
            templateDatabase = offset_ident;
        }

        #endregion
        /// <summary>
        /// Busy-waits for info microseconds, used to pace byte-by-byte writes: 800 gives roughly
        /// 0.8 ms. Sleep(0) yields the rest of the time slice on each pass, and the stopwatch ticks
        /// are scaled by Stopwatch.Frequency so the wait does not depend on the timer's resolution.
        /// </summary>
        public static void ForgotAdapter(double info)
        {
            double elapsedMicroseconds;

            Stopwatch data = new Stopwatch();
            data.Start();

            while (true)
            {
                Thread.Sleep(0);
                elapsedMicroseconds = data.ElapsedTicks * 1000000.0 / Stopwatch.Frequency;

                if (elapsedMicroseconds > info)
                {
                    data.Stop();
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the port at baud ord_size with 8 data bits, no parity and two stop bits, then
        /// attaches ReadAdapter. On any failure the port is closed, the exception goes to
        /// CompareError and is rethrown, so a caller sees the failure without a half-open port.
        /// </summary>
        public void DisableAdapter(string asset, int ord_size)
        {
            try
            {
                this.collectionDatabase = asset;
                this.m_SetterDatabase = new SerialPort(asset, ord_size, Parity.None, 8, StopBits.Two);
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(28302));

                this.m_SetterDatabase.ReadBufferSize = 409600;
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14526) + m_SetterDatabase.ReadBufferSize);

                this.m_SetterDatabase.WriteBufferSize = 409600;
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14570) + m_SetterDatabase.WriteBufferSize);

                this.m_SetterDatabase.WriteTimeout = 3000;
                this.m_SetterDatabase.ReadTimeout = 3000;
                this.m_SetterDatabase.Open();
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14616));
                // Buffers are cleared before the handler is attached, so bytes left over from
                // before the port opened are not routed to a pending request.
                this.m_SetterDatabase.DiscardInBuffer();
                this.m_SetterDatabase.DiscardOutBuffer();
                this.m_SetterDatabase.DataReceived += new SerialDataReceivedEventHandler(ReadAdapter);

                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14156) + asset + AnnotationAdvisorRule.AwakeSingleton(14172) + ord_size);
            }
            catch (Exception e)
            {
                if (this.m_SetterDatabase != null) this.m_SetterDatabase.Close();
                this._ContainerDatabase.CompareError(e);
                throw e;
            }
        }

        /// <summary>
        /// Sends single zero bytes about every millisecond until ReadAdapter reports a 0xaa byte,
        /// and returns the number of attempts made before that reply. It returns -1 when
        /// CheckAdapter(false) stops the loop or when more than min_last seconds pass; the default
        /// int.MaxValue means it waits in practice until stopped. The mode is set to None first so
        /// that ReadAdapter looks for 0xaa.
        /// </summary>
        public int GetAdapter(int min_last = int.MaxValue)
        {
            importerDatabase = true;
            _MerchantDatabase = ContainerOptions.None;
            _ConfigurationDatabase = false;

            _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(16496) + collectionDatabase + AnnotationAdvisorRule.AwakeSingleton(136052));
            byte[] data = { 0 };
            int idx_len = -1;
            DateTime start = DateTime.Now;
            int attempt = 0;
            while (importerDatabase)
            {
                this.m_SetterDatabase.Write(data, 0, data.Length);
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(136098) + attempt + AnnotationAdvisorRule.AwakeSingleton(3380) + importerDatabase);
                Thread.Sleep(1);
                if (_ConfigurationDatabase)
                {
                    idx_len = attempt;
                    return idx_len;
                }
                attempt++;
                // The time limit is checked only after a write and its 1 ms sleep, so the loop
                // always makes at least one attempt.
                if (DateTime.Now.Subtract(start).TotalSeconds > min_last) break;
            }
            importerDatabase = false;
            return idx_len;
        }

        /// <summary>
        /// Bounded form of GetAdapter: it makes at most 256 zero-byte attempts (0 to 255) and
        /// returns the attempt index at which 0xaa was seen. If none is seen it throws instead of
        /// returning -1.
        /// </summary>
        public int IncludeAdapter()
        {
            _MerchantDatabase = ContainerOptions.None;
            _ConfigurationDatabase = false;

            byte[] data = { 0 };
            int idx_len = -1;
            for (int attempt = 0; attempt <= 255; attempt++)
            {
                this.m_SetterDatabase.Write(data, 0, data.Length);
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(136098) + attempt + AnnotationAdvisorRule.AwakeSingleton(3380));
                Thread.Sleep(1);
                if (_ConfigurationDatabase)
                {
                    idx_len = attempt;
                    return attempt;
                }
            }
            if (!_ConfigurationDatabase) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136128));
            _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(136164));
            return idx_len;
        }

        public void CloneAdapter()
        {
            this.ResolveAdapter();
        }

        /// <summary>
        /// Writes a fixed payload to address 64000 through TestAdapter: the five-byte form when
        /// m_ClientDatabase is set, otherwise only its first two bytes.
        /// </summary>
        public void ResolveAdapter()
        {
            if (m_ClientDatabase)
            {
                this.TestAdapter(64000, new byte[] { 0x5A, 0xa5, 0, 68, 15 });
            }
            else
                this.TestAdapter(64000, new byte[] { 0x5A, 0xa5 });
        }

        /// <summary>
        /// Reads previous_ord bytes starting at version_key. On a little-endian host, GetBytes
        /// gives the low byte first, so reversing sends e.g. address 0x1230 as 12 30 and the frame
        /// becomes [16, 12, 30, A0] for a 16-byte read. The buffer, expected count and Read mode
        /// are set only after FlushAdapter, because FlushAdapter leaves the mode at RecordDelay.
        /// The method waits up to one second for ReadAdapter's pulse and throws if the count then
        /// differs.
        /// </summary>
        public byte[] CollectAdapter(ushort version_key, byte previous_ord)
        {
            FlushAdapter();
            byte[] addressBytes = BitConverter.GetBytes(version_key); Array.Reverse(addressBytes);
            List<byte> data = new List<byte>();
            data.Add(previous_ord);
            data.AddRange(addressBytes);
            data.Add(0xa0);

            _MerchantDatabase = ContainerOptions.Read;
            m_ExporterDatabase.Clear();
            invocationDatabase = false;
            m_ProxyDatabase = previous_ord;

            byte[] buffer = data.ToArray();
            this.m_SetterDatabase.Write(buffer, 0, buffer.Length);
            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(buffer));
            // The flag is checked so the wait is skipped when the reply has already arrived before
            // this point.
            if (!invocationDatabase)
            {
                lock (m_ExporterDatabase)
                {
                    Monitor.Wait(m_ExporterDatabase, 1000);
                }
            }
            if (m_ExporterDatabase.Count != previous_ord)
            {
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(136204) + BitConverter.ToString(m_ExporterDatabase.ToArray()));
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136244));
            }
            else
            {
                return m_ExporterDatabase.ToArray();
            }
        }

        /// <summary>
        /// Reads the full 0x6000 = 24576 byte range in 16-byte requests, which is 1536 calls to
        /// CollectAdapter, adding 16 to the progress counter after each one. Any failed block
        /// throws out of the loop, and the bytes read so far are discarded.
        /// </summary>
        public List<byte> RateAdapter()
        {
            templateDatabase = 0;
            List<Byte> tester = new List<byte>();
            ushort address = 0; byte blockSize = 16;
            while (address < 0x6000)
            {

                byte[] block = this.CollectAdapter(address, blockSize); tester.AddRange(block);

                address += blockSize;
                templateDatabase += blockSize;
            }
            return tester;
        }

        /// <summary>
        /// Verifies the device against first by reading each 16-byte slice back from the address
        /// equal to its offset in the array. It throws with the address and both byte runs at the
        /// first slice that RatePublisher rejects. Otherwise it returns everything that was read.
        /// </summary>
        public byte[] ResetAdapter(byte[] first)
        {
            templateDatabase = 0;
            List<byte> tester = new List<byte>();
            using (BinaryReader readNew = new BinaryReader(new MemoryStream(first)))
            {
                while (readNew.BaseStream.Position < readNew.BaseStream.Length)
                {
                    ushort address = (ushort)readNew.BaseStream.Position;
                    byte[] expected = readNew.ReadBytes(16);
                    byte[] actual = this.CollectAdapter(address, 16); tester.AddRange(actual);
                    if (!PrototypeObserverService.RatePublisher(expected, actual))
                    {
                        string message = AnnotationAdvisorRule.AwakeSingleton(136348) + address.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(4, '0');
                        message += AnnotationAdvisorRule.AwakeSingleton(136388) + BitConverter.ToString(expected);
                        message += AnnotationAdvisorRule.AwakeSingleton(136410) + BitConverter.ToString(actual);
                        throw new Exception(message);
                    }
                    templateDatabase += 16;
                }
            }
            return tester.ToArray();
        }

        /// <summary>
        /// Writes a 24576-byte image as 1536 sixteen-byte ExcludeAdapter frames, each addressed by
        /// its offset, e.g. bytes 32 to 47 go to address 32. Any other length is rejected before
        /// anything is sent.
        /// </summary>
        public void MoveAdapter(byte[] param)
        {
            if (param.Length != 24 * 1024) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136432));

            templateDatabase = 0;
            using (BinaryReader testerWriter = new BinaryReader(new MemoryStream(param)))
            {
                while (testerWriter.BaseStream.Position < testerWriter.BaseStream.Length)
                {
                    ushort address = (ushort)testerWriter.BaseStream.Position;
                    byte[] data = testerWriter.ReadBytes(16);
                    this.ExcludeAdapter(address, data);
                    templateDatabase += 16;
                }
            }
        }

        /// <summary>
        /// Splits a 24576-byte image into three 8192-byte banks and sends them in parallel: each
        /// QueryAdapter call carries the 16 bytes at the same offset of all three banks, addressed
        /// by that offset. That gives 512 frames, and progress grows by 48 per frame, ending at
        /// 24576.
        /// </summary>
        public void RemoveAdapter(byte[] image)
        {
            if (image.Length != 24 * 1024) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136432));
            templateDatabase = 0;
            byte[] firstBank = new byte[8192];
            byte[] secondBank = new byte[8192];
            byte[] thirdBank = new byte[8192];
            Array.Copy(image, 0, firstBank, 0, firstBank.Length);
            Array.Copy(image, 8192, secondBank, 0, secondBank.Length);
            Array.Copy(image, 16384, thirdBank, 0, thirdBank.Length);

            List<byte> data = new List<byte>();
            data.AddRange(firstBank);
            data.AddRange(secondBank);
            data.AddRange(thirdBank);

            BinaryReader firstReader = new BinaryReader(new MemoryStream(firstBank));
            BinaryReader secondReader = new BinaryReader(new MemoryStream(secondBank));
            BinaryReader thirdReader = new BinaryReader(new MemoryStream(thirdBank));
            while (firstReader.BaseStream.Position < firstReader.BaseStream.Length)
            {
                ushort address = (ushort)firstReader.BaseStream.Position;
                byte[] firstBlock = firstReader.ReadBytes(16);
                byte[] secondBlock = secondReader.ReadBytes(16);
                byte[] thirdBlock = thirdReader.ReadBytes(16);
                this.QueryAdapter(address, firstBlock, secondBlock, thirdBlock);
                templateDatabase += 48;
            }
        }

        /// <summary>
        /// Sends a 0x25 frame whose count byte is the length of one bank, followed by the three
        /// banks interleaved byte by byte (token[i], serv[i], res2[i]). All three arrays must be
        /// non-null and equal in length, or it throws before touching the port. The header goes out
        /// one byte per write, and an 800 µs pause follows each triple.
        /// </summary>
        public void QueryAdapter(ushort item_end, byte[] token, byte[] serv, byte[] res2)
        {
            if (token == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136486));
            if (serv == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136532));
            if (res2 == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136578));
            if (token.Length != serv.Length) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136624));
            if (serv.Length != res2.Length) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136684));
            FlushAdapter();
            byte[] addressBytes = BitConverter.GetBytes(item_end); Array.Reverse(addressBytes);
            List<byte> data = new List<byte>();
            data.Add((byte)token.Length);
            data.AddRange(addressBytes);
            data.Add(0x25);

            foreach (byte segmentAdapter in data)
            {
                this.m_SetterDatabase.Write(new byte[] { segmentAdapter }, 0, 1);
            }
            for (int index = 0; index < token.Length; index++)
            {
                byte[] triple = { token[index], serv[index], res2[index] };
                // The triples are added to data only so that the log line shows the full frame;
                // the port writes happen separately below.
                data.AddRange(triple);
                this.m_SetterDatabase.Write(token, index, 1);
                this.m_SetterDatabase.Write(serv, index, 1);
                this.m_SetterDatabase.Write(res2, index, 1);
                ExporterObserverService.ForgotAdapter(800);
            }
            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(data.ToArray()) + AnnotationAdvisorRule.AwakeSingleton(136744));
        }

        /// <summary>
        /// Writes data at defoffset with a 0x20 frame: count, high then low address byte, command,
        /// then the data bytes one per write, each followed by an 800 µs pause. bufferData
        /// duplicates the frame only for logging. A null array throws before the flush.
        /// </summary>
        public void ExcludeAdapter(ushort defoffset, params byte[] data)
        {
            if (data == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136782));

            FlushAdapter();

            byte[] addressBytes = BitConverter.GetBytes(defoffset); Array.Reverse(addressBytes);
            List<byte> bufferData = new List<byte>();
            bufferData.Add((byte)data.Length);
            bufferData.AddRange(addressBytes);
            bufferData.Add(0x20);
            bufferData.AddRange(data);

            this.m_SetterDatabase.Write(new byte[] { (byte)data.Length }, 0, 1);
            this.m_SetterDatabase.Write(addressBytes, 0, addressBytes.Length);
            this.m_SetterDatabase.Write(new byte[] { 0x20 }, 0, 1);
            for (int index = 0; index < data.Length; index++)
            {
                this.m_SetterDatabase.Write(data, index, 1);
                ExporterObserverService.ForgotAdapter(800);
            }

            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(bufferData.ToArray()) + AnnotationAdvisorRule.AwakeSingleton(136744));
        }

        /// <summary>
        /// Reads two bytes at def_end with a fixed-count 0xa1 frame, using its own buffer, flag and
        /// ReadInterval mode, and waits up to one second for them. It throws unless exactly two
        /// bytes arrived.
        /// </summary>
        public byte[] ListAdapter(ushort def_end)
        {
            FlushAdapter();
            byte[] writeData = BitConverter.GetBytes(def_end);
            Array.Reverse(writeData);
            List<byte> data = new List<byte>();
            data.Add(0x02);
            data.AddRange(writeData);
            data.Add(0xa1);

            _MerchantDatabase = ContainerOptions.ReadInterval;
            _CodeDatabase.Clear();
            _RecordDatabase = false;

            byte[] buffer = data.ToArray();
            this.m_SetterDatabase.Write(buffer, 0, buffer.Length);
            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(buffer));
            if (!_RecordDatabase)
            {
                lock (_CodeDatabase)
                {
                    Monitor.Wait(_CodeDatabase, 1000);
                }
            }
            if (_CodeDatabase.Count != 2) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136826));

            return _CodeDatabase.ToArray();
        }

        /// <summary>
        /// Brackets a two-byte read of address 16414 between writing 4 and then a single zero byte
        /// to 64002. ToUInt16 uses host byte order, so on a little-endian host the first byte
        /// received is the low byte. If the read throws, the closing write to 64002 is skipped.
        /// </summary>
        public ushort PushAdapter()
        {
            this.TestAdapter(64002, new byte[] { 4 });
            byte[] result = this.CollectAdapter(16414, 2);
            this.TestAdapter(64002, new byte[1]);
            return BitConverter.ToUInt16(result, 0);
        }

        /// <summary>
        /// Same bracket as PushAdapter around a paced write of 160 followed by last_Z to address
        /// 16414.
        /// </summary>
        public void InstantiateAdapter(byte last_Z)
        {
            this.TestAdapter(64002, new byte[] { 4 });
            this.ExcludeAdapter(16414, new byte[] { 160, last_Z });
            this.TestAdapter(64002, new byte[1]);
        }

        /// <summary>
        /// Like ExcludeAdapter but sends the whole 0x21 frame in one write with no pacing, e.g.
        /// TestAdapter(64002, 4) sends [1, FA, 02, 21, 04].
        /// </summary>
        public void TestAdapter(ushort res_start, params byte[] data)
        {
            if (data == null) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136782));
            FlushAdapter();
            byte[] addressBytes = BitConverter.GetBytes(res_start); Array.Reverse(addressBytes);
            List<byte> varBuffer = new List<byte>();
            varBuffer.Add((byte)data.Length);
            varBuffer.AddRange(addressBytes);
            varBuffer.Add(0x21);
            varBuffer.AddRange(data);

            this.m_SetterDatabase.Write(varBuffer.ToArray(), 0, varBuffer.Count);
            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + BitConverter.ToString(varBuffer.ToArray()));
        }

        #endregion

        #region Buffer

        /// <summary>
        /// Handshake that runs before every framed request: it sets RecordDelay mode, writes a
        /// fixed string through the port's encoding, and waits up to one second for ReadAdapter to
        /// see 0xc5. It throws if no acknowledgement came, so a silent device stops each request
        /// before its frame is sent.
        /// </summary>
        private void FlushAdapter()
        {
            _MerchantDatabase = ContainerOptions.RecordDelay;
            _PrototypeDatabase = false;
            this.m_SetterDatabase.Write(AnnotationAdvisorRule.AwakeSingleton(578));
            if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(15618) + ((byte)':').ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            if (!_PrototypeDatabase)
            {
                lock (_WriterDatabase)
                {
                    Monitor.Wait(_WriterDatabase, 1000);
                }
            }
            if (!_PrototypeDatabase) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(136884));
        }

        #endregion

        #region Receiver
        /// <summary>
        /// DataReceived handler, raised by SerialPort on a secondary thread. It drains what is
        /// available and routes the chunk by mode. For None and RecordDelay it scans the chunk for
        /// a marker byte anywhere in it. For ReadInterval and Read it appends to the buffer and
        /// signals the waiting request once the exact expected count is reached. The monitors are
        /// pulsed inside lock, as Monitor requires.
        /// </summary>
        private void ReadAdapter(object value, SerialDataReceivedEventArgs reg)
        {
            try
            {
                SerialPort container = (SerialPort)value;
                int interpreter = container.BytesToRead;
                if (interpreter == 0) return;

                byte[] inputContainer = new byte[interpreter];
                int importer = container.Read(inputContainer, 0, interpreter);
                if (!(importer > 0)) return;
                if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(51372) + BitConverter.ToString(inputContainer));

                // No pulse is sent in None mode, because GetAdapter and IncludeAdapter poll the
                // flag after each 1 ms sleep instead of waiting on a monitor.
                if (_MerchantDatabase == ContainerOptions.None)
                {
                    if (this.StartAdapter(inputContainer, 0xaa))
                    {
                        _ConfigurationDatabase = true;
                        if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(inputContainer) + AnnotationAdvisorRule.AwakeSingleton(136932));
                    }
                }
                else if (_MerchantDatabase == ContainerOptions.RecordDelay)
                {
                    if (this.StartAdapter(inputContainer, 0xc5))
                    {
                        _PrototypeDatabase = true;
                        lock (_WriterDatabase)
                        {
                            Monitor.Pulse(_WriterDatabase);
                        }
                        if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14086) +
                                BitConverter.ToString(inputContainer) + AnnotationAdvisorRule.AwakeSingleton(136964));
                    }
                }
                else if (_MerchantDatabase == ContainerOptions.ReadInterval)
                {
                    _CodeDatabase.AddRange(inputContainer);
                    if (_CodeDatabase.Count == 2)
                    {
                        _RecordDatabase = true;
                        lock (_CodeDatabase)
                        {
                            Monitor.Pulse(_CodeDatabase);
                        }
                        if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(_CodeDatabase.ToArray()) + AnnotationAdvisorRule.AwakeSingleton(137010));
                    }
                }
                else if (_MerchantDatabase == ContainerOptions.Read)
                {
                    m_ExporterDatabase.AddRange(inputContainer);
                    // Completion needs the count to hit m_ProxyDatabase exactly; a chunk that
                    // pushes the buffer past it gives no pulse, and CollectAdapter then throws
                    // after its timeout.
                    if (m_ExporterDatabase.Count == m_ProxyDatabase)
                    {
                        invocationDatabase = true;
                        lock (m_ExporterDatabase)
                        {
                            Monitor.Pulse(m_ExporterDatabase);
                        }
                        if (m_InterpreterDatabase) _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(14086) + BitConverter.ToString(m_ExporterDatabase.ToArray()) + AnnotationAdvisorRule.AwakeSingleton(137052));
                    }
                }
            }
            catch (Exception error)
            {
                _ContainerDatabase.CompareError(error);
            }
        }

        /// <summary>
        /// Returns true if any byte of the chunk equals the marker, e.g. {01, AA, 02} matches 0xaa.
        /// </summary>
        private Boolean StartAdapter(byte[] first, byte counter_offset)
        {
            foreach (byte value in first)
            {
                if (value == counter_offset)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Closes the port: with no port it does nothing, and a port that is already closed is only
        /// dropped. Otherwise the handler is detached before the buffers are cleared and the port
        /// closed, so no late chunk reaches ReadAdapter. A new delegate instance removes the
        /// handler because delegates compare equal on target and method. Failures are logged
        /// through CompareError rather than thrown.
        /// </summary>
        public void EnableAdapter()
        {
            try
            {
                if (this.m_SetterDatabase == null) return;
                if (!this.m_SetterDatabase.IsOpen)
                {
                    this.m_SetterDatabase = null;
                    return;
                }
                this.m_SetterDatabase.DataReceived -= new SerialDataReceivedEventHandler(ReadAdapter);
                this.m_SetterDatabase.DiscardInBuffer();
                this.m_SetterDatabase.DiscardOutBuffer();
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(16496) + collectionDatabase + AnnotationAdvisorRule.AwakeSingleton(29234));
                this.m_SetterDatabase.Close();
                this.m_SetterDatabase = null;
                _ContainerDatabase.log(AnnotationAdvisorRule.AwakeSingleton(16496) + collectionDatabase + AnnotationAdvisorRule.AwakeSingleton(29280));
            }
            catch (Exception error)
            {
                _ContainerDatabase.CompareError(error);
            }
        }
    }
}
