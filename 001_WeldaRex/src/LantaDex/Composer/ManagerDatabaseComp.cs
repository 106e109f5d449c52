/*
 * Packs six small values into a 4-byte block and unpacks them again. Byte 0 holds a 1-bit value in
 * bit 0 and a 7-bit value in bits 1–7. Bytes 1 and 2 are stored whole. Byte 3 holds a 2-bit value
 * in bits 0–1 and a 6-bit value in bits 2–7. DestroyObject reads this layout from a shared
 * BinaryReader and CallObject writes it, so both must keep the same bit positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Composer
{
    public class ManagerDatabaseComp
    {
        public byte _DispatcherPage;
        public byte m_DescriptorPage;

        public byte _InitializerPage;
        public byte _TokenizerPage;

        public byte authenticationPage;
        public byte m_InterceptorPage;

        /// <summary>
        /// With these defaults the first packed byte is 1 | (0x0B &lt;&lt; 1) = 0x17, and the other
        /// three bytes are 0.
        /// </summary>
        public ManagerDatabaseComp()
        {
            InvocationVisitorResolver.PopFilter();
            _DispatcherPage = 1;
            m_DescriptorPage = 0x0B;

            _InitializerPage = 0;
            _TokenizerPage = 0;

            authenticationPage = 0;
            m_InterceptorPage = 0;
        }

        /// <summary>
        /// The masks after each shift keep every field inside its width, so any four input bytes
        /// decode without error.
        /// </summary>
        public static ManagerDatabaseComp DestroyObject(BinaryReader def)
        {
            ManagerDatabaseComp _returner = new ManagerDatabaseComp();
            byte bits = def.ReadByte();
            _returner._DispatcherPage = (byte)(bits & 1);
            _returner.m_DescriptorPage = (byte)((bits >> 1) & 0x7F);
            _returner._InitializerPage = def.ReadByte();
            _returner._TokenizerPage = def.ReadByte();
            bits = def.ReadByte();
            _returner.authenticationPage = (byte)((bits) & 3);
            //mask of 63
            _returner.m_InterceptorPage = (byte)((bits >> 2) & 0x3F);
            return _returner;
        }

        /// <summary>
        /// Values wider than their field are cut by the masks before shifting, so they do not
        /// round-trip. For example, m_DescriptorPage 0x8B keeps only 0x0B. Every bit of both packed
        /// bytes belongs to a field.
        /// </summary>
        public byte[] CallObject()
        {
            List<byte> data = new List<byte>();
            byte bits = (byte)(_DispatcherPage & 1);
            bits = (byte)(bits | ((m_DescriptorPage & 0x7F) << 1));
            data.Add(bits);

            data.Add(_InitializerPage);
            data.Add(_TokenizerPage);
            bits = (byte)(authenticationPage & 3);
            bits = (byte)(bits | ((m_InterceptorPage & 0x3F) << 2));
            //filled up all of the 8bits of the thing
            data.Add(bits);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167076) + data.Count.ToString());
            return data.ToArray();
        }


    }
}
