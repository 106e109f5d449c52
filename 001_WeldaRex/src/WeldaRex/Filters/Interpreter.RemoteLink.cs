/*
 * Drives a device over a serial link from the Interpreter class, in two layers. The first layer
 * opens and closes a virtual port: it writes a port name to proccesor, waits for DsrHolding to
 * drop, and later pulses DTR and notifies _Code. The second layer builds framed commands, sends
 * them through AssetAdvisor and blocks on reply waiters. Those waiters come from _Order, either
 * through ComputeError for an acknowledgement or through FindError for a byte-pattern match. Every
 * waiter is created before the frame is sent, and each command throws when a wait times out or the
 * reply reports failure. The fields m_Proxy, template and exporter carry state between the
 * port-open and port-close calls.
 */
using System;
using System.Windows.Forms;
using ZENLEVIO.AW_HID_OTA;
using System.Threading;
using LantaDex.Definitions;

namespace WeldaRex.Filters
{
    public partial class Interpreter : LantaDex.Models.ReaderSerializer
    {
        /// <summary>
        /// Returns the argument's wrapperAdvisor at once when it is non-empty, so repeat calls skip
        /// the connect sequence. Otherwise it sends a connect command, asks the argument to connect
        /// using the port name from m_Merchant, and returns whatever wrapperAdvisor holds after
        /// that.
        /// </summary>
        public string LoginVisitor(WeldaRex.Services.WriterObserverService v)
        {
            //Connect Virtual COM port
            if (v.wrapperAdvisor.Length > 0)
                return v.wrapperAdvisor;

            // The bool result of CustomizeVisitor is ignored here, so a missing reply within 3000
            // ms does not stop the connect attempt.
            CustomizeVisitor(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15824) +
                WeldaRex.Services.WriterObserverService.PrintThread(v._IdentifierAdvisor) , 3000,
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15848));

            // Runs after the command above, so the argument's wrapperAdvisor is read only once
            // ConnectThread has finished.
            v.ConnectThread(m_Merchant.connectionAdvisor.ToString()); //check virtual port name

