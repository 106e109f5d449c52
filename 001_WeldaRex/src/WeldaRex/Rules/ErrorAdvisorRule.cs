/*
 * Packs six values into 3 bytes. The first byte holds 3-bit, 2-bit and 3-bit fields, and a 16-bit
 * word follows with a 1-bit, a 10-bit and a 5-bit field. ValidateObject reads this layout from a
 * BinaryReader and ConnectObject writes it. ComputeObject reuses ConnectObject's bytes to form one
 * int.
 */
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace WeldaRex.Rules
{
    public class ErrorAdvisorRule
    {
        public byte m_RoleThread;
        public byte m_CustomerThread;
        public byte m_ConsumerThread;
        public byte helperThread;

        public Int16 candidateThread;
        

        public byte stateThread;
        

        /// <summary>
        /// With these defaults the first byte is 1 | (1 &lt;&lt; 5) = 0x21 and the word is 0.
        /// </summary>
        public ErrorAdvisorRule()
        {
            InvocationVisitorResolver.PopFilter();
            m_RoleThread = 1;
            m_CustomerThread = 0;
            m_ConsumerThread = 1;

            helperThread = 0;
            candidateThread = 0;
            stateThread = 0;
        }

        public static ErrorAdvisorRule ValidateObject(BinaryReader def)
        {
            ErrorAdvisorRule _returner = new ErrorAdvisorRule();
            byte bits = def.ReadByte();
            _returner.m_RoleThread = (byte)(bits & 7);
            _returner.m_CustomerThread = (byte)((bits >> 3) & 3);
            _returner.m_ConsumerThread = (byte)((bits >> 5) & 7);

            // Bits 1–10 hold candidateThread and bits 11–15 hold stateThread. Masking after the
            // arithmetic shift drops the sign copies, so word 0xF800 gives stateThread 0x1F and
            // candidateThread 0.
            Int16 dbits = def.ReadInt16();
            _returner.helperThread = (byte)(dbits & 1);
            _returner.candidateThread = (Int16)((dbits >> 1) & 0x3FF);
            _returner.stateThread = (byte)((dbits >> 11) & 0x1F);

            return _returner;
        }

        public byte[] ConnectObject()
        {
            List<byte> data = new List<byte>();
            //write the 3 headers
            byte bits = (byte)(m_RoleThread & 7);
            bits = (byte)(bits | ((m_CustomerThread & 3) << 3));
            bits = (byte)(bits | ((m_ConsumerThread & 7) << 5));
            //add this as the first byte
            data.Add(bits);
            Int16 dbits = (Int16)(helperThread & 1);
            dbits = (Int16)(dbits | ((candidateThread & 0x3FF) << 1));
            dbits = (Int16)(dbits | ((stateThread & 0x1F) << 11));

            data.AddRange(BitConverter.GetBytes(dbits));
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167586) + data.Count.ToString());
            return data.ToArray();
        }

        /// <summary>
        /// Appends a zero byte to the 3 encoded bytes so that BitConverter.ToInt32 has 4 bytes to
        /// read. On a little-endian machine the defaults give 0x21 = 33. ConnectObject's console
        /// line is printed on each call.
        /// </summary>
        internal int ComputeObject()
        {
            int _returner;
            List<byte> lb = new List<byte>();
            lb.AddRange(ConnectObject());
            lb.Add(0);
            _returner = BitConverter.ToInt32(lb.ToArray(), 0);

            return _returner;
        }
    }
}
