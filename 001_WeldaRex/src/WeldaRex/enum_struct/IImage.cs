/*
 * Declares loading an image from bytes and turning it back into bytes.
 */
using System.Collections.Generic;

namespace WeldaRex.enum_struct
{
    public interface IImage
    {
        void loadImage(byte[] data);
        List<byte> toImageData();
        int getDataCount();
    }
}
