/*
 * Sends commands to a serial-attached device and waits for its replies. Each method builds a byte
 * frame whose fifth byte holds the count of bytes after the first five. Before writing, it
 * registers a ResReadInfo with rbParser that names byte positions and the values expected there,
 * so the reply (and, for record and register requests, a later event) can be matched. The caller's
 * thread then blocks on that object until the reply arrives or a timeout expires. isReady gates
 * most senders by checking the port and registering once through registerMMI. Failures show up as
 * exceptions or as fallback values, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO.Ports;
using System.Windows;
using System.Threading;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Web;
using ZENLEVIO;
using System.Windows.Forms;

using ExcelDataReader;



namespace WeldaRex
{
    public partial class DeviceObj:enum_struct.ICommonRW
    {
        /// <summary>
        /// Handler signatures for the events this class raises; in this file only AllDataEvent is
        /// raised, always with a one-element list.
        /// </summary>
        public delegate void DSPLogMessageHandler(object sender, string msg);
        public delegate void HAMessageHandler(object sender, ResMessage rm);
        public delegate void CF1MessageHandler(object sender, ResMessage rm);
        public delegate void HIDScanResultHandler(object sender, T_GAP_INQUIRY_RESULT_INFO rm);
        public delegate void MMIStateEventHandler(object sender, ResMessage rm);
        public delegate void TouchLiveReportHandler(object sender, ResMessage rm);

        public delegate void AllDataEventHandler(object sender, List<ResMessage> list);

        public delegate void ReadWriteFlashLengthEventHandler(int len);
        private static bool _isAbort = false;

        /// <summary>
        /// Static, so every DeviceObj instance shares this one manager.
        /// </summary>
        public static hc05.HC05Manager Hc05Manager = new hc05.HC05Manager();
        public static bool HAS_LOG_MORE_FRAME = false;

        /// <summary>
        /// Any value other than NONE makes isReady return true without checking the serial port or
        /// registering.
        /// </summary>
        public enum BLEMode : int
        {
            NONE = 0,
            BLE112 = 1,
            BLE267 = 2,
            HID = 3,
            NETWORK_STREAM = 4,
        }
        public enum ActionAfterOTA:int
        {
            delete_paired_info=0,

            factory_reset = 1,

            close_device = 2,

            nothing = 3,
        }
        public enum LED_MODE:int
        {
            flash = 0,
            flash_fast = 1,
            always_on = 2,
            off = 3,
            flash_led1 = 4,
        }
        /// <summary>
        /// Bundles a named command with its sent and received bytes and two readers; the byte
        /// arrays start empty rather than null.
        /// </summary>
        public class CmdTXRX
        {
            public string CMD_NAME = "";
            public byte[] TX = new byte[0];
            public byte[] RX = new byte[0];
            public ResReadInfo rri = null;
            public ResReadInfo rri_event = null;
        }
        /// <summary>
        /// Returns whether commands may be sent, and may block: the first call after a port opens
        /// runs registerMMI with a 2000 ms timeout and, if enabled, waits a further second to write
        /// the tracer settings.
        /// </summary>
        public bool isReady()
        {
            // With auto-registration off, readiness is assumed and the port is not inspected.
            if (_isAutoRegMMI == false)
                return true;
            if (_bleMode != DeviceObj.BLEMode.NONE)
                return true;



            // A null port and a closed port are both treated as not ready, and the reason is also
            // sent to the auto-test log when one is attached.
            if ( _port==null ||  _port.IsOpen == false)
            {
                Console.WriteLine("port NOT open=" + _portname);
                if (_autoTestCmdMsg != null)
                {
                    _autoTestCmdMsg.appendMsgCmd(_portname, "port NOT open", "", DateTime.Now, "");
                }
                return false;
            }

            // Registration runs once; after it succeeds, _is_reg_MMI short-circuits later calls. A
            // failed attempt leaves the flag false, so the next call retries.
            if (_is_reg_MMI == false)
            {
                if (registerMMI(true, 2000) == false)
                {
                    Console.WriteLine("device 1 register FAIL");
                    if (_autoTestCmdMsg != null)
                    {
                        _autoTestCmdMsg.appendMsgCmd(_portname, "register MMI FAIL", "", DateTime.Now, "");
                    }
                    return false;
                }
                _is_reg_MMI = true;
                reportMsg("registerMMI_OK");
                // The one-second pause comes between a successful registration and the tracer
                // write.
                if (_isAutoWriteTracerNvdsw == true)
                {
                    System.Threading.Thread.Sleep(1000);
                    write_tracer_nvdsw();
                }
            }
            return true;
        }

        /// <summary>
        /// Reads both volume indexes from the 0x42 query and picks one; isSCO true gives byte 15,
        /// false gives byte 14.
        /// </summary>
        public byte get_MMI_CUR_VOL_IDX(bool isSCO)
        {
            ResReadInfo res = get_MMI_result(0x42);
            // Only a 16-byte reply is accepted; any other length, or a failed query, yields the
            // fallback index 7.
            if (res.IS_OK && res.result.Length == 16)
            {
                if (isSCO)
                    return res.result[15];
                else
                    return res.result[14];
            }
            else
                return 7;
        }
        /// <summary>
        /// Same query, returning both indexes as {byte 14, byte 15}, or {7, 7} when the reply is
        /// missing or not 16 bytes long.
        /// </summary>
        public byte[] get_MMI_CUR_VOL_IDX()
        {
            ResReadInfo res = get_MMI_result(0x42);
            if (res.IS_OK && res.result.Length == 16)
            {
                return new byte[] { res.result[14], res.result[15] };
            }
            else
                return new byte[] { 7, 7 };
        }
        /// <summary>
        /// Extracts six bytes from the 0x40 reply. Returns an empty array unless the reply is
        /// exactly 20 bytes long.
        /// </summary>
        public byte[] get_MMI_BD_ADDR()
        {
            ResReadInfo res = get_MMI_result(0x40);
            if (res.IS_OK && res.result.Length == 20)
            {
                // Bytes 14 through 19 of the reply are copied in order into data[0] through
                // data[5].
                byte[] data = new byte[6];//bid 0~5
                int index = 14;//bd start byte
                int idx = 0;
                while (index < 20)
                {
                    data[idx] = res.result[index];
                    index++;
                    idx++;
                }
                return data;
            }
            return new byte[0];
        }

        /// <summary>
        /// Sends a parameterless query with code mmi_cmd and returns the matcher holding the reply;
        /// callers check IS_OK and result themselves.
        /// </summary>
        public ResReadInfo get_MMI_result(byte mmi_cmd)
        {
            ResReadInfo rri = new ResReadInfo();
            // The matcher is added before the readiness check and the write, so a reply arriving
            // right after the write can already be matched; when isReady fails it is returned
            // without anything being sent.
            rri.match_seq = new int[5] { 0, 1, 2, 10,13 };
            rri.match_data = new byte[5] { 0x50, 0x49, 0x07, 0x80 ,0X00};
            rbParser.addRRI(rri);

            if (isReady() == false)
                return rri;

            string mmi_cmd_name = MMI_Commands.getCmdName(mmi_cmd);

            //host to device
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x08, 0x00, mmi_cmd };
            write(data_tx, "[" + mmi_cmd_name + "]");
            DateTime dt = DateTime.Now;
            // Waits up to 3000 ms; the outcome is read later from rri.IS_OK rather than from this
            // call.
            rri.isMMICmdOK(3000);
            if (_autoTestCmdMsg != null)
            {
                string result = BitConverter.ToString(rri.result);
                _autoTestCmdMsg.appendMsgCmd(_portname, MMI_Commands.getCmdName(mmi_cmd), rri.IS_OK ? "OK" : "NG", dt, result);
            }
            return rri;
        }


        /// <summary>
        /// Sends a query and decodes a state from the reply. Returns UNKONW when not ready, when
        /// the write fails, on timeout, or when the reply is shorter than 15 bytes.
        /// </summary>
        public MMI_P2P_STATE  get_STATE(byte mmi_cmd)
        {
            // Unlike get_MMI_result, readiness is checked before the matcher is registered.
            if (isReady() == false)
                return MMI_P2P_STATE.UNKONW;

            string mmi_cmd_name = MMI_Commands.getCmdName(mmi_cmd);


            ResReadInfo rri = new ResReadInfo();
            rri.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            rri.match_data = new byte[5] { 0x50, 0x49, 0x07, 0x80, 0x00 };
            rbParser.addRRI(rri);

            // Locks on the instance, the same lock registerMMI takes through
            // MethodImplOptions.Synchronized, so the clear cannot overlap a registration.
            lock (this)
            {
                _listLastState.Clear();
            }

            //host to device
            byte[] data_tx3 = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x08, 0x00, mmi_cmd };
            if (write(data_tx3, "[" + mmi_cmd_name + "]") == false)
            {
                ConsoleX.WriteLine("<--[write fail]" + mmi_cmd_name);
                _log.writeText(BitConverter.ToString(data_tx3) + " [CMD SEND FAIL][" + mmi_cmd_name + "]");
                return MMI_P2P_STATE.UNKONW;
            }
            DateTime dt = DateTime.Now;
            if (AllDataEvent != null)
            {
                ResMessage rm = new ResMessage();
                rm.msg = "[" + mmi_cmd_name + "]";
                List<ResMessage> list = new List<ResMessage>();
                list.Add(rm);
                AllDataEvent.Invoke(this, list);
            }

            // Monitor.Wait returns on a Pulse of rri or after 3000 ms; checking IS_OK first avoids
            // waiting the full time when the reply has already been recorded.
            if (rri.IS_OK==false)
            { 
                lock (rri)
                {
                    Monitor.Wait(rri, 3000);
                }
            }

            if (rri.IS_OK == false)
            {
                return MMI_P2P_STATE.UNKONW;
            }

            // Guards the index-14 read that follows.
            if (rri.result.Length < 15)
            {
                return MMI_P2P_STATE.UNKONW;
            }
            byte error_code = rri.result[14];

            MMI_P2P_STATE state = MMI_P2P_STATE.UNKONW;
            // Only codes 0x41 and 0x71 are decoded into a state; any other code returns UNKONW
            // even when the reply arrived.
            if (mmi_cmd == 0x41 || mmi_cmd == 0x71)
            {
                Console.WriteLine("[GET_STATE]" + BitConverter.ToString(rri.result));
                state = enum_struct.MMI_CALLBACK_STATE.toMMIState(rri.result);
            }
            string txt = BitConverter.ToString(rri.result) + " [RESPONSE][" + state.ToString() + "]";
            Console.WriteLine("->" + txt);
            _log.writeText(txt);


            if (_autoTestCmdMsg != null)
            {
                _autoTestCmdMsg.appendMsgCmd(_portname, MMI_Commands.getCmdName(mmi_cmd), rri.IS_OK ? "OK" : "NG", dt, state.ToString());
            }
            return state;
        }



        /// <summary>
        /// Writes a 7-byte frame whose last byte is 1 for on and 0 for off, then reports whether
        /// the matching reply came within the timeout.
        /// </summary>
        public bool send_Tracer_switch(bool isON, int timeout = 3000)
        {
            string actionName = "Tracer switch" + (isON ? "ON" : "OFF");
            ResReadInfo rri = rbParser.addRRI(0x03); //CT-03-DEBUG
            List<byte> pkg_tx = new List<byte>();
            pkg_tx.Add(0x50);
            pkg_tx.Add(0x41);
            pkg_tx.Add(0x03);
            pkg_tx.Add(0x00);
            pkg_tx.Add(0x02);
            pkg_tx.Add(0x02);
            if (isON)
                pkg_tx.Add(0x01);
            else
                pkg_tx.Add(0x00);
            byte[] data_tx = pkg_tx.ToArray();

            write(data_tx, "[" + actionName + "]");

            // The 2 passed here equals the byte at index 5 of the frame, just as registerMMI
            // passes 0xFD for its own index-5 byte.
            return rri.isCT03DebugOK(2, timeout);
        }

        /// <summary>
        /// Wraps data in a frame, waits for the reply and returns its payload or an empty array.
        /// Throws when nothing matches within the timeout; data must not be null, because its
        /// length is read to build the frame.
        /// </summary>
        public byte[] send_Customer_Data_Channel(byte[] data, int timeout = 3000)
        {
            bool is_nf_tracer = false;
            ResReadInfo rri = null;
            // A payload counts as the tracer form when it starts with 0xB1 and its third byte plus
            // 3 equals its length. For example, {0xB1, 0x10, 0x02, 0xAA, 0xBB} has 2 + 3 = 5 bytes
            // and qualifies.
            if (data != null && data.Length >= 3)
            {
                int data0_data2_length = data[2] + 3;
                int data_length = data.Length;
                if (data0_data2_length == data_length && data[0] == 0xB1)//data0= 0xB1
                {
                    is_nf_tracer = true;
                }
            }

            rri = new ResReadInfo();
            if (is_nf_tracer)
            {
                // The tracer form also requires 0xB1 at reply index 10. Otherwise any reply
                // matching the first three bytes is taken.
                rri.match_seq = new int[4] { 0, 1, 2, 10 };
                rri.match_data = new byte[4] { 0x50, 0x49, 0x08, 0xB1 };
            }
            else
            {
                rri.match_seq = new int[3] { 0, 1, 2 };
                rri.match_data = new byte[3] { 0x50, 0x49, 0x08 };
            }
            rbParser.addRRI(rri);

            List<byte> pkg_tx = new List<byte>();
            // Here the length byte is set directly to data.Length, which gives the same value as
            // the count of bytes after the first five.
            pkg_tx.AddRange(new byte[] { 0x50, 0x41, 0x08, 0x00, (byte)data.Length });
            pkg_tx.AddRange(data);
            write(pkg_tx.ToArray(), "customer_data_command");

            if (rri.isOK(timeout) == false)
            {
                throw new Exception("No response");
            }

            byte[] res = rri.getData();
            if (res != null)
                return res;
            else
                return new byte[0];
        }

        /// <summary>
        /// Drives the serial RTS and DTR lines instead of sending a frame; nothing is written or
        /// awaited, and the auto-test log always records OK. _port must be non-null, because
        /// isReady is not consulted.
        /// </summary>
        public void send_MMI_command_tool_define(byte mmi_cmd, byte[] param = null)
        {
            string name = MMI_Commands.getCmdName(mmi_cmd);
            DateTime dt = DateTime.Now;
            // 0xF1 and 0xF3 pulse RTS high for RTS_ENABLE_TIME ms, and 0xF2 and 0xF4 pulse DTR
            // high for DTR_ENABLE_TIME ms; the thread sleeps for the pulse.
            if (mmi_cmd == 0xF1 || mmi_cmd == 0xF3)
            {
                _port.RtsEnable = true;
                _log.log("[" + name + "]" + "[RTS_PULL_HIGH]");
                Thread.Sleep(RTS_ENABLE_TIME);
                _port.RtsEnable = false;
                _log.log("[" + name + "]" + "[RTS_PULL_LOW]" + " duration=" + RTS_ENABLE_TIME.ToString());
            }
            else if (mmi_cmd == 0xF2 || mmi_cmd == 0xF4)
            {
                _port.DtrEnable = true;
                _log.log("[" + name + "]" + "[DTR_PULL_HIGH]");
                Thread.Sleep(DTR_ENABLE_TIME);
                _port.DtrEnable = false;
                _log.log("[" + name + "]" + "[DTR_PULL_LOW]" + " duration=" + DTR_ENABLE_TIME.ToString());
            }
            // A second, separate chain: 0xF5 and 0xF6 pulse RTS or DTR low and leave it high,
            // while 0xF7 to 0xFA set a line level and leave it. Codes outside 0xF1 to 0xFA change
            // no line.
            if (mmi_cmd == 0xF5)
            {
                _port.RtsEnable = false;
                _log.log("[" + name + "]" + "[RTS_PULL_LOW]");
                Thread.Sleep(RTS_ENABLE_TIME);
                _port.RtsEnable = true;
                _log.log("[" + name + "]" + "[RTS_PULL_HIGH]" + " duration=" + RTS_ENABLE_TIME.ToString());
            }
            else if (mmi_cmd == 0xF6)
            {
                _port.DtrEnable = false;
                _log.log("[" + name + "]" + "[DTR_PULL_LOW]");
                Thread.Sleep(DTR_ENABLE_TIME);
                _port.DtrEnable = true;
                _log.log("[" + name + "]" + "[DTR_PULL_HIGH]" + " duration=" + DTR_ENABLE_TIME.ToString());
            }
            else if (mmi_cmd == 0xF7)
            {
                _port.RtsEnable = true;
                _log.log("[" + name + "]" + "[RTS_PULL_HIGH]");
            }
            else if (mmi_cmd == 0xF9)
            {
                _port.RtsEnable = false;
                _log.log("[" + name + "]" + "[RTS_PULL_LOW]");
            }
            else if (mmi_cmd == 0xF8)
            {
                _port.DtrEnable = true;
                _log.log("[" + name + "]" + "[DTR_PULL_HIGH]");
            }
            else if (mmi_cmd == 0xFA)
            {
                _port.DtrEnable = false;
                _log.log("[" + name + "]" + "[DTR_PULL_LOW]");
            }
            // Logged as OK even for codes that matched no branch.
            if (_autoTestCmdMsg != null)
            {
                _autoTestCmdMsg.appendMsgCmd(_portname, name, "OK", dt, "");
            }
        }

        /// <summary>
        /// Sends a frame with a 12 in its third byte, the command id and any parameters, then waits
        /// up to 2000 ms. Throws when the reply is missing or is not accepted by isTouchCmdOK.
        /// </summary>
        public ResReadInfo send_TOUCH_command(byte cmd_id, byte[] param=null)
        {
            ResReadInfo rri = rbParser.addRRI_TOUCH(cmd_id);
            byte[] data_tx = new byte[] { 0x50, 0x41, 12, 0x00, 0x00, cmd_id };
            if (param != null && param.Length != 0)
            {
                List<byte> list = new List<byte>();
                list.AddRange(data_tx);
                list.AddRange(param);
                data_tx = list.ToArray();
            }
            // With no parameters the frame is 6 bytes long, so byte 4 becomes 1; Convert.ToByte
            // throws OverflowException once more than 255 bytes follow the first five.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[TOUCH_command] 0x"+cmd_id.ToString("X"));
            if (rri.isTouchCmdOK(2000) == false)
            {
                throw new Exception("Touch command no response or response error");           
            }
            return rri;
        }

        /// <summary>
        /// Sends a two-byte command id followed by optional parameters, then throws when no
        /// matching reply arrives within 3000 ms.
        /// </summary>
        public void send_MMI_user_command(string cmd_name, UInt16 cmd_id, params byte[] parameter)
        {
            ResReadInfo rri = new ResReadInfo();
            // This matcher expects 0x01 at index 2 and 0x07 at index 10, unlike the one used by
            // get_MMI_result.
            rri.match_seq = new int[] { 0, 1, 2, 10, 13 };
            rri.match_data = new byte[] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(rri);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            // BitConverter.GetBytes uses the machine's byte order; on a little-endian host, id
            // 0x0123 is sent as 0x23 then 0x01.
            list.AddRange(BitConverter.GetBytes(cmd_id));
            if (parameter != null)
            {
                list.AddRange(parameter);
            }
            data_tx = list.ToArray();
            // Example: id 0x0123 with parameter {5} gives 5 + 2 + 1 = 8 bytes, so byte 4 is 3.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + cmd_name + "]");
            if (rri.isMMICmdOK(3000) == false)
            {
                throw new Exception("no_response : " + cmd_name);
            }
        }



        /// <summary>
        /// Sends the setup frame (sub-command 0x01 after a 0x00) with the address, length and two
        /// selector bytes, and throws when no reply comes within 3000 ms.
        /// </summary>
        public void send_GS_Headtrack_init(UInt32 addr, UInt32 len, byte range_sel, byte bw_sel)
        {
            string actionName = "GS_Headtrack_init";
            ResReadInfo rri_graph = rbParser.addRRI_MMI();
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x40, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x00);
            list.Add(0x01);
            list.AddRange(BitConverter.GetBytes(addr));
            list.AddRange(BitConverter.GetBytes(len));
            list.Add(range_sel);
            list.Add(bw_sel);
            data_tx = list.ToArray();
            // 7 header bytes + 2 + 4 + 4 + 2 = 19 bytes, so byte 4 becomes 14.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);


            // Both values are logged as eight hex digits, so 0x1F becomes 0000001F.
            _log.log("addr=0x" + addr.ToString("X").PadLeft(8, '0'));
            _log.log("len_=0x" + len.ToString("X").PadLeft(8, '0'));
            write(data_tx, "[" + actionName + "]");
            if (rri_graph.isMMICmdOK(3000) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
        }
        /// <summary>
        /// Starts a recording and blocks until it reports completion. The call can take up to
        /// timeout for the reply plus record_time for the completion event, and throws on a missing
        /// reply, a missing or short event, or a non-zero status at event byte 11.
        /// </summary>
        public void send_GS_Headtrack_start_record(int record_time, int timeout = 3000)
        {
            string actionName = "GS_Headtrack_start";
            ResReadInfo rri_graph = rbParser.addRRI_MMI();
            // The completion event is matched on 0x60 at index 10 and registered before the write,
            // so it can be caught even if it arrives while the reply is still awaited.
            ResReadInfo rri_graph_evnet = new ResReadInfo();
            rri_graph_evnet.match_seq = new int[4] { 0, 1, 2, 10 };
            rri_graph_evnet.match_data = new byte[4] { 0x50, 0x49, 0x07, 0x60 };
            rbParser.addRRI(rri_graph_evnet);

            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x40, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x01);
            data_tx = list.ToArray();
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (rri_graph.isMMICmdOK(timeout) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
            // The event wait starts only after the reply has arrived, and uses record_time rather
            // than timeout.
            if (rri_graph_evnet.IS_OK == false)
            {
                lock (rri_graph_evnet)
                {
                    Monitor.Wait(rri_graph_evnet, record_time);
                }
            }
            if (rri_graph_evnet.IS_OK == false)
            {
                throw new Exception("no_reply_event : " + actionName);
            }          
            if (rri_graph_evnet.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (rri_graph_evnet.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            // Status byte 11 must be zero; any other value throws reply_fail.
            if (rri_graph_evnet.result[11] != 0x00)
            {
                throw new Exception("reply_fail : " + actionName);
            }
        }
        /// <summary>
        /// Reads one byte at offset through a reply and an event (0x61 at index 10), and returns
        /// byte 11 of the event. Both the reply and the event wait use timeout.
        /// </summary>
        public byte send_GS_Headtrack_get_register(byte offset, int timeout = 3000)
        {
            string actionName = "GS_Headtrack_start_get_register";
            ResReadInfo rri_graph = rbParser.addRRI_MMI();
            ResReadInfo rri_graph_evnet = new ResReadInfo();
            rri_graph_evnet.match_seq = new int[4] { 0, 1, 2, 10 };
            rri_graph_evnet.match_data = new byte[4] { 0x50, 0x49, 0x07, 0x61 };
            rbParser.addRRI(rri_graph_evnet);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x40, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x02);
            list.Add(offset);
            data_tx = list.ToArray();
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (rri_graph.isMMICmdOK(timeout) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
            // The reply must also be at least 15 bytes long before the event is awaited.
            if (rri_graph.result == null || rri_graph.result.Length < 15)
            {
                throw new Exception("response_error : " + actionName);
            }
            // Checked first so an event already matched does not cost another wait.
            if (rri_graph_evnet.IS_OK == false)
            {
                lock (rri_graph_evnet)
                {
                    Monitor.Wait(rri_graph_evnet, timeout);
                }
            }
            if (rri_graph_evnet.IS_OK == false)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (rri_graph_evnet.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);            
            }
            if (rri_graph_evnet.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            return rri_graph_evnet.result[11];       
        }
        /// <summary>
        /// Sets up recording for one of two modules, with module id 0x20 when is_vad is true and
        /// 0x30 otherwise. Throws when no reply comes within 3000 ms.
        /// </summary>
        public void send_VAD_init(bool is_vad, UInt32 addr, UInt32 len)
        {
            string actionName = is_vad ? "VAD_init" : "D25_init";
            byte module_id = is_vad ? (byte)0x20 : (byte)0x30;
            ResReadInfo vad = new ResReadInfo();
            vad.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            vad.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(vad);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, module_id, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x00); //vad_id
            // Only the 0x30 module gets this extra mode byte, so its frame is one byte longer.
            if (!is_vad) { list.Add(0x01); } //mode
            list.Add(0x01);
            list.AddRange(BitConverter.GetBytes(addr));
            list.AddRange(BitConverter.GetBytes(len));
            data_tx = list.ToArray();
            // 17 bytes for 0x20 gives 12; 18 bytes for 0x30 gives 13.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (vad.isMMICmdOK(3000) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
        }
        /// <summary>
        /// Always addresses module 0x20 with sub-command 0x02 and one axis byte (9 bytes, so byte 4
        /// is 4).
        /// </summary>
        public void send_VAD_set_axis(byte axis)
        {
            string actionName = "VAD_set_axis";
            ResReadInfo vad = new ResReadInfo();
            vad.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            vad.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(vad);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x20, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x02);
            list.Add(axis);
            data_tx = list.ToArray();
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (vad.isMMICmdOK(3000) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
        }

        /// <summary>
        /// Starts recording on module 0x20 or 0x30 and waits up to record_time for the completion
        /// event after the reply. Throws on a missing reply, a missing or short event, or non-zero
        /// status at byte 11.
        /// </summary>
        public void send_VAD_start_record(bool is_vad, int record_time, int timeout = 3000)
        {
            string actionName = is_vad ? "VAD_start" : "D25_start";
            byte module_id = is_vad ? (byte)0x20 : (byte)0x30;
            ResReadInfo vad = new ResReadInfo();
            vad.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            vad.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(vad);
            // This event matcher checks index 11 (status) rather than index 10 as the headtrack
            // ones do.
            ResReadInfo vad_event = new ResReadInfo();
            vad_event.match_seq = new int[4] { 0, 1, 2, 11 };
            vad_event.match_data = new byte[4] { 0x50, 0x49, 0x07, 0x00 };
            rbParser.addRRI(vad_event);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, module_id, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x01);
            data_tx = list.ToArray();
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (vad.isMMICmdOK(timeout) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
            // Skips the wait when the event was already matched during the reply wait.
            if (vad_event.IS_OK == false)
            {
                lock (vad_event)
                {
                    Monitor.Wait(vad_event, record_time);
                }
            }
            if (vad_event.IS_OK == false)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (vad_event.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (vad_event.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (vad_event.result[11] != 0x00)
            {
                throw new Exception("reply_fail : " + actionName);
            }
        }


        /// <summary>
        /// Requests the parameter block of module_id through opcode 0x30 and returns everything
        /// from byte 11 of the event onward. Throws on a missing reply or a missing or short event.
        /// </summary>
        public byte[] send_D25_get_tpy_parameters(byte module_id, int timeout = 3000)
        {
            string actionName = "get_tpy_parameters";
            byte opcode = 0x30;
            ResReadInfo d25 = new ResReadInfo();
            d25.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            d25.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(d25);
            ResReadInfo d25_event = new ResReadInfo();
            // Only the first three bytes are compared, so any frame carrying those three bytes
            // after the write is taken as the event.
            d25_event.match_seq = new int[3] { 0, 1, 2 };
            d25_event.match_data = new byte[3] { 0x50, 0x49, 0x07 };
            rbParser.addRRI(d25_event);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, opcode, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x03);
            list.Add(module_id);
            data_tx = list.ToArray();
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (d25.isMMICmdOK(timeout) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
            if (d25_event.IS_OK == false)
            {
                lock (d25_event)
                {
                    Monitor.Wait(d25_event, timeout);
                }
            }
            if (d25_event.IS_OK == false)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (d25_event.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            if (d25_event.result.Length < 12)
            {
                throw new Exception("no_reply_event : " + actionName);
            }
            // A 43-byte event yields 43 - 11 = 32 bytes; a 12-byte event yields one.
            byte[] param_list = new byte[d25_event.result.Length - 11];
            Array.Copy(d25_event.result, 11, param_list, 0, param_list.Length);
            return param_list;
        }
        /// <summary>
        /// Writes a 32-byte parameter block to module_id and throws when no reply comes within
        /// timeout.
        /// </summary>
        public void send_D25_set_tpy_parameters(byte module_id, byte[] parameters, int timeout = 3000)
        {
            // Null or any size other than 32 is rejected before anything is sent.
            if (parameters == null || parameters.Length!=32)
            {
                throw new Exception("parameters must be 32 bytes");           
            }
            string actionName = "set_tpy_parameters";
            byte opcode = 0x30;
            ResReadInfo d25 = new ResReadInfo();
            d25.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            d25.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(d25);
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, opcode, 0x00 };
            List<byte> list = new List<byte>();
            list.AddRange(data_tx);
            list.Add(0x02);
            list.Add(module_id);
            list.AddRange(parameters);
            data_tx = list.ToArray();
            // 7 + 1 + 1 + 32 = 41 bytes, so byte 4 becomes 36.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);
            write(data_tx, "[" + actionName + "]");
            if (d25.isMMICmdOK(timeout) == false)
            {
                throw new Exception("no_response : " + actionName);
            }
        } 

        /// <summary>
        /// Forwards with the default 3000 ms timeout.
        /// </summary>
        public bool send_MMI_command(byte mmi_cmd, byte[] param)
        {
            return send_MMI_command(mmi_cmd, param, 3000);
        }
        public bool send_MMI_command(byte mmi_cmd, byte[] param=null, int timeout = 3000)
        {
            // In 279 mode codes 0xF1 and above go to the serial-line handler and return true
            // without any device reply; in the other mode 0xFB to 0xFE are volume adjustments
            // and the remaining codes from 0xF1 go to the serial-line handler.
            if (_is_279_mmmi_cmd)
            {
                if (mmi_cmd >= 0xF1)
                {
                    send_MMI_command_tool_define(mmi_cmd, param);
                    return true;
                }
            }
            else
            {
                if (mmi_cmd >= 0xF1 && (mmi_cmd < 0xFB || mmi_cmd > 0xFE))
                {
                    send_MMI_command_tool_define(mmi_cmd, param);
                    return true;
                }
                else if (mmi_cmd == 0xFB)
                {
                    // Raises the non-SCO index by one and sends it with code 0x30. If the read
                    // fails, the fallback 7 becomes 8.
                    byte idx = get_MMI_CUR_VOL_IDX(false);
                    idx++;
                    // Caps the index at 15, so 14 becomes 15 and 15 stays 15.
                    if (idx >= 15)
                        idx = 15;
                    mmi_cmd = 0x30;
                    param = new byte[] { idx, 1 };
                }
                else if (mmi_cmd == 0xFC)
                {
                    // Lowers the index but stops at zero; 0 stays 0.
                    byte idx = get_MMI_CUR_VOL_IDX(false);
                    if (idx > 0)
                        idx--;
                    mmi_cmd = 0x30;
                    param = new byte[] { idx, 1 };
                }
                else if (mmi_cmd == 0xFD)
                {
                    byte idx = get_MMI_CUR_VOL_IDX(true);
                    idx++;
                    if (idx >= 15)
                        idx = 15;
                    mmi_cmd = 0x31;
                    param = new byte[] { idx, 1 };
                }
                else if (mmi_cmd == 0xFE)
                {
                    byte idx = get_MMI_CUR_VOL_IDX(true);
                    if (idx > 0)
                        idx--;
                    mmi_cmd = 0x31;
                    param = new byte[] { idx, 1 };
                }
            }
            // Checked after the remapping, so the volume read above may already have run isReady.
            if (isReady() == false)
                return false;

            string mmi_cmd_name = MMI_Commands.getCmdName(mmi_cmd);

            // Registered before the write so a fast reply can still be matched.
            ResReadInfo rri = new ResReadInfo();
            rri.match_seq = new int[5] { 0, 1, 2, 10, 13 };
            rri.match_data = new byte[5] { 0x50, 0x49, 0x01, 0x07, 0x00 };
            rbParser.addRRI(rri);

            lock (this)
            {
                _listLastState.Clear();
            }

            //host to device
            byte[] data_tx = new byte[] { 0x50, 0x41, 0x07, 0x00, 0x03, 0x08, 0x00, mmi_cmd };

            if (param != null && param.Length != 0)
            { 
                List<byte> list=new List<byte>();
                list.AddRange(data_tx);
                list.AddRange(param);
                data_tx = list.ToArray();
            }
            // With no parameters the 8-byte frame keeps 3; two parameter bytes make 10 bytes and
            // give 5.
            data_tx[4] = Convert.ToByte(data_tx.Length - 5);

            // dt1 marks the moment before the write and is used below to pad certain commands to
            // one second; dt2 is the time logged for the auto-test record.
            DateTime dt1 = DateTime.Now;
            write(data_tx, " [CMD_SENT][" + mmi_cmd_name + "]");
            DateTime dt2 = DateTime.Now;
            string txt = BitConverter.ToString(data_tx) + " [CMD_SENT][" + mmi_cmd_name + "]";
            ConsoleX.WriteLine("->" + txt);
            // Listeners receive the sent bytes as one text message, before any reply.
            if (AllDataEvent != null)
            {
                ResMessage rm = new ResMessage();
                rm.msg = txt;
                List<ResMessage> list = new List<ResMessage>();
                list.Add(rm);
                AllDataEvent.Invoke(this, list);
            }

            // Monitor.Wait returns on a Pulse of rri or after timeout; the IS_OK check skips it
            // when the reply is already in.
            if (rri.IS_OK == false)
            {
                lock (rri)
                {
                    Monitor.Wait(rri, timeout);
                }
            }
            if (_autoTestCmdMsg != null)
            {
                _autoTestCmdMsg.appendMsgCmd(_portname, mmi_cmd_name, rri.IS_OK ? "OK" : "NG", dt2, "");
            }

            if (mmi_cmd == 0x41 || mmi_cmd == 0x71)
            {
                ConsoleX.WriteLine("<-" + BitConverter.ToString(rri.result) + "[GET_STATE]");
            }
            else
            {
                ConsoleX.WriteLine("<-" + BitConverter.ToString(rri.result) + "[RESULT]");
            }
            // Success also requires a reply of at least 15 bytes with byte 14 equal to zero; a
            // reply with any other byte 14 returns false.
            if (rri.result.Length >= 15 && rri.result[14] == 0)
            {
                if (mmi_cmd == 0xE4 || mmi_cmd == 0xE3 || mmi_cmd == 0xE2)
                {
                    // For 0xE2 to 0xE4 the call lasts at least 1000 ms from the write; a reply
                    // after 300 ms adds a 700 ms sleep.
                    int dur = 1000 - (int)DateTime.Now.Subtract(dt1).TotalMilliseconds;
                    if (dur >0)
                    {
                        Thread.Sleep(dur);
                        _log.log("wait_remain="+dur);
                    }
                }
                return rri.IS_OK;
            }
            return false;
        }

        /// <summary>
        /// Synchronized locks on this instance for the whole call, so concurrent registrations run
        /// one at a time and share the lock with lock(this) elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool registerMMI(bool isON,int timeout=2000)
        {
            // The two frames differ only in their last byte: 1 to register and 0 to unregister.
            byte[] data_tx_on = new byte[] { 0x50, 0x41, 0x03, 0x00, 0x02, 0xFD, 0x01 };

            byte[] data_tx_off = new byte[] { 0x50, 0x41, 0x03, 0x00, 0x02, 0xFD, 0x00 };

            byte[] data_tx = isON ? data_tx_on : data_tx_off;
            string actionName = isON ? "RegisterMMI" : "UnRegisterMMI";

            ResReadInfo rri = rbParser.addRRI(0x03); //CT-03-DEBUG
            DateTime dt_ack = DateTime.Now;
            write(data_tx, "[" + actionName + "]");


            // The result is read from rri.IS_OK afterwards, not from the return value of this
            // call.
            rri.isCT03DebugOK(0xFD, timeout);
            if (_autoTestCmdMsg != null)
            {
                _autoTestCmdMsg.appendMsgCmd(_portname, actionName, rri.IS_OK ? "OK" : "NG", dt_ack, "");
            }


            // This flag is separate from the _is_reg_MMI flag that isReady keeps for itself.
            _hasRegisteredMMI = rri.IS_OK;
            return rri.IS_OK;
        }
    }
}
