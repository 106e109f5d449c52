/*
 * Configures a device reached through an Interpreter and reads settings back from it. It exchanges
 * packets of 32-bit words, key/value blocks and masked register writes. A shared mode string, held
 * in ServiceResolverFilter.GetStatus().RestartStatus()._CallbackConsumer, is turned into one of
 * three EvtSeekFlags values by MapStatus and written by ForgotStatus; most packet building,
 * parsing and label lookup branches on it. SetupSystem sets that mode from the device type, picks
 * sample rates and fills a StructThreadWrapper. Packet lists from FindSystem, CustomizeStatus or
 * FillSystem go to the device through applyAncTable, SetStatus or FillSystem, which check the
 * result and may resend once.
 */
namespace LantaDex.Stubs
{
    using System;
    using System.Collections.Generic;
    using LantaDex.Adapter;
    using LantaDex.Composer;
    using LantaDex.Objects;
    using LantaDex.Readers;
    using LantaDex.Wrappers;
    using WeldaRex.Common;
    using WeldaRex.Consumers;
    using WeldaRex.Filters;
    using WeldaRex.Maps;
    using WeldaRex.Resolver;
    using WeldaRex.Rules;
    using WeldaRex.Services;

    /// <summary>
    /// Static helpers around shared state. Every public static method works on the
    /// ServiceResolverFilter singleton or on the Interpreter it is given, so instances carry no
    /// data of their own.
    /// </summary>
    public class RulesAnnotationStub
    {
        #region Fields
        
        /// <summary>
        /// Logger set once by the static constructor. applyAncTable, SetStatus, PrepareStatus and
        /// AwakeStatus write through it.
        /// </summary>
        private static WeldaRex.Rules.HelperField m_ConnectionCustomer;
        /// <summary>
        /// Five lookup strings filled once at type initialisation. VerifyStatus and CustomizeStatus
        /// use their positions: 0 asks the singleton for a list, 1 asks for InstantiateStatus
        /// (CustomizeStatus only), and 2, 3 and 4 return the packets of ValidateSystem,
        /// ConnectSystem and ComputeSystem.
        /// </summary>
        public static string[] testsCustomer;
        /// <summary>
        /// Holds the same lookups as testsCustomer in the same order, without its second entry, so
        /// it has four elements.
        /// </summary>
        public static string[] _ServiceCustomer;

        #endregion

        #region Constructors

