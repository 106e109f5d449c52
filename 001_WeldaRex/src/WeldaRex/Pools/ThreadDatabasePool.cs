/*
 * Moves two raw bytes between a reader and the fields: ResetRules reads _ProcessPage and then
 * m_InfoPage, and MoveRules writes them in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace WeldaRex.Pools
{
    public class ThreadDatabasePool
    {
        public byte _ProcessPage;
        public byte m_InfoPage;

        public ThreadDatabasePool()
        {
            InvocationVisitorResolver.PopFilter();
            _ProcessPage = 0;
            m_InfoPage = 0;
        }

        public static ThreadDatabasePool ResetRules(BinaryReader config)
        {
            ThreadDatabasePool rules = new ThreadDatabasePool();
            // Each field takes one whole byte with no masking; a stream with fewer than two bytes
            // left makes ReadByte throw EndOfStreamException.
            rules._ProcessPage = config.ReadByte();
            rules.m_InfoPage = config.ReadByte();

            return rules;
        }

        public byte[] MoveRules()
        {
            List<byte> arr = new List<byte>();
            arr.Add(_ProcessPage);
            arr.Add(m_InfoPage);

            Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }
    }
}
