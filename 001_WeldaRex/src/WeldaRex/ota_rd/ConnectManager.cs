/*
 * Opens, connects and closes links to a target device over serial, SPP, HID, HC05 or BLE dongle
 * transports, choosing the path from the ConnectionType that openPort stores. The class owns one
 * instance each of the BLE112 dongle, the BLE267 object, the DeviceObj and the HID object. UART,
 * SPP, SPP2, AWSPP2 and HID are marked connected inside openPort, the HID path only if its probe
 * succeeds; AWSPP, BLE112 and BLE267 only open the adapter, and a later connecting call reaches
 * the remote device. disconnectBLE and closePort tear down using the same stored type. Every state
 * change goes through ChangeConnectionStatus, which updates IsConnected and raises
 * ConnectionStatusEvent.
 */
using System;
using WeldaRex.audio_tuning;
using WeldaRex.enum_struct;
using System.Threading;

namespace WeldaRex.ota_rd
{
    public class ConnectManager
    {
        private WeldaRex.ble112.BLE112DevObj _ble112dev = new WeldaRex.ble112.BLE112DevObj();
        private ble267.BLE267Obj _ble267dev = new ble267.BLE267Obj(921600);
        private DeviceObj _dev = new DeviceObj();
        private WeldaRex.hid.HID _hid = new WeldaRex.hid.HID();

        /// <summary>
        /// When true, each successful connect path sends send_OTA_MODE(true). Callers must set it
        /// before openPort or connecting for it to take effect.
        /// </summary>
        public bool IsEnterOTAMode = true;

        private LogBinMsg _log = LogBinMsg.getLog();
        public static bool IS_RD_VERSION;

        /// <returns> return whether is HCI mode or not</returns>
        public Boolean isHCIMode(string com, int baudrate)
        {
            // Returns true only if both open and reset(500) finish without an exception. Any
            // exception is logged and gives false, and the finally block closes the port either
            // way, so the probe never leaves it open.
            try
            {
                _ble267dev.open(com, baudrate);
                _ble267dev.reset(500);
                return true;
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                return false;
            }
            finally
            {
                _ble267dev.close();
            }
        }

