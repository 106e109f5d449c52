/*
 * Drives a device on the serial port held in collection through two kinds of traffic. PushWorker
 * writes an ASCII command and waits for DSR to drop, and IncludeWorker then pulses DTR and
 * registers the device again. The other methods send binary frames: 'P','A', a frame class byte
 * (0x0e or 0x0B), a zero byte, a length byte set to frame length minus 5, then a command byte and
 * its arguments. Acknowledged commands take a ProductExporterProperty from config.PushCreator,
 * send through LoginStub, wait with FlushCreator and require _FactoryMessage, throwing otherwise.
 * Queries go through EnableWorker, which returns the reply record with its first 11 bytes removed.
 */
using ZENLEVIO.AW_HID;
using ZENLEVIO.AW_HID_OTA;
using AWJSON;
using LantaDex.Adapter;
using LantaDex.Common;
using LantaDex.Instances;
using LantaDex.Properties;
using LantaDex.Readers;
using LantaDex.Visitors;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using WeldaRex.Common;
using WeldaRex.Listeners;

namespace LantaDex.Visitors
{
    public partial class PageIssuerVisitor : ObserverStubListener
    {
        /// <summary>
        /// Stores the device in consumer for IncludeWorker and the timeout path, then sends the
        /// filtered instance text over the serial port. It blocks until DSR drops. If 10 s pass
        /// without that, it calls _Container.FindExporter and throws.
        /// </summary>
        public void PushWorker(string instance)
        {
            this.consumer = instance;

            // The command text is a fixed prefix plus the filtered instance. It is kept in
            // _Model._PrototypeStub before the model is reset and the bytes are written.
            String code = WeldaRex.Filter.ResolverWorkerFilter.PrintExporter(instance);
            String handler = CallbackProduct.ConnectDatabase(15096) + code;

            _Model._PrototypeStub = handler;

            _Model.reset();


            queue.log(CallbackProduct.ConnectDatabase(15116) + (!collection.DsrHolding).ToString());

            // A fixed suffix is appended only to the bytes written to the port; the stored and
            // logged text lack it.
            byte[] reserve = Encoding.ASCII.GetBytes(handler + CallbackProduct.ConnectDatabase(14800));
            collection.Write(reserve, 0, reserve.Length);

            queue.LoginConnection(CallbackProduct.ConnectDatabase(14808) + handler);

            DateTime part = DateTime.Now;
            while (true)
            {

                // A DSR drop is the only normal exit. _Descriptor is cleared and the method
                // returns, and IncludeWorker later sets _Descriptor back to true.
                if (!collection.DsrHolding)
                {

                    this._Descriptor = false;
                    queue.log(CallbackProduct.ConnectDatabase(15190) + (!collection.DsrHolding).ToString() + CallbackProduct.ConnectDatabase(15262) + this.consumer);

                    return;
                }
                Thread.Sleep(50);
                // Elapsed time is measured from before the loop, so the 10000 ms limit includes
                // the sleeps; at 50 ms per step that is about 200 checks.
                if (DateTime.Now.Subtract(part).TotalMilliseconds > 10000)
                {
                    // _Container.FindExporter gets the device name before the exception is thrown,
                    // and consumer stays set.
                    _Container.FindExporter(this.consumer);
                    throw new Exception(CallbackProduct.ConnectDatabase(15286) + this.consumer);
                }
            }
        }

        /// <summary>
        /// Drives DTR low, high, low with 1 ms pauses between the steps, giving a short high pulse
        /// on the line. It throws through CloneWorker when collection is null.
        /// </summary>
        private void ResolveWorker()
        {
            CloneWorker(false);
            Thread.Sleep(1);
            CloneWorker(true);
            Thread.Sleep(1);
            CloneWorker(false);
        }

        /// <summary>
        /// Follows PushWorker: pulses DTR, waits one second, passes the stored consumer to
        /// _Container.ConnectExporter, clears it and sets _Descriptor. When tag is set or appendv
        /// is true, it sends two text commands through WriteWorker with 3000 ms each. Only a
        /// failure of the first command throws.
        /// </summary>
        public void IncludeWorker(bool appendv = false)
        {
            ResolveWorker();

            Thread.Sleep(1000);
            _Container.ConnectExporter(this.consumer);
            this.consumer = "";


            this._Descriptor = true;
            if (this.tag || appendv)
            {
                // tag is cleared before sending, so a throwing first command does not leave it set
                // for the next call.
                this.tag = false;
                try
                {
                    if (!WriteWorker(CallbackProduct.ConnectDatabase(14746), 3000))
                    {
                        throw new Exception(CallbackProduct.ConnectDatabase(15320));
                    }
                }
                finally
                {
                }
                WriteWorker(CallbackProduct.ConnectDatabase(15354), 3000);
            }
        }

