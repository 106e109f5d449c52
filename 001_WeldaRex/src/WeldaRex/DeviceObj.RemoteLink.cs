/*
 * Builds framed commands for a connected device, sends them through write, and blocks until the
 * matching replies arrive. The commands cover link-quality (LQ) queries and settings, remote-link
 * connect, disconnect and mode control, HA feature commands, ANC test commands, and debug tracer
 * and register access. Every frame starts with 'P','A', a group byte and a zero byte, followed by
 * a length byte that is patched in after the list is built, then the command bytes. Before each
 * write, a ResReadInfo waiter is registered with rbParser for the group; commands that answer with
 * an event also get a second waiter matching frames that begin 'P','I' and the group byte. Most
 * methods throw on a timeout or a failed status, while the tracer, mic-calibration and
 * register-write methods return the wait result as a bool. The LQ getters all go through
 * send_LQ_GET, and send_REMOTE_SET_MODE chains status queries, a connect request and the mode
 * command in a fixed order.
 */
using ZENLEVIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WeldaRex
{
    public partial class DeviceObj : enum_struct.ICommonRW
    {
        /// <summary>
        /// Group byte written at frame index 2 of every LQ and remote-link command and passed to
        /// rbParser.addRRI to key the reply waiter; send_LQ_GET also expects it at index 2 of the
        /// 'P','I' event frame.
        /// </summary>
        private const byte ID_LINK_QUALITY_CMD = 14;
        /// <summary>
        /// Group byte for the frames built by send_HA_command_group and send_HA_command_notify,
        /// placed at index 2 of both the command and the awaited event.
        /// </summary>
        private const byte ID_HA_FEATURE_CMD = 11;

        /// <summary>
        /// Reads the raw connection-status bytes with has_ack false, so only the event is awaited,
        /// for up to timeout ms. The bytes are logged before the length check, and an empty payload
        /// throws, so on return callers can read data[0].
        /// </summary>
        public byte[] send_TX_DG_GET_CONNECT_STATUS_EX(int timeout = 3000)
        {
            string cmdn = "TX_DG_GET_CONNECT_STATUS_EX";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_TX_DG_GET_CONNECT_STATUS_EX, cmdn, timeout, false);
            _log.log("TX_DG_GET_CONNECT_STATUS_EX=" + BitConverter.ToString(data));
            if (data.Length < 1) throw new Exception("TX_DG_GET_CONNECT_STATUS_EX reply_data_length_not_enough");
            return data;
        }
        /// <summary>
        /// Synchronized locks this DeviceObj for the call, so two threads cannot run this method at
        /// once on one instance. IsScanning is cleared first and then set to is_enable before the
        /// frame goes out, so it already shows the requested state while the device answers; it is
        /// not reset if the reply fails or times out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void send_LQ_DFU_BT_INQUIRY_SCAN(bool is_enable, int timeout = 3000)
        {
            if (_hid != null) _hid.IsScanning = false;
            string cmdn = "LQ_DFU_BT_INQUIRY_SCAN";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_DFU_BT_INQUIRY_SCAN });
            lstTX.Add((byte)(is_enable == true ? 0x01 : 0x00));
            byte[] data_TX = lstTX.ToArray();
            // The length byte counts every byte after the 5-byte header: with the option byte the
            // list holds 7 bytes, so index 4 becomes 2. The cast keeps only the low 8 bits of the
            // count.
            data_TX[4] = (byte)(data_TX.Length - 5);
            // The waiter is registered before write, so a reply parsed right after sending already
            // has a waiter to land in.
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);

            if (_hid != null) _hid.IsScanning = is_enable;

            write(data_TX, "[" + cmdn + "] is_enable=" + is_enable.ToString(), true);
            // isLinkQuality_OK blocks up to timeout ms and RES_OK carries the reply status; both
            // failures throw, so a normal return means a successful acknowledgement.
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }
        /// <summary>
        /// Uses a shorter 1200 ms timeout and returns true only for Connected; every other status
        /// value gives false.
        /// </summary>
        public bool get_IS_REMOTE_CONNECTED()
        {
            ZENLEVIO.AW_HID_OTA.HID_Connection_Status status = send_REMOTE_GET_CONNECT_STATUS(1200);
            return status == ZENLEVIO.AW_HID_OTA.HID_Connection_Status.Connected;
        }
        public ZENLEVIO.AW_HID_OTA.HID_Connection_Status send_REMOTE_GET_CONNECT_STATUS(int timeout = 3000)
        {
            return send_TX_DG_GET_CONNECT_STATUS_EX_IS_SPP_Connected(timeout);
        }
        /// <summary>
        /// Only mode 0x00 carries an address, which must be exactly 6 bytes and is appended after
        /// mode and profile_flag, giving a 14-byte frame with length byte 9. Any other mode sends
        /// an 8-byte frame with length byte 3 and accepts a null bd_addr. A non-null address is
        /// still logged in other modes even though it is not sent.
        /// </summary>
        public void send_TX_DG_CREATE_CONNECT_EX(byte mode, byte profile_flag, byte[] bd_addr, int timeout = 3000)
        {
            if (mode == 0x00)
            {
                if (bd_addr == null || bd_addr.Length != 6) throw new Exception("BD_ADDR must be 6 bytes");
            }
            string cmdn = "TX_DG_CREATE_CONNECT_EX";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_SET_TX_DG_CREATE_CONNECT_EX, mode, profile_flag });
            if (mode == 0x00)
            {
                lstTX.AddRange(bd_addr);
            }

            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "] mode=" + mode + ", profile_flag=" + profile_flag + (bd_addr != null ? ", " + BitConverter.ToString(bd_addr) : ""), true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }
        /// <summary>
        /// Same flow as send_TX_DG_CREATE_CONNECT_EX but with no profile_flag byte: mode 0x00 gives
        /// a 13-byte frame with length byte 8, and other modes a 7-byte frame with length byte 2.
        /// </summary>
        public void send_REMOTE_CREATE_CONNET(byte mode, byte[] bd_addr, int timeout = 3000)
        {
            if (mode == 0x00) //mode = createconnect 才會送addr
            {
                if (bd_addr == null || bd_addr.Length != 6) throw new Exception("BD_ADDR must be 6 bytes");
            }
            string cmdn = "REMOTE_CREATE_CONNET";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_SET_REMOTE_CREATE_CONNET, mode });
            if (mode == 0x00) //mode = createconnect 才會送addr
            {
                lstTX.AddRange(bd_addr);
            }

            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "] mode=" + mode + (bd_addr != null ? "," + BitConverter.ToString(bd_addr) : ""), true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }
        /// <summary>
        /// Sends a bare 6-byte command with length byte 1, and throws when no ack arrives within
        /// timeout or its status is not OK.
        /// </summary>
        public void send_LQ_DFU_REMOTE_DISCONNECT(int timeout = 3000)
        {
            string cmdn = "LQ_DFU_REMOTE_DISCONNECT";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_DFU_REMOTE_DISCONNECT });

            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "]", true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }
        /// <summary>
        /// profile_status is the single argument byte; the 7-byte frame gets length byte 2.
        /// </summary>
        public void send_TX_DG_DISCONNECT_EX(byte profile_status, int timeout = 3000)
        {
            string cmdn = "send_TX_DG_DISCONNECT_EX";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_TX_DG_DISCONNECT_EX, profile_status });

            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "]", true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }

        /// <summary>
        /// Leaving remote mode sends the mode command directly. Entering it first reads the status
        /// byte: if bit 3 (value 8) is set, the mode is set at once; a status of 0 is refused;
        /// otherwise a connection is requested and the status is polled until bit 3 appears. Only
        /// the status queries use timeout, while the connect request and the mode command use their
        /// 3000 ms default.
        /// </summary>
        public void send_REMOTE_SET_MODE(bool is_remote, int timeout = 3000)
        {
            if(!is_remote)
            {
                send_REMOTE_SET_MODE_imp(false);
                return;
            }
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_TX_DG_GET_CONNECT_STATUS_EX, "TX_DG_GET_CONNECT_STATUS_EX", timeout, false);
            if (data.Length < 1) throw new Exception("TX_DG_GET_CONNECT_STATUS_EX reply_data_length_not_enough");
            byte status = data[0];
            _log.log("status=" + status);

            // Example: status 0x0A has bit 3 set, so the mode switches without connecting; status
            // 0x02 falls through to the connect request below.
            if ((status & 8) > 0)
            {
                send_REMOTE_SET_MODE_imp(true);
                return;
            }

            // Only a status of zero is refused; any other value without bit 3 goes on to the
            // connect attempt.
            if (status == 0)
            {
                throw new Exception("Can NOT change to remote");
            }

            byte mode = (byte)0x1; //(0: addr exists, 1 : addr not exists)
            // profile_flag carries the same value 8 that the loop below tests in the status byte.
            // With mode 1 no address is sent, so the null passes the check in
            // send_TX_DG_CREATE_CONNECT_EX.
            byte profile_flag = (byte)8;
            send_TX_DG_CREATE_CONNECT_EX(mode, profile_flag, null);


            // Polls at most five times and sleeps 100 ms before each query, so the sleeps alone
            // add 500 ms before the final failure. An empty status reply inside the loop throws at
            // once.
            for (int i=0;i<5;i++)
            {
                System.Threading.Thread.Sleep(100);
                data = send_LQ_GET((byte)Command.LQ_GET_TX_DG_GET_CONNECT_STATUS_EX, "TX_DG_GET_CONNECT_STATUS_EX", timeout, false);
                if (data.Length < 1) throw new Exception("TX_DG_GET_CONNECT_STATUS_EX reply_data_length_not_enough");
                status = data[0];
                _log.log("status" + i + "=" + status);
                if ((status & 8) > 0)
                {
                    send_REMOTE_SET_MODE_imp(true);
                    return;
                }
            }
            throw new Exception("Change to remote fail");
        }
        /// <summary>
        /// Sends the mode byte, 0x01 for remote and 0x00 for local, without checking link status;
        /// send_REMOTE_SET_MODE calls it once the status allows. The 7-byte frame gets length byte
        /// 2.
        /// </summary>
        public void send_REMOTE_SET_MODE_imp(bool is_remote, int timeout = 3000)
        {
            string cmdn = "REMOTE_SET_MODE";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_SET_REMOTE_SET_MODE, (byte)(is_remote ? 0x01 : 0x00) });

            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "] is_remote=" + is_remote.ToString(), true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");
        }
        /// <summary>
        /// Reads the mode through the event-only path of send_LQ_GET (has_ack false). An empty
        /// reply throws; otherwise the first byte decides: 0x01 gives Remote, any other value such
        /// as 0x00 or 0x02 gives Local, and further bytes are ignored.
        /// </summary>
        public ZENLEVIO.AW_HID_OTA.HID_Mode send_REMOTE_GET_MODE(int timeout = 3000)
        {
            string cmdn = "REMOTE_GET_MODE";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_REMOTE_GET_MODE, cmdn, timeout, false);
            _log.log("REMOTE_GET_MODE=" + BitConverter.ToString(data));
            if (data.Length < 1) throw new Exception("REMOTE_GET_MODE reply_data_length_not_enough");
            if (data == null || data.Length == 0) return ZENLEVIO.AW_HID_OTA.HID_Mode.Local;
            if (data[0] != 0x01) return ZENLEVIO.AW_HID_OTA.HID_Mode.Local;
            return ZENLEVIO.AW_HID_OTA.HID_Mode.Remote;
        }
        /// <summary>
        /// Waits for both the ack and the event, because has_ack defaults to true. The payload
        /// needs at least 9 bytes: a count at index 0 and 8 bytes copied from indexes 1 to 8. The
        /// fields are only printed through ConsoleX, and the caller gets the whole unparsed
        /// payload.
        /// </summary>
        public byte[] send_LQ_GET_LPC(int timeout = 3000)
        {
            string cmdn = "LQ_GET_LPC";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_LPC, cmdn, timeout);
            _log.log("LQ_GET_LPC=" + BitConverter.ToString(data));
            if (data.Length < 9) throw new Exception("LQ_GET_QUALTY reply_data_length_not_enough");
            byte cnt = data[0];
            byte[] plc_conti = new byte[8];
            Array.Copy(data, 1, plc_conti, 0, plc_conti.Length);

            ConsoleX.WriteLine(cmdn);
            ConsoleX.WriteLine("cnt=" + cnt);
            ConsoleX.WriteLine("plc_conti=" + BitConverter.ToString(plc_conti).Replace("-", " "));
            ConsoleX.WriteLine();

            return data;
        }
        /// <summary>
        /// Needs at least 5 payload bytes: a 2-byte handle at 0, a count at 2, RSSI at 3 and
        /// quality at 4. BitConverter reads the handle in machine byte order, which is
        /// little-endian on the usual .NET platforms, so bytes 34 12 give 0x1234. Fields go to
        /// Console only, and the raw payload is returned.
        /// </summary>
        public byte[] send_LQ_GET_Quality(int timeout = 3000)
        {
            string cmdn = "LQ_GET_QUALTY";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_QUALTY, cmdn, timeout);
            _log.log("LQ_GET_QUALTY=" + BitConverter.ToString(data));
            if (data.Length < 5) throw new Exception("LQ_GET_QUALTY reply_data_length_not_enough");
            ushort conn_handle = BitConverter.ToUInt16(data, 0);
            byte cnt = data[2];
            // Reinterpreted as signed, so a raw 0xC8 prints as -56.
            sbyte rssi = (sbyte)data[3];
            byte quality = data[4];

            Console.WriteLine(cmdn);
            Console.WriteLine("conn_handle=0x" + conn_handle.ToString("X"));
            Console.WriteLine("cnt=" + cnt);
            Console.WriteLine("rssi=" + rssi);
            Console.WriteLine("quality=" + quality);
            Console.WriteLine();

            return data;
        }
        /// <summary>
        /// The 83-byte minimum is the 2-byte handle, 1 count byte and the 80 bytes copied from
        /// index 3; any bytes past 83 stay in the returned array but are not printed.
        /// </summary>
        public byte[] send_LQ_GET_DEVM(int timeout = 3000)
        {
            string cmdn = "LQ_GET_DEVM";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_DEVM, cmdn, timeout);
            _log.log("LQ_GET_DEVM=" + BitConverter.ToString(data));
            if (data.Length < 83) throw new Exception("LQ_GET_DEVM reply_data_length_not_enough");
            ushort conn_handle = BitConverter.ToUInt16(data, 0);
            byte cnt = data[2];
            byte[] devm = new byte[80];
            Array.Copy(data, 3, devm, 0, devm.Length);

            Console.WriteLine(cmdn);
            Console.WriteLine("conn_handle=0x" + conn_handle.ToString("X"));
            Console.WriteLine("cnt=0x" + cnt.ToString("X"));
            Console.WriteLine("devm=" + BitConverter.ToString(devm).Replace("-", " "));
            Console.WriteLine();

            return data;
        }
        /// <summary>
        /// The 12-byte minimum is the 2-byte handle plus a 10-byte channel map from index 2, the
        /// same map size that send_LQ_SET_AFH_MAP requires.
        /// </summary>
        public byte[] send_LQ_GET_AFH_MAP(int timeout = 3000)
        {
            string cmdn = "LQ_GET_AFH_MAP";
            byte[] data = send_LQ_GET((byte)Command.LQ_GET_AFH_MAP, cmdn, timeout);
            _log.log("LQ_GET_AFH_MAP=" + BitConverter.ToString(data));
            if (data.Length < 12) throw new Exception("LQ_GET_QUALTY reply_data_length_not_enough");
            ushort conn_handle = BitConverter.ToUInt16(data, 0);
            byte[] channels = new byte[10];
            Array.Copy(data, 2, channels, 0, channels.Length);

            Console.WriteLine(cmdn);
            Console.WriteLine("conn_handle=0x" + conn_handle.ToString("X"));
            Console.WriteLine("channels=" + BitConverter.ToString(channels).Replace("-", " "));
            Console.WriteLine();

            return data;
        }
        /// <summary>
        /// Shared query path for the LQ getters; the 6-byte frame, with length byte 1, carries only
        /// cmd_id. When has_ack is true the ack waiter is checked first, and the event waiter is
        /// always registered and awaited, each wait getting the full timeout. The result is the
        /// event minus its first 11 bytes: a 16-byte event yields 5 payload bytes, and an 11-byte
        /// event yields an empty array, which callers reject with their own length checks.
        /// </summary>
        public byte[] send_LQ_GET(byte cmd_id, string cmd_name, int timeout = 3000, bool has_ack = true)
        {

            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, cmd_id });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = null;
            // With has_ack false no ack waiter is created, and rri stays null, which the check
            // below relies on.
            if (has_ack) rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            // The event waiter gets positions 0, 1 and 2 paired index for index with 'P', 'I' and
            // the group byte; no command id is matched, so any event in this group completes it.
            ResReadInfo rri_event = new ResReadInfo();
            rri_event.match_seq = new int[] { 0, 1, 2 };
            rri_event.match_data = new byte[] { (byte)'P', (byte)'I', ID_LINK_QUALITY_CMD };
            rbParser.addRRI(rri_event);
            write(data_TX, "[" + cmd_name + "]", true);
            if (rri != null)
            {
                if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
                if (!rri.RES_OK) throw new Exception("Response fail (" + cmd_name + ")");
            }
            if (!rri_event.isOK(timeout)) throw new Exception("no event reply");
            // Fewer than 11 bytes means there is no room for the prefix, so the event is rejected
            // before the copy length could go negative.
            if (rri_event.result.Length < 11) throw new Exception("Event no reply status");
            byte[] data_OK = new byte[rri_event.result.Length - 11];
            Array.Copy(rri_event.result, 11, data_OK, 0, data_OK.Length);
            return data_OK;
        }
        /// <summary>
        /// channels must be exactly 10 bytes; with the enable byte the frame is 17 bytes and gets
        /// length byte 12.
        /// </summary>
        public void send_LQ_SET_AFH_MAP(bool is_enable, byte[] channels, int timeout = 3000)
        {
            if(channels == null || channels.Length != 10) throw new Exception("LQ_SET_AFH_MAP channels length must be 10");
            string cmdn = "LQ_SET_AFH_MAP";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_SET_IS_AFH_MAP_EN, (byte)(is_enable == true ? 0x01 : 0x00) });
            lstTX.AddRange(channels);
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "] is_enable=" + is_enable, true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");      
        }

        /// <summary>
        /// Sends LQ_SET_MONITOR_EN with an enable byte plus an option byte derived from _ct and,
        /// for HID, from the vendor type reported by _hid.
        /// </summary>
        public void send_LQ_MONITOR_ENABLE(bool is_enable, int timeout = 3000)
        {
            byte op0 = (byte)enum_struct.LQ_MONITOR_Option.Option_0;
            byte op1 = (byte)enum_struct.LQ_MONITOR_Option.Option_1;
            byte op3 = (byte)enum_struct.LQ_MONITOR_Option.Option_3;
            byte op5 = (byte)enum_struct.LQ_MONITOR_Option.Option_5;


            // Starts as Option_1. Connection type 0 gives Option_0; SPP and AWSPP keep Option_1;
            // BLE112 and BLE267 give Option_3. HID gives Option_0 for an RTK vendor and Option_5
            // for vendor type 0, and keeps Option_1 for any other vendor. The resulting frame is 8
            // bytes with length byte 3.
            byte op = op1;

            if(_ct == 0)
            {
                op = op0;
            }else if (_ct == audio_tuning.ConnectionType.SPP || _ct == audio_tuning.ConnectionType.AWSPP)
            {
                op = op1;
            }
            else if (_ct == audio_tuning.ConnectionType.BLE112 || _ct == audio_tuning.ConnectionType.BLE267)
            {
                op = op3;
            }
            else if (_ct == audio_tuning.ConnectionType.HID)
            {
                if(_hid.getVendorType() == hid.HID.VendorType.RTK)
                {
                    op = op0;
                }else if(_hid.getVendorType() == 0)
                {
                    op = op5;
                }
            }

            string cmdn = "LQ_MONITOR_ENABLE";
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_LINK_QUALITY_CMD, 0x00, 0x00, (byte)Command.LQ_SET_MONITOR_EN, (byte)(is_enable == true ? 0x01 : 0x00), op });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_LINK_QUALITY_CMD);
            write(data_TX, "[" + cmdn + "] is_enable=" + is_enable, true);
            if (!rri.isLinkQuality_OK(timeout)) throw new Exception("no response");
            if (!rri.RES_OK) throw new Exception("Response fail (" + cmdn + ")");

        }

        /// <summary>
        /// Fixes the command group at 2, which also makes send_HA_command_group enforce the event
        /// status.
        /// </summary>
        public CmdTXRX send_HA_command(string cmd_name, bool is_set_cmd, byte cmd_id, params byte[] pay_load)
        {
            byte command_groupd = 2;
            return send_HA_command_group(cmd_name, is_set_cmd, command_groupd, cmd_id, pay_load);
        }
        /// <summary>
        /// Waits a fixed 2000 ms each for the ack and for an event whose positions 0, 1, 2 and 11
        /// hold 'P', 'I', the group byte and cmd_id, so only an event for this command id completes
        /// it. The event status is enforced only for groups 2 and 3. The returned CmdTXRX holds the
        /// frame sent, the ack result as RX, and both waiters for callers to inspect.
        /// </summary>
        public CmdTXRX send_HA_command_group(string cmd_name, bool is_set_cmd, byte command_groupd, byte cmd_id, params byte[] pay_load)
        {
            // Bit 7 is the set flag and the group fills the low bits, so groups are expected in
            // 0..127. Examples: a set command in group 2 gives 0x82, and a get in group 3 gives
            // 0x03.
            byte cmd_seq = (byte)(((is_set_cmd ? 1 : 0) << 7) | (command_groupd << 0));
            byte cmd = cmd_id;

            // This byte counts only the payload, while index 4 also counts cmd_seq, cmd and this
            // byte. A 2-byte payload gives a 10-byte frame, length byte 5 and payload length 2; a
            // null or empty payload sends 0 with nothing after it.
            byte length = (byte)((pay_load == null) ? 0 : (pay_load.Length));
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_HA_FEATURE_CMD, 0x00, 0x00, cmd_seq, cmd, length });
            if (pay_load != null && pay_load.Length != 0) lstTX.AddRange(pay_load);
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_HA_FEATURE_CMD);
            ResReadInfo rri_event = new ResReadInfo();
            rri_event.match_seq = new int[] { 0, 1, 2, 11 };
            rri_event.match_data = new byte[] { (byte)'P', (byte)'I', ID_HA_FEATURE_CMD, cmd_id };
            rbParser.addRRI(rri_event);
            CmdTXRX rv = new CmdTXRX() { CMD_NAME = cmd_name, TX = data_TX };
            write(data_TX, "[" + cmd_name + "]", true);
            if (!rri.isHA_OK(2000)) throw new Exception("No response : " + cmd_name);
            if (!rri_event.isHA_event_OK(2000)) throw new Exception("No event response (" + cmd_name + ")");
            if (command_groupd == 2 || command_groupd == 3)
            {
                if (!rri_event.RES_OK) throw new Exception("Response fail (" + cmd_name + ")");
            }
            rv.RX = rri.result;
            rv.rri = rri;
            rv.rri_event = rri_event;
            return rv;
        }
        /// <summary>
        /// Same frame as send_HA_command_group, but the event must also carry notifylen at position
        /// 12 and is awaited for waitms, while the ack wait stays at 2000 ms. No event status is
        /// checked for any group, so callers inspect rri_event themselves.
        /// </summary>
        public CmdTXRX send_HA_command_notify(string cmd_name, bool is_set_cmd, byte command_groupd, byte cmd_id, byte notifylen, int waitms, params byte[] pay_load)
        {
            byte cmd_seq = (byte)(((is_set_cmd ? 1 : 0) << 7) | (command_groupd << 0));
            byte cmd = cmd_id;

            byte length = (byte)((pay_load == null) ? 0 : (pay_load.Length));
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', ID_HA_FEATURE_CMD, 0x00, 0x00, cmd_seq, cmd, length });
            if (pay_load != null && pay_load.Length != 0) lstTX.AddRange(pay_load);
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(ID_HA_FEATURE_CMD);
            ResReadInfo rri_event = new ResReadInfo();
            rri_event.match_seq = new int[] { 0, 1, 2, 11, 12 };
            rri_event.match_data = new byte[] { (byte)'P', (byte)'I', ID_HA_FEATURE_CMD, cmd_id, notifylen };
            rbParser.addRRI(rri_event);
            CmdTXRX rv = new CmdTXRX() { CMD_NAME = cmd_name, TX = data_TX };
            write(data_TX, "[" + cmd_name + "]", true);
            if (!rri.isHA_OK(2000)) throw new Exception("No response : " + cmd_name);
            if (!rri_event.isHA_event_OK(waitms)) throw new Exception("No event response (" + cmd_name + ")");
            rv.RX = rri.result;
            rv.rri = rri;
            rv.rri_event = rri_event;
            return rv;
        }
        /// <summary>
        /// Sends an FG_TEST_CMD frame with raw data and waits only for the ack, for 2000 ms, with
        /// no event and no status check. After the 5-byte header come cmd_id and the data length,
        /// two bytes each in BitConverter order, then the data.
        /// </summary>
        public CmdTXRX send_ANC_TEST_Command_Data(string cmd_name, UInt16 cmd_id, byte[] data)
        {
            // The count is cast through byte before widening, so only its low 8 bits reach the
            // 16-bit field: 300 bytes of data would be announced as 44. data must not be null,
            // because List.AddRange throws ArgumentNullException for it.
            UInt16 data_length = (byte)((data == null) ? 0 : data.Length);
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_TEST_CMD, 0x00, 0x00 });
            lstTX.AddRange(BitConverter.GetBytes(cmd_id));
            lstTX.AddRange(BitConverter.GetBytes(data_length));
            lstTX.AddRange(data);
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_TEST_CMD);
            CmdTXRX rv = new CmdTXRX() { CMD_NAME = cmd_name, TX = data_TX };
            write(data_TX, "[" + cmd_name + "]", true);
            if (!rri.isFG_TEST_OK(2000)) throw new Exception("No response : " + cmd_name);
            rv.RX = rri.result;
            rv.rri = rri;
            return rv;
        }
        public CmdTXRX send_ANC_TEST_Command(string cmd_name, UInt16 cmd_id, params int[] anc_params)
        {
            return send_ANC_TEST_Command(cmd_name, cmd_id, false, anc_params);
        }
        /// <summary>
        /// Packs each int as 4 bytes after cmd_id and a 2-byte length of four times the parameter
        /// count: three parameters give a 12-byte body, a 21-byte frame and length byte 16. The
        /// length passes through byte, so 64 parameters wrap to 0. With has_event, the event must
        /// hold 'P', 'I', the group and the low byte of cmd_id at position 10, and it is awaited
        /// for 1200 ms after the 2000 ms ack wait.
        /// </summary>
        public CmdTXRX send_ANC_TEST_Command(string cmd_name, UInt16 cmd_id, bool has_event, params int[] anc_params)
        {
            UInt16 data_length = (byte)((anc_params == null) ? 0 : anc_params.Length * 4);
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_TEST_CMD, 0x00, 0x00 });
            lstTX.AddRange(BitConverter.GetBytes(cmd_id));
            lstTX.AddRange(BitConverter.GetBytes(data_length));
            foreach (int data in anc_params) lstTX.AddRange(BitConverter.GetBytes(data));
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_TEST_CMD);         
            ResReadInfo rri_event = new ResReadInfo();
            if(has_event)
            {
                rri_event.match_seq = new int[] { 0, 1, 2, 10 };
                rri_event.match_data = new byte[] { (byte)'P', (byte)'I', (byte)Command.FG_TEST_CMD, (byte)cmd_id };
                rbParser.addRRI(rri_event);
            }

            CmdTXRX rv = new CmdTXRX() { CMD_NAME = cmd_name, TX = data_TX };
            write(data_TX, "[" + cmd_name + "]", true);
            if (!rri.isFG_TEST_OK(2000)) throw new Exception("No response : " + cmd_name);
            // An event timeout has three outcomes. The listed run and training commands throw
            // asking for ANC to be on. A name ending with ANC_MP_MODE returns normally with an
            // empty event result, so callers see zero bytes instead of an exception. Anything else
            // throws.
            if (has_event && !rri_event.isFG_TEST_OK(1200))
            {
                if (cmd_id == (byte)Command2.FFA_RUN || cmd_id == (byte)Command2.FB_CMD_CUSTOM_ANC_TRAINING || cmd_id == (byte)Command2.FFA_CMD_CUSTOM_ANC_TRAINING)
                {
                    throw new Exception("Please ANC ON : no response (" + cmd_name + ")");
                } else if (cmd_name.EndsWith("ANC_MP_MODE"))
                {
                    rv.RX = rri.result;
                    rv.rri = rri;
                    rv.rri_event = new ResReadInfo();
                    rv.rri_event.result = new byte[0];
                    return rv;
                }
                else throw new Exception("No event response (" + cmd_name + ")");
            }
            rv.RX = rri.result;
            rv.rri = rri;
            // Without has_event the result's rri_event stays unset; the waiter object created
            // above was never registered with rbParser.
            if(has_event) rv.rri_event = rri_event;
            return rv;
        }

        /// <summary>
        /// The reply must be longer than 36 bytes and is returned from byte 14 on, so at least 23
        /// bytes come back; a 40-byte reply returns 26. A timeout and a short reply both throw.
        /// </summary>
        public byte[] send_Tracer_filter_query(int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_04_Tracer_filter_query  });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_Tracer_filter_query]", true);
            if (!rri.isCT03DebugOK((byte)Command.DEBUG_04_Tracer_filter_query, timeout)) throw new Exception("no response");
            if (rri.result.Length <= 36) throw new Exception("response data error");
            byte[] data_OK = new byte[rri.result.Length - 14];
            Array.Copy(rri.result, 14, data_OK, 0, data_OK.Length);
            return data_OK;
        }
        /// <summary>
        /// Appends task_on_off as given, with no length check; a null makes AddRange throw. Returns
        /// the wait result instead of throwing, so false means no matching debug reply arrived
        /// within timeout.
        /// </summary>
        public bool send_Tracer_filter(byte[] task_on_off, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_03_Tracer_filter});
            lstTX.AddRange(task_on_off);
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_Tracer_filter]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_03_Tracer_filter, timeout);
        }
        /// <summary>
        /// Sends one argument byte in a 7-byte frame with length byte 2, and reports the outcome as
        /// a bool rather than an exception.
        /// </summary>
        public bool send_Tracer_clock_control(byte control_on_off, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_01_Tracer_clock_control, (byte)control_on_off});
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_Tracer_clock_control]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_01_Tracer_clock_control, timeout);
        }
        /// <summary>
        /// Same pattern as send_Tracer_clock_control, using DEBUG_02_Tracer_switch.
        /// </summary>
        public bool send_Tracer_switch(byte switch_on_off, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_02_Tracer_switch, (byte)switch_on_off });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_Tracer_switch]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_02_Tracer_switch, timeout);
        }
        /// <summary>
        /// log_path is sent as one byte and is also echoed in the log tag.
        /// </summary>
        public bool send_TracerLogPath(byte log_path, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_05_Set_Tracer_LOG_Path, log_path });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_TracerLogPath][" + log_path + "]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_05_Set_Tracer_LOG_Path, timeout);
        }
        /// <summary>
        /// Address and value follow the command byte as 4 bytes each in BitConverter order, giving
        /// a 14-byte frame with length byte 9. The log pads both to 8 hex digits, so 0x1F shows as
        /// 0000001F. Returns false on timeout instead of throwing.
        /// </summary>
        public bool send_WriteReg(UInt32 write_address, UInt32 write_value, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_0B_Write_Reg});
            lstTX.AddRange(BitConverter.GetBytes(write_address));
            lstTX.AddRange(BitConverter.GetBytes(write_value));
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[DEBUG_0B_Write_Reg]["+write_address.ToString("X").PadLeft(8,'0')+"]["+ write_value.ToString("X").PadLeft(8, '0') + "]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_0B_Write_Reg, timeout);
        }
        /// <summary>
        /// The 10-byte request gets length byte 5. The reply must be exactly 18 bytes, and the
        /// value is read from bytes 14 to 17 in BitConverter order. A wrong length throws with the
        /// reply dumped in hex, and a timeout throws no_response.
        /// </summary>
        public UInt32 send_ReadReg(UInt32 read_address, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();

            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_0A_Read_Reg });
            lstTX.AddRange(BitConverter.GetBytes(read_address));
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);

            write(data_TX, "[DEBUG_0A_Read_Reg][" + read_address.ToString("X").PadLeft(8, '0') + "]", true);
            if (rri.isCT03DebugOK((byte)Command.DEBUG_0A_Read_Reg, timeout))
            {
                if (rri.result.Length == 18)
                {
                    return BitConverter.ToUInt32(rri.result, 14);
                }
                throw new Exception("response_length_not_enough" + "\r\b" + BitConverter.ToString(rri.result));
            }
            throw new Exception("no_response");
        }
        /// <summary>
        /// enable maps to 0x01 or 0x00, and the wait result is returned as a bool.
        /// </summary>
        public bool send_MicCalibration(bool enable, int timeout = 3000)
        {
            List<byte> lstTX = new List<byte>();
            lstTX.AddRange(new byte[] { (byte)'P', (byte)'A', (byte)Command.FG_DEBUG_CMD, 0x00, 0x00, (byte)Command.DEBUG_08_MIC_CALIBRATION, (byte)(enable == true ? 0x01 : 0x00) });
            byte[] data_TX = lstTX.ToArray();
            data_TX[4] = (byte)(data_TX.Length - 5);
            ResReadInfo rri = rbParser.addRRI(Command.FG_DEBUG_CMD);
            write(data_TX, "[send_MicCalibration][" + enable + "]", true);
            return rri.isCT03DebugOK((byte)Command.DEBUG_08_MIC_CALIBRATION, timeout);
        }



    }
}