        /// <summary>
        /// Construction does nothing beyond the PopFilter call.
        /// </summary>
        public RulesAnnotationStub()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Runs once before the first static member is used, so testsCustomer and the logger are
        /// set before any comparison or log call.
        /// </summary>
        static RulesAnnotationStub()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_ConnectionCustomer = WeldaRex.Rules.HelperField.CalculateError();
            testsCustomer = new string[] { WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192000), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192040), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19316), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192080), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192100) };
            _ServiceCustomer = new string[] { WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192000), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19316), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192080), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(192100), };
        }

        #endregion

        #region Methods

        /// <summary>
        /// The mode string is read again from the shared status on every call, so a ForgotStatus
        /// call is seen at once. It is compared with the three m_StrategyConsumer entries in order.
        /// Any other value throws, including a mode that was never set, and a null string throws
        /// NullReferenceException from Equals.
        /// </summary>
        public static WeldaRex.Resolver.EvtSeekFlags MapStatus() 
        {
            string retorno = WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus()._CallbackConsumer;
            if (retorno.Equals(SingletonConsumer.m_StrategyConsumer[0])) return WeldaRex.Resolver.EvtSeekFlags.PRU279;
            else if (retorno.Equals(SingletonConsumer.m_StrategyConsumer[1])) return WeldaRex.Resolver.EvtSeekFlags.PRU281;
            else if (retorno.Equals(SingletonConsumer.m_StrategyConsumer[2])) return WeldaRex.Resolver.EvtSeekFlags.PRU327;
            // The message ends with the unrecognised value, which helps when the mode was written
            // from outside this class.
            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(190712) + retorno);
        }

        //--------------------//


        public static void ForgotStatus(WeldaRex.Resolver.EvtSeekFlags setup)
        {
            // Inverse of MapStatus. The initial value is always overwritten by one branch. An
            // unlisted flag throws before the shared status is touched, so a failed call leaves
            // the old mode in place.
            string tipoSistema = SingletonConsumer.m_StrategyConsumer[0];

            if (setup == WeldaRex.Resolver.EvtSeekFlags.PRU279) tipoSistema = SingletonConsumer.m_StrategyConsumer[0];
            else if (setup == WeldaRex.Resolver.EvtSeekFlags.PRU281) tipoSistema = SingletonConsumer.m_StrategyConsumer[1];
            else if (setup == WeldaRex.Resolver.EvtSeekFlags.PRU327) tipoSistema = SingletonConsumer.m_StrategyConsumer[2];
            else throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(190730) + setup.ToString());

            // After this write, MapStatus returns setup until the status changes again.
            WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus()._CallbackConsumer = tipoSistema;
        }

        //--------------------//


        public static void OrderSystem(WeldaRex.Common.PoolField poolField)
        {
            // Each FindSystem packet holds 54 words (4 header words plus 10 groups of 5). listLR
            // therefore carries 108 entries: the length-0 packet, then the 0x7fffff packet. No
            // music list is passed, so applyAncTable sends only this list.
            List<byte[]> listLR = new List<byte[]>();
            listLR.AddRange(ValidateSystem());
            listLR.AddRange(ConnectSystem());
            applyAncTable(poolField, listLR);
        }

        //--------------------//


        public static void RestartSystem(WeldaRex.Common.PoolField info, List<byte[]> connection)
        {
            // The incoming list must be exactly one packet, 54 entries, the size FindSystem
            // produces. Any other count throws before anything is sent.
            if (connection.Count != 54) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190750));

            // The caller's packet goes first and the length-0 packet second, giving the same
            // 108-entry shape as OrderSystem.
            List<byte[]> finalPack = new List<byte[]>();

            finalPack.AddRange(connection);
            finalPack.AddRange(ValidateSystem());

            applyAncTable(info, finalPack);
        }

        //--------------------//


        public static List<byte[]> ValidateSystem()
        {
            // Packet whose second word is 0.
            return FindSystem(0x00);
        }

        public static List<byte[]> ConnectSystem()
        {
            // Second word 0x7fffff. It fits in 24 bits, so RegisterSystem leaves it unchanged in
            // every mode.
            return FindSystem(0x7fffff);
        }

        public static List<byte[]> ComputeSystem()
        {
            // Casting -0x7fffff to uint gives 0xFF800001. RegisterSystem then trims the top byte:
            // in PRU281 mode 0xFF & 0x3F leaves 0x3F800001, in other modes the byte is zeroed,
            // leaving 0x00800001.
            int setup = -0x7fffff;
            
            return FindSystem((uint)setup);
        }

        //--------------------//

        public static List<byte[]> FindSystem(uint length_value)
        {
            // Word layout: a mode word (2 for PRU281, otherwise 1), then length_value, 0 and 1,
            // then ten groups of 0x400000 followed by four zeros, 54 words in all.
            List<uint> defaultList = new List<uint>();
            // Throws if the shared mode is unset, so this and every packet builder needs
            // SetupSystem or ForgotStatus first.
            if (MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
            {
                defaultList.Add(002);
            }
            else
            {
                defaultList.Add(001);
            }
            
            defaultList.Add(length_value);
            defaultList.Add(000);
            defaultList.Add(001);

            // Ten identical five-word groups; only the header differs between the three packet
            // kinds.
            for (int i = 0; i < 10; i++)
            {
                defaultList.Add(0x400000);
                defaultList.Add(0x0);
                defaultList.Add(0x0);
                defaultList.Add(0x0);
                defaultList.Add(0x0);
            }

            // MapStatus is read again here. The same mode decides how many top bits each word
            // keeps.
            return RegisterSystem(defaultList, MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281);

        }


        //--------------------//


        public static List<byte[]> RegisterSystem(List<uint> instance, bool iscaller)
        {
            // Each word becomes a 4-byte BitConverter array; on a little-endian host b[3] holds
            // bits 24 to 31. PRU281 mode keeps the low 6 bits of that byte, so each word carries
            // 30 bits. Other modes clear it, so only 24 bits remain. For example, 0x400000 passes
            // through unchanged in both cases.
            List<byte[]> value = new List<byte[]>();

            foreach (uint _variable in instance)
            {
                byte[] b = System.BitConverter.GetBytes(_variable);
                if (iscaller)
                {
                    // Masking with 0x3f drops bits 30 and 31. CancelStatus later reads bits 24 to
                    // 29 as their own field.
                    unchecked { b[3] = (byte)((byte)(b[3]) & 0x3f); }
                }
                else
                {
                    b[3] = 0;
                }
                value.Add(b);
            }

            return value;
        }

        //--------------------//


        public static void PrintSystem(Interpreter config, StructThreadWrapper attr)
        {
            // Reads the key/value block at threadVisitor, overwrites four entries with the current
            // wrapper values and writes the block back. These are the same four keys SetupSystem
            // reads into m_DatabaseParams, _ErrorParams, _SerializerParams and m_PublisherParams.
            AdvisorVisitor pageItem = config.ListField();
            // A missing page item stops the call before any read or write.
            if (pageItem == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(1036));

            // Second argument 600000, ten times the value SetupSystem passes for the same block.
            List<byte> stamp = config.FlushField(pageItem.threadVisitor, 600000);
            PolicySerializerReader thread = new PolicySerializerReader(stamp.ToArray());
            thread.ManageInfo(AnnotationAdvisorRule.AwakeSingleton(190816), attr.m_DatabaseParams.ToString());
            thread.ManageInfo(AnnotationAdvisorRule.AwakeSingleton(190844), attr._ErrorParams.ToString());
            thread.ManageInfo(AnnotationAdvisorRule.AwakeSingleton(190872), attr._SerializerParams.ToString());
            thread.ManageInfo(AnnotationAdvisorRule.AwakeSingleton(190902), attr.m_PublisherParams.ToString());

            // The edited entries are serialised again, and the whole block is sent back with
            // StopField.
            stamp = thread.WriteBroadcaster();
            config.StopField(stamp, true);
        }

        //--------------------//


        public static StructThreadWrapper SetupSystem(Interpreter asset)
        {
            // The DefineVisitor call comes first, before the device type is checked.
            asset.DefineVisitor(AnnotationAdvisorRule.AwakeSingleton(190932), 3000);

            // The wrapper comes from the shared status, not from new, and the assignments below
            // fill it in.
            StructThreadWrapper attr = WeldaRex.Filters.ServiceResolverFilter.GetStatus().CalcStatus();

            // The device type from WriteField must match one of the three ProcConsumer tests,
            // otherwise setup stops here.
            if (
                !(ProcConsumer.SearchException(asset.WriteField()) 
                    || ProcConsumer.ViewException(asset.WriteField()) 
                    || ProcConsumer.InsertException(asset.WriteField())))
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(190972));
            }

            // A CloneField result of 161 aborts setup before the mode is changed.
            byte selector = asset.CloneField();
            if (selector == 161)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(191020));
            }
            // These are three separate ifs, not an else-if chain. If more than one test matches,
            // the last match decides the mode. The mode has to be set here because MapStatus is
            // used further down.
            if (ProcConsumer.SearchException(asset.WriteField())) ForgotStatus(WeldaRex.Resolver.EvtSeekFlags.PRU279);
            if (ProcConsumer.ViewException(asset.WriteField())) ForgotStatus(WeldaRex.Resolver.EvtSeekFlags.PRU281);
            if (ProcConsumer.InsertException(asset.WriteField())) ForgotStatus(WeldaRex.Resolver.EvtSeekFlags.PRU327);

            
            //-------------------------//

            AdvisorVisitor pageItem = asset.ListField();
            // Same check as in PrintSystem and FillSystem; setup throws if the page item is
            // missing.
            if (pageItem == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(1036));
            List<byte> stamp = asset.FlushField(pageItem.threadVisitor, 60000);
            PolicySerializerReader parent = new PolicySerializerReader(stamp.ToArray());
            // The first ten values are required: a value Convert.ToInt32 cannot parse throws and
            // aborts setup with the wrapper partly filled.
            attr.m_ListenerParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191078)));
            attr.m_DatabaseParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(190816)));
            attr._ErrorParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(190844)));
            attr._SerializerParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(190872)));
            attr.m_PublisherParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(190902)));
            attr.pageParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191108)));
            attr._ThreadParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191124)));
            attr.m_AnnotationParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191140)));
            attr._RoleParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191156)));
            attr.m_CandidateParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(191172)));
            // The last three values are optional. A failure only prints its message, and the field
            // keeps its previous value.
            try { attr.m_CustomerParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(158382))); } catch (Exception e) { Console.WriteLine(e.Message); }
            try { attr.m_HelperParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(158424))); } catch (Exception e) { Console.WriteLine(e.Message); }
            try { attr._ConsumerParams = Convert.ToInt32(parent.VerifyInfo(AnnotationAdvisorRule.AwakeSingleton(158352))); } catch(Exception e){ Console.WriteLine(e.Message); }
            

            // When filterConsumer is set, the sample rates already in the shared status are kept
            // and only the parameters are refreshed.
            if (!WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().filterConsumer)
            {
                // PRU281 picks among three rates with _ConsumerParams (0, 1, 2). PRU279 picks
                // between two with m_CustomerParams (0, 1). Other values, and PRU327, leave
                // SampleRate as it was.
                if (MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    if (attr._ConsumerParams == 0)
                    {
                        WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRate = SingletonConsumer.m_PredicateConsumer;
                    }
                    else if (attr._ConsumerParams == 1)
                    {
                        WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRate = SingletonConsumer.accountConsumer;

                    }
                    else if (attr._ConsumerParams == 2)
                    {
                        WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRate = SingletonConsumer.propertyConsumer;
                    }
                }
                else if (MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU279)
                {
                    if (attr.m_CustomerParams == 0)
                    {
                        WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRate = SingletonConsumer.m_PredicateConsumer;
                    }
                    else if (attr.m_CustomerParams == 1)
                    {
                        WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRate = SingletonConsumer.m_ComposerConsumer;
                    }
                }

                // SampleRateHT depends only on m_HelperParams, whatever the mode. Values other
                // than 0 and 1 leave it unchanged.
                if (attr.m_HelperParams == 0)
                {
                    WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateHT = SingletonConsumer.policyConsumer;
                }
                else if (attr.m_HelperParams == 1)
                {
                    WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateHT = SingletonConsumer.m_AttributeConsumer;
                }
            }
            
            // Keeping the parsed reader makes InvokeComparator return true, and ConcatComparator
            // and InitComparator read their data from it later.
            attr.stateParams = parent;
            // A second block, read from pageVisitor. CompareProcess derives te from its bytes, and
            // a separate WatcherListenerMap parses the same bytes for two more values. These
            // replace the -1 defaults of _AdvisorParams and _ObserverParams.
            stamp = asset.FlushField(pageItem.pageVisitor, 20000);
            string te = WatcherListenerMap.CompareProcess(stamp.ToArray());
            WatcherListenerMap invokeprocess = new WatcherListenerMap();
            invokeprocess.InvokeProcess(stamp);
            attr._AdvisorParams = Convert.ToInt32(invokeprocess.InsertProcess(25, AnnotationAdvisorRule.AwakeSingleton(191200)).ListRule());
            attr._ObserverParams = Convert.ToInt32(invokeprocess.InsertProcess(15, AnnotationAdvisorRule.AwakeSingleton(191234)).ListRule());

            // When te equals the fixed string, that string is stored directly. Otherwise the
            // device is asked with ResetField, and the enum name is stored; Unknow throws.
            if (te.Equals(AnnotationAdvisorRule.AwakeSingleton(2812)))
            {
                attr.m_AdapterParams = AnnotationAdvisorRule.AwakeSingleton(2812);
            }
            else
            {
                WeldaRex.Consumers.XPathAxis tipo = asset.ResetField(3000);
                if (tipo == XPathAxis.Unknow) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(3586));
                attr.m_AdapterParams = tipo.ToString();
            }

            // Reached only when every required step above succeeded, since any earlier throw skips
            // it.
            WeldaRex.Filters.ServiceResolverFilter.GetStatus().LogoutStatus(true);

            return attr;
        }

        //--------------------//


        public static void AddSystem(PoolField param, bool checkpred)
        {
            // Sends the filter packs once, then checks the ResetField result. The retry rule is
            // the same as in SetStatus and applyAncTable.
            Interpreter asset = param.CalcPublisher();
            FillSystem(asset, checkpred);

            XPathAxis tipo = asset.ResetField(3000);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(191270) + tipo.ToString());

            // A resend happens only for SPP or AWSPP publishers whose result is GRS_L or GRS_R.
            // DeleteAdvisor(true) and SortAdvisor(5000) must both succeed or the call throws. The
            // packs are then sent once more, and the second result is not checked.
            if (param.LogoutPublisher() == ValidationResult.SPP || param.LogoutPublisher() == ValidationResult.AWSPP)
            {
                if (tipo == XPathAxis.GRS_L || tipo == XPathAxis.GRS_R)
                {
                    if (!asset.DeleteAdvisor(true)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!asset.SortAdvisor(5000)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));

                    FillSystem(asset, checkpred);
                }
            }
        }

        //--------------------//


        public static void FillSystem(Interpreter info, bool nocounter)
        {
            // Reads the key/value block, stores coefficient packs in it under fixed keys and
            // writes it back. When nocounter is true, one HT pack is stored. When it is false, up
            // to four FF/FB pack pairs are stored, plus optional music packs.
            AdvisorVisitor pageItem = info.ListField();
            if (pageItem == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(1036));
            List<byte> sl = info.FlushField(pageItem.threadVisitor, 600000);
            PolicySerializerReader thread = new PolicySerializerReader(sl.ToArray());
            ServiceResolverFilter singleton = ServiceResolverFilter.GetStatus();
            if (nocounter)
            {
                // The HT source must exist, otherwise the call throws before the block is changed.
                CodeError registerEvent = singleton.RestartStatus().DestroyTag(SingletonConsumer.importerConsumer);
                if (registerEvent == null) throw new
                        Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191304));
                MerchantCustomer wf = registerEvent.MoveIterator(singleton.RestartStatus().SampleRateHT);
                // The new object is not stored, so only the work its constructor does matters
                // here.
                new SetterCustomerObject(wf, registerEvent._EventError, false, ComparatorConsumer.HT,
                    MapStatus());
                List<byte[]> pack = wf.PublishSystem(MapStatus(), ComparatorConsumer.HT);
                ItemErrorAdapter.CalculateMap(thread._ValSerializer, AnnotationAdvisorRule.AwakeSingleton(181104), pack);
                // These two calls happen only in the HT branch.
                thread.PrintProcess(193);
                thread.MoveInfo(true);
            }
            else
            {
                // Four keys, one for each loop index below.
                string[] metadataSet = new string[] { AnnotationAdvisorRule.AwakeSingleton(191362), AnnotationAdvisorRule.AwakeSingleton(191378), AnnotationAdvisorRule.AwakeSingleton(191398), AnnotationAdvisorRule.AwakeSingleton(191418) };
                // The rate is read once, so every index uses the same value even if the shared
                // status changes during the loop.
                double sampleNum = singleton.RestartStatus().SampleRate;
                for (int i = 0; i < 4; i++)
                {
                    // For index i, the FF source comes from proxyConsumer[i] and the FB source
                    // from m_InvocationConsumer[i].
                    CodeError registerEvent = singleton.RestartStatus().DestroyTag(SingletonConsumer.proxyConsumer[i]);
                    CodeError av = singleton.RestartStatus().DestroyTag(SingletonConsumer.m_InvocationConsumer[i]);

                    // A missing FF source skips this index, and its key is left untouched.
                    if (registerEvent == null)
                    {
                        continue;
                    }
                    // A missing FB source falls back to the FF source, so both halves are built
                    // from the same data.
                    if (av == null) av = registerEvent;
                    MerchantCustomer kf = registerEvent.MoveIterator(sampleNum);
                    MerchantCustomer gb = av.MoveIterator(sampleNum);
                    new SetterCustomerObject(kf, registerEvent._EventError, false, ComparatorConsumer.FF,
                        MapStatus());
                    new SetterCustomerObject(gb, av._EventError, false, ComparatorConsumer.FB,
                        MapStatus());
                    List<byte[]> packFF = kf.PublishSystem(MapStatus(), ComparatorConsumer.FF);
                    List<byte[]> packFB = gb.PublishSystem(MapStatus(), ComparatorConsumer.FB);
                    // In PRU281 mode, CancelStatus moves bits 24 to 29 of each pack's word 1 into
                    // word 2. For example, 0x3F800001 becomes 0x800001 and 0x3F.
                    if (MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                    {
                        CancelStatus(packFF);
                        CancelStatus(packFB);
                    }

                    // The stored value is the FF pack followed by the FB pack.
                    List<byte[]> packPP = new List<byte[]>();
                    packPP.AddRange(packFF);
                    packPP.AddRange(packFB);
                    ItemErrorAdapter.CalculateMap(thread._ValSerializer, metadataSet[i], packPP);
                }

                // Music packs are added only when the exporter source exists; otherwise this
                // section is skipped without error.
                CodeError rf = singleton.RestartStatus().DestroyTag(SingletonConsumer._ExporterConsumer);
                if (rf != null)
                {
                    string[] metadataMusic = new string[] { AnnotationAdvisorRule.AwakeSingleton(151168), AnnotationAdvisorRule.AwakeSingleton(151194), AnnotationAdvisorRule.AwakeSingleton(151220), AnnotationAdvisorRule.AwakeSingleton(151246) };
                    // One pack per rate in workerConsumer. metadataMusic holds four keys, so there
                    // must be no more than four rates.
                    for (int i = 0; i < SingletonConsumer.workerConsumer.Length; i++)
                    {
                        double ce = SingletonConsumer.workerConsumer[i];
                        MerchantCustomer kf = rf.MoveIterator(ce);
                        new SetterCustomerObject(kf, rf._EventError, false, ComparatorConsumer.Music,
                            MapStatus());
                        List<byte[]> musicPack = kf.PublishSystem(MapStatus(), ComparatorConsumer.Music);
                        ItemErrorAdapter.CalculateMap(thread._ValSerializer, metadataMusic[i], musicPack);
                    }
                }
            }

            // The block is written back once, after all keys have been set.
            List<byte> stamp = thread.WriteBroadcaster();
            info.StopField(stamp, true);
        }

        //--------------------//

        public static void RevertSystem(List<int> instance)
        {
            // Inverse of CancelStatus, for int lists. A null list returns at once; otherwise the
            // list needs at least three entries.
            if (instance == null) return;
            int index = instance[1];
            int i = instance[2];
            // Shift binds tighter than & and |, so this is (index & 0xffffff) | ((i & 0x3f) <<
            // 24), a 30-bit value.
            int result = index & (0xffffff) | ((i) & 0x3f) << 24;
            // Bit 5 of the 6-bit field is the sign bit, and setting bits 30 and 31 sign-extends
            // it. For example, 0x000010 and 0x3F give 0x3F000010, then 0xFF000010, which is
            // -16777200 as an int.
            if ((i & 0x20) > 0)
            {
                result = (int)(result | 0xC0000000L);
            }
            instance[1] = result;
            // The high part now lives in element 1, so element 2 is cleared.
            instance[2] = 0;
        }

        //--------------------//

        public static void CancelStatus(List<byte[]> instance)
        {
            if (instance == null) return;
            // Needs at least three entries, with element 1 at least 4 bytes long. A null list
            // returns at once. Example: 0x3F800001 splits into 0x3F (bits 24 to 29) and 0x800001
            // (low 24 bits).
            uint packet = System.BitConverter.ToUInt32(instance[1], 0);
            uint packetII = (packet >> 24) & 0x03f;
            uint packetIII = packet & 0xffffff;
            // Elements 1 and 2 are replaced by new arrays, and whatever element 2 held before is
            // discarded.
            instance[1] = System.BitConverter.GetBytes(packetIII);
            instance[2] = System.BitConverter.GetBytes(packetII);
        }

        //--------------------//


        public static void SetStatus(PoolField ident, List<byte[]> selection)
        {
            // Logs the same message key as applyAncTable.
            m_ConnectionCustomer.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191438));

            Interpreter asset = ident.CalcPublisher();
            // Sends under the _ReaderCustomer type, so PrepareStatus also posts its extra command
            // 62.
            PrepareStatus(asset, StrategyThreadWrapper._ReaderCustomer, selection);

            XPathAxis tipo = asset.ResetField(3000);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(191270) + tipo.ToString());

            if (ident.LogoutPublisher() == ValidationResult.SPP || ident.LogoutPublisher() == ValidationResult.AWSPP)
            {
                if (tipo == XPathAxis.GRS_L || tipo == XPathAxis.GRS_R)
                {
                    if (!asset.DeleteAdvisor(true)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!asset.SortAdvisor(5000)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    PrepareStatus(asset, StrategyThreadWrapper._ReaderCustomer, selection);
                }
            }
        }

        //--------------------//


        public static void applyAncTable(PoolField cm, List<byte[]> listLR, List<byte[]> listMusic = null)
        {
            // Sends an LR list and an optional music list, then checks the result and may resend
            // both once.
            m_ConnectionCustomer.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191438));

            Interpreter asset = cm.CalcPublisher();

            // 0xFF means no music type, and PrepareStatus skips the music list when it sees it.
            byte se = byte.MaxValue;

            // Devices that pass the ViewException test always use _AccountCustomer. Other devices
            // choose by an exact double comparison of SampleRateMusic with the four worker rates.
            // No match leaves 0xFF, and the music list is not sent.
            if (ProcConsumer.ViewException(asset.WriteField()))
            {
                se = StrategyThreadWrapper._AccountCustomer;
            }
            else
            {
                if (WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateMusic == SingletonConsumer.workerConsumer[0]) se = StrategyThreadWrapper._AccountCustomer;
                else if (WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateMusic == SingletonConsumer.workerConsumer[1]) se = StrategyThreadWrapper.propertyCustomer;
                else if (WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateMusic == SingletonConsumer.workerConsumer[2]) se = StrategyThreadWrapper._PolicyCustomer;
                else if (WeldaRex.Filters.ServiceResolverFilter.GetStatus().RestartStatus().SampleRateMusic == SingletonConsumer.workerConsumer[3]) se = StrategyThreadWrapper._AttributeCustomer;
            }

            // LR goes first, then music; the resend below keeps the same order.
            PrepareStatus(asset, StrategyThreadWrapper.objectCustomer, listLR);
            PrepareStatus(asset, se, listMusic);

            XPathAxis tipo = asset.ResetField(3000);
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(191270) + tipo.ToString());
            
            // Same resend rule as AddSystem: only SPP or AWSPP with a GRS_L or GRS_R result, and
            // only once.
            if (cm.LogoutPublisher() == ValidationResult.SPP || cm.LogoutPublisher() == ValidationResult.AWSPP)
            {
                if (tipo == XPathAxis.GRS_L || tipo == XPathAxis.GRS_R)
                {
                    if (!asset.DeleteAdvisor(true)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12128));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12170));
                    if (!asset.SortAdvisor(5000)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(12218));
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(12264));
                    PrepareStatus(asset, StrategyThreadWrapper.objectCustomer, listLR);
                    PrepareStatus(asset, se, listMusic);
                }
            }
        }

        public static void PrepareStatus(Interpreter item, byte cfg_length, List<byte[]> filter)
        {
            // Null or empty lists and type 0xFF do nothing, not even logging, which pairs with the
            // 0xFF default in applyAncTable.
            if (filter == null || filter.Count == 0) return;
            if (cfg_length == 0xff) return;

            m_ConnectionCustomer.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191468) + cfg_length.ToString());

            // Order matters: the type is set, then the data, then RestartVisitor.
            item.CountVisitor(cfg_length);
            item.CalcVisitor(filter);
            item.RestartVisitor();

            // Only the _ReaderCustomer type adds a command 62 with the two words 2 and 1.
            if (cfg_length == StrategyThreadWrapper._ReaderCustomer)
            {

                uint ident1 = 2, ident2 = 1;

                item.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(187804), 62, new uint[] { ident1, ident2 });
            }
        }

        //--------------------//


        public static void SortStatus(Interpreter last)
        {
            // Both values are 0, so both commands go out. Since 0 > 0 is false, each carries sign
            // code 2 and a step count of 0.
            CreateStatus(last, 0, 0);
        }

        //--------------------//


        public static void WriteStatus(Interpreter first, bool containsmap, double temp)
        {
            // Sends only one of the two commands; NaN marks the other as skipped.
            if (containsmap) CreateStatus(first, temp, double.NaN);
            else CreateStatus(first, double.NaN, temp);
        }

        public static void CreateStatus(Interpreter value, double second, double field)
        {
            if (!double.IsNaN(second))
            {
                // Sign code 1 for positive values, 2 for zero or negative ones. Example: -1.25
                // gives -12.5, so the code is 2 with 12 steps. Infinite values make the decimal
                // cast throw OverflowException.
                uint a1 = (uint)(second > 0 ? 1 : 2);
                // The step count is |value| / 0.1 truncated toward zero. The division is done in
                // decimal, so 0.3 gives exactly 3 steps rather than 2.9999999999999996.
                uint a2 = (uint)Math.Abs((decimal)second / 0.1m);
                uint[] packmap = new uint[] { a1, a2 };
                // The first value goes as command 50 and the second as 51. A rejected post throws,
                // and both share the same error message.
                if (!value.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(191528), 50, packmap)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(191586));
            }

            if (!double.IsNaN(field))
            {
                uint b1 = (uint)(field > 0 ? 1 : 2);
                uint b2 = (uint)Math.Abs((decimal)field / 0.1m);
                uint[] packmap = new uint[] { b1, b2 };
                if (!value.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(191630), 51, packmap)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(191586));
            }
        }


        //--------------------//


        public static List<byte[]> PatchStatus()
        {
            // Passes the singleton's ExcludeStatus list straight through.
            ServiceResolverFilter singleton = ServiceResolverFilter.GetStatus();
            return singleton.ExcludeStatus();
        }

        //--------------------//

        public static List<byte[]> VerifyStatus(string instance)
        {
            // Only keys 0, 2, 3 and 4 are handled. Key 1 and any unknown string reach the throw,
            // and a null key throws NullReferenceException.
            ServiceResolverFilter singleton = ServiceResolverFilter.GetStatus();
            if (instance.Equals(testsCustomer[0]))
            {
                return singleton.ListStatus();
            }
            else if (instance.Equals(testsCustomer[2]))
            {
                return ValidateSystem();
            }
            else if (instance.Equals(testsCustomer[3]))
            {
                return ConnectSystem();
            }
            else if (instance.Equals(testsCustomer[4]))
            {
                return ComputeSystem();
            }

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191688) + instance);
        }


        //--------------------//

        private static List<byte[]> CustomizeStatus(string item, bool iscont)
        {
            // Keys 0 and 1 pass iscont and its negation to the singleton. Keys 2 to 4 return fixed
            // packets and ignore iscont.
            ServiceResolverFilter singleton = ServiceResolverFilter.GetStatus();
            if (item.Equals(testsCustomer[0]))
            {
                return singleton.PushStatus(iscont, !iscont);
            }
            else if (item.Equals(testsCustomer[1]))
            {
                return singleton.InstantiateStatus(iscont, !iscont);
            }
            else if (item.Equals(testsCustomer[2]))
            {
                return ValidateSystem();
            }
            else if (item.Equals(testsCustomer[3]))
            {
                return ConnectSystem();
            }
            else if (item.Equals(testsCustomer[4]))
            {
                return ComputeSystem();
            }

            throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(191688) + item);
        }

        //--------------------//


        public static List<byte[]> PopStatus(bool issetup, string token, string util)
        {
            // The LR list is always built with iscont true. The music list is built with false
            // when issetup is set, otherwise it is a byte-for-byte copy of LR.
            List<byte[]> listLR = CustomizeStatus(token, true);
            List<byte[]> listMusic;
            if (issetup)
            {
                listMusic = CustomizeStatus(util, false);
            }
            else
            {
                listMusic = new List<byte[]>();
                foreach (var pm in listLR)
                {
                    // A new array for each packet, so changes to one list never reach the other
                    // through shared arrays.
                    byte[] cg = new byte[pm.Length];
                    for (int i = 0; i < pm.Length; i++) cg[i] = pm[i];
                    listMusic.Add(cg);
                }
            }

            List<byte[]> finalList = new List<byte[]>();
            // In PRU281 mode both lists are split in place before joining. The result is LR
            // followed by music.
            if (MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
            {
                CancelStatus(listLR);
                CancelStatus(listMusic);
            }
            finalList.AddRange(listLR);
            finalList.AddRange(listMusic);

            return finalList;
        }

        //--------------------//

        public static void DeleteStatus(Interpreter param, bool deletecol, uint indexOf_util, uint map2)
        {
            // Devices that pass the ViewException test write one value straight to a register;
            // other devices post command 93 with both values.
            if (ProcConsumer.ViewException(param.WriteField()))
            {
                uint newCodeV3 = deletecol ? indexOf_util : map2;

                // The shift and mask place the value in bits 4 to 13, so only its low 10 bits
                // count. Example: 5 becomes 0x50.
                newCodeV3 <<= 4;
                param.common_write_register(1073859796U, newCodeV3, 0x3FF0U, 2000);
            }
            else
            {
                uint v2Compat = 0x00000000U;
                // The third word is always zero.
                if (!param.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(191724), 93, new uint[] { indexOf_util, map2, v2Compat })) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18706));
            }
        }

        //--------------------//

        public static void AwakeStatus(Interpreter asset, bool ignorecfg, int mean_temp)
        {
            // For devices that pass the ViewException test, the register value is scaled in
            // software. Both stored values must be non-NaN, even though m_Attr selects only one.
            if (ProcConsumer.ViewException(asset.WriteField()))
            {
                if (double.IsNaN(asset._Producer) || double.IsNaN(asset.m_Identifier))
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(191752));
                }
                double delta1 = mean_temp >= 0 ? 0.1 : -0.1;
                double defminrise = asset.m_Attr ? asset._Producer : asset.m_Identifier;
                int defminriseAsInt = (int)defminrise;
                // The base is read as a 30-bit signed value: bit 29 set means negative, so bits 30
                // and 31 are filled in.
                if ((defminriseAsInt & 0x20000000) > 0)
                {
                    defminriseAsInt = (int)(defminriseAsInt | 0xC0000000L);
                }
                // Each step multiplies by 10^(±0.1/20), about 1.011579 or 0.988553, and truncates
                // to int, so rounding loss adds up. Example: 1000000 with mean_temp 1 becomes
                // 1011579. A mean_temp of 0 leaves the base unchanged.
                for (int i = 0; i < Math.Abs(mean_temp); i++)
                {
                    defminriseAsInt = (int)(defminriseAsInt * (Math.Pow(10.0, delta1 / 20.0)));
                }

                // Keeps 30 bits to match the 0x3FFFFFFF mask of the write.
                defminriseAsInt = defminriseAsInt & 0x3FFFFFFF;

                uint adr;
                // m_Attr selects both the source value and the target address.
                adr = (uint)(asset.m_Attr ? 1073859724 : 1073859736);
                asset.common_write_register(adr, (uint)defminriseAsInt, 0x3FFFFFFFU, 2000);
                m_ConnectionCustomer.log(AnnotationAdvisorRule.AwakeSingleton(191850) + adr.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(191908) +
                    ((uint)defminrise).ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) + AnnotationAdvisorRule.AwakeSingleton(191924));
            }
            else
            {
                // Other devices post command 94 when ignorecfg is set and 95 otherwise. The sign
                // code is 1 for mean_temp of 0 or more, unlike CreateStatus, which sends 2 for
                // zero. Math.Abs(int.MinValue) throws OverflowException.
                byte posy = (byte)(ignorecfg ? 94 : 95);

                uint vboolean_b1 = (uint)(mean_temp >= 0 ? 1 : 2);
                uint vint_b2 = (uint)Math.Abs(mean_temp);
                if (!asset.PostVisitor(AnnotationAdvisorRule.AwakeSingleton(191962) + (ignorecfg ? AnnotationAdvisorRule.AwakeSingleton(19608) : AnnotationAdvisorRule.AwakeSingleton(19600)), posy, new uint[] { vboolean_b1, vint_b2 })) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18706));
            }
        }



        //--------------------//

        public static void LoginStatus(Interpreter first, bool skipivk, uint serv)
        {
            // Both branches write the same register. The skipivk case puts serv in bits 3 to 11,
            // the other case in bits 15 to 23; each mask covers 9 bits. Example: serv 2 becomes
            // 0x10 or 0x10000.
            if (skipivk == true)
            {
                serv <<= 3;
                first.common_write_register(1073859672U, serv, 0x00000FF8U, 2000);
            }
            else if (skipivk == false)
            {
                serv <<= 15;
                first.common_write_register(1073859672U, serv, 0x00FF8000U, 2000);
            }
        }

        //--------------------//

        public static void ManageStatus(Interpreter last, bool isreg)
        {
            // Writes 3 or 0 into bits 6 and 7, with mask 0xC0, leaving the rest of the register
            // under the mask untouched.
            uint a5_o1 = (uint)(isreg ? 3 : 0);
            a5_o1 <<= 6;
            last.common_write_register(1073859780U, a5_o1, (3 << 6), 2000);
        }

        #endregion

        #region Subclasses

        /// <summary>
        /// Parameter set filled by SetupSystem or PostComparator. Its methods turn those numbers
        /// into labels according to the current mode, and pack four of them into two 32-bit words.
        /// </summary>
        public class StructThreadWrapper
        {
            #region Fields

            /// <summary>
            /// -1 marks values not yet read from the second block. SearchComparator and
            /// VisitComparator then return their fallback string.
            /// </summary>
            public int _AdvisorParams = -1;
            public int _ObserverParams = -1;

            /// <summary>
            /// Values 1 to 4 count as valid for ViewComparator, and NewComparator has a label for
            /// each of 0 to 4 in PRU279 mode.
            /// </summary>
            public int m_ListenerParams;
            /// <summary>
            /// These four values are each one byte wide when packed by SelectComparator and
            /// StopComparator and unpacked by PostComparator.
            /// </summary>
            public int m_DatabaseParams;
            public int _ErrorParams;
            public int _SerializerParams;
            public int m_PublisherParams;

            public int pageParams;
            public int _ThreadParams;
            public int m_AnnotationParams;
            public int _RoleParams;
            public int m_CandidateParams;
            public int m_CustomerParams;
            public int _ConsumerParams;
            public int m_HelperParams;

            /// <summary>
            /// Non-null only after a successful SetupSystem, or until LogoutComparator(false)
            /// clears it.
            /// </summary>
            public PolicySerializerReader stateParams;
            public string m_AdapterParams;

            #endregion

            #region Constructors

            public StructThreadWrapper()
            {
                // Construction only calls PopFilter; every field starts at its default.
                WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            }

            #endregion

            #region Methods

            public bool InvokeComparator()
            {
                // True means parsed device data is present, which ConcatComparator and
                // InitComparator rely on.
                return stateParams != null;
            }

            //--------------------//

            public void LogoutComparator(bool haveitem)
            {
                // Passing true leaves the reader as it is; only false drops it.
                if (!haveitem)
                {
                    stateParams = null;
                }
            }

            //--------------------//

            public bool ViewComparator()
            {
                // Requires parsed data and m_ListenerParams from 1 to 4; 0 and other values return
                // false.
                if (!InvokeComparator()) return false;
                return (m_ListenerParams == 1 || m_ListenerParams == 2
                    || m_ListenerParams == 3 || m_ListenerParams == 4);
            }

            //--------------------//

            public string SearchComparator()
            {
                // Values 0 to 3 have labels in PRU281 and PRU279 mode. Other values, and PRU327
                // mode, share one fallback string. MapStatus throws if the mode is unset.
                if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    if (_AdvisorParams == 0) return AnnotationAdvisorRule.AwakeSingleton(203730);
                    else if (_AdvisorParams == 1) return AnnotationAdvisorRule.AwakeSingleton(203790);
                    else if (_AdvisorParams == 2) return AnnotationAdvisorRule.AwakeSingleton(203852);
                    else if (_AdvisorParams == 3) return AnnotationAdvisorRule.AwakeSingleton(203914);
                    else return AnnotationAdvisorRule.AwakeSingleton(203982);
                }
                else if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU279)
                {
                    if (_AdvisorParams == 0) return AnnotationAdvisorRule.AwakeSingleton(204000);
                    else if (_AdvisorParams == 1) return AnnotationAdvisorRule.AwakeSingleton(204048);
                    else if (_AdvisorParams == 2) return AnnotationAdvisorRule.AwakeSingleton(204098);
                    else if (_AdvisorParams == 3) return AnnotationAdvisorRule.AwakeSingleton(204148);
                    else return AnnotationAdvisorRule.AwakeSingleton(203982);
                }
                else return AnnotationAdvisorRule.AwakeSingleton(203982);
            }

            //--------------------//

            private string CompareComparator(int lengthi)
            {
                // PRU281 returns three times the value followed by a fixed suffix; for example, 4
                // gives "12" and the suffix. PRU279 looks the value up as a decimal string key and
                // returns "" if it is missing. PRU327 returns a fixed string.
                if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    return (lengthi * 3) + AnnotationAdvisorRule.AwakeSingleton(204206);

                }
                else if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU279)
                {
                    Dictionary<string, string> setupmme = WeldaRex.Services.PrototypeObserverService.PushSerializer(AnnotationAdvisorRule.AwakeSingleton(204214));
                    if (setupmme.ContainsKey(lengthi.ToString()))
                    {
                        return setupmme[lengthi.ToString()];
                    }
                }
                else
                {
                    return AnnotationAdvisorRule.AwakeSingleton(204692);
                }
                return "";

            }

            //--------------------//

            private string ChangeComparator(int instance_min)
            {
                // Label lookup exists only in PRU279 mode. Other modes, and missing keys, give "".
                if (RulesAnnotationStub.MapStatus() != WeldaRex.Resolver.EvtSeekFlags.PRU279) 
                    return "";
                Dictionary<string, string> setupmme = WeldaRex.Services.PrototypeObserverService.PushSerializer(AnnotationAdvisorRule.AwakeSingleton(204722));
                if (setupmme.ContainsKey(instance_min.ToString()))
                {
                    return setupmme[instance_min.ToString()];
                }
                return "";
            }

            //--------------------//

            private bool PublishComparator()
            {
                // Always false in PRU281 mode. Otherwise true when exactly one of the two
                // conditions holds, m_ListenerParams == 2 or _AdvisorParams == 3, which works as
                // an exclusive or.
                if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    return false;

                }
                else
                {
                    if (m_ListenerParams == 2
                        && _AdvisorParams == 3)
                        return false;
                    else if (m_ListenerParams == 2)
                        return true;
                    else if (_AdvisorParams == 3)
                        return true;
                    else
                    {
                        return false;
                    }
                }
            }

            //--------------------//

            public string ReflectComparator()
            {
                // ReflectComparator and DestroyComparator read opposite fields for the same
                // PublishComparator result, so together they cover both values.
                return ChangeComparator(PublishComparator() ? m_PublisherParams : _SerializerParams);
            }

            //--------------------//

            public string UpdateComparator()
            {
                // UpdateComparator and CallComparator pair up the same way, with _ErrorParams and
                // m_DatabaseParams swapped.
                return CompareComparator(PublishComparator() ? _ErrorParams : m_DatabaseParams);
            }

            //--------------------//


            public string DestroyComparator()
            {
                // A listener value of 0 gives an empty label, whatever the mode.
                if (m_ListenerParams == 0) return "";
                else return ChangeComparator(PublishComparator() ? _SerializerParams : m_PublisherParams);
            }

            //--------------------//
            
            public string CallComparator()
            {
                if (m_ListenerParams == 0) return "";
                else return CompareComparator(PublishComparator() ? m_DatabaseParams : _ErrorParams);
            }

            //--------------------//

            public string VisitComparator()
            {
                // Does not depend on the mode: 0 to 3 have labels, and -1 or anything else gets
                // the shared fallback.
                if (_ObserverParams == 0) return AnnotationAdvisorRule.AwakeSingleton(204776);
                else if (_ObserverParams == 1) return AnnotationAdvisorRule.AwakeSingleton(204838);
                else if (_ObserverParams == 2) return AnnotationAdvisorRule.AwakeSingleton(204902);
                else if (_ObserverParams == 3) return AnnotationAdvisorRule.AwakeSingleton(204966);
                else return AnnotationAdvisorRule.AwakeSingleton(203982);
            }


            //--------------------//


            public string NewComparator()
            {
                // PRU281 distinguishes 0, then 1 or 2, then everything else. PRU279 has one label
                // for each of 0 to 4. Unmatched values and PRU327 fall through to the same string
                // as the PRU281 default.
                if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU281)
                {
                    if (m_ListenerParams == 0) return AnnotationAdvisorRule.AwakeSingleton(205032);
                    else if (m_ListenerParams == 1 || m_ListenerParams == 2)
                        return AnnotationAdvisorRule.AwakeSingleton(205076);
                    else
                        return AnnotationAdvisorRule.AwakeSingleton(205142);
                }
                else if (RulesAnnotationStub.MapStatus() == WeldaRex.Resolver.EvtSeekFlags.PRU279)
                {
                    if (m_ListenerParams == 0) return AnnotationAdvisorRule.AwakeSingleton(205158);
                    else if (m_ListenerParams == 1) return AnnotationAdvisorRule.AwakeSingleton(205176);
                    else if (m_ListenerParams == 2) return AnnotationAdvisorRule.AwakeSingleton(205230);
                    else if (m_ListenerParams == 3) return AnnotationAdvisorRule.AwakeSingleton(205284);
                    else if (m_ListenerParams == 4) return AnnotationAdvisorRule.AwakeSingleton(205338);
                }
                return AnnotationAdvisorRule.AwakeSingleton(205142);
            }

            //--------------------//

            public static StructThreadWrapper PostComparator(uint nextparam, uint bend)
            {
                // Takes byte 0 and byte 2 of bend, and byte 1 and byte 3 of nextparam. Example:
                // nextparam 0x0A000500 gives _ErrorParams 5 and m_PublisherParams 10.
                StructThreadWrapper sir = new StructThreadWrapper();
                sir.m_DatabaseParams = (int)(((bend >> 0x00)) & 0xff);
                sir._ErrorParams = (int)(((nextparam >> 0x08)) & 0xff);
                sir._SerializerParams = (int)(((bend >> 0x10)) & 0xff);
                sir.m_PublisherParams = (int)(((nextparam >> 0x18)) & 0xff);
                return sir;
            }

            //--------------------//

            public bool RunComparator()
            {
                // True only when all four packed values are zero, as with PostComparator(0, 0).
                return (m_DatabaseParams == 0 && _ErrorParams == 0 && _SerializerParams == 0 && m_PublisherParams == 0);
            }

            //--------------------//

            public uint SelectComparator()
            {
                // Rebuilds the nextparam layout that PostComparator reads; bytes 0 and 2 are zero.
                // Example: 5 and 10 give 0x0A000500.
                return (uint)(((((m_PublisherParams & 0xff) << 24))) | ((((_ErrorParams & 0xff) << 8))));
            }

            //--------------------//

            public uint StopComparator()
            {
                // Rebuilds the bend layout, with bytes 1 and 3 zero.
                return (uint)(((((_SerializerParams & 0xff) << 16)))
                           | (((m_DatabaseParams & 0xff) << 0)));
            }

            //--------------------//

            public string ConcatComparator()
            {
                // Needs stateParams set by SetupSystem and at least one ANC_0 entry. spec needs at
                // least three items, since items 1 and 2 are passed on.
                MerchantCustomer p1e = stateParams.CreateInfo(ItemErrorAdapter.EnumerateColumnsGrbit.ANC_0)[0];
                List<int> spec = p1e.SearchSystem();
                bool h9p = false;
                // The flag set by PatchIterator is not used. The label is followed by spec[1]
                // formatted with a fixed format string.
                return SetterCustomerObject.PatchIterator(spec[1], spec[2], ref h9p) + AnnotationAdvisorRule.AwakeSingleton(195704) + spec[1].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)) +
                    AnnotationAdvisorRule.AwakeSingleton(3380);
            }

            //--------------------//

            public double InitComparator(bool isasset)
            {
                WeldaRex.Filters.ServiceResolverFilter singleton = WeldaRex.Filters.ServiceResolverFilter.GetStatus();
                // m_GetterConsumer must be 0 to 3 to index hs, and it selects which of the four
                // ANC groups is read.
                int di = singleton.RestartStatus().m_GetterConsumer;

                ItemErrorAdapter.EnumerateColumnsGrbit[] hs = new ItemErrorAdapter.EnumerateColumnsGrbit[] { ItemErrorAdapter.EnumerateColumnsGrbit.ANC_0, ItemErrorAdapter.EnumerateColumnsGrbit.ANC_1, ItemErrorAdapter.EnumerateColumnsGrbit.ANC_2, ItemErrorAdapter.EnumerateColumnsGrbit.ANC_3 };
                // isasset picks entry 0 or entry 1, so the selected group needs at least two
                // entries.
                MerchantCustomer p1e = stateParams.CreateInfo(hs[di])[isasset ? 0 : 1];
                List<int> spec = p1e.SearchSystem();
                bool h9p = false;
                return SetterCustomerObject.PatchIterator(spec[1], spec[2], ref h9p);
            }
            //--------------------//

            public double AssetComparator()
            {
                // Same as InitComparator(true): reads entry 0 of the selected group.
                return InitComparator(true);
            }

            //--------------------//

            public double DefineComparator()
            {
                // Same as InitComparator(false): reads entry 1 of the selected group.
                return InitComparator(false);
            }

            #endregion
        }

        #endregion
    }
}