        /// <summary>
        /// Sets the DTR line to skipinstance and logs the state read back from the port. It throws
        /// its own exception when collection is null.
        /// </summary>
        public void CloneWorker(bool skipinstance)
        {
            if (this.collection == null) throw new Exception(CallbackProduct.ConnectDatabase(15374));
            this.collection.DtrEnable = skipinstance;
            log(CallbackProduct.ConnectDatabase(13948) + this.collection.DtrEnable.ToString());
        }

        /// <summary>
        /// Reads status with command 230 (0xE6) without waiting for an acknowledgement, then maps
        /// the first reply byte. Any of bits 0 to 4 set gives Connected, otherwise Disconnect. For
        /// example, 0x04 gives Connected, while 0x20 or 0x00 give Disconnect. An empty reply
        /// throws.
        /// </summary>
        public HID_Connection_Status CollectWorker(int sum_param = 3000)
        {
            String suppress = CallbackProduct.ConnectDatabase(15404);
            byte[] ids2 = EnableWorker(230, suppress, sum_param, false);

            queue.log(CallbackProduct.ConnectDatabase(15462) + BitConverter.ToString(ids2));

            if (ids2.Length < 1) throw new Exception(CallbackProduct.ConnectDatabase(15522));
            byte re = ids2[0];
            HID_Connection_Status yy = HID_Connection_Status.Disconnect;

            if ((re & 1) > 0)
                yy = HID_Connection_Status.Connected;
            if ((re & 2) > 0)
                yy = HID_Connection_Status.Connected;
            if ((re & 4) > 0)
                yy = HID_Connection_Status.Connected;
            if ((re & 8) > 0)
                yy = HID_Connection_Status.Connected;
            if ((re & 16) > 0)
                yy = HID_Connection_Status.Connected;

            return yy;
        }

        /// <summary>
        /// Sends the same 0xE6 query as CollectWorker but returns the raw payload, at least one
        /// byte long, for callers that decode the bits themselves.
        /// </summary>
        public byte[] RegisterWorker(int remove_INITAt = 3000)
        {
            string suppress = CallbackProduct.ConnectDatabase(15404);
            byte[] ids2 = EnableWorker(230, suppress, remove_INITAt, false);

            queue.log(CallbackProduct.ConnectDatabase(15462) + BitConverter.ToString(ids2));

            if (ids2.Length < 1) throw new Exception(CallbackProduct.ConnectDatabase(15522));
            return ids2;
        }

        /// <summary>
        /// Synchronized locks the instance for the whole call, so two MoveWorker calls cannot
        /// interleave their frames; no other method in this file carries that attribute. It sends
        /// command 0xF0 with one flag byte and waits for the 0x0e acknowledgement.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void MoveWorker(bool allowreference, int row_counter = 3000)
        {
            // RateProduct(false) runs first. RateProduct(allowreference) runs again once the
            // waiter exists, but before the frame is sent.
            if (_ConfigurationWrapper != null) _ConfigurationWrapper.RateProduct(false);

            String config1 = CallbackProduct.ConnectDatabase(15638);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xF0, (byte)(allowreference ? 1 : 0) });
            byte[] instance = list.ToArray();
            // Byte 4 counts the bytes after the five-byte header: 7 bytes in total gives 2, the
            // command byte and the flag.
            instance[4] = (byte)(instance.Length - 5);

