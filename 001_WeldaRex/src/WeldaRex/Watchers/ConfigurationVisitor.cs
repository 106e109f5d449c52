/*
 * Holds an eight-byte record read by RevertDatabase: one byte, a three-byte value kept both byte
 * by byte and combined into proxyVisitor, and a four-byte value. ToString prints the single byte
 * and the two numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Watchers
{
    public class ConfigurationVisitor
    {




        public byte prototypeVisitor = 0x00;
        public byte writerVisitor = 0x00;
        public byte _RecordVisitor = 0x00;
        public byte m_CodeVisitor = 0x00;

        public uint proxyVisitor = 0x00;
        public uint _InvocationVisitor = 0x00;


        public byte[] m_ExporterVisitor;



        public ConfigurationVisitor()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Consumes exactly eight bytes from spec; fewer remaining makes BinaryReader throw
        /// EndOfStreamException.
        /// </summary>
        public static ConfigurationVisitor RevertDatabase(BinaryReader spec)
        {



            ConfigurationVisitor retFlash = new ConfigurationVisitor();

            retFlash.prototypeVisitor = spec.ReadByte();



            retFlash.writerVisitor = spec.ReadByte();

            retFlash._RecordVisitor = spec.ReadByte();
            retFlash.m_CodeVisitor = spec.ReadByte();


            // The zero fourth byte widens three bytes into a uint. On a little-endian machine,
            // bytes 0x01, 0x02, 0x03 give 0x030201, which is 197121. BitConverter follows machine
            // byte order, whereas ReadUInt32 on the next line always reads little-endian.
            byte[] buff = new byte[] { retFlash.writerVisitor, retFlash._RecordVisitor, retFlash.m_CodeVisitor, 0x00 };

            retFlash.proxyVisitor = BitConverter.ToUInt32(buff, 0);

            retFlash._InvocationVisitor = spec.ReadUInt32();

            return retFlash;




        }

        /// <summary>
        /// The three separate bytes behind proxyVisitor are not printed; each value shown is
        /// followed by the same separator text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder();

            retStr.Append(AnnotationAdvisorRule.AwakeSingleton(35442) + prototypeVisitor.ToString()).Append(AnnotationAdvisorRule.AwakeSingleton(36150));



            retStr.Append(AnnotationAdvisorRule.AwakeSingleton(40466) + proxyVisitor.ToString()).Append(AnnotationAdvisorRule.AwakeSingleton(36150));
            retStr.Append(AnnotationAdvisorRule.AwakeSingleton(40482) + _InvocationVisitor.ToString()).Append(AnnotationAdvisorRule.AwakeSingleton(36150));


            return retStr.ToString();


        }




    }






}
