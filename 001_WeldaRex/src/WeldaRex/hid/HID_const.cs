using System;

namespace WeldaRex.hid
{
    public class HID_Const
    {
        //holteK
        internal const byte HID_CMD_HOLTEK_WRITE = 0x80;                // Holtek write MTP
        /// <summary>
        /// The Holtek command bytes start at 0x80 and the Mxic ones start at 0x01, so a byte value
        /// only has meaning together with the vendor it is sent to.
        /// </summary>
        internal const byte HID_CMD_HOLTEK_DFU_MODE = 0x81;             // DFU mode
        internal const byte HID_CMD_HOLTEK_LL_TEST_MODE = 0x82;         // Link Loss test mode
        internal const byte HID_CMD_HOLTEK_READ_FW_VERSION = 0x84;      //read firmware version
        internal const byte HID_CMD_HOLTEK_POWER_SAVING = 0x85;
        internal const byte HID_CMD_HOLTEK_SET_USB_VID = 0x86;
        internal const byte HID_CMD_HOLTEK_SET_USB_PID = 0x87;
        internal const byte HID_CMD_HOLTEK_SET_USB_DEVICE_NAME = 0x88;        
        internal const byte HID_CMD_HOLTEK_READ_CUST_VERSION = 0x89; //read customer version

        

        //mixcon
        /* Device Function */
        internal const byte HID_CMD_MXIC_FW_Version = 0x01;     /* Firmware version */
        internal const byte HID_CMD_MXIC_Get_Mode = 0x40;       /* Function Mode - DFU , APP Mode , Mtp Test */
        internal const byte HID_CMD_MXIC_Switch_Mode = 0x41;    /* Switch Mode */
        internal const byte HID_CMD_MXIC_Set_DFU_mode = 0x42;
        internal const byte HID_CMD_MXIC_Get_Status = 0x43;
        internal const byte HID_CMD_MXIC_Reboot = 0x44;     /* Reboot System */
        internal const byte HID_CMD_MXIC_UART_Data = 0x80;

        /* ISP Function */
        internal const byte HID_CMD_MXIC_ISP_MTP_Write = 0xC1;  /* Write Flash Data/MTP */
        internal const byte HID_CMD_MXIC_ISP_MTP_Read = 0xC2;  /* Read Flash Data/MTP */

        /* Register */
        internal const byte HID_CMD_MXIC_Register_Write = 0xD1;  /* Write Register */
        internal const byte HID_CMD_MXIC_Register_Read = 0xD2;  /* Read Register */

        internal const byte HID_CMD_MXIC_Command_Error = 0xFE;

        //report ID
        internal const byte REPORT_ID_HOTECK = 0x00;
        internal const byte REPORT_ID_HOTECK_02 = 0x02;
        internal const byte REPORT_ID_MXIC = 0x01;


        //Input report byte length.
        internal const Int32 InputReportByteLength_AWTXh = 65;
        internal const Int32 OutputReportByteLength_AWTXh = 65;


        //Input report byte length.
        internal const Int32 InputReportByteLength_RTK = 8;
        /// <summary>
        /// RTK is recognised by an asymmetric pair: 8 bytes in, 515 bytes out.
        /// </summary>
        internal const Int32 OutputReportByteLength_RTK = 515;



        //Input report byte length.
        internal const Int32 InputReportByteLength_FT260 = 62;
        //Output report byte length.
        internal const Int32 OutputReportByteLength_FT260 = 62;


        //Input report byte length.
        internal const Int32 InputReportByteLength_AWTXm = 64;
        //Output report byte length.
        internal const Int32 OutputReportByteLength_AWTXm = 64;


        //Input report byte length.
        internal const Int32 InputReportByteLength_AWTX_enduro = 64;
        //Output report byte length.
        internal const Int32 OutputReportByteLength_AWTX_enduro = 127;

        //Input report byte length.
        internal const Int32 InputReportByteLength_gardavex = 20;
        //Output report byte length.
        internal const Int32 OutputReportByteLength_gardavex = 20;


        /// <summary>
        /// Several device types share usage page 0xFF00, so the usage page alone cannot tell them
        /// apart. getCaps only uses it to filter; the type comes from report lengths.
        /// </summary>
        internal const UInt16 UsagePage_RTK = 0xFFC0;
        internal const UInt16 UsagePage_HOLTECK = 0xFF00;
        internal const UInt16 UsagePage_MXIC = 0xFF00;
        internal const UInt16 UsagePage_Enduro = 0xFF00;
        internal const UInt16 UsagePage_FT260 = 0xFF00;
        internal const UInt16 UsagePage_GARDAVEX = 0xFF13;

        /// <summary>
        /// The dock uses its own usage page, and getCaps must accept it in non-Gardavex mode for the
        /// dock to be listed.
        /// </summary>
        internal const UInt16 UsagePage_Enduro_DOCK = 0xFFA0;

    }

    
}
