/*
 * Defines two enumerations with explicit values: image kinds numbered 0 to 9, and error codes
 * numbered 0x00 to 0x0D.
 */
namespace VELROVIO
{
    public enum AW_ImageName
    {
        /// <summary>
        /// Each value is written out, so reordering these members does not change their numbers.
        /// </summary>
        MCU_CODE        = 0,
        DSP_CODE        = 1,
        AUDIO_DATA      = 2,
        DHA_CODE        = 3,
        CUST_DEFAULT    = 4,
        DSP_PARAM       = 5,
        HA_Parameter    = 6,
        ANC_Parameter   = 7,
        AP_Code         = 8,
        AP_Parameter    = 9
    }

    public enum AW_ErrorCode
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset error code reads as unknown.
        /// </summary>
        unknown             = 0x00,
        no_response         = 0x01,
        crc_error           = 0x02,
        no_image            = 0x03,
        not_headset_image   = 0x04,
        not_dongle_image    = 0x05,
        not_usb_image       = 0x06,
        device_not_found    = 0x07,
        create_connection_fail =0x08,
        headset_not_in_dongle=0x09,
        lost_connection=0x0A,
        update_usb_fail=0x0B,
        image_version_error=0x0C,
        not_app_mode=0x0D
    }


}
