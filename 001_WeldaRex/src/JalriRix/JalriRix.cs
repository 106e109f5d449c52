/*
 * Wraps a ConnectManager and passes port, connection, hearing-aid, DSP, MMI and OTA requests on to
 * the DeviceObj held in its Device property. The getters send a command and check that the reply
 * is long enough. They then read a fixed offset of rri_event.result, or throw an Exception when
 * the reply is short or reports failure. The table readers first read the file-system table to
 * find a flash region, then read it and parse the bytes into MP_Struct or HA_Image. HA
 * notifications from the device are passed on to subscribers as raw bytes through this class's own
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using WeldaRex;
using WeldaRex.audio_tuning;
using WeldaRex.ota_rd;
using WeldaRex.enum_struct;
using WeldaRex.hid;
using WeldaRex.util;
using WeldaRex.enum_struct.ha;
using WeldaRex.hc05;
using static WeldaRex.MMI_Commands;
namespace JalriRix
{
    public class JalriRix
    {
        /// <summary>
        /// Subscribers receive only the payload bytes taken from the device's ResMessage, not the
        /// message object.
        /// </summary>
        public delegate void HAMessageHandler(object sender, byte[] data);
        public event HAMessageHandler onHAMessageNotify;
        /// <summary>
        /// Created with the field initializer, so Device is available in the constructor for the
        /// event subscription, and every forwarding method uses this one manager.
        /// </summary>
        private ConnectManager _cm = new ConnectManager();
        private LogBinMsg _log = LogBinMsg.getLog();
        public JalriRix()
        {
            // Subscribed once per instance and never removed here, so notifications keep arriving
            // for as long as the manager's device raises them.
            _cm.Device.onHAMessageNotify += Device_onHAMessageNotify;                     
        }

        public DeviceObj GetDevice()
        {
            return _cm.Device;
        }

        public void OpenPort(string com, int baudrate)
        {
            // The OTA-mode flag is cleared before opening, then the port is opened as an AWSPP
            // connection with no HID vendor.
            _cm.IsEnterOTAMode = false;
            _cm.openPort(ConnectionType.AWSPP, com, baudrate, HID.VendorType.none);
        }

        public void ClosePort()
        {
            _cm.closePort();
        }

        public bool IsConnected()
        {
            return _cm.IsConnected;
        }

        public void Connecting(string bd_addr)
        {
            _cm.connecting(bd_addr);
        }

        public void Disconnect()
        {
            _cm.disconnectBLE();
        }

        public void SetHC05Param(HC05_SPP_Param param)
        {
            _cm.Device.setHC05Param(param);
        }

        private void Device_onHAMessageNotify(object sender, ResMessage rm)
        {

            // With no subscriber attached, the null-conditional invoke drops the notification
            // without error.
            onHAMessageNotify?.Invoke(sender, rm.getData());
        }
        
        /* JalriRix API */        
        public string Get_BD_Address()
        {
            return _cm.Device.BD_ADDR;
        }

        /// <summary>
        /// Unlike send_HA_command, this variant also sends a command group byte ahead of the
        /// command id.
        /// </summary>
        private DeviceObj.CmdTXRX send_HA_command_group(string cmd_name, bool is_set_cmd, byte command_groupd, byte cmd_id, params byte[] pay_load)
        {            
            return _cm.Device.send_HA_command_group(cmd_name, is_set_cmd, command_groupd, cmd_id, pay_load);   
        }

        public byte[] send_OTA_CMD_READ_MP_DATA(byte mp_id)
        {
            return _cm.Device.send_OTA_CMD_READ_MP_DATA(mp_id);
        }

        private byte[] read_ha_params()
        {
            // The Customer2 entry of the file-system table gives the flash location of the HA
            // parameters, which is read with 20000 as the second argument.
            FileSystemTable fs = _cm.Device.readFileSystemTable();
            List<byte> _content = _cm.Device.readFlash(fs.Customer2, 20000);
            return _content.ToArray();            
        }
        public MP_Struct read_mp_data()
        {
            FileSystemTable fs = _cm.Device.readFileSystemTable();
            List<byte> _content = _cm.Device.readFlash(fs.MP_DATA, 20000);
            // The raw MP_DATA region is parsed by MP_Struct.read into a new object.
            MP_Struct new_mp = new MP_Struct();
            new_mp.read(_content.ToArray());
            return new_mp;
        }

        private DeviceObj.CmdTXRX send_HA_command(string cmd_name, bool is_set_cmd, byte cmd_id, params byte[] pay_load)
        {
            return _cm.Device.send_HA_command(cmd_name, is_set_cmd, cmd_id, pay_load);            
        }

        public bool send_DSP_Command(DeviceObj.CmdTXRX ctr, string cmd_name, byte dsp_cmd, params uint[] dsp_params)
        {
            return _cm.Device.send_DSP_Command(ctr, cmd_name, dsp_cmd, dsp_params);
        }

        public string readImageVersion(byte[] sign)
        {
            return _cm.Device.readImageVersion(sign);
        }

        public bool send_HA_Table(string cmd_name, uint sub_ID, params uint[] dsp_params)
        {
            return _cm.Device.send_HA_Table( cmd_name, sub_ID, dsp_params);
        }

        public byte[] send_OTA_CMD_READ_CUST_INFO(byte cust_id)
        {
            return _cm.Device.send_OTA_CMD_READ_CUST_INFO(cust_id);
        }

        public bool send_MMI_command(byte mmi_cmd, byte[] param)
        {
            return _cm.Device.send_MMI_command(mmi_cmd, param);
        }

        public void send_OTA_CMD_WRITE_MP_DATA(byte mp_id, byte[] data)
        {
            _cm.Device.send_OTA_CMD_WRITE_MP_DATA(mp_id, data);
        }
        public uint getChipID()
        {
            return _cm.Device.getChipID();
        }

        /// <summary>
        /// Returns true only when the MMI command reports success, and false otherwise; any
        /// exception is logged and then rethrown.
        /// </summary>
        public bool DelPairedInfoandPowerOff()
        {
            try
            {
                uint chip_id = getChipID();
                // IS_279 is set for chips detected as either 279 or 281, and decides the MMI code
                // below: 227 for those chips, 8 for all others.
                IS_279 = VersionCheckUtil.is279(chip_id) || VersionCheckUtil.is281(chip_id);
                if (send_MMI_command(IS_279 ? (byte)227 : (byte)8, null))
                {
                    _log.writeText("DelPairedInfoandPowerOff");
                    return true;
                }
            }
            catch(Exception e)
            {
                _log.writeError(e.Message);
                throw e;
            }
            return false;
        }

        public byte[] AW_CMD_Get_User_EQ_Table()
        {
            DeviceObj.CmdTXRX _tx = send_HA_command("Get_User_EQ_Table", false, 0x0d);
            // The EQ payload starts at offset 14 and is 36 bytes long, so a 50-byte minimum (14 +
            // 36) keeps the copy in range.
            if (_tx.rri_event.result.Length < 50)
            {
                throw new Exception("reponse data length not enough");
            }
            byte[] _payload = new byte[36];
            Array.Copy(_tx.rri_event.result, 14, _payload, 0, 36);
            return _payload;
        }
        public void AW_CMD_Set_User_EQ_Table(params byte[] pay_load)
        {
            send_HA_command("Set_User_EQ_Table", true, 0x0d, pay_load);
        }
        public byte AW_CMD_Get_User_EQ_Switch()
        {
            DeviceObj.CmdTXRX _tx = send_HA_command("Get_User_EQ_Switch", false, 0x0c);
            // A reply of at least 15 bytes makes index 14, the switch value, readable.
            if (_tx.rri_event.result.Length < 15)
            {
                throw new Exception("reponse data length not enough");
            }
            return _tx.rri_event.result[14];
        }
        public void AW_CMD_Set_User_EQ_Switch(params byte[] pay_load)
        {
            send_HA_command("Set_User_EQ_Switch", true, 0x0c, pay_load);
        }

        public void AW_CMD_SET_HA_MPTEST_MODE(AW_STATUS status)
        {
            // ON sends payload 0x03; any other status sends 0x00.
            if (status == AW_STATUS.ON)
            {
                send_HA_command("SET_HA_MPTESTMODE_SWITCH_ON", true, 0x12, 0x03);
            }
            else
            {
                send_HA_command("SET_HA_MPTESTMODE_SWITCH_OFF", true, 0x12, 0x00);
            }            
        }

        public void AW_CMD_SET_PURE_TONE_GENERATOR(params byte[] pay_load)
        {
            send_HA_command("Set_Pure_tone_generator", true, 0x0f, pay_load);
        }
        public void AW_CMD_SET_PURE_TONE_GENERATOR_OFF(params byte[] pay_load)
        {
            // Uses the same command id 0x0f as the generator-on call, so the caller's payload is
            // what actually turns the tone off.
            send_HA_command("Set_Pure_tone_generator_OFF", true, 0x0f, pay_load);
        }
        public void AW_CMD_SET_HA_MIC_CHANNEL_MIC1()
        {
            // Mic selection under id 0x25: MIC1 sends 0x02, MIC2 sends 0x01 and dual-mic sends
            // 0x00.
            send_HA_command("SETGET_HA_MIC_CHANNEL_MIC1", true, 0x25, 0x02);
        }
        public void AW_CMD_SET_HA_MIC_CHANNEL_MIC2()
        {
            send_HA_command("SETGET_HA_MIC_CHANNEL_MIC2", true, 0x25, 0x01);
        }
        public void AW_CMD_SET_HA_MIC_CHANNEL_Dual_MIC()
        {
            send_HA_command("SETGET_HA_MIC_CHANNEL_Dual_Mic", true, 0x25, 0x00);
        }
        public byte AW_CMD_GET_HA_MIC_CHANNEL()
        {
            // The returned byte is the raw channel code, matching the values written by the three
            // setters above (0x02, 0x01, 0x00).
            DeviceObj.CmdTXRX _tx = send_HA_command("GET_HA_MIC_CHANNEL", false, 0x25);
            if (_tx.rri_event.result.Length < 15)
            {
                throw new Exception("reponse data length not enough");
            }
            return _tx.rri_event.result[14];
        }
        public bool AW_MP_WRITE_HA_HWIO_TABLE(MP_Struct.HA_HW_IO hA_HW_IO)
        {
            // Each table is serialized with toBinaryData and converted by
            // ByteArrayToCommandU24List. It is then sent as an HA table under sub ID 0x690007, or
            // 0x690008 and 0x690009 for the next two.
            return send_HA_Table(HA_DSPID.DSPSUBID.MP_WRITE_HA_HWIO_TABLE.ToString(), 0x690007, HA_DSPID.ByteArrayToCommandU24List(hA_HW_IO.toBinaryData().ToList()));
        }
        public bool AW_MP_WRITE_HA_ADDAGAIN_TABLE(MP_Struct.HA_ADDA_GAIN hA_ADDA_GAIN)
        {
            return send_HA_Table(HA_DSPID.DSPSUBID.MP_WRITE_HA_ADDAGAIN_TABLE.ToString(), 0x690008, HA_DSPID.ByteArrayToCommandU24List(hA_ADDA_GAIN.toBinaryData().ToList()));
        }
        public bool AW_MP_WRITE_HA_HTEST_SPEAKER(MP_Struct.HA_HTSR hA_HTSR)
        {
            return send_HA_Table(HA_DSPID.DSPSUBID.MP_WRITE_HA_HTEST_SPEAKER.ToString(), 0x690009, HA_DSPID.ByteArrayToCommandU24List(hA_HTSR.toBinaryData().ToList()));
        }
        public bool AW_CMD_DSP_SWITCH_MIC1()
        {
            // DSP command 0x69 with parameter 0x030936 selects the mic: 0 for MIC1, 1 for MIC2. A
            // null CmdTXRX is passed.
            return send_DSP_Command(null, "DSP_SWITCH_MIC1", 0x69, 0x030936, 0x000000);
        }
        public bool AW_CMD_DSP_SWITCH_MIC2()
        {
            return send_DSP_Command(null, "DSP_SWITCH_MIC2", 0x69, 0x030936, 0x000001);
        }
        public bool AW_CMD_PASS_THROUGH_MODE(AW_STATUS status)
        {
            // Pass-through uses parameter 0x030E00 with 1 for ON and 0 for any other status.
            if(status == AW_STATUS.ON)
            {
                return send_DSP_Command(null, "PASS_THROUGH_MODE_ON", 0x69, 0x030E00, 0x000001);
            }
            else
            {
                return send_DSP_Command(null, "PASS_THROUGH_MODE_OFF", 0x69, 0x030E00, 0x000000);
            }
        }
        public bool AW_CMD_FACTORY_RESET()
        {
            // Sends MMI code 228 with no parameters and returns whether the device accepted it.
            return send_MMI_command(228, null);
        }
        public byte[] readOTACusstID()
        {
            // Custom-info id 21 is read here and id 15 in readGRSStatus; both return the raw reply
            // bytes.
            return send_OTA_CMD_READ_CUST_INFO(21);
        }
        public byte[] readGRSStatus()
        {
            return send_OTA_CMD_READ_CUST_INFO(15);
        }
        public string readDSPImageVer()
        {
            // Looks up the image version using the DSP2_Code signature.
            return readImageVersion(ImageSignature.DSP2_Code);
        }

        public void AW_CMD_Get_Feedback_Status_Left()
        {
            // Channel byte 0x01 (left) in group 0x02, command 0x18. Success needs result[12] == 1
            // and result[13] != 1, so [1,0] returns normally, [1,1] throws, and any other
            // result[12] throws.
            DeviceObj.CmdTXRX _tx = send_HA_command_group("Get_Feedback_Status[Left]", false, 0x02, 0x18, 0x01);
            // The 14-byte minimum makes index 13 readable.
            if (_tx.rri_event.result.Length < 14)
            {
                throw new Exception("reponse data length not enough");
            }            
            if (_tx.rri_event.result[12] == 1)
            {                
                if (_tx.rri_event.result[13] == 1)
                {
                    throw new Exception("GetFeedbackStatus reponse Fail");
                }                                    
            }
            else
            {
                throw new Exception("GetFeedbackStatus reponse Fail");
            }            
        }
        public void AW_CMD_Get_Feedback_Status_Right()
        {
            // Same check as the left-side call, with channel byte 0x02.
            DeviceObj.CmdTXRX _tx = send_HA_command_group("Get_Feedback_Status[Right]", false, 0x02, 0x18, 0x02);
            if (_tx.rri_event.result.Length < 14)
            {
                throw new Exception("reponse data length not enough");
            }
            if (_tx.rri_event.result[12] == 1)
            {
                
                if (_tx.rri_event.result[13] == 1)
                {
                    throw new Exception("GetFeedbackStatus reponse Fail");
                }                                     
            }
            else
            {
                throw new Exception("GetFeedbackStatus reponse Fail");
            }
        }
        public void AW_CMD_Get_Feedback_Status_Stereo()
        {
            // Same check as the left-side call, with channel byte 0x03 for stereo.
            DeviceObj.CmdTXRX _tx = send_HA_command_group("Get_Feedback_Status[Stereo]", false, 0x02, 0x18, 0x03);
            if (_tx.rri_event.result.Length < 14)
            {
                throw new Exception("reponse data length not enough");
            }
            if (_tx.rri_event.result[12] == 1)
            {
                
                if (_tx.rri_event.result[13] == 1)
                {
                    throw new Exception("GetFeedbackStatus reponse Fail");
                }                                      
            }
            else
            {
                throw new Exception("GetFeedbackStatus reponse Fail");
            }
        }

        public void AW_CMD_WRITE_HA_NRBG(byte[] data)
        {
            // MP data ids 216 to 219 are used for NRBG, HW IO, ADDA gain and HTSR. The bytes are
            // written as given, unlike the AW_MP_WRITE_* methods, which convert the table and send
            // it through send_HA_Table.
            send_OTA_CMD_WRITE_MP_DATA(216, data);
        }   
        
        public void AW_CMD_WRITE_HA_HW_IO(byte[] data)
        {
            send_OTA_CMD_WRITE_MP_DATA(217, data);
        }
        public void AW_CMD_WRITE_HA_ADDA_GAIN(byte[] data)
        {
            send_OTA_CMD_WRITE_MP_DATA(218, data);
        }
        public void AW_CMD_WRITE_HA_HTSR(byte[] data)
        {
            send_OTA_CMD_WRITE_MP_DATA(219, data);
        }
        public bool AW_CMD_DSP_WRITE_HA_MODE_EQ(byte[] source)
        {
            // DSP tables are sent through send_HA_Table under sub IDs 0x690005 (mode EQ), 0x690004
            // (user EQ) and 0x690003 (WDRC).
            return send_HA_Table(HA_DSPID.DSPSUBID.DSP_WRITE_HA_MODE_EQ.ToString(), 0x690005, HA_DSPID.ByteArrayToCommandU24List(source.ToList()));
        }
        public bool AW_CMD_DSP_SET_VOLUME_INDEX(byte[] source)
        {
            // Goes straight to the device's send_HA_Command (capital C) with id 0x03010a instead
            // of the table path; the user-EQ switch below does the same with 0x030800.
            return _cm.Device.send_HA_Command(HA_DSPID.DSPSUBID.DSP_SET_Volume_Index.ToString(), 0x03010a, HA_DSPID.ByteArrayToCommandU24List(source.ToList()));
        }        
        public bool AW_CMD_DSP_WRITE_HA_USER_EQ(byte[] source)
        {
            return send_HA_Table(HA_DSPID.DSPSUBID.DSP_WRITE_HA_USER_EQ.ToString(), 0x690004, HA_DSPID.ByteArrayToCommandU24List(source.ToList()));
        }
        public bool AW_CMD_DSP_USER_EQ_SWITCH(byte[] source)
        {
            return _cm.Device.send_HA_Command(HA_DSPID.DSPSUBID.DSP_User_EQ_switch.ToString(), 0x030800, HA_DSPID.ByteArrayToCommandU24List(source.ToList()));
        }
        public bool AW_CMD_DSP_WRITE_HA_WDRC_TABLE(byte[] source)
        {
            return send_HA_Table(HA_DSPID.DSPSUBID.DSP_WRITE_HA_WDRC_TABLE.ToString(), 0x690003, HA_DSPID.ByteArrayToCommandU24List(source.ToList()));
        }        
        public byte[] AW_CMD_GET_APP_MODE_EQ_TABLE(int index)
        {
            // Reads and parses the whole Customer2 region on every call, and index then picks the
            // mode table from the parsed parameters.
            HA_Image ha_img = new HA_Image(read_ha_params());
            return ha_img.APParameter.GetCommandModetable(index);
        }

        public byte[] AW_CMD_GET_DSP_WDRCT_TABLE(int index)
        {            
            HA_Image ha_img = new HA_Image(read_ha_params());
            // Same full read as the mode-EQ getter, returning the WDRC table selected by index.
            return ha_img.DSPParameter_WDRCTable.GetCommandWDRCTtable(index);
        }

        /// <summary>
        /// Static, so port enumeration needs no instance or open connection; key is passed
        /// unchanged to getPortALL.
        /// </summary>
        public static Dictionary<string, string> Get_COMPORTS(string key)
        {
            SetupApiObj _cs = new SetupApiObj();
            return _cs.getPortALL(key);            
        }

        public byte AW_CMD_GET_MODE_INDEX()
        {
            // Id 0x05 serves both get and set; the mode index is the byte at offset 14, guarded by
            // the 15-byte minimum.
            DeviceObj.CmdTXRX _tx = send_HA_command("SetGet_Mode_Index", false, 0x05);
            if (_tx.rri_event.result.Length < 15)
            {
                throw new Exception("reponse data length not enough");
            }
            return _tx.rri_event.result[14];
        }

        public void AW_CMD_SET_MODE_INDEX(byte modex_index)
        {                      
            // The index is wrapped as a single-byte payload for the set command.
            byte[] source = new byte[1]{ modex_index };
            send_HA_command("Set_Mode_Index", true, 0x05, source);
        }
    }
}
