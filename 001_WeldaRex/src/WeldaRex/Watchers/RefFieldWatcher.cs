/*
 * Extracts one record from a byte buffer and decodes it into fixed byte fields. PrepareRole first
 * calls SortRole to find the payload of the first length-prefixed record whose type is 0xFF. It
 * then checks the payload's size and two-byte header and reads the fields in a fixed order.
 * ToString renders some fields as text built from AwakeSingleton pieces and the six-byte block in
 * hex.
 */
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex.Watchers
{
    public class RefFieldWatcher
    {
        public byte observerObserver;
        public byte m_ListenerObserver;
        public byte m_DatabaseObserver;
        public byte errorObserver;
        public byte serializerObserver;
        public byte m_PublisherObserver;
        public byte pageObserver;
        public byte[] threadObserver;
        public byte _AnnotationObserver;
        public byte roleObserver;
        public byte _CustomerObserver;
        public byte m_ConsumerObserver;
        public byte m_HelperObserver;
        public byte candidateObserver;
        /// <summary>
        /// Adds the two capped values with their labels, an extra piece only when m_HelperObserver
        /// is 175 or 9, and threadObserver as dash-separated hex such as 01-A0-FF.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(64168) + _CustomerObserver.ToString() + AnnotationAdvisorRule.AwakeSingleton(64188));
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(64200) + m_ConsumerObserver.ToString() + AnnotationAdvisorRule.AwakeSingleton(64188));
            sb.Append((m_HelperObserver == 175) ? AnnotationAdvisorRule.AwakeSingleton(64230) : "");
            sb.Append((m_HelperObserver == 9) ? AnnotationAdvisorRule.AwakeSingleton(64242) : "");
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(64256) + BitConverter.ToString(threadObserver));
            return sb.ToString();
        }
        public static RefFieldWatcher PrepareRole(byte[] last)
        {
          // The 19-byte minimum equals exactly what the reads below consume: seven single bytes,
          // six block bytes, then six more single bytes.
          last = SortRole(last);            if (last == null || last.Length < 19) 
                return null;
            RefFieldWatcher set = new RefFieldWatcher();
            using (MemoryStream ms = new MemoryStream(last))
            {
                BinaryReader br = new BinaryReader(ms);
                set.observerObserver = br.ReadByte();  
                set.m_ListenerObserver = br.ReadByte();
                // The payload is rejected unless its first two bytes are 76 then 0.
                if (set.observerObserver != 76 || set.m_ListenerObserver != 0) 
                    return null;
                set.m_DatabaseObserver = br.ReadByte();
                set.errorObserver = br.ReadByte();
                set.serializerObserver = br.ReadByte();
                set.m_PublisherObserver = br.ReadByte();
                set.pageObserver = br.ReadByte();
                set.threadObserver = br.ReadBytes(6);
                // The six raw bytes are replaced by whatever AssetSerializer returns for them.
                set.threadObserver = PrototypeObserverService.AssetSerializer(set.threadObserver);
                set._AnnotationObserver = br.ReadByte();
                set.roleObserver = br.ReadByte();
                // Masking drops the top bit, giving 0–127, and the checks below cap the result at
                // 100; 0xE4 becomes 0x64, which is 100, and 0xFF becomes 127, which is then capped
                // to 100.
                set._CustomerObserver = (byte)(br.ReadByte() & 0x7F); 
                set.m_ConsumerObserver = (byte)(br.ReadByte() & 0x7F); 
                set.m_HelperObserver = br.ReadByte();
                set.candidateObserver = br.ReadByte();
                if (set._CustomerObserver > 100) 
                    set._CustomerObserver = 100;
                if (set.m_ConsumerObserver > 100) 
                    set.m_ConsumerObserver = 100;
            }
            return set;
        }
        /// <summary>
        /// Walks records made of a length byte, a type byte and length minus one data bytes, so the
        /// length counts the type byte. Returns the data of the first record typed 0xFF, or null
        /// for null or empty input or when no record matches.
        /// </summary>
        public static byte[] SortRole(byte[] asset)
        {
            if (asset == null || asset.Length == 0)
                return null;
            using (MemoryStream ms = new MemoryStream(asset))
            {
                BinaryReader br = new BinaryReader(ms);
                while (true)
                {
                    byte TypeByte = br.ReadByte();
                    // Zero bytes are skipped as padding between records.
                    if (TypeByte == 0x00)
                    {
                        if (br.BaseStream.Position == br.BaseStream.Length)
                            break;
                        continue;
                    }
                 if (br.BaseStream.Position == br.BaseStream.Length)
                        break;
                    byte b2 = br.ReadByte();
                    // For example, the bytes 00 03 FF AA BB skip the zero, read length 3 and type
                    // 0xFF, and return AA BB.
                    byte[] data = br.ReadBytes(TypeByte - 0x01);
                    if (b2 == 0xFF)
                    {
                        return data;
                    }
                    if (br.BaseStream.Position == br.BaseStream.Length)
                        break;
                }
            }
            return null;
        }
        public RefFieldWatcher()
        {
            InvocationVisitorResolver.PopFilter();
        }
    }
}
