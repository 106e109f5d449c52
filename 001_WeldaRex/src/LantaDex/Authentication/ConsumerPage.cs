/*
 * Reads and writes a two-byte record. CloneRules takes m_HelperPage and then candidatePage
 * straight from the reader, and ResolveRules emits them in that order, so the pair round-trips.
 */
using System.Collections.Generic;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Authentication
{
    public class ConsumerPage
    {
        public byte m_HelperPage;
        public byte candidatePage;

        public ConsumerPage()
        {
            InvocationVisitorResolver.PopFilter();
            m_HelperPage = 0;
            candidatePage = 0;
        }

        public static ConsumerPage CloneRules(BinaryReader setup)
        {
            ConsumerPage rules = new ConsumerPage();
            // A reader with fewer than two bytes left makes ReadByte throw EndOfStreamException.
            rules.m_HelperPage = setup.ReadByte();
            rules.candidatePage = setup.ReadByte();

            return rules;
        }

        public byte[] ResolveRules()
        {
            List<byte> arr = new List<byte>();
            arr.Add(m_HelperPage);
            arr.Add(candidatePage);

            System.Console.WriteLine("writtern " + arr.Count + " bytes");
            return arr.ToArray();
        }
    }
}
