/*
 * Byte indexes for file-system images, covering 0x00–0x0F and 0x1F. getImageName turns an index
 * into the matching FileSystemTable.ImageName value by testing each constant in turn.
 */
namespace WeldaRex
{
    public class FileSystemIndex
    {
        public const byte MCU_CODE = 0x00 ;
        public const byte DSP_CODE = 0x01 ;
        public const byte AUDIO_DATA = 0x02 ;
        public const byte DHA_CODE = 0x03 ;
        public const byte MP_DATA = 0x04 ;
        public const byte CUST_DEFAULT = 0x05 ;
        public const byte DSP_PARAM = 0x06 ;
        public const byte DSP1_DYNAMIC_CODE = 0x07 ;
        public const byte ANC_Parameter = 0x08 ;
        public const byte Customer1 = 0x09 ;
        public const byte HA_Parameter = 0x0A ;
        public const byte Customer3 = 0x0B ;
        public const byte AP_Code = 0x0C ;
        public const byte AP_Parameter = 0x0D ;
        public const byte NVDS = 0x0E ;
        public const byte OTA_Tmp = 0x0F;

        //0x10 ~ 0x1E are reserved
        public const byte ROM = 0x1F ;


        /// <summary>
        /// Any byte without a constant falls through to UNKNOW instead of throwing, including the
        /// reserved 0x10–0x1E and everything from 0x20 up. For example, 0x08 gives ANC_Parameter
        /// and 0x12 gives UNKNOW.
        /// </summary>
        public static FileSystemTable.ImageName getImageName(byte index)
        {
            // Each index needs its own test here, so a constant added above still maps to UNKNOW
            // until a matching line is added.
            if (index == FileSystemIndex.MCU_CODE) return FileSystemTable.ImageName.MCU_CODE;
            if (index == FileSystemIndex.DSP_CODE) return FileSystemTable.ImageName.DSP_CODE;
            if (index == FileSystemIndex.AUDIO_DATA) return FileSystemTable.ImageName.AUDIO_DATA;
            if (index == FileSystemIndex.DHA_CODE) return FileSystemTable.ImageName.DHA_CODE;
            if (index == FileSystemIndex.MP_DATA) return FileSystemTable.ImageName.MP_DATA;
            if (index == FileSystemIndex.CUST_DEFAULT) return FileSystemTable.ImageName.CUST_DEFAULT;
            if (index == FileSystemIndex.DSP_PARAM) return FileSystemTable.ImageName.DSP_PARAM;
            if (index == FileSystemIndex.DSP1_DYNAMIC_CODE) return FileSystemTable.ImageName.DSP1_DYNAMIC_CODE;
            if (index == FileSystemIndex.ANC_Parameter) return FileSystemTable.ImageName.ANC_Parameter;
            if (index == FileSystemIndex.Customer1) return FileSystemTable.ImageName.Customer1;
            if (index == FileSystemIndex.HA_Parameter) return FileSystemTable.ImageName.HA_Parameter;
            if (index == FileSystemIndex.Customer3) return FileSystemTable.ImageName.Customer3;
            if (index == FileSystemIndex.AP_Code) return FileSystemTable.ImageName.AP_Code;
            if (index == FileSystemIndex.AP_Parameter) return FileSystemTable.ImageName.AP_Parameter;
            if (index == FileSystemIndex.NVDS) return FileSystemTable.ImageName.NVDS;
            if (index == FileSystemIndex.OTA_Tmp) return FileSystemTable.ImageName.OTA_Tmp;

            // ROM is tested on its own, after the contiguous 0x00–0x0F run.
            if (index == FileSystemIndex.ROM) return FileSystemTable.ImageName.ROM;

            return FileSystemTable.ImageName.UNKNOW;
        }
    }
}
