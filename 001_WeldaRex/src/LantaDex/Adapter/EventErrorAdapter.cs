/*
 * Builds a pair of CodeError tables, FF and FB, from one of three sources and turns them back into
 * bytes. The byte constructors decode 108 signed 24-bit values, giving 54 to FF and 54 to FB. The
 * template and dictionary constructors pass a name-to-CodeError map to GetInstance, which takes FF
 * and FB from the slot 0 names and fills up to four sub-objects of the same class. IncludeInstance
 * reports which sub-objects are usable. ResolveInstance serialises this object's own FF then FB,
 * and CollectInstance serialises all four slots, padding empty ones with default tables.
 */
using System;
using System.Collections.Generic;
using WeldaRex.Services;

namespace LantaDex.Adapter
{
    public class EventErrorAdapter
    {
        /// <summary>
        /// 存储文件的name
        /// </summary>
        string _AdvisorAnnotation;

        public string Name
        {
            get { return _AdvisorAnnotation; }
            set { _AdvisorAnnotation = value; }
        }

        /// <summary>
        /// Full path passed to the template constructor; readonly and assigned nowhere else, so
        /// MoveInstance returns null for objects built any other way.
        /// </summary>
        readonly string m_ObserverAnnotation;

        public string MoveInstance()
        {
            return m_ObserverAnnotation;
        }

        private CodeError _ListenerAnnotation;

        public CodeError FF
        {
            get { return _ListenerAnnotation; }
            set { _ListenerAnnotation = value; }
        }

        private CodeError m_DatabaseAnnotation;

        public CodeError FB
        {
            get { return m_DatabaseAnnotation; }
            set { m_DatabaseAnnotation = value; }
        }

        /// <summary>
        /// 存储文件errorAnnotation
        /// </summary>
        public string errorAnnotation;    // 存储文件errorAnnotation

        /// <summary>
        /// Four slots, allocated once and never replaced; GetInstance fills slot i only when the
        /// map holds both the FF and FB names at index i, and other slots stay null.
        /// </summary>
        readonly EventErrorAdapter[] _SerializerAnnotation = new EventErrorAdapter[4];
        public EventErrorAdapter[] InstantiateInstance()
        {
            return _SerializerAnnotation;
        }

        /// <summary>
        /// Called only from GetInstance for sub-objects, which get FF, FB and Name assigned right
        /// after; their own slot array stays empty.
        /// </summary>
        private EventErrorAdapter()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// 用返回值构造
        /// </summary>
        /// <param name="res"></param>
        public EventErrorAdapter(List<byte[]> res)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();