            // The waiter is created before the frame is sent. FlushCreator then waits up to
            // row_counter, and a false _FactoryMessage raises a second, distinct exception naming
            // the command.
            ProductExporterProperty worker = config.PushCreator(0x0e);
            if (_ConfigurationWrapper != null) _ConfigurationWrapper.RateProduct(allowreference);

            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(15692) + allowreference.ToString(), true);
            if (!worker.FlushCreator(row_counter))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }

        /// <summary>
        /// A quicker status check with a 1200 ms timeout instead of 3000. It returns true only for
        /// Connected and still throws on timeout or an empty reply.
        /// </summary>
        public bool PrintWorker()
        {
            return DeleteWorker(1200) == HID_Connection_Status.Connected;
        }

        /// <summary>
        /// Forwards directly to CollectWorker with the same timeout.
        /// </summary>
        public HID_Connection_Status DeleteWorker(int flags_info = 3000)
        {
            return CollectWorker(flags_info);
        }

        /// <summary>
        /// Sends command 0xE5 with assetstart and version_cfg. When assetstart is 0x00, a six-byte
        /// rule is required and appended. For any other assetstart the rule is not sent, though a
        /// non-null rule is still logged. Length byte: 8 bytes gives 3, or 14 gives 9 with the
        /// rule.
        /// </summary>
        public void ManageWorker(byte assetstart, byte version_cfg, byte[] rule, int config2_min = 3000)
        {
            if (assetstart == 0x00 && (rule == null || rule.Length != 6))
            {
                throw new Exception(CallbackProduct.ConnectDatabase(15754));
            }
            String config1 = CallbackProduct.ConnectDatabase(15804);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xE5, assetstart, version_cfg });
            if (assetstart == 0x00)
            {
                list.AddRange(rule);
            }
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(15854) + assetstart + CallbackProduct.ConnectDatabase(15872) + version_cfg + (rule != null ? CallbackProduct.ConnectDatabase(15906) + BitConverter.ToString(rule) : ""), true);
            if (!worker.FlushCreator(config2_min))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }

        /// <summary>
        /// Sends command 0xE2 with def_offset, plus the required six-byte visitor array only when
        /// def_offset is 0x00. Length byte: 7 bytes gives 2, 13 gives 8. A visitor passed with a
        /// non-zero def_offset is logged but not sent.
        /// </summary>
        public void VisitWorker(byte def_offset, byte[] visitor, int utilY = 3000)
        {
            if (def_offset == 0x00 && (visitor == null || visitor.Length != 6))
            {
                throw new Exception(CallbackProduct.ConnectDatabase(15754));
            }
            String config1 = CallbackProduct.ConnectDatabase(15914);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xE2, def_offset });
            if (def_offset == 0x00)
            {
                list.AddRange(visitor);
            }
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(15854) + def_offset + (visitor != null ? CallbackProduct.ConnectDatabase(6312) + BitConverter.ToString(visitor) : ""), true);
            if (!worker.FlushCreator(utilY))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }

        /// <summary>
        /// Sends command 0xE4 with no arguments, so the length byte is 1 (6 bytes minus 5).
        /// </summary>
        public void CustomizeWorker(int res_amount = 3000)
        {
            String config1 = CallbackProduct.ConnectDatabase(15958);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xE4 });
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(14952), true);
            if (!worker.FlushCreator(res_amount))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }

        /// <summary>
        /// Sends command 0xE7 with profile_status as its only argument, giving length byte 2. The
        /// timeout covers only the acknowledgement wait.
        /// </summary>
        public void send_TX_DG_DISCONNECT_EX(byte profile_status, int timeout = 3000)
        {
            String config1 = CallbackProduct.ConnectDatabase(16010);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xE7, profile_status });
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(14952), true);
            if (!worker.FlushCreator(timeout))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }


        /// <summary>
        /// With isfirst false it only sends FillWorker(false). Otherwise it reads status via 0xE6.
        /// If bit 0x08 is already set, it sends FillWorker(true) at once. A status of 0 throws. Any
        /// other value triggers ManageWorker(0x01, 0x08, null), then up to five re-reads 100 ms
        /// apart; the first that shows bit 0x08 leads to FillWorker(true), and if none does it
        /// throws.
        /// </summary>
        public void CalcWorker(bool isfirst, int sum_vis = 3000)
        {
            if (!isfirst)
            {
                FillWorker(false);
                return;
            }
            byte[] ids2 = EnableWorker(230, CallbackProduct.ConnectDatabase(15404), sum_vis, false);

            if (ids2.Length < 1) throw new Exception(CallbackProduct.ConnectDatabase(15522));
            byte re = ids2[0];

            queue.log(CallbackProduct.ConnectDatabase(16062) + re);

            bool staceived = (re & 0x08) > 0;

            if (staceived)
            {
                FillWorker(true);
                return;
            }

            // Zero is rejected only after the 0x08 test. For example, 0x02 goes on to
            // ManageWorker, while 0x00 throws here.
            if (re == 0) throw new Exception(CallbackProduct.ConnectDatabase(16080));

            byte width = (0x01);
            byte front = (0x08);
            // assetstart 0x01 is non-zero, so ManageWorker needs no six-byte rule and accepts
            // null.
            ManageWorker(width, front, null);
            // In the worst case the loop spends 5 × 100 ms plus up to five sum_vis waits inside
            // EnableWorker.
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(100);
                ids2 = EnableWorker(230, CallbackProduct.ConnectDatabase(15404), sum_vis, false);

                if (ids2.Length < 1) throw new Exception(CallbackProduct.ConnectDatabase(15522));
                re = ids2[0];

                queue.log(CallbackProduct.ConnectDatabase(16132) + i + CallbackProduct.ConnectDatabase(4434) + re);

                staceived = (re & 0x08) > 0;

                if (staceived)
                {
                    FillWorker(true);
                    return;
                }
            }

            throw new Exception(CallbackProduct.ConnectDatabase(16148));
        }

        /// <summary>
        /// Sends command 0xE1 with a single 0/1 flag from referencereguired, giving length byte 2,
        /// acknowledged like the other commands.
        /// </summary>
        public void FillWorker(bool referencereguired, int ordamount = 3000)
        {
            String config1 = CallbackProduct.ConnectDatabase(16194);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0xE1, (byte)(referencereguired ? 1 : 0) });
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(16228) + referencereguired.ToString(), true);
            if (!worker.FlushCreator(ordamount))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }

        /// <summary>
        /// Reads the mode with command 224 (0xE0) and no acknowledgement wait. A first byte of
        /// exactly 1 maps to Mobile, and any other value, such as 0, 2 or 0xFF, maps to Local. An
        /// empty reply throws before the mapping.
        /// </summary>
        public HID_Mode CreateWorker(int initID = 3000)
        {
            String suppress = CallbackProduct.ConnectDatabase(16256);
            byte[] ids2 = EnableWorker(224, suppress, initID, false);

            queue.log(CallbackProduct.ConnectDatabase(16290) + BitConverter.ToString(ids2));
            if (ids2.Length < 1) throw new Exception(CallbackProduct.ConnectDatabase(16326));

            if (ids2 != null && ids2.Length > 0)
            {
                HID_Mode currentapi = (HID_Mode)(ids2[0] == 1 ? HID_Mode.Mobile : HID_Mode.Local);
                return currentapi;
            }

            return HID_Mode.Local;
        }

        /// <summary>
        /// Sends command 0x04 with acknowledgement and needs at least 9 payload bytes: byte 0 and
        /// the eight bytes 1 to 8. The label, byte 0 and those eight bytes as reformatted hex text
        /// go to MockWrapper.DestroyItem in turn, then MockWrapper.PrepareItem runs. The whole
        /// payload, including any bytes past the ninth, is returned.
        /// </summary>
        public byte[] StopWorker(int last_max = 3000)
        {
            String config4 = CallbackProduct.ConnectDatabase(16418);
            byte[] inital = EnableWorker(0x04, config4, last_max, true);

            queue.log(CallbackProduct.ConnectDatabase(16442) + BitConverter.ToString(inital));

            if (inital.Length < 9) throw new Exception(CallbackProduct.ConnectDatabase(16468));
            byte tokens = inital[0];
            byte[] sOFFSET = new byte[8];
            Array.Copy(inital, 1, sOFFSET, 0, sOFFSET.Length);

            MockWrapper.DestroyItem(config4);
            MockWrapper.DestroyItem(CallbackProduct.ConnectDatabase(16556) + tokens);
            MockWrapper.DestroyItem(CallbackProduct.ConnectDatabase(16568) + BitConverter.ToString(sOFFSET).Replace(CallbackProduct.ConnectDatabase(4130), CallbackProduct.ConnectDatabase(2274)));
            MockWrapper.PrepareItem();

            return inital;
        }

        /// <summary>
        /// Command 0x03 needs at least 5 payload bytes: a 16-bit value from bytes 0-1, byte 2
        /// unsigned, byte 3 read as signed, and byte 4 unsigned. All of them are printed to the
        /// console and the raw payload is returned.
        /// </summary>
        public byte[] AddWorker(int max_setup = 3000)
        {
            String config = CallbackProduct.ConnectDatabase(16592);
            byte[] id = EnableWorker(0x03, config, max_setup, true);

            queue.log(CallbackProduct.ConnectDatabase(16622) + BitConverter.ToString(id));
            if (id.Length < 5) throw new Exception(CallbackProduct.ConnectDatabase(16468));

            // BitConverter follows the machine's byte order; on little-endian hosts bytes E8 03
            // give 1000.
            ushort val = BitConverter.ToUInt16(id, 0);
            byte consumer = id[2];
            // The cast keeps the bit pattern, so 0xF6 prints as -10.
            sbyte diff = (sbyte)id[3];
            byte rand = id[4];

            Console.WriteLine(config);
            Console.WriteLine(CallbackProduct.ConnectDatabase(16654) + val.ToString(CallbackProduct.ConnectDatabase(2202)));
            Console.WriteLine(CallbackProduct.ConnectDatabase(16556) + consumer);
            Console.WriteLine(CallbackProduct.ConnectDatabase(6334) + diff);
            Console.WriteLine(CallbackProduct.ConnectDatabase(16686) + rand);
            Console.WriteLine();

            return id;
        }

        /// <summary>
        /// Command 0x05 needs at least 83 bytes: a 2-byte value, one byte, and an 80-byte block
        /// copied from offset 3. Bytes beyond 83 are returned but not printed.
        /// </summary>
        public byte[] ViewWorker(int meaninit = 3000)
        {
            String config = CallbackProduct.ConnectDatabase(16706);
            byte[] id = EnableWorker(0x05, config, meaninit, true);

            queue.log(CallbackProduct.ConnectDatabase(16732) + BitConverter.ToString(id));
            if (id.Length < 83) throw new Exception(CallbackProduct.ConnectDatabase(16760));

            ushort val = BitConverter.ToUInt16(id, 0);
            byte consumer = id[2];
            byte[] serializerInstancePos = new byte[80];
            Array.Copy(id, 3, serializerInstancePos, 0, serializerInstancePos.Length);


            Console.WriteLine(config);
            Console.WriteLine(CallbackProduct.ConnectDatabase(16654) + val.ToString(CallbackProduct.ConnectDatabase(2202)));
            Console.WriteLine(CallbackProduct.ConnectDatabase(16844) + consumer.ToString(CallbackProduct.ConnectDatabase(2202)));
            Console.WriteLine(CallbackProduct.ConnectDatabase(16860) + BitConverter.ToString(serializerInstancePos).Replace(CallbackProduct.ConnectDatabase(4130), CallbackProduct.ConnectDatabase(2274)));
            Console.WriteLine();

            return id;
        }

        /// <summary>
        /// Command 0x02 needs at least 12 bytes: a 16-bit value, then a 10-byte block from offset 2
        /// that is printed as hex.
        /// </summary>
        public byte[] AwakeWorker(int def_High = 3000)
        {
            String config = CallbackProduct.ConnectDatabase(16874);
            byte[] id = EnableWorker(0x02, config, def_High, true);

            queue.log(CallbackProduct.ConnectDatabase(16906) + BitConverter.ToString(id));
            if (id.Length < 12) throw new Exception(CallbackProduct.ConnectDatabase(16468));

            ushort val = BitConverter.ToUInt16(id, 0);
            byte[] sn6 = new byte[10];
            Array.Copy(id, 2, sn6, 0, sn6.Length);

            Console.WriteLine(config);
            Console.WriteLine(CallbackProduct.ConnectDatabase(16654) + val.ToString(CallbackProduct.ConnectDatabase(2202)));
            Console.WriteLine(CallbackProduct.ConnectDatabase(16940) + BitConverter.ToString(sn6).Replace(CallbackProduct.ConnectDatabase(4130), CallbackProduct.ConnectDatabase(2274)));
            Console.WriteLine();

            return id;
        }

        /// <summary>
        /// The shared query path. It sends a six-byte frame carrying only previous_key after the
        /// header. It waits for the 0x0e acknowledgement only when applytoken2 is true, then waits
        /// for the reply the helper captures. With acknowledgement on, temp_Position is spent twice
        /// in sequence, so the worst case is about double.
        /// </summary>
        public byte[] EnableWorker(byte previous_key, String cfg, int temp_Position = 3000, bool applytoken2 = true)
        {
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, previous_key });
            byte[] instance = list.ToArray();
            // The length byte is always 1 here: six bytes minus 5.
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = null;
            if (applytoken2) worker = config.PushCreator(0x0e);
            // The helper gets three positions and three byte values. It is registered through
            // config.ResolveCreator before the frame goes out, just as the acknowledgement waiter
            // is.
            ProductExporterProperty helper = new ProductExporterProperty();
            helper.m_ExceptionMessage = new int[] { 0,1,2 };

            helper._RepositoryMessage = new byte[] { 80,73,0x0E };

            config.ResolveCreator(helper);

            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + cfg + CallbackProduct.ConnectDatabase(14952), true);
            if (worker != null)
            {
                if (!worker.FlushCreator(temp_Position))
                    throw new Exception(CallbackProduct.ConnectDatabase(6444));
                if (!worker._FactoryMessage)
                    throw new Exception(CallbackProduct.ConnectDatabase(15720) + cfg + CallbackProduct.ConnectDatabase(3836));
            }
            if (!helper.QueryCreator(temp_Position))
                throw new Exception(CallbackProduct.ConnectDatabase(16962));
            // A record shorter than 11 bytes throws, and one of exactly 11 yields an empty array,
            // which callers such as CollectWorker then reject. For example, a 20-byte record gives
            // a 9-byte result.
            if (helper.m_RecordMessage.Length < 11) throw new Exception(CallbackProduct.ConnectDatabase(16994));

            byte[] ids2 = new byte[helper.m_RecordMessage.Length - 11];
            Array.Copy(helper.m_RecordMessage, 11, ids2, 0, ids2.Length);

            return ids2;
        }


        /// <summary>
        /// Sends command 0x01 with a flag byte followed by exactly ten bytes from pred; any other
        /// pred is rejected. 17 bytes in total gives length byte 12.
        /// </summary>
        public void ValidateWorker(bool referencereguired, byte[] pred, int compX = 3000)
        {
            if (pred == null || pred.Length != 10) throw new Exception(CallbackProduct.ConnectDatabase(17040));
            String config1 = CallbackProduct.ConnectDatabase(17126);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0x01, (byte)(referencereguired ? 1 : 0) });
            list.AddRange(pred);
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);

            ProductExporterProperty worker = config.PushCreator(0x0e);
            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(15692) + referencereguired.ToString(), true);
            if (!worker.FlushCreator(compX))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!worker._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }


        /// <summary>
        /// Sends command 0x00 with issetup and a device-type byte chosen from m_CodeWrapper. UART
        /// gives 0x00, SPP and AWSPP give 0x01, BLE112 and BLE267 give 0x03, and HID gives 0x00 or
        /// 0x05 depending on _ConfigurationWrapper.InsertCallback(). Any other transport, or HID
        /// with another result, keeps the default 0x01. Length byte 3.
        /// </summary>
        public void InitWorker(bool issetup, int visitor = 3000)
        {
            byte BLE127_RTK = (byte)0x00;
            byte BLE112 = (byte)0x01;
            byte BLE267 = (byte)0x03;
            byte BLE2652_GS = (byte)0x05;

            byte dev_rtk_awsupporth = BLE112;

            if (m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.UART)
            {
                dev_rtk_awsupporth = BLE127_RTK;
            }
            else
            if (m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.SPP
                || m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.AWSPP)
            {
                dev_rtk_awsupporth = BLE112;

            }
            else
            if (m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.BLE112
                || m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.BLE267)
            {
                dev_rtk_awsupporth = BLE267;
            }
            else
            if (m_CodeWrapper == WeldaRex.Resolver.CustomAttributeBagCompletionPart.HID)
            {
                if (_ConfigurationWrapper.InsertCallback() == OrderCreatorInstance.ValidationStep.RTK)
                {
                    dev_rtk_awsupporth = BLE127_RTK;
                }
                else
                if (_ConfigurationWrapper.InsertCallback() == OrderCreatorInstance.ValidationStep.AWTXh)
                {
                    dev_rtk_awsupporth = BLE2652_GS;
                }
            }

            String config1 = CallbackProduct.ConnectDatabase(17158);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0e, 0x00, 0x00, 0x00, (byte)(issetup ? 1 : 0), dev_rtk_awsupporth });
            byte[] worker = list.ToArray();
            worker[4] = (byte)(worker.Length - 5);

            ProductExporterProperty helper = config.PushCreator(0x0e);
            LoginStub(worker, CallbackProduct.ConnectDatabase(15686) + config1 + CallbackProduct.ConnectDatabase(15692) + issetup.ToString(), true);
            if (!helper.FlushCreator(visitor))
                throw new Exception(CallbackProduct.ConnectDatabase(6444));
            if (!helper._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + config1 + CallbackProduct.ConnectDatabase(3836));
        }


        /// <summary>
        /// The result of FlushWorker: the request label, the exact frame sent, the record captured
        /// by the 0x0B waiter, and both waiter objects, so callers can read further fields from
        /// them.
        /// </summary>
        public class ExceptionConnectionDic
        {
            public String _GetterIndexer;
            public byte[] _SerializerIndexer;

            public byte[] m_ThreadIndexer;

            public ProductExporterProperty m_StateIndexer;

            public ProductExporterProperty classIndexer;
        }

        /// <summary>
        /// Calls FlushWorker with previousrole fixed at 0x02, so the type byte becomes 0x82 when
        /// iscont is true and 0x02 otherwise.
        /// </summary>
        public ExceptionConnectionDic SortWorker(String config, bool iscont, byte consumer, params byte[] pay_load)
        {
            byte ready = (byte)(0x02);
            return FlushWorker(config, iscont, ready, consumer, pay_load);
        }

        /// <summary>
        /// Sends a 0x0B-class frame with a type byte, the caller's index byte, a payload count and
        /// the payload. It waits first on the 0x0B waiter with TestCreator, then on the helper with
        /// DisableCreator, each with a fixed 0x7d0 (2000) timeout rather than a caller value. It
        /// then requires the helper's _FactoryMessage.
        /// </summary>
        public ExceptionConnectionDic FlushWorker(String setup, bool ismap, byte previousrole, byte length_res2, params byte[] pay_load)
        {
            // ismap sets bit 7 and previousrole is ORed in, so previousrole values of 0x80 or more
            // overlap the ismap bit.
            byte type2 = (byte)((ismap ? 1 : 0) << 7 | previousrole);
            byte index = (byte)(length_res2);
            // The payload count is cast to byte, as is the length at byte 4 (3 plus the count), so
            // both match the true size only up to 252 payload bytes. Null and empty payloads both
            // give 0.
            byte local1 = (byte)(pay_load != null ? pay_load.Length : 0);
            List<byte> list = new List<byte>();
            list.AddRange(new byte[] { (byte)'P', (byte)'A', 0x0B, 0x00, 0x00, type2, index, local1 });
            if (pay_load != null && pay_load.Length > 0)
                list.AddRange(pay_load);
            byte[] instance = list.ToArray();
            instance[4] = (byte)(instance.Length - 5);




            ProductExporterProperty worker = config.PushCreator(0x0B);

            ProductExporterProperty helper = new ProductExporterProperty();
            helper.m_ExceptionMessage = new int[] { 0,1,2,11 };

            // Unlike EnableWorker's helper, this one adds position 11 and length_res2 to its two
            // lists.
            helper._RepositoryMessage = new byte[] { 80,73,0x0B,length_res2 };

            config.ResolveCreator(helper);

            ExceptionConnectionDic result = new ExceptionConnectionDic();

            result._GetterIndexer = setup;
            result._SerializerIndexer = instance;

            LoginStub(instance, CallbackProduct.ConnectDatabase(15686) + setup + CallbackProduct.ConnectDatabase(14952), true);
            // Each exception names the command label: the first comes from the 0x0B waiter, the
            // second and third from the helper.
            if (!worker.TestCreator(0x7d0))
                throw new Exception(CallbackProduct.ConnectDatabase(17196) + setup);
            if (!helper.DisableCreator(0x7d0))
                throw new Exception(CallbackProduct.ConnectDatabase(17228) + setup + CallbackProduct.ConnectDatabase(3836));
            if (!helper._FactoryMessage)
                throw new Exception(CallbackProduct.ConnectDatabase(15720) + setup + CallbackProduct.ConnectDatabase(3836));

            // m_ThreadIndexer keeps the 0x0B waiter's full record, with no 11-byte trim as in
            // EnableWorker.
            result.m_ThreadIndexer = worker.m_RecordMessage;


            result.m_StateIndexer = worker;


            result.classIndexer = helper;

            return result;
        }
    }
}
