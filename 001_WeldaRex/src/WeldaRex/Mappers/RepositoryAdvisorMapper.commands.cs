/*
 * Builds controller command packets and turns their replies into return values or exceptions. Each
 * method lays out a packet as type byte 0x01, the two-byte opcode that AdvisorObserver.SetRole
 * builds from OGF and OCF, a parameter length byte and the parameters. It passes the packet to
 * FlushAnnotation, then blocks in EnableAnnotation until the receive path flags a reply or the
 * wait times out. Most methods read the reply from m_PrototypeHelper and check byte 0 as a status;
 * a few parse configurationHelper, the whole received event, at fixed offsets. Calls must not
 * overlap, because they share these reply slots and FlushAnnotation resets them for each packet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Mappers
{

    public partial class RepositoryAdvisorMapper
    {
        #region <HCI_CMD_READ_LOOPBACK_MODE>

        /// <summary>
        /// Sends the command with no parameters and returns byte 1 of m_PrototypeHelper, the byte
        /// after the status. The status byte is not compared with zero here; only the reply length
        /// is checked.
        /// </summary>
        public byte HCI_Read_Loopback_Mode()
        {
            //HCI_READ_LOOPBACK_MODE
            byte OGF = 0x06;
            UInt16 OCF = 0x01;
            // SetRole packs the group number and command number into one 16-bit opcode.
            // BitConverter.GetBytes emits it in host byte order, low byte first on a little-endian
            // machine, and those two bytes become bytes 1 and 2 of the packet.
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            // Packet type byte. For packets starting with 0x01, FlushAnnotation copies bytes 1 and
            // 2 into merchantHelper, so a timeout log can show which opcode went unanswered.
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            // The length byte counts only the parameters after it. A command with no parameters
            // sends 0, and the whole packet is 4 bytes.
            cmd_Byte.Add(0x00); //data_len

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            // The string is only a label for the send log. EnableAnnotation then waits with its
            // default of 3000 ms and throws if no reply is flagged, so the lines below only run
            // once a reply has been stored.
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(55640));
            EnableAnnotation();

            // Checked before indexing byte 1, so a null slot or a reply that holds only a status
            // byte ends in this exception instead of an index error.
            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length < 2)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55688));

            byte Loopback_Mode = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[1];

            return Loopback_Mode;
        }

        /// <summary>
        /// Sends the mode as the single parameter byte (length 1, 5-byte packet). Throws when byte
        /// 0 of the reply is nonzero, appending the status formatted with the format string that
        /// every status message in this class uses.
        /// </summary>
        public void HCI_Write_Loopback_Mode(byte loopback_mode)
        {
            //HCI_WRITE_LOOPBACK_MODE
            byte OGF = 0x06;
            UInt16 OCF = 0x02;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x01); //data_len

            cmd_Byte.Add(loopback_mode);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(55772));
            EnableAnnotation();

            // Byte 0 of the reply is the status: 0x00 means success, and any other value becomes
            // part of the exception text.
            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(55822) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));


        }

        #endregion

        #region <HCI_CMD_ENABLE_DEVICE_UNDER_TEST_MODE>

        /// <summary>
        /// Sends a parameterless command and only waits for the reply. No status is compared, so
        /// this returns normally for any reply that arrives in time and throws only when
        /// EnableAnnotation times out.
        /// </summary>
        public void HCI_Enable_Device_Under_Test_Mode()
        {
            byte OGF = 0x06;
            UInt16 OCF = 0x03;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //data_len

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(55894));
            EnableAnnotation();
        }

        #endregion

        #region <HCI_CMD_WRITE_SIMPLE_PAIRING_DEBUG_MODE>

        /// <summary>
        /// Same packet shape as HCI_Write_Loopback_Mode (one parameter byte, length 1) but with OCF
        /// 0x04. A nonzero status byte in the reply likewise becomes an exception.
        /// </summary>
        public void HCI_Write_Simple_Pairing_Debug_Mode(byte simple_pairing_debug_mode)
        {
            byte OGF = 0x06;
            UInt16 OCF = 0x04;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x01); //data_len

            cmd_Byte.Add(simple_pairing_debug_mode);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(55964));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56038) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

        }

        #endregion

        #region <HCI_CMD_WRITE_SCAN_ENABLE>

        /// <summary>
        /// One parameter byte under OGF 0x03, OCF 0x1A. The reply's status byte must be zero,
        /// otherwise the method throws with the status appended.
        /// </summary>
        public void HCI_Write_Scan_Enable(byte scan_enable)
        {
            //HCI_WRITE_SCAN_ENABLE
            byte OGF = 0x03;
            UInt16 OCF = 0x1A;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x1); //data_len

            cmd_Byte.Add(scan_enable);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(56134));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56180) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
        }

        #endregion

        #region <HCI_CMD_READ_BUFFER_SIZE>

        /// <summary>
        /// Unlike most methods here, it parses configurationHelper, the whole received event, and
        /// accepts it only when it is exactly 14 bytes (6 + 8). Any other length, or no event at
        /// all, falls through to the exception at the end.
        /// </summary>
        public SingletonFieldWatcher HCI_Read_Buffer_Size()
        {
            //HCI_READ_BUFFER_SIZE
            byte OGF = 0x04;
            UInt16 OCF = 0x05;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //data_len

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            // Recomputes the length byte as the array size minus the 4 header bytes. With no
            // parameters this is 4 - 4 = 0, the value already written, and it stays correct if
            // parameters are added later.
            cmd_Bytes[3] = (byte)(cmd_Bytes.Length - 4);       //data_len
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(56248));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.configurationHelper != null) && (_ManagerAdvisor.m_MapperAdvisor.configurationHelper.Length == (6 + 8)))
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(_ManagerAdvisor.m_MapperAdvisor.configurationHelper));
                // The reads add up to the required 14 bytes. Four single bytes are skipped, then a
                // 2-byte handle and a 1-byte packet type (7 bytes in all). The four fields follow
                // as UInt16, byte, UInt16, UInt16 (another 7 bytes), all read in BinaryReader's
                // little-endian order.
                reader.ReadByte(); //evtcode
                reader.ReadByte(); //paramlen
                reader.ReadByte(); //Status
                reader.ReadByte(); //Subevent
                Byte[] connection_handle = reader.ReadBytes(2);
                Byte packet_type = reader.ReadByte(); //

                // The handle is read only to advance the stream, and packet_type is only logged.
                // The returned object carries just the four fields read next.
                SingletonFieldWatcher shared_Memory = new SingletonFieldWatcher();

                shared_Memory._CallbackHelper = reader.ReadUInt16();
                shared_Memory._MockHelper = reader.ReadByte();
                shared_Memory._PrinterHelper = reader.ReadUInt16();
                shared_Memory.m_ValHelper = reader.ReadUInt16();

                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(56292) + packet_type.ToString());
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(56310) + shared_Memory._CallbackHelper.ToString());
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(56360) + shared_Memory._MockHelper.ToString());
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(56426) + shared_Memory._PrinterHelper.ToString());
                facadeAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(56484) + shared_Memory.m_ValHelper.ToString());
                return shared_Memory;
            }

            // Reached when configurationHelper is null or is not exactly 14 bytes long.
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56558));
        }

        #endregion

        #region <HCI_CMD_SET_EVENT_FILTER>

        /// <summary>
        /// The parameter set depends on filter_type. A value of 0 sends only the type byte; any
        /// other value sends type, condition type and condition, in that order.
        /// </summary>
        public void HCI_Set_Event_Filter(byte filter_type, byte filter_condition_type, byte condition)
        {
            //HCI_SET_EVENT_FILTER
            byte OGF = 0x03;
            UInt16 OCF = 0x05;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));

            if (filter_type == 0)
            {
                cmd_Byte.Add(0x01); //data_len
                cmd_Byte.Add(filter_type);
            } //Clear all Event filter
            else
            {
                // Placeholder only; it is replaced once all the parameters are in the list.
                cmd_Byte.Add(0x00); //data_len

                cmd_Byte.Add(filter_type);

                cmd_Byte.Add(filter_condition_type);
                cmd_Byte.Add(condition);
            }


            // Sets the length byte to Count − 4 after the branch. Five bytes in total give 1 when
            // filter_type is 0, and seven bytes give 3 otherwise, so the header matches in both
            // branches.
            cmd_Byte[3] = (byte)(cmd_Byte.Count - 4);       //data_len
            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(56656));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56700) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
        }

        #endregion

        #region <HCI_CMD_WRITE_AUTHENTICATION_ENABLE>
        /// <summary>
        /// One parameter byte under OGF 0x03, OCF 0x20. Byte 0 of the reply is checked against
        /// zero.
        /// </summary>
        public void HCI_Write_Authentication_Enable(byte authentication_enable)
        {
            //HCI_WRITE_AUTHENTICATION_ENABLE
            byte OGF = 0x03;
            UInt16 OCF = 0x20;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x01); //data_len

            cmd_Byte.Add(authentication_enable);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(56766));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56832) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));


        }
        #endregion

        #region <HCI_CMD_WRITE_VOICE_SETTING>
        /// <summary>
        /// The length byte is fixed at 2, but the whole voice_setting array is appended. Callers
        /// must therefore pass exactly two bytes for the header to describe what follows.
        /// </summary>
        public void HCI_Write_Voice_Setting(byte[] voice_setting)
        {
            //HCI_WRITE_VOICE_SETTING
            byte OGF = 0x03;
            UInt16 OCF = 0x26;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x02); //data_len

            cmd_Byte.AddRange(voice_setting);

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(56920));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(56970) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

        }

        #endregion

        #region <HCI_CMD_WRITE_CONNECTION_ACCEPT_TIMEOUT>
        /// <summary>
        /// The default applies when no argument is given. The UInt16 goes out as two bytes in host
        /// byte order, so 0x1FA0 is sent as A0 1F on a little-endian host, matching the length byte
        /// of 2.
        /// </summary>
        public void HCI_Write_Connection_Accept_Timeout(UInt16 connection_accept_timeout = 0x1FA0)
        {
            //HCI_Write_Connection_Accept_Timeout
            byte OGF = 0x03;
            UInt16 OCF = 0x16;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x02); //data_len

            cmd_Byte.AddRange(BitConverter.GetBytes(connection_accept_timeout));

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57042));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57116) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
        }

        #endregion

        #region <HCI_CMD_WRITE_PAGE_TIMEOUT>

        /// <summary>
        /// Same layout as HCI_Write_Connection_Accept_Timeout but with OCF 0x18. The default 0x2000
        /// is sent as 00 20 on a little-endian host.
        /// </summary>
        public void HCI_Write_Page_Timeout(UInt16 page_timeout = 0x2000)
        {
            //HCI_WRITE_PAGE_TIMEOUT
            byte OGF = 0x03;
            UInt16 OCF = 0x18;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x02); //data_len

            cmd_Byte.AddRange(BitConverter.GetBytes(page_timeout));

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57212));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57260) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

        }
        #endregion

        #region <HCI_CMD_READ_BD_ADDR>

        /// <summary>
        /// Returns six bytes copied from m_PrototypeHelper, starting after the status. The status
        /// must be zero and the reply at least 7 bytes long; any bytes past the seventh are
        /// ignored.
        /// </summary>
        public byte[] HCI_Read_BD_ADDR()
        {
            //HCI_READ_BD_ADDR
            byte OGF = 0x04;
            UInt16 OCF = 0x09;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            List<byte> cmd_Byte = new List<byte>();
            cmd_Byte.Add(0x01); //cmd type
            cmd_Byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_Byte.Add(0x00); //data_len

            byte[] cmd_Bytes = cmd_Byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57330));
            EnableAnnotation();

            byte Status = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
            if (Status != 0x00)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57366) + Status.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));

            if (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length < 7)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57424));

            byte[] ret_addr = new byte[6];

            Array.Copy(_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper, 1, ret_addr, 0, ret_addr.Length);

            return ret_addr;
        }
        #endregion

        #region <HCI_CMD_VS_MAGNITUDE_MEASURE_ENABLE>
        /// <summary>
        /// Vendor command (OGF 0x3F) with 18 parameter bytes: command_type (1), comm_Pattern (4),
        /// pkt_type (1) and the three UInt32 words t0, t1 and t2 (4 each), so 1 + 4 + 1 + 12 = 18.
        /// The reply must be exactly 2 bytes with a zero status.
        /// </summary>
        public void HCI_MAGNITUDE_MEASURE_ENABLE(bool tone_gen_en, byte mic_init_waiting_time, byte spk_r_tone, byte spk_l_tone, byte spk_r_gain, byte spk_l_gain)
        {

            byte OGF = 0x3F;
            UInt16 OCF = 0x380;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 18;
            byte command_type = 1;

            UInt32 comm_Pattern = 45;                                                                   // :freq_tone_enable | freq_interrupt_enable | freq_end
            byte pkt_type = 3;
            byte gen_control = (byte)(tone_gen_en ? 0x1 : 0x0);
            // The enable flag lands in bit 15, above the waiting time. With tone_gen_en true and
            // mic_init_waiting_time 10, t0 is 0x800A; with tone_gen_en false it is 0x000A.
            UInt32 t0 = mic_init_waiting_time | (UInt32)(gen_control << 15);  // :mic_init_waiting_time | (gen_control << 15)
            UInt32 t1 = spk_l_tone | (UInt32)(spk_r_tone << 8);                                         // :spk_l_tone | spk_r_tone<<8
            // Each gain keeps only its low five bits. For example, spk_l_gain 0x25 and spk_r_gain
            // 0x03 give 0x05 | 0x0300 = 0x0305.
            UInt32 t2 = ((UInt32)(spk_l_gain & 0x1f)) | (UInt32)((spk_r_gain & 0x1f) << 8);             // :span_l_gain | span_r_gain <<8

            List<byte> cmd_byte = new List<byte>();
            cmd_byte.Add(0x01); //cmd type
            cmd_byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_byte.Add(command_len);
            cmd_byte.Add(command_type);
            cmd_byte.AddRange(BitConverter.GetBytes(comm_Pattern));
            cmd_byte.Add(pkt_type);
            cmd_byte.AddRange(BitConverter.GetBytes(t0));
            cmd_byte.AddRange(BitConverter.GetBytes(t1));
            cmd_byte.AddRange(BitConverter.GetBytes(t2));
            byte[] cmd_Bytes = cmd_byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57508));
            EnableAnnotation();

            // The second reply byte must be present, but it is not read.
            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57568));
        }
        #endregion


        #region <HCI_CMD_VS_MAGNITUDE_MEASURE_DISABLE>

        /// <summary>
        /// Shares the opcode with the enable method but sends a single parameter byte, command_type
        /// 0. It applies the same two-byte, zero-status reply check with the same error text.
        /// </summary>
        public void HCI_MAGNITUDE_MEASURE_DISABLE()
        {

            byte OGF = 0x3F;
            UInt16 OCF = 0x380;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 1;
            byte command_type = 0;

            List<byte> cmd_byte = new List<byte>();
            cmd_byte.Add(0x01); //cmd type
            cmd_byte.AddRange(BitConverter.GetBytes(opcode));
            cmd_byte.Add(command_len);
            cmd_byte.Add(command_type);
            byte[] cmd_Bytes = cmd_byte.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57660));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57568));
        }
        #endregion

        #region <HCI_CMD_LE_TRANSMITTER_TEST_v1>
        /// <summary>
        /// LE test command with three parameter bytes, sent in argument order. The reply must be
        /// exactly one byte, a zero status.
        /// </summary>
        public void HCI_CMD_LE_TRANSMITTER_TEST_v1(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload)
        {

            byte OGF = 0x08;
            UInt16 OCF = 0x1E;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte len = 3;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(len);
            cmd.Add(TX_Channel);
            cmd.Add(Test_Data_Length);
            cmd.Add(Packet_Payload);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57722));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57786));
        }
        #endregion

        #region <HCI_CMD_LE_TRANSMITTER_TEST_v2>
        /// <summary>
        /// Same as version 1 but with OCF 0x34 and PHY appended as a fourth parameter, so the
        /// length byte is 4.
        /// </summary>
        public void HCI_CMD_LE_TRANSMITTER_TEST_v2(byte TX_Channel, byte Test_Data_Length, byte Packet_Payload, byte PHY)
        {

            byte OGF = 0x08;
            UInt16 OCF = 0x34;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte len = 4;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(len);
            cmd.Add(TX_Channel);
            cmd.Add(Test_Data_Length);
            cmd.Add(Packet_Payload);
            cmd.Add(PHY);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(57880));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(57944));
        }
        #endregion

        #region <HCI_CMD_LE_RECEIVER_TEST_v1>
        /// <summary>
        /// One parameter byte. The reply rule is the same as for the transmitter tests: exactly one
        /// byte, a zero status.
        /// </summary>
        public void HCI_CMD_LE_RECEIVER_TEST_v1(byte RX_Channel)
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x1D;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte len = 1;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(len);
            cmd.Add(RX_Channel);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58038));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58096));
        }
        #endregion

        #region <HCI_CMD_LE_RECEIVER_TEST_v2>
        /// <summary>
        /// Three parameter bytes: channel, PHY and modulation index, with the same
        /// single-status-byte reply rule.
        /// </summary>
        public void HCI_CMD_LE_RECEIVER_TEST_v2(byte RX_Channel, byte PHY, byte Modulation_Index)
        {

            byte OGF = 0x08;
            UInt16 OCF = 0x33;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte len = 3;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(len);
            cmd.Add(RX_Channel);
            cmd.Add(PHY);
            cmd.Add(Modulation_Index);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58184));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58242));
        }
        #endregion

        #region <HCI_CMD_LE_TEST_END>
        /// <summary>
        /// Ends a running LE test. The reply must be exactly 3 bytes: status 0, then a UInt16 read
        /// from offset 1 in host byte order. A reply of 00 10 27 returns 0x2710, which is 10000.
        /// </summary>
        public UInt16 HCI_CMD_LE_TEST_END()
        {
            byte OGF = 0x08;
            UInt16 OCF = 0x1F;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte len = 0;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(len);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58330));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 2)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58372));


            return BitConverter.ToUInt16(_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper, 1);
        }
        #endregion

        #region <HCI_VS_TRX_Test>

        /// <summary>
        /// The length byte is fixed at 28. Nine single bytes, 2 for payloadsize, the addr bytes, 1
        /// for command_type and the 10-byte tail make 22 + addr.Length, so addr must be 6 bytes for
        /// the header to match.
        /// </summary>
        public void HCI_VS_TRX_Test(byte test_Sceno, byte hoppingMode, byte freq, byte pkt_type, UInt16 payloadsize, byte[] addr, byte Interval)
        {
            //HCI_REGISTER_CMD_0x3F_VS_TRX_Test
            byte OGF = 0x3F;
            UInt16 OCF = 0xf4;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 28;
            // Only the low byte of each of these four Int32 values is sent, so each 128 goes out
            // as 0x80.
            Int32 reg_period = 128;
            Int32 des_addr = 128;
            Int32 pkt_num = 128;
            Int32 reserved = 128;
            byte command_type = 1;

            List<byte> cmd = new List<byte>();

            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add((byte)(reg_period));
            cmd.Add((byte)(des_addr));
            cmd.Add((byte)(pkt_num));
            cmd.Add((byte)(reserved));
            cmd.Add((byte)(test_Sceno));
            cmd.Add((byte)(hoppingMode));
            cmd.Add((byte)(freq));
            // Interval is written ahead of pkt_type, so the order on the wire differs from the
            // parameter order.
            cmd.Add((byte)(Interval));
            cmd.Add((byte)(pkt_type));
            cmd.AddRange(BitConverter.GetBytes(payloadsize));                             //10
            cmd.AddRange((byte[])addr);                                                   //11 - 16
            cmd.Add(command_type);
            cmd.AddRange(new byte[]{0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                 0xFF, 0xFF, 0xFF, 0xFF, 0x7F});
            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58444));
            EnableAnnotation();

            // The reply must be a single status byte equal to zero.
            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58478));
        }

        /// <summary>
        /// Uses the same opcode, fixed length of 28, log label and error text as HCI_VS_TRX_Test.
        /// It writes 0xFF in the slot where that method puts test_Sceno, reg5 in the Interval slot,
        /// and var14 in the address slot, so var14 must be 6 bytes. The reply rule is again a
        /// single zero status byte.
        /// </summary>
        public void RunAnnotation(byte key, byte mean_cont, byte sum_state, byte task2_start, UInt16 mean_visitor3, byte[] var14, byte reg5)
        {
            //HCI_REGISTER_CMD_0x3F_VS_RUN
            byte OGF = 0x3F;

            UInt16 OCF = 0xf4;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 28;
            Int32 reg_period = 128;
            Int32 des_addr = 128;
            Int32 pkt_num = 128;
            Int32 reserved = 128;
            byte RUN_command_type = 1;

            List<byte> cmd = new List<byte>();

            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add((byte)(reg_period));
            cmd.Add((byte)(des_addr));
            cmd.Add((byte)(pkt_num));
            cmd.Add((byte)(reserved));
            cmd.Add(0xFF);
            cmd.Add((byte)(mean_cont));
            cmd.Add((byte)(sum_state));
            cmd.Add((byte)(reg5));
            cmd.Add((byte)(task2_start));
            cmd.AddRange(BitConverter.GetBytes(mean_visitor3));     //10
            cmd.AddRange((byte[])var14);                            //11 - 16
            cmd.Add(RUN_command_type);
            cmd.AddRange(new byte[]{0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
                 0xFF, 0xFF, 0xFF, 0xFF, 0x7F});
            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58444));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 0)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58478));
        }

        #endregion

        #region <HCI_CMD_VS_PXI_AUDIO_LOOP_BACK_TEST>
        /// <summary>
        /// Fifteen parameter bytes: on and the two path bytes (3), then three int gains of 4 bytes
        /// each in host byte order. A gain of −6 is sent as FA FF FF FF on a little-endian host.
        /// The reply must be exactly one byte equal to zero.
        /// </summary>
        public void HCI_CMD_PXI_AUDIO_LOOP_BACK_TEST(byte on, byte in_path_spk1, byte in_path_spk2, int spk_gain, int amic_gain, int dmic_gain)
        {

            byte OGF = 0x3F;
            //config 4, len 1, on 1 , in input source , 1 out spk , 1 out spk, gain  spk , amic dmic
            UInt16 OCF = 0x3B1;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 15;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(on);
            cmd.Add(in_path_spk1);
            cmd.Add(in_path_spk2);
            cmd.AddRange(BitConverter.GetBytes(spk_gain));
            cmd.AddRange(BitConverter.GetBytes(amic_gain));
            cmd.AddRange(BitConverter.GetBytes(dmic_gain));

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58542));
            EnableAnnotation();

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58610));
        }
        #endregion

        #region <HCI_VS_XTAL_ADC_SELECT>
        /// <summary>
        /// One parameter byte. row_cust is the reply wait in milliseconds and defaults to 3000.
        /// </summary>
        public void SelectAnnotation(byte row_first, int row_cust = 3000)
        {
            byte OGF = 0x3F;
            //opcode 1, len 1, data 1
            UInt16 OCF = 0x393;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 1;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(row_first);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58708));
            EnableAnnotation(row_cust);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58780));
        }

        #endregion

        #region <HCI_VS_ACCESS_RADIO_REG>
        /// <summary>
        /// Sends config_X, index_col and third_low (1 + 2 + 2 = 5 bytes) and waits task2 ms. A zero
        /// status is checked first. The reply must then hold exactly third_low + 1 bytes, and the
        /// bytes after the status are returned: third_low 8 needs a 9-byte reply and yields 8
        /// bytes.
        /// </summary>
        public byte[] StopAnnotation(byte config_X, UInt16 index_col, UInt16 third_low, int task2 = 5000)
        {
            byte OGF = 0x3F;
            //opcode 2, len 1, type 2 , des_addr 2 , pkt_num 2
            UInt16 OCF = 0x391;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 5;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(config_X);
            cmd.AddRange(BitConverter.GetBytes(index_col));
            cmd.AddRange(BitConverter.GetBytes(third_low));
            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(58882));
            EnableAnnotation(task2);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(58952));

            byte[] result = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;

            // third_low is promoted to int before 1 is added, so 0xFFFF is compared against 65536
            // without wrapping.
            if (result.Length != (third_low + 1))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59052) + third_low.ToString());

            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }

        /// <summary>
        /// The length byte counts param_amount (1), caller (2), pkt_num (2) and rule, so a 16-byte
        /// rule gives 21. The value is cast to byte: a rule longer than 250 bytes makes it wrap
        /// (251 gives 0), while all rule bytes are still appended. pkt_num repeats rule.Length as a
        /// UInt16. The reply must be one zero byte.
        /// </summary>
        public void ConcatAnnotation(byte param_amount, UInt16 caller, byte[] rule, int index_map2 = 5000)
        {
            byte OGF = 0x3F;
            //opcode 2, len 1, type 2 , des_addr 2 , pkt_num 2 , 126byte data ,
            UInt16 OCF = 0x392;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            UInt16 pkt_num = (UInt16)rule.Length;
            byte reg_period = (byte)(5 + rule.Length);
            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(reg_period);
            cmd.Add(param_amount);
            cmd.AddRange(BitConverter.GetBytes(caller));
            cmd.AddRange(BitConverter.GetBytes(pkt_num));
            cmd.AddRange(rule);
            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(59140));
            EnableAnnotation(index_map2);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59212));
        }
        #endregion

        #region <HCI_VS_info_flash_otp>
        /// <summary>
        /// Parameterless query that waits up to timeout ms. The reply needs a zero status and at
        /// least 4 bytes; everything after the status (at least 3 bytes) is returned.
        /// </summary>
        public byte[] HCI_VS_info_flash_otp(int timeout = 5000)
        {
            byte OGF = 0x3F;
            //opcode 2, len 0
            UInt16 OCF = 0x390;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 0;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(59314));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59360));

            byte[] result = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;

            if (result.Length < 4)
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59436) + 4.ToString());

            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }

        #endregion

        #region <HCI_VS_CMD_PXI_READ_NVDS_COMMAND, HCI_VS_CMD_PXI_WRITE_NVDS_COMMAND>
        /// <summary>
        /// Sends the one-byte id. Any reply starting with a zero status is accepted, and the bytes
        /// after it are returned; the result is an empty array when the reply is only the status
        /// byte.
        /// </summary>
        public byte[] HCI_CMD_PXI_READ_NVDS_COMMAND(byte nvds_id, int timeout = 3000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x398;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 1;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(nvds_id);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(59524));
            EnableAnnotation(timeout);
            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59586));
            }

            byte[] result = (byte[])_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }

        public void HCI_CMD_PXI_WRITE_NVDS_COMMAND(byte nvds_id, byte[] data, int timeout = 3000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x399;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);

            // The 240-byte cap is checked before anything is sent. It keeps command_len (1 +
            // data.Length) at 241 or less, so it fits in its byte.
            if (data.Length > 0xF0)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59678) + data.Length.ToString());
            }

            byte command_len = (byte)(1 + data.Length);

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(nvds_id);
            cmd.AddRange(data);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(59784));
            EnableAnnotation(timeout);
            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(59848));
            }
        }
        #endregion

        #region <HCI_CMD_PXI_GET_LIC_INFO_COMMAND,HCI_CMD_PXI_GET_LIC_COUNT_COMMAND
        /// <summary>
        /// Parameterless query. On failure, the message carries the status byte when the reply is
        /// non-empty and has nothing appended otherwise. On success, the bytes after the status are
        /// returned.
        /// </summary>
        public byte[] HCI_CMD_PXI_GET_LIC_INFO_COMMAND(int timeout = 3000)
        {
            byte OGF = 0x3F;
            //opcode 2, len 0
            UInt16 OCF = 0x371;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 0;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(59942));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = "";
                if (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 0)
                {
                    str_Status_Code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0].ToString(AnnotationAdvisorRule.AwakeSingleton(2022));
                }
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(60010) + str_Status_Code);
            }

            byte[] result = (byte[])_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }

        /// <summary>
        /// The reply must be exactly 5 bytes with a zero status. The count is the UInt32 at offset
        /// 1 in host byte order, so a reply of 00 0A 00 00 00 returns 10.
        /// </summary>
        public UInt32 HCI_CMD_PXI_GET_LIC_COUNT_COMMAND(int timeout = 3000)
        {
            byte OGF = 0x3F;
            //opcode 2, len 0
            UInt16 OCF = 0x372;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 0;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(60114));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != (1 + 4)) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = "";
                if (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 0)
                {
                    str_Status_Code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0].ToString(AnnotationAdvisorRule.AwakeSingleton(2022));
                }
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(60184) + str_Status_Code);
            }

            byte[] result = (byte[])_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            UInt32 lic_count = BitConverter.ToUInt32(result, 1);
            return lic_count;
        }
        #endregion

        #region <HCI_CMD_PXI_GEN_LIC_KEY_COMMAND>
        /// <summary>
        /// The UInt32 argument goes out as four bytes in host byte order, so the length byte is 4.
        /// The reply bytes after a zero status are returned unchanged.
        /// </summary>
        public byte[] HCI_CMD_PXI_GEN_LIC_KEY_COMMAND(UInt32 mfid, int timeout = 3000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x373;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 4;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.AddRange(BitConverter.GetBytes(mfid));

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(60290));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = "";
                if (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 0)
                {
                    str_Status_Code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0].ToString(AnnotationAdvisorRule.AwakeSingleton(2022));
                }
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(60356) + str_Status_Code);
            }

            byte[] result = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }
        #endregion

        #region <HCI_CMD_PXI_ACTIVATE_LIC_COMMAND>
        /// <summary>
        /// Same layout as the key generation command, with OCF 0x370: a 4-byte key goes out, and
        /// the reply bytes after a zero status are returned.
        /// </summary>
        public byte[] HCI_CMD_PXI_ACTIVATE_LIC_COMMAND(UInt32 key, int timeout = 3000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x370;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 4;

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.AddRange(BitConverter.GetBytes(key));

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(60458));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = "";
                if (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 0)
                {
                    str_Status_Code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0].ToString(AnnotationAdvisorRule.AwakeSingleton(2022));
                }
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(60526) + str_Status_Code);
            }

            byte[] result = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            List<byte> result_value = new List<byte>();
            for (int i = 1; i < result.Length; i++)
            {
                result_value.Add(result[i]);
            }

            return result_value.ToArray();
        }
        #endregion

        #region <HCI_CMD_PXI_I2C_MASTER_WRITE, HCI_CMD_PXI_I2C_MASTER_READ>
        /// <summary>
        /// Parameters are the slave address, a byte count and the data. Both counts are cast to
        /// byte, so command_len (2 + data.Length) is only correct for up to 253 data bytes. On a
        /// bad reply, the exception text is built by InitAnnotation from the status byte.
        /// </summary>
        public void HCI_CMD_PXI_I2C_MASTER_WRITE(byte slave_addr, byte[] data, int timeout = 5000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x387;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);


            byte write_len = (byte)data.Length;
            byte command_len = (byte)(2 + data.Length);

            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(slave_addr);
            cmd.Add(write_len);
            cmd.AddRange(data);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(60630));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 1) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = AnnotationAdvisorRule.AwakeSingleton(60690);
                byte status_code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
                string result = InitAnnotation(str_Status_Code, status_code);
                throw new Exception(result);
            }
        }

        /// <summary>
        /// Five parameter bytes: slave address (1), register address (2, in host byte order),
        /// address size (1) and read length (1). After a zero status, the reply must be exactly 1 +
        /// read_len bytes, and the data after the status is returned: read_len 4 needs 5 bytes and
        /// yields 4.
        /// </summary>
        public byte[] HCI_CMD_PXI_I2C_MASTER_RANDOM_READ(byte slave_addr, UInt16 addr, byte addr_size, byte read_len, int timeout = 5000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x388;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 5;



            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.Add(slave_addr);
            cmd.AddRange(BitConverter.GetBytes(addr));
            cmd.Add(addr_size);
            cmd.Add(read_len);

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(60764));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length == 0) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
            {
                string str_Status_Code = AnnotationAdvisorRule.AwakeSingleton(60836);
                byte status_code = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0];
                string result = InitAnnotation(str_Status_Code, status_code);
                throw new Exception(result);
            }

            byte[] rsp = _ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper;
            if (rsp.Length != (1 + read_len))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(60922) + read_len.ToString());
            List<byte> raw_data = new List<byte>();
            for (int i = 1; i < rsp.Length; i++)
            {
                raw_data.Add(rsp[i]);
            }

            return raw_data.ToArray();
        }

        /// <summary>
        /// Sends the speed as four bytes in host byte order and requires a single zero status byte
        /// back.
        /// </summary>
        public void HCI_PXI_SET_I2C_SPEED_COMMAND(UInt32 speed, int timeout = 5000)
        {
            byte OGF = 0x3F;
            UInt16 OCF = 0x389;
            UInt16 opcode = AdvisorObserver.SetRole(OGF, OCF);
            byte command_len = 4;


            List<byte> cmd = new List<byte>();
            cmd.Add(0x01); //cmd type
            cmd.AddRange(BitConverter.GetBytes(opcode));
            cmd.Add(command_len);
            cmd.AddRange(BitConverter.GetBytes(speed));

            byte[] cmd_Bytes = cmd.ToArray();
            FlushAnnotation(cmd_Bytes, AnnotationAdvisorRule.AwakeSingleton(61036));
            EnableAnnotation(timeout);

            if ((_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper == null) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper.Length != 1) || (_ManagerAdvisor.m_MapperAdvisor.m_PrototypeHelper[0] != 0x00))
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(61098));
        }
        /// <summary>
        /// Appends a formatted text chosen by the status code. Codes 0x20, 0x21 and 0x22 each have
        /// their own format string, and every other code shares one. In all cases the code is
        /// passed as the only format argument.
        /// </summary>
        private string InitAnnotation(string info, byte max_token)
        {
            string result = info;
            if (0x20 == max_token)
            {
                result += string.Format(AnnotationAdvisorRule.AwakeSingleton(61190), (object)max_token);
            }
            else if (0x21 == max_token)
            {
                result += string.Format(AnnotationAdvisorRule.AwakeSingleton(61282), (object)max_token);
            }
            else if (0x22 == max_token)
            {
                result += string.Format(AnnotationAdvisorRule.AwakeSingleton(61370), (object)max_token);
            }
            else
            {
                result += string.Format(AnnotationAdvisorRule.AwakeSingleton(61452), (object)max_token);
            }
            return result;
        }
        #endregion
    }
}
