/*
 * Wraps one WeldaRex device connection, opened over a serial port by open, and turns each public
 * call into one or more timed device commands. Mode switching is shared: setRemoteMode reads the
 * current mode through isRemote, sends the change, waits for a reply, then reads the mode again,
 * and the address read and both factory resets call it before their own command. Every method
 * locks the instance, so commands from different threads never interleave. Failures in open,
 * connect, disconnect and mode changes reach the caller as exceptions, while close only logs them.
 */
using System;
using WeldaRex;
namespace VELROVIO
{
    public class AW_Adapter
    {
        private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Every method goes through this one device object; open reopens it rather than replacing
        /// it.
        /// </summary>
        private WeldaRex.DeviceObj _dev = new WeldaRex.DeviceObj();

        public enum UART_Connection_Status
        {
            Connected = 0,
            Disconnect
        }
        public enum UART_Mode
        {
            Remote = 0,
            Local,
            ISP
        }


        /// <summary>
        /// Synchronized locks on this instance and is re-entrant, so setRemoteMode and isRemote can
        /// run inside other locked methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void open(string com, int baudrate = 921600)
        {
            try
            {
                // Closing first lets open be called again, for example with a different port or
                // baud rate.
                if (_dev.isOpen())
                {
                    _dev.close(false);
                }
                _dev.openSPP(com, baudrate, true);
            }
            catch (Exception ex)
            {
                // The port is closed before the error goes to the caller, so no half-opened
                // connection is left behind.
                close();
                throw ex;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AW_DONGLE_AUDIO_CTRL_SET(byte cmd_id)
        {
            _dev.send_CT_11_DONGLE_AUDIO_CTRL(cmd_id, 3000);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void close()
        {
            try
            {
                _dev.close(false);
            }
            catch (Exception ex)
            {
                // Close errors are only logged, which lets open's error path call close without
                // masking the original exception.
                _log.writeError(ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void disconnect()
        {
            try
            {
                byte not_care_dongle_conn_id = 255;
                _dev.send_TX_DG_DISCONNECT_EX(not_care_dongle_conn_id, 3000);
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                throw ex;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void connect(byte[] bd_addr, int time)
        {
            try
            {
                
                byte reconnect_link_id = 0;
                byte not_care_dongle_conn_id = 255;

                _dev.send_TX_DG_CREATE_CONNECT_EX(reconnect_link_id, not_care_dongle_conn_id, bd_addr, time);

            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                throw ex;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public UART_Mode AW_GET_REMOTE_MODE()
        {
            // The cast uses the returned value: 0 is Remote, 1 Local, 2 ISP.
            return (UART_Mode)_dev.send_REMOTE_GET_MODE(1500);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public UART_Connection_Status AW_GET_REMOTE_CONNECT_STATUS()
        {
            return (UART_Connection_Status)_dev.send_REMOTE_GET_CONNECT_STATUS(1500);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AW_SET_REMOTE_MODE(bool is_remote)
        {
            // Unlike setRemoteMode, this always sends the change, skips the check afterwards and
            // clears the device's cached data.
            _dev.send_REMOTE_SET_MODE( is_remote, 1200);
            // The read-max-len request acts as a check that the device still answers after the
            // mode change; a failed reply throws.
            if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240, 2680).IS_OK)
                throw new Exception("No Response");
            _dev.clearCacheData();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AW_MMI_FACTORY_RESET()
        {
            bool is_remote = false;
            setRemoteMode(is_remote);
            // In Local mode a failed or missing reply is rethrown to the caller.
            try { if (!_dev.send_MMI_command((byte)228, null, 3000)) throw new Exception("No response"); }
            catch (Exception ex) { if (!is_remote) throw ex; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void setRemoteMode( bool is_remote)
        {
            // Nothing is sent when the device is already in the requested mode, for example asking
            // for Local while already Local.
            if (isRemote() == is_remote)
                return;
            _dev.send_REMOTE_SET_MODE( is_remote, 1200);
            if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240, 2680).IS_OK)
                throw new Exception("No Response");
            // The mode is read back, so a change the device ignored still throws.
            if (isRemote() != is_remote)
                throw new Exception("Change to " + (is_remote ? "Remote" : "Local") + " fail");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private bool isRemote()
        {
            return _dev.send_REMOTE_GET_MODE(1500) == ZENLEVIO.AW_HID_OTA.HID_Mode.Remote;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public string AW_READ_BD_ADDRESS(bool is_headset)
        {
            setRemoteMode(is_headset);
            // The mode chosen by is_headset decides which side answers; MP data item 1 is
            // formatted by Utils.getBdAddrText.
            return Utils.getBdAddrText(_dev.send_OTA_CMD_READ_MP_DATA(1));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AW_MMI_FACTORY_RESET_ALL()
        {
            bool is_remote = true;
            setRemoteMode(is_remote);
            // In Remote mode a failed or silent reset is ignored; only errors from setRemoteMode
            // escape.
            try { if (!_dev.send_MMI_command((byte)228, null, 3000)) throw new Exception("No response"); }
            catch (Exception ex) { if (!is_remote) throw ex; }
            
            is_remote = false;
            // The Local reset runs second and, unlike the first, rethrows on failure.
            setRemoteMode(is_remote);
            try { if (!_dev.send_MMI_command((byte)228, null, 3000)) throw new Exception("No response"); }
            catch (Exception ex) { if (!is_remote) throw ex; }
        }
    }
}