        public void openPort(ConnectionType ct, string com, int baudrate, hid.HID.VendorType vt)
        {
            // The type is stored before anything can throw, so closePort still picks the matching
            // teardown after a failed open.
            _ct = ct;
            _dev.disableBLEMode();
            _dev.clearCacheData();
            _dev.ConnectType = _ct;

            if (ct == ConnectionType.UART)
            {
                _dev.open(com, baudrate, false, true, false, 409600);//每次開Com Port 都會把BLE cache data清空
                ChangeConnectionStatus = true;
            }
            else if (ct == ConnectionType.AWSPP2)
            {
                _dev.open(com, baudrate, false, true, false, 409600);//register callback function COM

                // The max-length request doubles as a liveness probe. AWSPP2 and SPP probe before
                // asking for OTA mode, while SPP2 sends OTA mode first and probes afterwards.
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(988u, 2680).IS_OK)
                {
                    throw new System.Exception("No Response");
                }
                if (IsEnterOTAMode)
                {
                    _dev.send_OTA_MODE(true);
                }
                ChangeConnectionStatus = true;
            }
            else if (ct == ConnectionType.SPP)
            {
                _dev.openSPP(com, baudrate, true);
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(640u, 2680).IS_OK)
                {
                    throw new System.Exception("No Response");
                }
                //MP CMD304 ENABLE FM CALIBRATION MODE 修正:267+
                if (VersionCheckUtil.is267(_dev.readChipID()) || VersionCheckUtil.is267g(_dev.readChipID()))
                {
                    _dev.send_MMI_command(0x56, new byte[1]); //BR/EDR Legacy Inquiry Scan Enable
                    _dev.send_MMI_command(0x81, new byte[2]); //Class 0x8104:Mobile phone 266 0x04 267 2byte
                }
                if (IsEnterOTAMode)
                {
                    _dev.send_OTA_MODE(true);
                }
                ChangeConnectionStatus = true;
            }
            else if (ct == ConnectionType.SPP2)
            {
                _dev.openSPP2(com);
                if (IsEnterOTAMode)
                {
                    _dev.send_OTA_MODE(true);
                }
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(640u, 2680).IS_OK)
                {
                    throw new System.Exception("No Response");
                }
                ChangeConnectionStatus = true;
            }
            else if (ct == ConnectionType.AWSPP)
            {
                // The AWSPP, BLE112 and BLE267 branches leave the connection status unchanged; it
                // only becomes true in a later connecting call.
                string addr = "9,24";
                _dev.openHC05(com, baudrate, addr, "0000", 3);
            }
            else if (ct == ConnectionType.BLE112)
            {
                _ble112dev.open(com);
            }
            else if (ct == ConnectionType.BLE267)
            {
                _ble267dev.open(com, baudrate);
                _ble267dev.reset(3000);
            }
            else if (ct == ConnectionType.HID)//支援HID
            {
                // For FT260, the UART is configured at the given baud rate and the MCU kept alive,
                // then the code waits 1000 ms before reading the UART settings back.
                _hid.connect(com, vt);
                if(_hid.getVendorType() == hid.HID.VendorType.FT260)
                {
                    _hid.ftdi_ConfigureUART((uint)baudrate);
                    _hid.ftdi_keep_MCU_alive(true);
                    Thread.Sleep(1000);
                    _hid.ftdi_GetUARTSettings();
                }
                _dev.enableHIDMode(_hid);
                uint maxLen;
                if(_hid.getVendorType() == hid.HID.VendorType.FT260)
                {
                    // The tracer-off command gets two tries with a 1000 ms timeout each, and only
                    // a second failure throws. For FT260, OTA mode is sent before the max-length
                    // probe.
                    if (!_dev.send_Tracer_switch(false, 1000))
                    {
                        _log.log("retry_first_command==============================tracer_switch_off");
                        if (!_dev.send_Tracer_switch(false, 1000))
                        {
                            throw new System.Exception("No Response");
                        }
                    }
                    if (IsEnterOTAMode)
                    {
                        _dev.send_OTA_MODE(true);
                    }
                }
                else if (_hid.getVendorType() == hid.HID.VendorType.AWTXm)
                {
                    bool ok = _dev.HIDObj.MXIC_GetMode_IsAPP();
                    _log.log("MXIC_GetMode_IsAPP=" + ok.ToString());
                    // An AWTXm device that is not in APP mode is marked connected and returned
                    // early, with no probe and no OTA mode.
                    if(!ok)
                    {
                        ChangeConnectionStatus = true;
                        //to Run Loader for External Flash Programming
                        return;
                    }
                }
                // Every HID vendor that reaches this point uses 240 as the maximum length and gets
                // one retry of the probe.
                maxLen = 240u;
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(maxLen, 1000).IS_OK)//for transfering data to remote by host with L2CAP fixed channel 0x0004
                {
                    _log.log("retry_first_command==============================");
                    if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(maxLen, 1000).IS_OK)
                    {
                        throw new System.Exception("No Response");
                    }
                }

                ChangeConnectionStatus = true;
            }
            else
            {
                // Any other type throws here, but _ct already holds it for closePort.
                throw new System.Exception("unknown ConnectionType : " + _ct.ToString());
            }
        }

        /// <summary>
        /// Set only by connecting(byte[], byte) and used within that call.
        /// </summary>
        private byte[] _ble_bd_addr;

        public void closePort()
        {
            _log.log("closePort ing");
            try
            {
                // Protocol-level disconnects run only while connected, but the HID handle is
                // closed regardless. The finally block always clears the status and closes the
                // adapter matching _ct, even when a disconnect threw; that exception still
                // propagates, and "closePort done" is then not logged.
                if (_isConnected)
                {//斷線
                    if (_ct == ConnectionType.BLE267)
                    {
                        _ble267dev.disconnect(_dev.getBLE267Connection());
                    }
                    else if (_ct == ConnectionType.BLE112)
                    {
                        _ble112dev.disconnect(_dev.getBLE112Connection());
                        // After the recorded BLE112 handle, every other handle from 0 to 7 is also
                        // disconnected.
                        for (byte i = 0; i < 8; i++)
                        {
                            if (i != _dev.getBLE112Connection())
                            {
                                _ble112dev.disconnect(i);
                            }
                        }
                    }
                    else if (_ct == ConnectionType.AWSPP)
                    {
                        _dev.sendAT_DisConnect(false);
                    }
                    else if (_ct == ConnectionType.AWSPP2)
                    {
                        //Com Port 被close前 Send REMOTE_SET_MODE = OFF, DG_DISCONNECT_CTRL_MSG = connectionOne;
                        byte connectionOne = 0xFF;
                        _dev.send_TX_DG_DISCONNECT_EX(connectionOne, 3000);//AT2CHIP disconnect
                    }
                    else if (_ct == ConnectionType.HID)
                    {
                        try
                        {
                            // Only RTK and AWTXm vendors get remote mode switched off. Errors are
                            // swallowed so that _hid.close() below still runs.
                            if (_hid.getVendorType() == hid.HID.VendorType.RTK || _hid.getVendorType() == hid.HID.VendorType.AWTXm)
                            {
                                _dev.send_REMOTE_SET_MODE(false, 500);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                if (_ct == ConnectionType.HID)
                {
                    _hid.close();
                }
            }
            finally
            {
                ChangeConnectionStatus = false;
                if (_ct == ConnectionType.BLE267)
                {
                    _ble267dev.close();
                }
                else if (_ct == ConnectionType.BLE112)
                {
                    _ble112dev.close();
                }
                else
                {
                    // Every type other than BLE267 and BLE112, HID included, closes through
                    // DeviceObj.
                    _dev.close(false);
                }
            }

            _log.log("closePort done");
        }

        /// <summary>
        /// Used after openPort for the HC05 path; _ct is not checked. The sequence is AT connect, a
        /// max-length probe of 256, optional OTA mode, and then the connected status.
        /// </summary>
        public void connecting(string HC05_BD_ADDR)
        {
            _dev.disableBLEMode();
            _dev.clearCacheData();
            _dev.sendAT_Connect(HC05_BD_ADDR);
            if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(256u, 2680).IS_OK)
            {
                throw new System.Exception("No response");
            };
            if (IsEnterOTAMode)
            {
                _dev.send_OTA_MODE(true);
            }
            ChangeConnectionStatus = true;
        }

        /// <summary>
        /// Branches on the type stored by openPort. For UART, SPP, SPP2 and AWSPP, it only stores
        /// the address and clears the cache.
        /// </summary>
        public void connecting(byte[] ble_bd_addr, byte addr_type)
        {
            _ble_bd_addr = ble_bd_addr;
            _dev.clearCacheData();
            if (_ct == ConnectionType.BLE112)
            {
                _dev.disableBLEMode();
                // BLE mode stays off while the dongle connects, and is enabled only afterwards
                // with the returned handle, which disconnectBLE and closePort later read back.
                byte connection = _ble112dev.connect(_ble_bd_addr, addr_type);
                _dev.enableBLEMode(_ble112dev);
                _dev.setBLE112Connection(connection);
                // With the LED demo flag set, the probe and OTA mode are skipped, but the link is
                // still marked connected.
                if (!FunctionFlag.IS_CHROMA_LED_DEMO_ENABLE)
                {
                    if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(320u, 2680).IS_OK)
                    {
                        throw new System.Exception("No response");
                    };
                    if (IsEnterOTAMode)
                    {
                        _dev.send_OTA_MODE(true);
                    }
                }
                ChangeConnectionStatus = true;
            }
            else if (_ct == ConnectionType.BLE267)
            {
                _dev.disableBLEMode();
                try
                {
                    byte[] connection = _ble267dev.connect(_ble_bd_addr, addr_type);
                    _dev.enableBLEMode(_ble267dev);
                    _dev.setBLE267Connection(connection);
                    if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(320u, 2680).IS_OK)
                    {
                        throw new System.Exception("No response");
                    };
                    if (IsEnterOTAMode)
                    {
                        _dev.send_OTA_MODE(true);
                    }
                    ChangeConnectionStatus = true;
                }
                catch (Exception ex)
                {
                    // Any failure in the BLE267 sequence is logged through the device and rethrown
                    // with a retry hint, and the status stays as it was.
                    _dev.error(ex);
                    throw new System.Exception("Please Try Again.\n" + ex.Message);
                }
            }
            else if (_ct == ConnectionType.AWSPP2 || _ct == ConnectionType.HID)
            {
                byte connectionOne = 0xFF;
                byte connectionNone = 0x00;
                // The remote link is requested through the local chip with fixed connection ids of
                // 0x00 and 0xFF.
                _dev.send_TX_DG_CREATE_CONNECT_EX(connectionNone, connectionOne, _ble_bd_addr, 3000);//AT2CHIP connect
                DateTime ddd = DateTime.Now;
                Boolean b = false;
                // Polling sleeps before each check, so checks fall near 2, 4, 6, 8 and 10 s. After
                // the first true, one more check follows a second later, and that result decides.
                // For example, true at 4 s and false at 5 s ends in "Not connect yet".
                while (DateTime.Now.Subtract(ddd).TotalSeconds < 10)
                {
                    System.Threading.Thread.Sleep(2000);
                    b = _dev.get_IS_REMOTE_CONNECTED();
                    if (b)
                    {
                        System.Threading.Thread.Sleep(1000);//double check after 1 sec
                        b = _dev.get_IS_REMOTE_CONNECTED();
                        break;
                    }
                }
                if (b)
                {
                    // Remote mode is switched on before the OTA mode request and the probe, which
                    // then travel to the remote device.
                    _dev.send_REMOTE_SET_MODE(true, 3000);
                    if (IsEnterOTAMode)
                    {
                        _dev.send_OTA_MODE(true);
                    }
                    if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240u, 2680).IS_OK)
                    {
                        throw new System.Exception("No Response");
                    }
                    ChangeConnectionStatus = true;
                }
                else
                {
                    throw new System.Exception("Not connect yet");
                }
            }
        }

        public void disconnectBLE()
        {
            // For BLE267, BLE112 and AWSPP, the status is cleared before the disconnect is sent,
            // so listeners hear of it even if the disconnect throws. The AWSPP2/HID branch leaves
            // the status unchanged.
            if (_ct == ConnectionType.BLE267)
            {
                ChangeConnectionStatus = false;
                _ble267dev.disconnect(_dev.getBLE267Connection());
            }
            else if (_ct == ConnectionType.BLE112)
            {
                ChangeConnectionStatus = false;
                _ble112dev.disconnect(_dev.getBLE112Connection());
                // As in closePort, all other BLE112 handles from 0 to 7 are dropped too.
                for (byte i = 0; i < 8; i++)
                {
                    if (i != _dev.getBLE112Connection())
                    {
                        _ble112dev.disconnect(i);
                    }
                }
            }
            else if (_ct == ConnectionType.AWSPP)
            {//HC05用AT Command全部都會關連線，再依bool決定是否要蓋連線失敗的旗標
                ChangeConnectionStatus = false;
                _dev.sendAT_DisConnect(true);
            }
            else if (_ct == ConnectionType.AWSPP2 || _ct == ConnectionType.HID)
            {
                //AT2CHIP關連線：要記得先Send REMOTE_SET_MODE=OFF
                _dev.send_REMOTE_SET_MODE(false, 1200);
                byte connectionOne = 0xFF;
                _dev.send_TX_DG_DISCONNECT_EX(connectionOne, 3000);//AT2CHIP disconnect
            }
        }

        private ConnectionType _ct;
        private bool _isConnected;

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public event ConnectionStatusEventHandler ConnectionStatusEvent;
        public delegate void ConnectionStatusEventHandler(ConnectManager cm, bool isConnected);

        /// <summary>
        /// Write-only. Each assignment raises the event, even when the value is unchanged, and
        /// handlers run synchronously on the calling thread, inside connect and close calls.
        /// </summary>
        private bool ChangeConnectionStatus
        {
            set
            {
                _isConnected = value;
                // The event field is null when there are no subscribers, which this check covers.
                if (ConnectionStatusEvent != null)
                {
                    ConnectionStatusEvent(this, _isConnected);
                }
            }
        }

        public ble112.BLE112DevObj BLE112
        {
            get
            {
                return _ble112dev;
            }
        }

        public ble267.BLE267Obj BLE267
        {
            get
            {
                return _ble267dev;
            }
        }

        public WeldaRex.audio_tuning.ConnectionType ConnectionType
        {
            get
            {
                return _ct;
            }
        }

        /// <summary>
        /// Returns the owned instance, so callers work on the same object that this class opens and
        /// closes.
        /// </summary>
        public DeviceObj Device
        {
            get
            {
                return _dev;
            }
        }
    }
}