            list.PublishError(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15864) + v.wrapperAdvisor +
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762));
            return v.wrapperAdvisor;
        }

        /// <summary>
        /// Blocks until the device lowers DSR or 10 seconds pass. On success it sets template to
        /// false and returns; on timeout it calls _Code.InitThread with the same name and throws.
        /// m_Proxy keeps the name for ForgotVisitor, which later clears it.
        /// </summary>
        public void ManageVisitor(string task) //Open and Close port again
        {
            m_Proxy = task;

            // The port name is built by putting a fixed prefix in front of PrintThread's result.
            // The same string is stored in m_Merchant and also written to the device.
            string address = WeldaRex.Services.WriterObserverService.PrintThread(task);
            string portvirtual = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15906) + address;
            this.m_Merchant.serviceAdvisor = portvirtual ;
            // reset runs after serviceAdvisor is set, so it works with the new port name.
            this.m_Merchant.reset();

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15926) + (!proccesor.DsrHolding).ToString());
            // ASCII encoding means any character outside 0–127 in the name is sent as a
            // replacement byte.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(portvirtual + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15610));
            proccesor.Write(data, 0, data.Length);
            list.PublishError(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15618) + portvirtual);
            DateTime time = DateTime.Now;
            // The DSR state is checked before each 50 ms sleep, so a line that is already low
            // returns without waiting. The elapsed time is measured against the wall clock with
            // DateTime.Now.
            while (true)
            {
                if (!proccesor.DsrHolding)
                {
                    template = false;
                    list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16000) + (!proccesor.DsrHolding).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16072) + this.m_Proxy);
                    return;
                }
                Thread.Sleep(50);
                if (DateTime.Now.Subtract(time).TotalMilliseconds > 10000.0)
                {
                    // _Code gets the port name before the exception is thrown, so its notification
                    // happens even when the caller catches the timeout.
                    _Code.InitThread(this.m_Proxy);
                    throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16096) + this.m_Proxy);
                }
            }
        }

        /// <summary>
        /// Drives DTR false, then true, then false, with 1 ms between steps. The line ends in the
        /// false state. Each step goes through DisableVisitor, so a null proccesor throws on the
        /// first step and leaves DTR untouched.
        /// </summary>
        private void MapVisitor()
        {//Reset DTR Signal (DTR/Pin4 : Device Terminal Ready,Active Low)
            DisableVisitor(false);
            Thread.Sleep(1);
            DisableVisitor(true);
            Thread.Sleep(1);
            DisableVisitor(false);
        }
        /// <summary>
        /// Undoes ManageVisitor. It pulses DTR, waits one second, passes the stored port name to
        /// _Code.NewThread, clears m_Proxy and sets template back to true. The passthrough and
        /// disconnect commands run only when exporter is set or infoinstall is true.
        /// </summary>
        public void ForgotVisitor(bool infoinstall = false) //Close port with DTR
        {
            MapVisitor();
            // The full second elapses after the pulse and before _Code is told, whatever the
            // device does.
            Thread.Sleep(1000);
            // m_Proxy is read here before it is cleared on the next line. An empty name is passed
            // if ManageVisitor never ran.
            _Code.NewThread(this.m_Proxy);
            this.m_Proxy = "";
            template = true;
            // exporter is cleared before the commands are sent. If the passthrough command throws,
            // a later call therefore skips this block unless infoinstall is true.
            if (this.exporter || infoinstall)
            {
                this.exporter = false;
                try
                {
                    // Only this command is checked. A false result throws, and the disconnect
                    // command below is then never sent.
                    if (!CustomizeVisitor(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15556), 3000, "")) //Enable Passthrough
                    {
                        throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16130));
                    }
                }
                finally
                {
                }
                // The result of the disconnect command is ignored.
                CustomizeVisitor(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16164), 3000, "");//Disconnect Virtual COM port
            }
        }

        /// <summary>
        /// Sets the DTR line to stripspec and logs the value read back. A null proccesor throws
        /// before anything changes.
        /// </summary>
        public void DisableVisitor(bool stripspec) //DTR and reset. High mode: Normal operation. Low mode: Reset operation.(COM port reset)
        {
            if (proccesor == null)
            {
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16184));
            }
            proccesor.DtrEnable = stripspec;
            log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(14758) + proccesor.DtrEnable.ToString());
        }

        /// <summary>
        /// Queries info index 230 without waiting for a code-14 acknowledgement; only the
        /// reply-pattern wait in InstantiateVisitor applies. Returns the reply bytes after offset
        /// 11, and throws when none remain.
        /// </summary>
        public byte[] GetVisitor(int task_min = 3000) //Get Information from Device. (PI 230)
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16214);

            byte[] info = InstantiateVisitor(230, writermetadata, task_min, false);
            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16272) + System.BitConverter.ToString(info));

            // A reply of exactly 11 bytes passes InstantiateVisitor's check but leaves zero data
            // bytes, so that case fails here.
            if (info.Length < 1)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16332));
            return info;
        }

        /// <summary>
        /// Sends command ID 240 with one flag byte. Before sending, it first calls
        /// _FieldResolver.ResolveDecorator(false) and then ResolveDecorator(removeitem). It then
        /// waits up to flagsconnection ms for the code-14 acknowledgement and throws if the
        /// acknowledgement is missing or reports failure.
        /// </summary>
        public void IncludeVisitor(bool removeitem, int flagsconnection = 3000) //Reconfigures an existing BLE device.This function disconnects any open connections.
        {
            // When _FieldResolver is null, both ResolveDecorator calls are skipped and only the
            // command is sent.
            if (_FieldResolver != null)
                _FieldResolver.ResolveDecorator(false);
            //----------------------------------------------
            // TX_CMD_RECONFIGURE_DEVICE command (PI 240)
            //----------------------------------------------
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16448);

            // Frame layout shared by the code-14 commands: bytes 80 and 65, the command code, two
            // length bytes, the command ID, then the parameters.
            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] { 80, 65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(240);  // CMD ID
            proxy.Add(removeitem ? ((byte)1) : ((byte)0));  // CMD param : 1 or 0
            byte[] payload = proxy.ToArray();

            // Only byte 4 of the length pair is written, and it holds the count of bytes after the
            // first five. Here there are 7 bytes, so it is 2; byte 3 stays 0.
            payload[4] = (byte)(payload.Length - 5);

            // The acknowledgement waiter is taken before AssetAdvisor sends, so a reply that
            // arrives at once can still be matched to it.
            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            // This runs after the frame is built and before it is sent, so _FieldResolver sees the
            // requested flag first.
            if (this._FieldResolver != null)
                this._FieldResolver.ResolveDecorator(removeitem);
            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + writermetadata +
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16502) + removeitem.ToString(), true);
            // ForgotSerializer returns false when no acknowledgement arrives within the timeout.
            // That case and a failure status raise different exceptions.
            if (!profile.ForgotSerializer(flagsconnection))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            // m_PrototypeField is read only after the wait succeeds, and its value decides whether
            // the device accepted the command.
            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Uses a 1200 ms timeout instead of the 3000 ms default. Any exception thrown by
        /// ResolveVisitor passes through to the caller rather than producing false.
        /// </summary>
        public bool CloneVisitor() //Check Device connection status
        {
            return (this.ResolveVisitor(1200) == HID_Connection_Status.Connected);
        }

        /// <summary>
        /// Reads info index 227 through InstantiateVisitor without an acknowledgement wait, then
        /// maps the first reply byte to a connection status.
        /// </summary>
        public HID_Connection_Status ResolveVisitor(int i = 3000)
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16564);
            // The final false makes InstantiateVisitor skip the code-14 acknowledgement, so only
            // the reply-pattern wait bounds the call.
            byte[] info = InstantiateVisitor(227, writermetadata, i, false);

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16618) + System.BitConverter.ToString(info));

            if (info.Length < 1)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16674));

            if (info != null && info.Length != 0)
            {
                // A first byte of 1 maps to enum value 0, and any other first byte maps to enum
                // value 1. For example, a reply of 01-00 gives 0 and 00 gives 1. The bytes after
                // the first are ignored.
                return (HID_Connection_Status)((info[0] == 1) ? 0 : 1);
            }
            else
                return ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Disconnect;
        }

        /// <summary>
        /// Sends command ID 229 with the two given bytes. When insert_VALUEAt is 0 it also sends
        /// the 6 bytes of helper, and it then waits for the code-14 acknowledgement.
        /// </summary>
        public void CollectVisitor(byte insert_VALUEAt, byte IDresult, byte[] helper, int visitor2 = 3000)
        //Manage a connection to a Bluetooth device
        {
            // helper is required to be exactly 6 bytes only when insert_VALUEAt is 0. For any
            // other value, helper is neither checked nor sent.
            if (insert_VALUEAt == 0 && (helper == null || helper.Length != 6))
            {
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16786));
            }

            //----------------------------------------------
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16836);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(
                new byte[] { 80, 65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(229);  // CMD ID

            proxy.Add(insert_VALUEAt);
            proxy.Add(IDresult);
            // With helper appended the frame is 14 bytes, so the length byte is 9. Without it the
            // frame is 8 bytes and the length byte is 3.
            if (insert_VALUEAt == 0)
            {
                proxy.AddRange(helper);
            }
            byte[] payload = proxy.ToArray();

            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            // helper is added to the log text whenever it is non-null, even when insert_VALUEAt is
            // non-zero and it was not sent.
            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + writermetadata 
                + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16886)
                + insert_VALUEAt.ToString() + 
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16904) 
                + IDresult.ToString() + (helper != null ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16938) + System.BitConverter.ToString(helper) : ""), true);
            if (!profile.ForgotSerializer(visitor2))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + 
                    writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Sends command ID 226 with mean_res, appending the 6 bytes of reg only when mean_res is
        /// 0. It then waits up to previous_rule ms for the acknowledgement.
        /// </summary>
        public void RateVisitor(byte mean_res, byte[] reg, int previous_rule = 3000) //Delete an existing BLE connection by specifying an ID
        {
            // The 6-byte check mirrors CollectVisitor: it applies only to mode 0, so other modes
            // accept a null or odd-length reg.
            if (mean_res == 0 && (reg == null || reg.Length != 6))
            {
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16786));
            }
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16946);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] { 80, 
                65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(226);  // CMD ID

            proxy.Add(mean_res);
            if (mean_res == 0)
            {
                proxy.AddRange(reg);
            }
            byte[] payload = proxy.ToArray();
            // With reg sent the frame is 13 bytes and the length byte is 8. Without reg it is 7
            // bytes and the length byte is 2.
            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + writermetadata 
                + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16886) +
                mean_res.ToString() + (reg != null ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + System.BitConverter.ToString(reg) : ""), true);
            if (!profile.ForgotSerializer(previous_rule))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + 
                    writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Sends command ID 228 with no parameters and waits for the acknowledgement. The frame is
        /// 6 bytes, so the length byte is 1.
        /// </summary>
        public void ResetVisitor(int length_i = 3000) //Deletes any existing BLE connections
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16990);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(228);  // CMD ID
            byte[] payload = proxy.ToArray();

            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + writermetadata + 
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
            if (!profile.ForgotSerializer(length_i))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) +
                    writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Sends command ID 231 with the single profile_status byte and waits up to timeout ms for
        /// the acknowledgement.
        /// </summary>
        public void send_TX_DG_DISCONNECT_EX(byte profile_status, int timeout = 3000) // Disconnect all.(special)
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17042);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(231);  // CMD ID  
            proxy.Add(profile_status);
            byte[] payload = proxy.ToArray();

            // 7 bytes in total gives a length byte of 2.
            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) 
                + writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
            if (!profile.ForgotSerializer(timeout))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Sends command ID 225 with calctask as a 1 or 0 byte and waits up to ord_offset ms for
        /// the acknowledgement. RemoveVisitor reads the setting back.
        /// </summary>
        public void MoveVisitor(bool calctask, int ord_offset = 3000) //Set latency mode
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17094);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(225);  // CMD ID
            proxy.Add(calctask ? ((byte)1) : ((byte)0));  // CMD param : 1 or 0
            byte[] payload = proxy.ToArray();

            // The 7-byte frame gives a length byte of 2.
            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) +
                writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17128) +
                calctask.ToString(), true);
            if (!profile.ForgotSerializer(ord_offset))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) +
                    writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Reads info index 224 and maps the first reply byte to HID_Mode in the same way
        /// ResolveVisitor does: 1 becomes enum value 0, and anything else becomes enum value 1.
        /// </summary>
        public HID_Mode RemoveVisitor(int no__reference = 3000) //Check latency mode
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17156);

            byte[] info = InstantiateVisitor(224, writermetadata, no__reference, false);
            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17190) + System.BitConverter.ToString(info));

            if (info.Length < 1)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17226));

            if (info != null && info.Length != 0)
            {
                // Only the first reply byte is used. The bytes after it are logged above but
                // otherwise ignored.
                return (HID_Mode)((info[0] == 1) ? 0 : 1);
            }
            else
                return ZENLEVIO.AW_HID_OTA.HID_Mode.Local;
        }

        /// <summary>
        /// Reads info index 224's neighbour, index 4, with the acknowledgement wait enabled. It
        /// needs at least 9 reply bytes, sends a decoded summary to CustomerPublisherDef, and
        /// returns the full reply.
        /// </summary>
        public byte[] QueryVisitor(int indexOf_task = 3000) //Read power Management . Information from Device. (PI 4) for RTK
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17318);

            byte[] info = InstantiateVisitor(4, writermetadata, indexOf_task, true);

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17342) + System.BitConverter.ToString(info));

            // 9 bytes is the minimum: 1 byte copied into version plus the 8 bytes copied below.
            // Bytes after those are returned but not decoded.
            if (info.Length < 9)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17368));

            byte version = info[0];
            byte[] edition = new byte[8];
            // The bytes at offsets 1 to 8 are copied into their own array, so the Replace below
            // formats them without touching info.
            Array.Copy(info, 1, edition, 0, edition.Length);

            // Three lines are queued through OrderListener and then finished by CountListener, so
            // CountListener must come last.
            CustomerPublisherDef.OrderListener(writermetadata);
            CustomerPublisherDef.OrderListener(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17456) + version.ToString());
            CustomerPublisherDef.OrderListener(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17468) +
                System.BitConverter.ToString(edition).Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3580), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094)));

            // The returned array is the same untrimmed reply, including any bytes past offset 8.
            CustomerPublisherDef.CountListener();
            return info;
        }

        /// <summary>
        /// Reads info index 3 with the acknowledgement wait enabled. It decodes the first 5 reply
        /// bytes, prints them to the console and returns the whole reply.
        /// </summary>
        public byte[] ExcludeVisitor(int i_Ptr = 3000) //Read timeout Management . Information from Device. (PI 3) for RTK
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17492);

            byte[] info = InstantiateVisitor(3, writermetadata, i_Ptr, true);

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17522) + System.BitConverter.ToString(info));

            // 5 bytes covers the 2-byte value, two single bytes and one signed byte read below.
            if (info.Length < 5)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17368));

            // BitConverter uses the machine's byte order. On a little-endian host, bytes 10-27
            // give 0x2710, which is 10000.
            ushort version = BitConverter.ToUInt16(info, 0);
            byte edition = info[2];
            // The cast reinterprets the byte as signed, so 0xFE prints as -2 and 0x7F prints as
            // 127.
            sbyte profileSensitive = (sbyte)info[3];
            byte ruleIterator = info[4];

            // These values go to Console rather than to list or CustomerPublisherDef, so they are
            // not seen where no console is attached.
            Console.WriteLine(writermetadata);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17554) + version.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17456) + edition.ToString());
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5354) + profileSensitive.ToString());
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17586) + ruleIterator.ToString());

            Console.WriteLine();
            return info;
        }

        /// <summary>
        /// Reads info index 5 with the acknowledgement wait enabled. It needs at least 83 bytes,
        /// prints the header fields and an 80-byte block to the console, and returns the reply.
        /// </summary>
        public byte[] ListVisitor(int def_size = 3000) //Read configuration Management . Information from Device. (PI 5) for RTK
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17606);

            byte[] info = InstantiateVisitor(5, writermetadata, def_size, true);

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17632) + System.BitConverter.ToString(info));

            // 83 is 2 bytes for the value at offset 0, plus 1 byte at offset 2, plus the 80 bytes
            // starting at offset 3.
            if (info.Length < 83)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17660));

            ushort version = BitConverter.ToUInt16(info, 0);
            byte edition = info[2];
            byte[] profileSensitive = new byte[80];
            // The 80-byte block is copied out so it can be formatted on its own; info itself is
            // returned unchanged.
            Array.Copy(info, 3, profileSensitive, 0, profileSensitive.Length);

            Console.WriteLine(writermetadata);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17554) + version.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17744) + edition.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17760) +
                System.BitConverter.ToString(profileSensitive).Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3580), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094)));

            Console.WriteLine();
            return info;
        }

        /// <summary>
        /// Reads info index 2 with the acknowledgement wait enabled. It needs at least 12 bytes: a
        /// 2-byte value followed by 10 bytes that are printed as a hex string.
        /// </summary>
        public byte[] PushVisitor(int config_ID = 3000) //Read TX power Management . Information from Device. (PI 2) for RTK
        {
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17774);

            byte[] info = InstantiateVisitor(2, writermetadata, config_ID, true);

            list.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17806) + System.BitConverter.ToString(info));

            // 12 bytes is the 2-byte value plus the 10 bytes copied from offset 2. Shorter replies
            // throw before anything is printed.
            if (info.Length < 12)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17368));

            ushort version = BitConverter.ToUInt16(info, 0);
            byte[] edition = new byte[10];
            Array.Copy(info, 2, edition, 0, edition.Length);

            Console.WriteLine(writermetadata);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17554) + version.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17840) +
                System.BitConverter.ToString(edition).Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3580), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2094)));

            Console.WriteLine();
            return info;
        }

        /// <summary>
        /// Shared query helper. It sends a six-byte code-14 frame whose last byte is the info index
        /// last_length. It waits for the acknowledgement only when outputconfig2 is true, and it
        /// always waits for a reply that starts with 80, 73 and 14. It returns that reply with its
        /// first 11 bytes removed.
        /// </summary>
        public byte[] InstantiateVisitor(byte last_length, string token,
            int res_max = 3000, bool outputconfig2 = true) //Get Information from Device. (PI)
        {

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(last_length);

            byte[] payload = proxy.ToArray();

            // The frame is 6 bytes, so the value written to byte 4 is 1.
            payload[4] = (byte)(payload.Length - 5);//Sent 0 length for get info PI

            WeldaRex.Mappers.TemplateField profile = null;
            // When outputconfig2 is false no acknowledgement waiter exists, and the later profile
            // checks are skipped.
            if (outputconfig2)
                profile =
                    this._Order.ComputeError(14);

            // _WriterField holds byte offsets and _RecordField holds the values expected at them.
            // Here the reply must have 80, 73 and 14 at offsets 0, 1 and 2.
            WeldaRex.Mappers.TemplateField state2 = new WeldaRex.Mappers.TemplateField();
            state2._WriterField = new int[] {
                0,
                1,
                2
            };
            state2._RecordField = new byte[] {
                80,
                73,
                14
            };

            // The pattern waiter is registered before the send, like the acknowledgement waiter.
            // Any reply matching the pattern can satisfy it, whichever info index was asked for.
            this._Order.FindError(state2);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) +
                token + 
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
            // The acknowledgement and the reply are waited for one after the other, each with up
            // to res_max ms. The worst case is therefore about twice res_max.
            if (profile != null)
            {
                if (!profile.ForgotSerializer(res_max))// Must be response in 3 second 
                    throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

                if (!profile.m_PrototypeField)
                    throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + token + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
            }
            // The reply wait runs even when the acknowledgement was skipped, so every query needs
            // a matching reply to return.
            if (!state2.QuerySerializer(res_max)) //must response in 3 second
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17862));
            // Replies shorter than 11 bytes throw here. An 11-byte reply passes and yields an
            // empty array, which the callers reject on their own.
            if (state2.codeField.Length < 11)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17894));

            // Offset 11 is where the returned data begins. For example, a 20-byte codeField gives
            // a 9-byte result made of bytes 11 to 19.
            byte[] info = new byte[state2.codeField.Length - 11];//port para response
            Array.Copy(state2.codeField, 11, info, 0, info.Length);

            return info;
        }

        /// <summary>
        /// Sends command ID 1 with isitem as a 1 or 0 byte followed by exactly 10 token bytes, then
        /// waits up to filtersize ms for the acknowledgement.
        /// </summary>
        public void TestVisitor(bool isitem, byte[] token, int filtersize = 3000)// Set communication key
        {
            //----------------------------------------------
            if (token == null || token.Length != 10)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(17940));

            //----------------------------------------------
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18026);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(1);  // CMD ID
            proxy.Add(isitem ? ((byte)1) : ((byte)0));  // CMD param:
            proxy.AddRange(token);//Only 10 length
            byte[] payload = proxy.ToArray();
            // 17 bytes in total: five header bytes, the ID, the flag and the ten token bytes. The
            // length byte is therefore 12.
            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) + writermetadata +
                WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16502) +
                isitem.ToString(), true);
            if (!profile.ForgotSerializer(filtersize))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Sends command ID 0 with isident as a 1 or 0 byte followed by a type byte. The type byte
        /// is chosen from m_StateResolver and, for HID, from _FieldResolver. It then waits up to
        /// row_ord ms for the acknowledgement.
        /// </summary>
        public void FlushVisitor(bool isident, int row_ord = 3000) // Restore default parameter for each product
        {
            byte profileiterator = 0;
            byte mapoffset = 1;
            byte plugresolver = 3;
            byte serializer = 5;//05

            // The default of 1 is kept for any m_StateResolver value not listed below, and for an
            // HID device that is neither RTK nor AWTXh.
            byte filterlength = mapoffset;
            if (this.m_StateResolver == LantaDex.Composer.ValidationResult.UART)
            {
                filterlength = profileiterator;//0X00
            }
            else if (this.m_StateResolver == LantaDex.Composer.ValidationResult.SPP||
                this.m_StateResolver == LantaDex.Composer.ValidationResult.AWSPP)
            {
                filterlength = mapoffset;//0X01
            }
            else if (this.m_StateResolver == LantaDex.Composer.ValidationResult.BLE112||
                this.m_StateResolver == LantaDex.Composer.ValidationResult.BLE267)
            {
                filterlength = plugresolver;//0X03
            }
            else if (this.m_StateResolver == LantaDex.Composer.ValidationResult.HID)
            {
                // In the HID case _FieldResolver must be non-null. QueryParams is called once for
                // the RTK test and again for the AWTXh test.
                if (this._FieldResolver.QueryParams() == LantaDex.Composer.ListDatabaseComp.JobPriorityClass.RTK)
                {
                    filterlength = profileiterator;
                }
                else if (this._FieldResolver.QueryParams() == LantaDex.Composer.ListDatabaseComp.JobPriorityClass.AWTXh)
                {
                    filterlength = serializer;
                }
            }
            //----------------------------------------------
            string writermetadata = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18058);

            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] {
                80,     65 });// P, A First 2 bytes
            proxy.Add(14);  // 14(dec) Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(0);  // CMD ID
            proxy.Add(isident ? ((byte)1) : ((byte)0));  // CMD param :
            // The frame is 8 bytes, so the length byte written below is 3.
            proxy.Add(filterlength);
            byte[] payload = proxy.ToArray();

            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(14);

            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) +
                writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16502) +
                isident.ToString(), true);
            if (!profile.ForgotSerializer(row_ord))// Must be response in 3 second 
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(7740));

            if (!profile.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) +
                    writermetadata + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

        }

        /// <summary>
        /// Calls StartVisitor with size_role fixed at 2. The index byte is therefore 0x82 (130)
        /// when istoken is true and 0x02 when it is false.
        /// </summary>
        public TokenDatabaseComp ReadVisitor(string config, bool istoken, byte comp_counter, params byte[] pay_load) //Set Configuration (PI 11)
        {
            // Passed to StartVisitor as size_role, where bit 7 is OR-ed in from istoken.
            byte filterindex = 2; //Default 2
            return StartVisitor(config, istoken, filterindex, comp_counter, pay_load);

        }

        /// <summary>
        /// Sends a code-11 frame with the index byte, the removeKEY2At byte, a payload count and
        /// the payload. It waits 2000 ms for the code-11 acknowledgement, then 2000 ms for a reply
        /// carrying removeKEY2At at offset 11. The result bundles the name, the sent frame and both
        /// waiters.
        /// </summary>
        public TokenDatabaseComp StartVisitor(string task, bool createcol,
            byte size_role, byte removeKEY2At, params byte[] pay_load) //Set Configuration (PI 11)
        {
            // createcol sets bit 7 and size_role fills the rest. For example, true with 2 gives
            // 0x82. A size_role that already has bit 7 set cannot be told apart from a createcol
            // of true.
            byte filterindex = (byte)(((createcol ? 1 : 0) << 7) | size_role); //Default 2
            byte filterlength = removeKEY2At;
            // The count is stored in a single byte, so a 300-byte payload would be announced as
            // 44. A null payload counts as 0 and adds no bytes.
            byte filterconfig2 = (byte)(pay_load != null ? pay_load.Length : 0);
            //---------------------------------------
            // Parameter Index: 11
            //---------------------------------------
            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] { 
                80,
                65 });// P, A First 2 bytes
            proxy.Add(11);  // Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(filterindex);
            proxy.Add(filterlength);
            proxy.Add(filterconfig2);
            if (pay_load != null && pay_load.Length != 0)
                proxy.AddRange(pay_load);
            byte[] payload = proxy.ToArray();

            // With a 3-byte payload the frame is 11 bytes and the length byte is 6.
            payload[4] = (byte)(payload.Length - 5);

            // Code 11 here, unlike the code-14 commands above, so this waiter matches
            // configuration acknowledgements only.
            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(11);

            // The reply must have 80, 73, 11 at offsets 0 to 2 and removeKEY2At at offset 11,
            // which ties it to this request's item.
            WeldaRex.Mappers.TemplateField reg = new WeldaRex.Mappers.TemplateField();
            reg._WriterField = new int[] {
                0,
                1,
                2,
                11
            };
            reg._RecordField = new byte[] {
                80,
                73,
                11,
                removeKEY2At
            };
            // The reply waiter is registered before the send, as with the acknowledgement waiter.
            this._Order.FindError(reg);

            Interpreter.TokenDatabaseComp tokenHandler = new Interpreter.TokenDatabaseComp();

            // The name and the exact bytes sent are stored before sending, so the returned object
            // shows what went out even though its other fields are filled only on success.
            tokenHandler.m_InterceptorConsumer = task;
            tokenHandler.m_StubConsumer = payload;
            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) +
                task + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
            //---------------------------------------------
            // CB_CONFIGURATION command
            //---------------------------------------------
            if (!profile.GetSerializer(2000))
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18096) + task);

            // Both waits are fixed at 2000 ms; this method has no timeout parameter.
            if (!reg.DisableSerializer(2000))
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18128) + task + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

            // Success is judged by the reply waiter's m_PrototypeField, not by the
            // acknowledgement's.
            if (!reg.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + task + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

            // repositoryConsumer holds the acknowledgement's bytes. The matched reply stays
            // reachable through m_RegConsumer.
            tokenHandler.repositoryConsumer = profile.codeField;
            tokenHandler.expressionConsumer = profile;
            tokenHandler.m_RegConsumer = reg;
            return tokenHandler;

        }

        /// <summary>
        /// Builds the same code-11 frame as StartVisitor. The reply must also carry map3_counter at
        /// offset 12, and its wait uses t4 ms while the acknowledgement wait stays at 2000 ms.
        /// </summary>
        public TokenDatabaseComp EnableVisitor(string instance, bool countord, byte consumerX, byte indexOf_reference2,
            byte map3_counter, int t4, params byte[] pay_load)//Get Configuration (PI 12)
        {
            // The same bit-7 packing as StartVisitor: countord true with consumerX 2 gives 0x82.
            byte filterindex = (byte)((countord ? 1 : 0) << 7 | consumerX); //Default 2
            byte filterlength = indexOf_reference2;
            byte filterconfig2 = (byte)(pay_load != null ? pay_load.Length : 0);
            //---------------------------------------
            // Parameter Index: 12
            //---------------------------------------
            System.Collections.Generic.List<byte> proxy = new System.Collections.Generic.List<byte>();
            proxy.AddRange(new byte[] { 
                80,
                65 });// P, A First 2 bytes
            proxy.Add(11);  // Command Code
            proxy.Add(0);  // L (2 bytes)
            proxy.Add(0);
            proxy.Add(filterindex);
            proxy.Add(filterlength);
            proxy.Add(filterconfig2);
            if (pay_load != null && pay_load.Length != 0)
                proxy.AddRange(pay_load);
            byte[] payload = proxy.ToArray();

            payload[4] = (byte)(payload.Length - 5);

            WeldaRex.Mappers.TemplateField profile = this._Order.ComputeError(11);

            WeldaRex.Mappers.TemplateField reg = new WeldaRex.Mappers.TemplateField();
            // The match offsets extend StartVisitor's with offset 12. A reply shorter than 13
            // bytes therefore has nothing at that offset to compare.
            reg._WriterField = new int[] {
                0,
                1,
                2,
                11,
                12
            };
            // The values line up with the offsets above: indexOf_reference2 at offset 11 and
            // map3_counter at offset 12.
            reg._RecordField = new byte[] {
                80,
                73,
                11,
                indexOf_reference2,
                map3_counter,
            };
            this._Order.FindError(reg);

            Interpreter.TokenDatabaseComp tokenHandler = new Interpreter.TokenDatabaseComp();

            tokenHandler.m_InterceptorConsumer = instance;
            tokenHandler.m_StubConsumer = payload;
            AssetAdvisor(payload, WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16496) +
                instance + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(15762), true);
            //---------------------------------------------
            // CB_CONFIGURATION command
            //---------------------------------------------
            if (!profile.GetSerializer(2000))
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18096) + instance);

            // t4 applies only to this reply wait. The acknowledgement wait above is still fixed at
            // 2000 ms.
            if (!reg.DisableSerializer(t4))
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(18128) + instance + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

            if (!reg.m_PrototypeField)
                throw new System.Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(16530) + instance + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(3380));

            // Filled only after both waits succeed and the status check passes; any failure throws
            // before the object is returned.
            tokenHandler.repositoryConsumer = profile.codeField;
            tokenHandler.expressionConsumer = profile;
            tokenHandler.m_RegConsumer = reg;

            return tokenHandler;

        }
    }
}
