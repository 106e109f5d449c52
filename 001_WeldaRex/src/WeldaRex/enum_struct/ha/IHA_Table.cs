/*
 * Declares how a table is read from a binary reader, serialised, defaulted and size-checked.
 */
using System;
using System.Collections.Generic;

namespace WeldaRex.enum_struct.ha
{
    public interface IHA_Table
    {
        void ReadBody(System.IO.BinaryReader br);
        List<byte> toImageData();
        void default_val(byte number_of_element = 0, UInt16 size_of_element = 0);
        void CheckSize();
    }
}
