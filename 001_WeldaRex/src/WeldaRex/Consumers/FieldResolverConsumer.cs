/*
 * Wraps one CreatorPageDeSerializer the same way IndexerPage does. ConcatObject reads its 8 bytes
 * from the shared reader, and InitObject writes them back with a console count line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LantaDex.Serialization;
using System.IO;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Consumers
{
    public class FieldResolverConsumer
    {
        public CreatorPageDeSerializer requestPage;

        public FieldResolverConsumer()
        {
            InvocationVisitorResolver.PopFilter();
            // Gives the wrapped block CreatorPageDeSerializer's defaults, so InitObject works
            // without a prior read.
            requestPage = new CreatorPageDeSerializer();
        }

        public static FieldResolverConsumer ConcatObject(BinaryReader task)
        {
            FieldResolverConsumer _returner = new FieldResolverConsumer();
            _returner.requestPage = CreatorPageDeSerializer.PostObject(task);

            return _returner;
        }

        public byte[] InitObject()
        {
            List<byte> data = new List<byte>();

            // RunObject's list replaces the empty one made above. The printed count is 8.
            data = CreatorPageDeSerializer.RunObject(requestPage);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167246) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
