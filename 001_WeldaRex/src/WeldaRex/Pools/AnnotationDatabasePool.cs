/*
 * Splits a byte buffer into a leading byte and the rest, and can rebuild the buffer from those
 * parts. With no buffer, or a null one, it uses 36 zero bytes, giving a leading 0 and 35 trailing
 * zeros. Separately, ChangeObject turns a string into a 35-byte value built from its SHA-256 hash
 * and two one-byte sums.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Pools
{
    public class AnnotationDatabasePool
    {
        private byte[] _QueuePage;

        public byte _EventPage;

        public List<byte> m_ItemPage;
        public AnnotationDatabasePool()
        {
            InvocationVisitorResolver.PopFilter();
            _QueuePage = new byte[0x24];
            SearchObject();
        }

        /// <summary>
        /// Must run after _QueuePage is set. It rebuilds m_ItemPage from scratch, so repeated calls
        /// do not append. An empty buffer leaves _EventPage unchanged and the list empty.
        /// </summary>
        private void SearchObject()
        {
            m_ItemPage = new List<byte>();
            for (int i = 0; i < _QueuePage.Length; i++)
            {
                if (i == 0)
                {
                    _EventPage = _QueuePage[i];
                }
                else
                {
                    m_ItemPage.Add(_QueuePage[i]);
                }
            }

        }

        public AnnotationDatabasePool(byte[] instance)
        {
            InvocationVisitorResolver.PopFilter();
            _QueuePage = instance;
            if (instance == null)
            {
                _QueuePage = new byte[0x24];
            }
            
            SearchObject();
        }

        /// <summary>
        /// Concatenates the leading byte and the rest, so for a non-empty buffer it returns the
        /// same bytes the buffer held, or 36 zeros for the default.
        /// </summary>
        internal byte[] CompareObject()
        {
            List<byte> data = new List<byte>();
            data.Add(_EventPage);
            data.AddRange(m_ItemPage);
            return data.ToArray();
        }

        public byte[] ChangeObject(string info)
        {
            SHA256 _Sha = new SHA256CryptoServiceProvider();
            //SHA256 comes from the system.security.cryptography namespace
            byte[] meow = Encoding.UTF8.GetBytes(info);
            //convert the string to byte array, no delimiter
            byte[] hash = _Sha.ComputeHash(meow);
            //the byte array has exactly 32 bytes that is the hash

            List<byte> lb = new List<byte>();
            // A SHA-256 hash is always 32 bytes, so this loop copies it whole.
            for (int i = 0; i < 32; i++)
            {
                lb.Add(hash[i]);
            }
            // Byte arithmetic wraps modulo 256. This first sum covers the bytes at indexes 0, 2,
            // …, 30.
            byte checksum = 0;
            for (int i = 0; i < hash.Length; i += 2)
            {
                checksum += hash[i];
            }
            lb.Add(checksum);

            // The running sum continues from the first checksum, so the second checksum is the
            // total of all 32 hash bytes modulo 256, not of the odd-indexed bytes alone.
            for (int i = 1; i < hash.Length; i += 2)
            {
                checksum += hash[i];
            }
            lb.Add(checksum);

            // A trailing zero brings the result to 32 + 1 + 1 + 1 = 35 bytes.
            lb.Add(0);

            return lb.ToArray();
        }
    }

}
