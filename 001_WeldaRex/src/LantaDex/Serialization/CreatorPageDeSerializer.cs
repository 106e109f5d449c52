/*
 * Holds two bytes, two 16-bit values and a final 16-bit word split into a 1-bit field and a 15-bit
 * field, 8 bytes in all. PostObject reads that layout from a BinaryReader. The static RunObject
 * writes it into a new list, which IndexerPage and FieldResolverConsumer both reuse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Serialization
{
    public class CreatorPageDeSerializer
    {
        public byte utilsPage;
        public byte methodPage;
        public Int16 reponsePage;
        public Int16 registryPage;

        public byte _ContextPage;
        public Int16 m_ClassPage;


        public CreatorPageDeSerializer()
        {
            InvocationVisitorResolver.PopFilter();
            utilsPage = 0;
            methodPage = 2;
            reponsePage = 800;
            registryPage = 0;

            _ContextPage = 0;
            m_ClassPage = 0;
            
        }

        public static CreatorPageDeSerializer PostObject(BinaryReader instance)
        {
            CreatorPageDeSerializer _returner = new CreatorPageDeSerializer();
            _returner.utilsPage = instance.ReadByte();
            _returner.methodPage = instance.ReadByte();

            _returner.reponsePage = instance.ReadInt16();
            _returner.registryPage = instance.ReadInt16();

            // The mask after the shift removes sign-extension bits, so m_ClassPage is always
            // 0–0x7FFF. For example, word 0xFFFF gives _ContextPage 1 and m_ClassPage 0x7FFF.
            Int16 dbits = instance.ReadInt16();
            _returner._ContextPage = (byte)(dbits & 1);
            _returner.m_ClassPage = (Int16)((dbits >> 1) & 0x7FFF);
            return _returner;
        }

        /// <summary>
        /// Returns a list rather than an array and prints nothing, unlike the other encoders here.
        /// Callers add their own count line.
        /// </summary>
        public static List<byte> RunObject(CreatorPageDeSerializer def)
        {
            List<byte> data = new List<byte>();

            data.Add(def.utilsPage);
            data.Add(def.methodPage);

            data.AddRange(BitConverter.GetBytes(def.reponsePage));
            data.AddRange(BitConverter.GetBytes(def.registryPage));

            // Shifting a 15-bit value left by 1 can reach bit 15, which the Int16 cast turns into
            // the sign bit. The bytes written still carry the intended bit pattern.
            Int16 dbits = (byte)(def._ContextPage & 1);
            dbits = (Int16)(dbits | ((def.m_ClassPage & 0x7FFF) << 1));
            data.AddRange(BitConverter.GetBytes(dbits));
            return data;
        }

    }
}
