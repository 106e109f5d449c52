using System;
using System.IO;

namespace VELROVIO
{
    /// <summary>
    /// A USB chip (MXIC) image file: its 0x6000 bytes of program memory.
    /// </summary>
    public class AW_MXIC_Image
    {
        public const int IMAGE_LENGTH = 0x6000;

        public byte[] ImageData { get; private set; }

        public AW_MXIC_Image(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            if (data.Length != IMAGE_LENGTH)
            {
                throw new AW_Exception(AW_ErrorCode.not_usb_image);
            }
            ImageData = data;
        }
    }
}
