using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WeldaRex;
using WeldaRex.enum_struct;

namespace Tests.AW
{
    internal static class AwImages
    {
        /// <summary>
        /// An image file holding one code image (section signature sign) whose optional data carries
        /// the customer version ver, with its header and body CRCs filled in.
        /// </summary>
        internal static byte[] Code(byte[] sign, byte[] ver, int bodyLength = 3000)
        {
            var h = fs_code_image_header_t.toDefault("IMGDATA");
            h._image_signature = BitConverter.ToUInt16(sign, 0);
            h._image_offset = 16;
            h._optional_data = new byte[] { 7, 4, ver[0], ver[1], ver[2], ver[3] };
            h._image_length = (uint)bodyLength;
            var l = new List<byte>(h.toBytes());
            l.AddRange(Enumerable.Range(0, bodyLength).Select(i => (byte)(i * 3)));
            return ImageStruct.computeCRC_IMG_CODE(l, true).ToArray();
        }

        internal static string StubDir
        {
            get { return Environment.GetEnvironmentVariable("DEVICE_STUB_DIR") ?? "/tmp/devicestub"; }
        }
    }
}
