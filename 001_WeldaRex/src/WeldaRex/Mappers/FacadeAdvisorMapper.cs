/*
 * Loads a configuration, given as an array of lines, into the adapter returned by
 * ItemErrorAdapter.WriteMap. FillBase decodes each line from Base64. Lines before a marker line go
 * through SortMap, which stores numeric options in configurationRole or forwards some keys. Lines
 * after the marker become entries in a key/value dictionary. From that dictionary FillBase sets
 * flags and numbers on the adapter and checks the advisor mode against the caller's expected mode.
 * It then has PrepareMap build MerchantCustomer objects for each channel kind, using key prefixes
 * chosen by CancelMap, while RevertBase and SetMap fill further lists. Exceptions inside
 * RevertBase, PrepareMap and SortMap are reported through the static m_CallbackRole logger instead
 * of escaping.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LantaDex.Adapter;
using LantaDex.Wrappers;
using LantaDex;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Maps;

namespace WeldaRex.Mappers
{
    public class FacadeAdvisorMapper
    {
        /// <summary>
        /// Created once in the static constructor. RevertBase, PrepareMap and SortMap report the
        /// exceptions they catch through it, so it must exist before any of them runs.
        /// </summary>
        private static HelperField m_CallbackRole;
        /// <summary>
        /// Runs once before the first use of the type. It calls InvocationVisitorResolver.PopFilter
        /// before creating the shared logger.
        /// </summary>
        static FacadeAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
            m_CallbackRole = HelperField.CalculateError();
        }

        /// <summary>
        /// Every member that does work is static, so an instance carries no state; construction
        /// only repeats the PopFilter call.
        /// </summary>
        public FacadeAdvisorMapper()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// config holds the lines to load; marker lines are raw text and all other lines are
        /// Base64. end_caller is the mode the caller expects; a negative value skips the mode
        /// check.
        /// </summary>
        public static void FillBase(string[] config, int end_caller)
        {
            // Every write in this method goes to this adapter. RevertBase, SetMap and PrepareMap
            // do not receive init; they fetch the adapter through WriteMap themselves.
            ItemErrorAdapter init = ItemErrorAdapter.WriteMap();
            // DisableMap runs before anything on the adapter is cleared or rewritten.
            init.DisableMap();

            // Cleared so that configurationRole holds only the options found in this config.
            // SortMap refills it during the first phase.
            init.configurationRole.Clear();
            // Stays true until the marker line that starts the second phase. Earlier lines are
            // parsed by SortMap, later ones go straight into res.
            bool first_parse = true;
            Dictionary<string, string> res = new Dictionary<string, string>();
            foreach (string str in config)
            {
                // Marker lines are compared before decoding and are never decoded. One marker is
                // skipped outright; the other switches parsing to the key/value phase for every
                // line after it.
                if (str.StartsWith(AnnotationAdvisorRule.AwakeSingleton(13532)))
                    continue;
                else if (str.StartsWith(AnnotationAdvisorRule.AwakeSingleton(179596)))
                    first_parse = false;
                else
                {
                    // Every non-marker line must be valid Base64. Convert.FromBase64String throws
                    // FormatException on bad input, and nothing here catches it, so one bad line
                    // aborts the whole load.
                    string conf = Encoding.UTF8.GetString(Convert.FromBase64String(str));

                    if (first_parse)
                        SortMap(init, conf, res);
                    else
                    {
                        // A line is split at the first occurrence of the separator, and lines
                        // without one are dropped. Substring(pos + 1) assumes the separator is one
                        // character. For example, a separator at index 3 of a 10-character line
                        // gives a key of characters 0 to 2 and a value of characters 4 to 9.
                        int pos = conf.IndexOf(AnnotationAdvisorRule.AwakeSingleton(4034));
                        if (pos == -1)
                            continue;

                        string pc = conf.Substring(0, pos);

                        string pv = conf.Substring(pos + 1);
                        // If a key repeats, the later line overwrites the earlier value.
                        res[pc] = pv;
                    }
                }
            }

            // Defaults to 0 when the key is absent. A value that is not an integer makes
            // Convert.ToInt32 throw and abort the load.
            int advisor = 0;

            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179658)))
                advisor = Convert.ToInt32(res[AnnotationAdvisorRule.AwakeSingleton(179658)]);

            if (end_caller >= 0)
            {
                // Only compares whether each side equals 2. Advisor 1 with end_caller 0 passes,
                // advisor 2 with end_caller 1 throws, and advisor 0 with end_caller 2 throws.
                if ((advisor == 2) != (end_caller == 2))
                {
                    // Picks the text for the error message: a default, replaced by a specific one
                    // when advisor is 1 or 2.
                    string rec_type = AnnotationAdvisorRule.AwakeSingleton(179692);

                    if (advisor == 1)
                        rec_type = AnnotationAdvisorRule.AwakeSingleton(179710);
                    else if (advisor == 2)
                        rec_type = AnnotationAdvisorRule.AwakeSingleton(179728);

                    string aer = AnnotationAdvisorRule.AwakeSingleton(179756) + rec_type + AnnotationAdvisorRule.AwakeSingleton(3380);

                    throw new Exception(aer);
                }
            }

            // When either flag is set, the block below is skipped and those adapter fields keep
            // whatever values they already had.
            if (StrategyThreadWrapper.IncludeRef()._CallbackCustomer || init.m_ClassRole)
            {
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(179806));

            }
            else
            {
                // Reset to defaults so that keys missing from this config do not keep values from
                // an earlier load. _ProcRole and _IssuerCustomer are not reset; they change only
                // when their key is present.
                init.m_IndexerRole = false;

                init.mapperRole = false;

                init._TaskRole = false;

                init.algoRole = 0;

                init.definitionRole = 0;

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179860)))
                    init.m_IndexerRole = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(179860)]);

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179890)))
                    init.mapperRole = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(179890)]);

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179926)))
                    init._TaskRole = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(179926)]);

                // Convert.ToByte accepts only 0 to 255. A larger or negative value throws
                // OverflowException and aborts the load.
                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179960)))
                    init.algoRole = Convert.ToByte(res[AnnotationAdvisorRule.AwakeSingleton(179960)]);

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179998)))
                    init.definitionRole = Convert.ToByte(res[AnnotationAdvisorRule.AwakeSingleton(179998)]);

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180030)))
                    init._ProcRole = Convert.ToByte(res[AnnotationAdvisorRule.AwakeSingleton(180030)]);

                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180064)))
                    init._IssuerCustomer = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(180064)]);
            }


            // These fields are reset and read whichever branch ran above, so they do not depend on
            // the two flags.
            init._ResolverCustomer = false;

            init._VisitorCustomer = false;

            init.fieldCustomer = false;

            init._AdvisorCustomer = advisor;

            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180104)))
                init._ResolverCustomer = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(180104)]);

            // Reads the same key as the block above, outside the flagged branch. This means
            // _TaskRole follows the config even when that branch was skipped.
            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(179926)))
                init._TaskRole = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(179926)]);

            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180148)))
                init._VisitorCustomer = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(180148)]);

            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180208)))
                init.fieldCustomer = Convert.ToBoolean(res[AnnotationAdvisorRule.AwakeSingleton(180208)]);

            // Prints the values that were settled, after all defaults and overrides are applied.
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180244) + init.m_IndexerRole.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180272) + init.mapperRole.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180306) + init._ResolverCustomer.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180348) + init._TaskRole.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180390) + init._VisitorCustomer.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180458) + init.fieldCustomer.ToString());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180520) + init._AdvisorCustomer.ToString());

            // Called without an index, PrepareMap uses serv = -1. If the group's leading key is
            // missing, PrepareMap returns without touching the adapter.
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic2, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_spk, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.ht, res);

            // Must run after the ht call above. m_AttrRole is still null only if that call built
            // nothing, for example because its keys were missing or parsing failed. SetMap then
            // supplies m_WrapperRole as a fallback.
            if (init._VisitorCustomer && init.m_AttrRole == null)
            {
                SetMap(res);
            }

            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic2, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_spk, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_48k, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.sr1, res);

            // Besides the unindexed sr1 group, indices 1 to 3 are loaded. CancelMap gives each of
            // these its own key prefix, and PrepareMap stores each in a separate field.
            for (int i = 1; i < 4; i++)
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.sr1, res, i);

            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.sr2, res);

            for (int i = 1; i < 4; i++)
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.sr2, res, i);

            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_88k, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_96k, res);

            // The loop bound is the length of m_CodeRole, but audio_48k entries are written into
            // _ProxyRole[i]. If _ProxyRole is shorter, the out-of-range write is caught and logged
            // inside PrepareMap.
            for (int i = 0; i < init.m_CodeRole.Length; i++)
            {
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio, res, i);
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_48k, res, i);
            }

            // The same pattern applies here: the bound comes from _InvocationRole, while audio_96k
            // entries go into exporterRole[i].
            for (int i = 0; i < init._InvocationRole.Length; i++)
            {
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_88k, res, i);
                PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_96k, res, i);
            }

            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_44k, res);
            PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_48k, res);

            // Loads the three optional 28-entry lists after the channel objects are built.
            RevertBase(res);

            if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180562)))
            {
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180590) + res[AnnotationAdvisorRule.AwakeSingleton(180562)]);
            }

            // Called only after every field above has been assigned from this config.
            init.InstantiateMap();

            // The two integer lists are considered only when the static flag is set. An empty
            // parse result leaves the existing list in place.
            if (ItemErrorAdapter._StructRole)
            {
                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180620)))
                {
                    List<int> it = PrototypeObserverService.ConcatSerializer(res[AnnotationAdvisorRule.AwakeSingleton(180620)]);

                    if (it.Count > 0)
                    {
                        init.managerRole = it;
                    }
                }


                if (res.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180662)))
                {
                    List<int> it = PrototypeObserverService.ConcatSerializer(res[AnnotationAdvisorRule.AwakeSingleton(180662)]);

                    if (it.Count > 0)
                    {
                        init.tokenRole = it;
                    }
                }
            }
        }

        /// <summary>
        /// The parameter named init is the key/value dictionary, not the adapter. Each of three
        /// keys is parsed into a uint list and accepted only when it has exactly 28 entries; any
        /// other count is ignored silently. An exception is logged, and the keys after the failing
        /// one are then not processed.
        /// </summary>
        private static void RevertBase(Dictionary<string, string> init)
        {
            try
            {
                var flag_read = ItemErrorAdapter.WriteMap();

                if (init.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180704)))
                {
                    List<uint> vin = PrototypeObserverService.InitSerializer(init[AnnotationAdvisorRule.AwakeSingleton(180704)]);

                    if (vin.Count == 28)
                    {
                        flag_read._FacadeRole = vin;

                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180750));
                    }
                }

                if (init.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180806)))
                {
                    List<uint> rpl = PrototypeObserverService.InitSerializer(init[AnnotationAdvisorRule.AwakeSingleton(180806)]);

                    if (rpl.Count == 28)
                    {
                        flag_read._MessageRole = rpl;

                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180856));
                    }
                }

                if (init.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(180906)))
                {
                    List<uint> vout = PrototypeObserverService.InitSerializer(init[AnnotationAdvisorRule.AwakeSingleton(180906)]);

                    if (vout.Count == 28)
                    {
                        flag_read.m_ProccesorRole = vout;

                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(180956));
                    }
                }
            }
            catch (Exception ex)
            {
                m_CallbackRole.CompareError(ex);
            }
        }

        /// <summary>
        /// Maps a channel kind and an index to the key prefix used by PrepareMap and SetMap. The
        /// unindexed call passes caller -1, which falls to the final else branch of each indexed
        /// table. For example, audio_88k with caller 7 returns the same string as caller -1. Voice
        /// and ht kinds ignore caller and isc. A kind not listed here throws, with the kind and
        /// index in the message.
        /// </summary>
        public static string CancelMap(StrategyThreadWrapper.RegistryKeyPermissionCheck last, int caller, bool isc = false)
        {
            if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio)
            {
                if (caller == 0)
                    return AnnotationAdvisorRule.AwakeSingleton(149806);
                else if (caller == 1)
                    return AnnotationAdvisorRule.AwakeSingleton(149912);
                else if (caller == 2)
                    return AnnotationAdvisorRule.AwakeSingleton(150010);
                else if (caller == 3)
                    return AnnotationAdvisorRule.AwakeSingleton(150140);
                else if (caller == 4)
                    return AnnotationAdvisorRule.AwakeSingleton(150254);
                else if (caller == 5)
                    return AnnotationAdvisorRule.AwakeSingleton(150360);
                else if (caller == 6)
                    return AnnotationAdvisorRule.AwakeSingleton(150588);
                else if (caller == 7)
                    return AnnotationAdvisorRule.AwakeSingleton(150654);
                else if (caller == 8)
                    return AnnotationAdvisorRule.AwakeSingleton(150720);
                else if (caller == 9)
                    return AnnotationAdvisorRule.AwakeSingleton(150786);
                else if (caller == 10)
                    return AnnotationAdvisorRule.AwakeSingleton(150852);
                else if (caller == 11)
                    return AnnotationAdvisorRule.AwakeSingleton(150918);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(150458);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_spk)
                return AnnotationAdvisorRule.AwakeSingleton(181006);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic)
                return AnnotationAdvisorRule.AwakeSingleton(181036);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic2)
                return AnnotationAdvisorRule.AwakeSingleton(181066);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.ht)
                return AnnotationAdvisorRule.AwakeSingleton(181104);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_spk)
                return AnnotationAdvisorRule.AwakeSingleton(181122);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic)
                return AnnotationAdvisorRule.AwakeSingleton(181156);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic2)
                return AnnotationAdvisorRule.AwakeSingleton(181190);
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_48k)
            {
                // isc picks between two tables only for indices 0 to 5. Every other index uses the
                // shared table below.
                if (isc)
                {
                    if (caller == 0)
                        return AnnotationAdvisorRule.AwakeSingleton(149828);
                    else if (caller == 1)
                        return AnnotationAdvisorRule.AwakeSingleton(149932);
                    else if (caller == 2)
                        return AnnotationAdvisorRule.AwakeSingleton(150038);
                    else if (caller == 3)
                        return AnnotationAdvisorRule.AwakeSingleton(150164);
                    else if (caller == 4)
                        return AnnotationAdvisorRule.AwakeSingleton(150276);
                    else if (caller == 5)
                        return AnnotationAdvisorRule.AwakeSingleton(150380);
                }
                else
                {
                    if (caller == 0)
                        return AnnotationAdvisorRule.AwakeSingleton(181226);
                    else if (caller == 1)
                        return AnnotationAdvisorRule.AwakeSingleton(181248);
                    else if (caller == 2)
                        return AnnotationAdvisorRule.AwakeSingleton(181268);
                    else if (caller == 3)
                        return AnnotationAdvisorRule.AwakeSingleton(181296);
                    else if (caller == 4)
                        return AnnotationAdvisorRule.AwakeSingleton(181320);
                    else if (caller == 5)
                        return AnnotationAdvisorRule.AwakeSingleton(181342);
                }
                // Reached when caller is outside 0 to 5 in either table. Indices 6 to 11 have
                // their own entries, and anything else, including -1, gets the default.
                if (caller == 6)
                    return AnnotationAdvisorRule.AwakeSingleton(150618);
                else if (caller == 7)
                    return AnnotationAdvisorRule.AwakeSingleton(150684);
                else if (caller == 8)
                    return AnnotationAdvisorRule.AwakeSingleton(150750);
                else if (caller == 9)
                    return AnnotationAdvisorRule.AwakeSingleton(150816);
                else if (caller == 10)
                    return AnnotationAdvisorRule.AwakeSingleton(150882);
                else if (caller == 11)
                    return AnnotationAdvisorRule.AwakeSingleton(150948);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(150486);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr1)
            {
                // Only indices 1 to 3 have their own prefixes. Index 0 and the unindexed -1 share
                // the default.
                if (caller == 1)
                    return AnnotationAdvisorRule.AwakeSingleton(151004);
                else if (caller == 2)
                    return AnnotationAdvisorRule.AwakeSingleton(151028);
                else if (caller == 3)
                    return AnnotationAdvisorRule.AwakeSingleton(151052);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(150984);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr2)
            {
                if (caller == 1)
                    return AnnotationAdvisorRule.AwakeSingleton(151096);
                else if (caller == 2)
                    return AnnotationAdvisorRule.AwakeSingleton(151120);
                else if (caller == 3)
                    return AnnotationAdvisorRule.AwakeSingleton(151144);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(151076);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_88k)
            {
                // Only indices 0 to 5 are distinct. Higher indices, such as those from a long
                // _InvocationRole, reuse the unindexed prefix.
                if (caller == 0)
                    return AnnotationAdvisorRule.AwakeSingleton(149856);
                else if (caller == 1)
                    return AnnotationAdvisorRule.AwakeSingleton(149958);
                else if (caller == 2)
                    return AnnotationAdvisorRule.AwakeSingleton(150072);
                else if (caller == 3)
                    return AnnotationAdvisorRule.AwakeSingleton(150194);
                else if (caller == 4)
                    return AnnotationAdvisorRule.AwakeSingleton(150304);
                else if (caller == 5)
                    return AnnotationAdvisorRule.AwakeSingleton(150406);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(150520);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_96k)
            {
                if (caller == 0)
                    return AnnotationAdvisorRule.AwakeSingleton(149884);
                else if (caller == 1)
                    return AnnotationAdvisorRule.AwakeSingleton(149984);
                else if (caller == 2)
                    return AnnotationAdvisorRule.AwakeSingleton(150106);
                else if (caller == 3)
                    return AnnotationAdvisorRule.AwakeSingleton(150224);
                else if (caller == 4)
                    return AnnotationAdvisorRule.AwakeSingleton(150332);
                else if (caller == 5)
                    return AnnotationAdvisorRule.AwakeSingleton(150432);
                else
                    return AnnotationAdvisorRule.AwakeSingleton(150554);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_44k)
            {
                return AnnotationAdvisorRule.AwakeSingleton(151272);
            }
            else if (last == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_48k)
            {
                return AnnotationAdvisorRule.AwakeSingleton(151308);
            }
            // Reached only for kinds with no branch above, so adding a new kind requires a new
            // branch here.
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(181362) + last.ToString()
                + AnnotationAdvisorRule.AwakeSingleton(181398) + caller.ToString());
        }

        /// <summary>
        /// Builds a MerchantCustomer from up to 54 numbered entries. Their prefix is the ht string
        /// from CancelMap minus its last character, and the result goes into m_WrapperRole.
        /// </summary>
        private static void SetMap(Dictionary<string, string> res)
        {
            MerchantCustomer mc = new MerchantCustomer();
            List<string> l = new List<string>();

            string str = AnnotationAdvisorRule.AwakeSingleton(181104).ToString();

            // Drops the final character. A 6-character string, for example, yields a 5-character
            // prefix, to which the indices 0 to 53 are appended.
            str = str.Substring(0, str.Length - 1);

            for (int i = 0; i < 54; i++)
            {
                // If entry 0 is missing, the list stays empty. Once entry 0 exists, every index up
                // to 53 must exist too. A gap throws KeyNotFoundException, which is not caught
                // here or in FillBase.
                if (i == 0 && !res.ContainsKey(str + i.ToString()))
                {
                    break;
                }

                // The value must be decimal text from 0 to 4294967295; anything else throws.
                uint val = Convert.ToUInt32(res[str + i.ToString()]);

                // BitConverter uses machine byte order, so b_val[0] is the low byte only on
                // little-endian hardware.
                byte[] b_val = BitConverter.GetBytes(val);

                // Keeps the low 24 bits and sign-extends from bit 23 through the sbyte cast. For
                // example, 0x00FFFFFE gives bytes FE, FF, FF; (sbyte)0xFF is -1, and -1 << 16 is
                // 0xFFFF0000, so the result is 0xFFFFFFFE, which is -2. The value 0x007FFFFF stays
                // 8388607, and 0x12000005 becomes 5 because the top byte is dropped.
                int f = b_val[0] | (b_val[1] << 8) | (((sbyte)b_val[2]) << 16);

                l.Add(f.ToString());
            }

            // The converted numbers are stored as decimal strings, in index order.
            mc._ImporterCustomer = l.ToArray();

            var map = ItemErrorAdapter.WriteMap();

            map.m_WrapperRole = mc;
        }

        /// <summary>
        /// Parses one channel group into two objects, f and s, and stores them in the adapter field
        /// chosen by res and serv. serv is -1 for the unindexed group. All parsing finishes before
        /// any assignment, so a failure anywhere leaves the adapter's fields for this group
        /// unchanged.
        /// </summary>
        private static void PrepareMap(StrategyThreadWrapper.RegistryKeyPermissionCheck res, Dictionary<string, string> cont, int serv = -1)
        {
            MerchantCustomer f = new MerchantCustomer();
            MerchantCustomer s = new MerchantCustomer();

            try
            {
                // Only prints a message for indexed 88k and 96k groups; it has no other effect.
                if ((res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_88k || res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_96k) && serv >= 0)
                {
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(181436));
                }

                // For sr1 and sr2, s receives the same list instance as f instead of a second
                // list.
                bool cmuted = res == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr1 || res == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr2;

                // The group prefix is the enum member name between two delimiters. When serv is
                // not negative, the index and another delimiter are added. For example, sr1 with
                // serv 2 gives delimiter, "sr1", delimiter, "2", delimiter.
                string group = AnnotationAdvisorRule.AwakeSingleton(40502) + res.ToString() + AnnotationAdvisorRule.AwakeSingleton(40502);

                if (serv >= 0)
                    group = AnnotationAdvisorRule.AwakeSingleton(40502) + res.ToString() + AnnotationAdvisorRule.AwakeSingleton(40502) + serv.ToString() + AnnotationAdvisorRule.AwakeSingleton(40502);

                // The first key is the only one that is optional. When it is absent, the group is
                // skipped without any message.
                if (!cont.ContainsKey(group + AnnotationAdvisorRule.AwakeSingleton(44664)))
                    return;

                f._InvocationCustomer = cont[group + AnnotationAdvisorRule.AwakeSingleton(44664)];
                // Once the first key exists, the next four keys are required. A missing key or bad
                // number throws, and the catch below logs it. Convert.ToSingle parses using the
                // current culture.
                f.m_WriterCustomer = Convert.ToUInt32(cont[group + AnnotationAdvisorRule.AwakeSingleton(34902)]);
                f._RecordCustomer = Convert.ToSingle(cont[group + AnnotationAdvisorRule.AwakeSingleton(181450)]);
                f.m_CodeCustomer = Convert.ToBoolean(cont[group + AnnotationAdvisorRule.AwakeSingleton(181482)]);
                f.proxyCustomer = Convert.ToBoolean(cont[group + AnnotationAdvisorRule.AwakeSingleton(181514)]);

                // Up to 10 numbered entries are read, and gaps are allowed. Each entry is
                // comma-separated, with a uint and two floats plus an optional fourth uint. Fewer
                // than three fields throw IndexOutOfRangeException, which ends the whole group.
                for (int i = 0; i < 10; i++)
                {
                    string name = group + AnnotationAdvisorRule.AwakeSingleton(181546) + i.ToString();

                    if (!cont.ContainsKey(name))
                        continue;

                    string[] arr = cont[name].Split(',');

                    // EnableSystem returns the element it added, so the optional fourth field can
                    // be set on it.
                    var el = f.EnableSystem(Convert.ToUInt32(arr[0]), Convert.ToSingle(arr[1]), Convert.ToSingle(arr[2]));

                    if (arr.Length >= 4)
                    {
                        el._SchemaCustomer = Convert.ToUInt32(arr[3]);
                    }
                }

                // Same layout as the loop above, under a different key name, filling s.
                for (int i = 0; i < 10; i++)
                {
                    string name = group + AnnotationAdvisorRule.AwakeSingleton(181574) + i.ToString();

                    if (!cont.ContainsKey(name))
                        continue;

                    string[] arr = cont[name].Split(',');

                    var el = s.EnableSystem(Convert.ToUInt32(arr[0]), Convert.ToSingle(arr[1]), Convert.ToSingle(arr[2]));

                    if (arr.Length >= 4)
                    {
                        el._SchemaCustomer = Convert.ToUInt32(arr[3]);
                    }
                }

                // These optional lists are split on semicolons, and an empty piece is kept as an
                // empty string.
                if (cont.ContainsKey(group + AnnotationAdvisorRule.AwakeSingleton(181602)))
                    f.m_ClientCustomer = cont[group + AnnotationAdvisorRule.AwakeSingleton(181602)].Split(';');

                if (cont.ContainsKey(group + AnnotationAdvisorRule.AwakeSingleton(181618)))
                    s.m_ClientCustomer = cont[group + AnnotationAdvisorRule.AwakeSingleton(181618)].Split(';');

                // The prefix for the 54-entry lists depends on the kind and index. An unlisted
                // kind throws inside CancelMap, and the catch below logs it.
                string olin = CancelMap(res, serv);

                // olinl drops the last character of olin. olinlr drops the last two characters and
                // appends a suffix. For example, for an 8-character olin, olinl has 7 characters
                // and olinlr is the first 6 plus the suffix.
                string olinl = olin.Substring(0, olin.Length - 1);

                string olinlr = olin.Substring(0, olin.Length - 2) + AnnotationAdvisorRule.AwakeSingleton(13544);

                // For indexed groups only: when olin itself is not a key but the alternate prefix
                // is, the alternate replaces olin and olinl. olinlr keeps the value derived from
                // the first prefix.
                if (serv >= 0)
                {
                    if (!cont.ContainsKey(olin))
                    {
                        string altch = CancelMap(res, serv, true);

                        if (cont.ContainsKey(altch))
                        {
                            olin = CancelMap(res, serv, true);
                            olinl = olin.Substring(0, olin.Length - 1);
                        }
                    }
                }

                List<string> l = new List<string>();
                List<string> r = new List<string>();

                // Entries must run from 0 upward without gaps. A missing entry 0 gives an empty
                // list; otherwise indices 0 to 53 must all exist, or KeyNotFoundException ends
                // this group.
                for (int i = 0; i < 54; i++)
                {
                    if (i == 0 && !cont.ContainsKey(olinl + i.ToString()))
                    {
                        break;
                    }

                    l.Add(cont[olinl + i.ToString()]);
                }

                // The sr kinds skip the second list entirely and share l.
                if (cmuted)
                {
                    r = l;
                }
                else
                {
                    for (int i = 0; i < 54; i++)
                    {
                        if (i == 0 && !cont.ContainsKey(olinlr + i.ToString()))
                        {
                            break;
                        }

                        r.Add(cont[olinlr + i.ToString()]);
                    }
                }

                f._ImporterCustomer = l.ToArray();
                s._ImporterCustomer = r.ToArray();

                // Fields are assigned only after all parsing has succeeded. Kinds with a single
                // target field store only f, and s is discarded.
                var map = ItemErrorAdapter.WriteMap();
                if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio)
                {
                    if (serv == -1)
                    {
                        map.importerRole = f;

                        map.clientRole = s;
                    }
                    else
                    {
                        // Indexed audio groups store only f. An index past the array end throws
                        // and is logged below.
                        map.m_CodeRole[serv] = f;
                    }
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_spk)
                {
                    map.m_IdentifierRole = f;

                    map._SchemaRole = s;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic)
                {
                    map._ValueRole = f;

                    map._ProducerRole = s;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_mic2)
                {
                    map.repositoryRole = f;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.ht)
                {
                    map.m_AttrRole = f;

                    map._PoolRole = s;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_spk)
                {
                    map.connectionRole = f;

                    map.testsRole = s;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic)
                {
                    map.creatorRole = f;

                    map.m_DicRole = s;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.voice_8k_mic2)
                {
                    map.expressionRole = f;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_48k)
                {
                    if (serv == -1)
                    {
                        map.paramRole = f;

                        map.m_QueueRole = s;
                    }
                    else
                    {
                        map._ProxyRole[serv] = f;
                    }
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr1)
                {
                    // Indices 1 to 3 each go to their own field, and every other value, including
                    // -1, goes to m_ServiceRole.
                    if (serv == 1)
                        map.dispatcherRole = f;
                    else if (serv == 2)
                        map._DescriptorRole = f;
                    else if (serv == 3)
                        map.m_InitializerRole = f;
                    else
                        map.m_ServiceRole = f;

                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.sr2)
                {
                    if (serv == 1)
                        map.m_AuthenticationRole = f;
                    else if (serv == 2)
                        map._InterceptorRole = f;
                    else if (serv == 3)
                        map._StubRole = f;
                    else
                        map.m_TokenizerRole = f;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_88k)
                {
                    if (serv == -1)
                    {
                        map._EventRole = f;
                    }
                    else
                    {
                        map._InvocationRole[serv] = f;
                    }
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_96k)
                {
                    if (serv == -1)
                    {
                        map._ItemRole = f;
                    }
                    else
                    {
                        map.exporterRole[serv] = f;
                    }
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_44k)
                {
                    map._RegRole = f;
                }
                else if (res == StrategyThreadWrapper.RegistryKeyPermissionCheck.audio_pre_48k)
                {
                    map._ModelRole = f;
                }

                // Printed only when every step above succeeded for this group.
                Console.WriteLine(group + AnnotationAdvisorRule.AwakeSingleton(181634));
            }
            catch (Exception ex)
            {
                // Any failure above ends up here. The adapter keeps its previous values for this
                // group, and the other groups continue independently.
                Console.WriteLine(res.ToString() + AnnotationAdvisorRule.AwakeSingleton(181660));
                m_CallbackRole.CompareError(ex);
            }
        }

        /// <summary>
        /// Handles one decoded first-phase line. The text before the first separator is the key and
        /// the text after it is the value; a single trailing character is stripped when it matches
        /// the suffix. The key then decides whether the line goes to the dictionary, is dropped, or
        /// becomes a numeric option in configurationRole.
        /// </summary>
        private static void SortMap(ItemErrorAdapter init, string selection, Dictionary<string, string> filter)
        {
            int ei = selection.IndexOf(AnnotationAdvisorRule.AwakeSingleton(5332));

            // A line with no separator is ignored without any message.
            if (ei == -1)
                return;

            string seip = selection.Substring(0, ei);
            string kar = selection.Substring(ei + 1);

            // Removes exactly one character, so the suffix is expected to be one character long.
            if (kar.EndsWith(AnnotationAdvisorRule.AwakeSingleton(41910)))
                kar = kar.Substring(0, kar.Length - 1);

            try
            {
                // Keys accepted by MapMap go into the same dictionary as second-phase lines, so
                // FillBase later reads them like any other entry.
                if (ItemErrorAdapter.MapMap(seip))
                {
                    filter[seip] = kar;
                    return;

                }
                else if (AnnotationAdvisorRule.AwakeSingleton(181686).StartsWith(seip) || AnnotationAdvisorRule.AwakeSingleton(181722).StartsWith(seip))
                {
                    // The StartsWith call is made on the fixed strings, so this drops any key that
                    // is a prefix of either one, including an empty key.
                    return;
                }
                else if (seip.Equals(AnnotationAdvisorRule.AwakeSingleton(181758)) || seip.Equals(AnnotationAdvisorRule.AwakeSingleton(181780)))
                {
                    // These two keys bypass the enum check below. A value that is not a valid uint
                    // throws, and the catch below reports the key as unrecognised.
                    init.configurationRole[seip] = Convert.ToUInt32(kar);
                    return;

                }

                // Serves as a check: a key that is not a CheckinOptions member name throws and is
                // reported below. The match is case-sensitive, and a numeric string also parses.
                ItemErrorAdapter.CheckinOptions op = (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), seip);
            }
            catch (Exception)
            {
                // Unrecognised keys are reported on the console and skipped, so configurationRole
                // never receives them.
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(181802) + seip);
                return;
            }

            try
            {
                // Reached only for keys that passed the enum check. A value outside 0 to
                // 4294967295, or one that is not numeric, is logged together with the key and then
                // left out.
                init.configurationRole[seip] = Convert.ToUInt32(kar);
            }
            catch (Exception)
            {
                m_CallbackRole.log(AnnotationAdvisorRule.AwakeSingleton(181852) + seip + AnnotationAdvisorRule.AwakeSingleton(181920) + kar);
            }

        }
    }
}