            // Exactly 108 rows are required, one per value: the first 54 go to FF and the rest to
            // FB. Each row needs at least three bytes, and more where the four-byte path below
            // applies.
            if (res == null || res.Count != 108)
            {
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170108));
            }

            List<int> createInstance = new List<int>();
            List<int> libraryAnnotation = new List<int>();

            for (int i = 0; i < 108; i++)
            {
                byte[] row = res[i];
                // Builds a signed 24-bit value from three little-endian bytes; the sbyte cast
                // sign-extends the top byte. Example: bytes 01 02 FF give 0x0201 plus -1 shifted
                // left by 16, which is -65023.
                int notValue = row[0] | row[1] << 8 | (sbyte)(row[2]) << 16;
                // Under the PRU281 status the rows at index 1 and index 55, which is index 1 of
                // the FB half, are read as a full four-byte Int32 instead, so those two rows must
                // hold at least four bytes.
                if (LantaDex.Stubs.RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    if (i == 1 || i == 55)
                    {
                        notValue = BitConverter.ToInt32(row, 0);
                    }
                }

                if (i < 54)
                {
                    createInstance.Add(notValue);
                }
                else
                {
                    libraryAnnotation.Add(notValue);
                }
            }
            FF = new CodeError(createInstance, WeldaRex.Consumers.ComparatorConsumer.FF, WeldaRex.Resolver.EvtSeekFlags.PRU279);
            FB = new CodeError(libraryAnnotation, WeldaRex.Consumers.ComparatorConsumer.FB, WeldaRex.Resolver.EvtSeekFlags.PRU279);
        }

        /// <summary>
        /// build error from file content: 108 three-byte blocks, the first 54 for FF and the rest for FB
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="selection"></param>
        public EventErrorAdapter(string fileName, byte[] selection)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();

            // 324 bytes is 108 blocks of three; any other length is rejected before anything is
            // assigned, so Name stays unset on failure.
            if (selection == null || selection.Length != 324)
            {
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170108));
            }
            Name = fileName;
            List<int> FFerr = new List<int>();
            List<int> FBerr = new List<int>();

            System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(selection));
            for (int i = 0; i < 108; i++)
            {
                byte[] xx = reader.ReadBytes(3);
                // Same decoding as the list constructor, but without the four-byte exception for
                // indexes 1 and 55.
                int ferr = xx[0] | (xx[1] << 8) | (((sbyte)xx[2]) << 16);
                if (i < 54)
                    FFerr.Add(ferr);
                else
                    FBerr.Add(ferr);
            }
            FF = new CodeError(FFerr, WeldaRex.Consumers.ComparatorConsumer.FF, WeldaRex.Resolver.EvtSeekFlags.PRU279);
            FB = new CodeError(FBerr, WeldaRex.Consumers.ComparatorConsumer.FB, WeldaRex.Resolver.EvtSeekFlags.PRU279);
        }

        /// <summary>
        /// build error from template file.
        /// </summary>
        /// <param name="def"></param>
        public EventErrorAdapter(string def, WeldaRex.Resolver.EvtSeekFlags connection, bool explicittemplate = false)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();

            // explicittemplate chooses PrintTag over RegisterTag to parse the file at def; either
            // result must contain the slot 0 FF and FB names or GetInstance throws.
            Dictionary<string, CodeError> dic = explicittemplate ? WeldaRex.Resolver.MerchantVisitorResolver.PrintTag(def, connection) : WeldaRex.Resolver.MerchantVisitorResolver.RegisterTag(def, connection);

            GetInstance(dic);

            // Runs only after parsing succeeds; FileInfo.Name drops the directory, so a def of
            // cfg/a.txt gives the Name a.txt.
            System.IO.FileInfo f = new System.IO.FileInfo(def);
            Name = f.Name;
            m_ObserverAnnotation = def;
        }

        /// <summary>
        /// build error from dictionary
        /// </summary>
        /// <param name="instance"></param>
        public EventErrorAdapter(Dictionary<string, CodeError> instance)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();

            // Every FF and FB name missing from the caller's dictionary is added to it as a
            // default CodeError, so the passed dictionary is changed and GetInstance then finds
            // each slot complete.
            List<string> b = new List<string>();

            b.AddRange(WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer);
            b.AddRange(WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer);
            foreach (string n in b)
            {
                if (!instance.ContainsKey(n))
                    instance[n] = CodeError.ResolveIterator();
            }

            GetInstance(instance);
        }

        private void GetInstance(Dictionary<string, CodeError> reference)
        {
            // Slot 0 names are mandatory and become this object's FF and FB; the exception message
            // ends with the missing name.
            if (!reference.ContainsKey(WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer[0]))
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170132) + WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer[0]);
            if (!reference.ContainsKey(WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer[0]))
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170132) + WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer[0]);

            FF = reference[WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer[0]];
            FB = reference[WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer[0]];

            // Reads indexes 0 to 3 of both name lists, so each list must hold at least four names.
            // Slot 0 is always filled here because both its names were checked above, so the
            // sub-object in slot 0 holds the same FF and FB as this object.
            for (int i = 0; i < 4; i++)
            {
                if (!reference.ContainsKey(WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer[i])) continue;
                if (!reference.ContainsKey(WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer[i])) continue;

                InstantiateInstance()[i] = new EventErrorAdapter();
                InstantiateInstance()[i].FF = reference[WeldaRex.Resolver.MerchantVisitorResolver.dicConsumer[i]];
                InstantiateInstance()[i].FB = reference[WeldaRex.Resolver.MerchantVisitorResolver.connectionConsumer[i]];
                InstantiateInstance()[i].Name = "";
            }

            List<CodeError> g = new List<CodeError>();

            foreach (string n in WeldaRex.Resolver.MerchantVisitorResolver.testsConsumer)
            {
                if (!reference.ContainsKey(n))
                {
                    continue;
                }

                g.Add(reference[n]);
            }
        }

        /// <summary>
        /// get the indexes of the filled sub objects
        /// </summary>
        /// <returns></returns>
        public List<int> IncludeInstance()
        {
            // A slot counts only when its sub-object exists and has both FF and FB; for example,
            // slots 0 and 2 filled gives [0, 2].
            List<int> value = new List<int>();
            if (InstantiateInstance() == null) return value;

            for (int i = 0; i < 4; i++)
            {
                if (InstantiateInstance()[i] == null)
                {
                    continue;
                }

                if (InstantiateInstance()[i].FF == null || InstantiateInstance()[i].FB == null)
                {
                    continue;
                }

                value.Add(i);
            }

            return value;
        }

        /// <summary>
        /// default bytes for FF and FB
        /// </summary>
        public static List<byte> CloneInstance()
        {
            // Two default CodeError tables, FF then FB, concatenated in the same order
            // ResolveInstance uses; the byte count is written to the console before returning.
            List<byte> createInstance = new List<byte>();
            createInstance.AddRange(CodeError.ResolveIterator().RateIterator());
            createInstance.AddRange(CodeError.ResolveIterator().RateIterator());

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170174) + createInstance.Count.ToString());
            return createInstance;
        }

        /// <summary>
        /// pass to devive, use local FB, FF
        /// </summary>
        /// <returns></returns>
        public List<byte> ResolveInstance()
        {
            // FF bytes come first, then FB; the total count is logged to the console.
            List<byte> createInstance = new List<byte>();
            createInstance.AddRange(FF.RateIterator());
            createInstance.AddRange(FB.RateIterator());

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170216) + createInstance.Count.ToString());
            return createInstance;
        }

        ///<summary>
        /// get FF and FB bytes of all 4 sub objects, default bytes where one is missing
        /// </summary>
        public List<byte> CollectInstance()
        {
            if (InstantiateInstance() == null)
                throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(170246));

            // Always emits four FF-then-FB pairs in slot order, so each slot keeps a fixed
            // position in the output; an empty slot contributes two default tables.
            List<byte> createInstance = new List<byte>(); //res bytes
            for (int i = 0; i < 4; i++)
            {
                if (InstantiateInstance()[i] != null)
                {
                    createInstance.AddRange(InstantiateInstance()[i].FF.RateIterator());
                    createInstance.AddRange(InstantiateInstance()[i].FB.RateIterator());
                }
                else
                {
                    createInstance.AddRange(CodeError.ResolveIterator().RateIterator());
                    createInstance.AddRange(CodeError.ResolveIterator().RateIterator());
                }
            }
            return createInstance; //res bytes
        }
    }
}
