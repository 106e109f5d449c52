/*
 * Converts a three-byte record to and from eight small fields. The first byte carries six fields:
 * bits 0 to 4 hold one flag each, in declaration order from _SingletonPage to parameterPage, and
 * bits 5 to 7 hold the three-bit _ComposerPage. predicatePage and m_AccountPage are the second and
 * third bytes as they stand. ExcludeRules reads that layout and ListRules writes it, so a record
 * read and then written back keeps its bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WeldaRex.Resolver;

namespace LantaDex.Adapter {
    public class ComparatorPage {

        public byte _SingletonPage;

        public byte _BroadcasterPage;

        public byte _WatcherPage;

        public byte m_WorkerPage;

        public byte parameterPage;

        public byte _ComposerPage;

        public byte predicatePage;

        public byte m_AccountPage;

        public ComparatorPage() {
            InvocationVisitorResolver.PopFilter();
            this._SingletonPage = 0;
            this._BroadcasterPage = 0;
            this._WatcherPage = 0;
            this.m_WorkerPage = 0;
            this.parameterPage = 0;
            this._ComposerPage = 0;
            this.predicatePage = 0;
            this.m_AccountPage = 0;
        }



        /// <summary>
        /// Consumes exactly three bytes from the reader. Example: a first byte of 0xB1 (1011 0001)
        /// gives _SingletonPage 1, the next three flags 0, parameterPage 1 and _ComposerPage 5.
        /// </summary>
        public static ComparatorPage ExcludeRules(BinaryReader task)
        {
            ComparatorPage comparatorPageRef;
            byte num = task.ReadByte();
            comparatorPageRef = 
			new ComparatorPage() {
                _SingletonPage =  (byte)  ((num & 1)),
                _BroadcasterPage =  (byte)  ((num >> 1 & 1)),
                _WatcherPage =  (byte) ( (num >> 2 & 1)),
                m_WorkerPage =  (byte)  ((num >> 3 & 1)),
                parameterPage =  (byte) ( (num >> 4 & 1)),
                _ComposerPage =  (byte)  ((num >> 5 & 7)),
                predicatePage = task.ReadByte(),
                m_AccountPage =     task.ReadByte()
            };
            return comparatorPageRef;
        }
        /// <summary>
        /// Each field is masked to its width before shifting, so an out-of-range value loses its
        /// high bits instead of spilling into its neighbours: _ComposerPage 9 is written as 9 &amp;
        /// 7 = 1. The printed count is always 3.
        /// </summary>
        public byte[] ListRules()
        {
            List<byte> nums = new List<byte>();
            byte num = 0;
            num =  (byte)  ((num |  this._SingletonPage & 1));
            num =  (byte)  ((num |  (byte)  ((this._BroadcasterPage & 1) << 1)));
            num =  (byte)  ((num |  (byte)  ((this._WatcherPage & 1) << 2)));
            num =  (byte)  ((num |  (byte)  ((this.m_WorkerPage & 1) << 3)));
            num =  (byte)  ((num |  (byte)  ((this.parameterPage & 1) << 4)));
            num =  (byte)  ((num |  (byte)  ((this._ComposerPage & 7) << 5)));
            nums.Add(num);
            nums.Add(this.predicatePage);
            nums.Add(this.m_AccountPage);
            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163366) + (int) nums.Count);
            return nums.ToArray();
        }
    }
}
