/*
 * Enumerates the machine's devices through SetupAPI once, when the object is built, and caches
 * per-device strings that the other methods turn into combo-box choice lists. The constructor
 * opens a device information set and walks it index by index until SetupDiEnumDeviceInfo fails.
 * For each device it reads two registry properties and three device properties, then frees the
 * set. Devices whose path contains one marker go into SpecialData; the rest fill m_nameDescs,
 * m_portNames and m_paramNames, whose upper-cased keys let one dictionary be joined to another.
 * CalculateRole and InsertRole bind a list to a ComboBox and hook ViewRole, which rebuilds the
 * list when its refresh entry is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows.Forms.DataVisualization.Charting;

namespace WeldaRex.Services
{
    /// <summary>
    /// Each instance holds one snapshot of the devices present when it was constructed, so a caller
    /// that wants fresh data builds a new instance, as the static helpers do.
    /// </summary>
    public class CodeObserverService
    {
        /// <summary>
        /// Does all enumeration work up front, so every list method afterwards reads only the
        /// cached dictionaries and makes no native calls.
        /// </summary>
        public CodeObserverService()
        {
            Resolver.InvocationVisitorResolver.PopFilter();
            // Size in bytes of the buffer that RunRole and PostRole allocate per property read; a
            // value that does not fit makes the native call fail, and the helper then returns an
            // empty string.
            propertySize = 1024;
            handle = IntPtr.Zero;
            deviceInterfaceData = new TestsPageDeSerializer();
            deviceInfoData = new TestsPageDeSerializer();
            deviceData = new TestsPageDeSerializer();
            m_nameDescs = new Dictionary<string, string>();
            m_portNames = new Dictionary<string, string>();
            m_paramNames = new Dictionary<string, string>();
            alldesc = new List<string>();
            enableLog = false;
            SpecialData = new Dictionary<string, string>();      

            // Must run after the three property-key structs are reset above and before the loop,
            // because PostRole passes them as the keys to read.
            NewRole();

            // Class GUID handed to SetupDiGetClassDevs to pick which devices go into the
            // information set.
            Guid constid = new Guid("3FE809AB-FB91-4CB5-A643-69670D52366E");
            handle = AssetRole(ref constid, 0, IntPtr.Zero, 0x00000006);
            // A result of -1 is the invalid-handle value; in that case nothing is enumerated, the
            // caches stay empty and the list methods return only their fixed entries.
            if (handle.ToInt64() == -1)
            {
                uint err = InitRole();
            }
            else
            {
                uint itemNumber;
                // Has no loop condition; ConcatRole returns false once itemNumber passes the last
                // device, which is the only exit.
                for (itemNumber = 0; ; itemNumber++)
                {
                    ItemObserverService devInfo = new ItemObserverService();

                    // The size field must hold the struct's own size before SetupDiEnumDeviceInfo
                    // is called, or the call rejects the struct.
                    devInfo.m_AlgoHelper = (uint)Marshal.SizeOf(typeof(ItemObserverService));
                    devInfo.requestHelper = System.Guid.Empty;
                    devInfo.m_BridgeHelper = 0;
                    devInfo.mapperHelper = System.IntPtr.Zero;

                    bool result = ConcatRole(handle, itemNumber, ref devInfo);
                    if (!result) break;

                    string devPath = RunRole(devInfo, InterpreterCustomerObject.ValidationCaller);
                    if (enableLog)
                    {
                        Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66296) + devInfo.m_BridgeHelper.ToString());
                        Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66340) + devPath);
                    }

                    // Every description is added here, including those of special devices, so
                    // UpdateRole scans all devices, not just those stored in the three
                    // dictionaries.
                    string devDesc = RunRole(devInfo, InterpreterCustomerObject.AssetsDescr);
                    alldesc.Add(devDesc);

                    if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66380) + devDesc);

                    // Matching devices are stored only in SpecialData and skip the three property
                    // reads, so they never appear in m_nameDescs, m_portNames or m_paramNames.
                    if (devPath.ToLower().IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66424)) != -1)
                    {
                        updateSpecial(SpecialData, devDesc);
                        continue;
                    }

                    // Each call reads one of the three property keys that NewRole set up, for the
                    // same device.
                    string devName = PostRole(devInfo, deviceInterfaceData);
                    string devParam = PostRole(devInfo, deviceInfoData);
                    string memname = PostRole(devInfo, deviceData);

                    if (enableLog)
                    {
                        Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66444) + devName);
                        Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66466) + devParam);
                        Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66486) + memname);
                    }

                    // Keys are upper-cased. m_nameDescs and m_portNames share memname as key,
                    // while m_paramNames is keyed by devParam, so the later joins on m_nameDescs
                    // keys find a path only when a device's devParam equals its memname, ignoring
                    // case. A later device with the same key overwrites an earlier one.
                    m_nameDescs[memname.ToUpper()] = devName;
                    m_portNames[memname.ToUpper()] = devPath;
                    m_paramNames[devParam.ToUpper()] = devDesc;
                }
                // Frees the information set once the loop ends; handle keeps the old value, and no
                // native read is made after this point.
                DestroyRole(handle);
            }
        }

        /// <summary>
        /// Builds a fresh snapshot and writes three PublishRole lists to the console, one key and
        /// value per line, each joined by the AwakeSingleton(4034) separator.
        /// </summary>
        public static void CheckRole()
        {
            CodeObserverService ad = new CodeObserverService();

            Dictionary<string, string> dict = ad.PublishRole(Rules.AnnotationAdvisorRule.AwakeSingleton(66514));
            Dictionary<string, string> dict3 = ad.PublishRole(Rules.AnnotationAdvisorRule.AwakeSingleton(66532));
            Dictionary<string, string> dict2 = ad.PublishRole(Rules.AnnotationAdvisorRule.AwakeSingleton(66550));

            foreach (KeyValuePair<string, string> kvp in dict)
                System.Console.WriteLine(kvp.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(4034) + kvp.Value);
            foreach (KeyValuePair<string, string> kvp in dict3)
                System.Console.WriteLine(kvp.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(4034) + kvp.Value);
            foreach (KeyValuePair<string, string> kvp in dict2)
                System.Console.WriteLine(kvp.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(4034) + kvp.Value);
        }

        /// <summary>
        /// Fills a ComboBox with UpdateRole results for the lowered filter text, unless the caller
        /// passes a ready list in ev.
        /// </summary>
        public static void CalculateRole(ComboBox item, string instance, Dictionary<string, string> ev = null)
        {
            try
            {
                instance = instance.ToLower();
                item.Parent.Cursor = Cursors.WaitCursor;
                // The handler is detached while the data source changes so that rebinding does not
                // call ViewRole, and reattached at the end; removing a handler that is not
                // attached does nothing.
                item.SelectedIndexChanged -= new EventHandler(ViewRole);
                if (ev == null)
                {
                    CodeObserverService ad = new CodeObserverService();
                    ev = ad.UpdateRole(instance);
                }
                item.SuspendLayout();
                item.DisplayMember = Rules.AnnotationAdvisorRule.AwakeSingleton(66568);
                item.ValueMember = Rules.AnnotationAdvisorRule.AwakeSingleton(66582);
                // The lowered filter text is stored so that ViewRole can tell this box was filled
                // by CalculateRole and repeat the same query.
                item.Tag = instance;
                // Binding a dictionary through BindingSource makes each item a KeyValuePair, and
                // the display and value members set above are read from those pairs.
                item.DataSource = new BindingSource(ev, null);
                item.ResumeLayout(true);

                item.SelectedIndexChanged += new EventHandler(ViewRole);
            }
            finally
            {
                // Runs even if enumeration throws, so the parent's wait cursor is always reset.
                item.Parent.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Fills a ComboBox according to the connection kind in idx. HID and SPP2 always build a
        /// new list and ignore any val passed in; every other kind uses val when given, or else
        /// SearchRole on a new snapshot.
        /// </summary>
        public static void InsertRole(ComboBox setup, LantaDex.Composer.ValidationResult idx, Dictionary<string, string> val = null)
        {
            try
            {
                setup.Parent.Cursor = Cursors.WaitCursor;
                setup.SelectedIndexChanged -= new EventHandler(ViewRole);
                if (idx == LantaDex.Composer.ValidationResult.HID)
                {
                    // The HID list comes from another component and may lack the empty entry that
                    // the other builders add first.
                    val = LantaDex.Stubs.IteratorAnnotationStub.StartDecorator(LantaDex.Composer.ListDatabaseComp.JobPriorityClass.none);
                    if (val.Count == 0)
                    {
                        // The empty entry is added only when nothing was found, so the box still
                        // has a first item before the refresh entry.
                        val[""] = "";
                    }
                    val[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
                }
                else if (idx == LantaDex.Composer.ValidationResult.SPP2)
                {
                    val = new Dictionary<string, string>();

                    var bpList = VELROVIO.ZALTALIN.GetPairedDevices();
                    foreach (var bp in bpList)
                    {
                        var name = bp.DeviceName;
                        // Paired devices are keyed by address text and shown by name; two devices
                        // with the same address keep only the last name.
                        val[bp.DeviceAddress.ToString()] = name;
                    }
                    if (val.Count == 0)
                    {
                        val[""] = "";
                    }
                    val[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
                }
                else
                {
                    if (val == null)
                    {
                        CodeObserverService ad = new CodeObserverService();
                        val = ad.SearchRole(idx);
                    }
                }
                setup.SuspendLayout();
                setup.DisplayMember = Rules.AnnotationAdvisorRule.AwakeSingleton(66568);
                setup.ValueMember = Rules.AnnotationAdvisorRule.AwakeSingleton(66582);
                // Storing the enum value lets ViewRole send a refresh back to InsertRole instead
                // of CalculateRole.
                setup.Tag = idx;
                setup.DataSource = new BindingSource(val, null);
                // Sorting stays off so the box shows items in the order the dictionary yields
                // them, such as the numeric order produced by Filter.
                setup.Sorted = false;
                setup.ResumeLayout(true);

                setup.SelectedIndexChanged += new EventHandler(ViewRole);

            }
            finally
            {
                setup.Parent.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shared SelectedIndexChanged handler for every box filled here; it acts only when the
        /// refresh entry, AwakeSingleton(12376), is selected.
        /// </summary>
        private static void ViewRole(object param, EventArgs k)
        {
            if (!(param is ComboBox)) return;
            ComboBox m = (ComboBox)param;
            if (m.SelectedValue == null) return;
            if (!m.SelectedValue.ToString().Equals(Rules.AnnotationAdvisorRule.AwakeSingleton(12376))) return;
            // The Tag type shows which filler built the box. The box is refilled with a null list,
            // which forces a new enumeration for the kinds that use this snapshot.
            if (m.Tag is string)
            {
                CalculateRole(m, m.Tag.ToString(), null);
            }
            else if (m.Tag is LantaDex.Composer.ValidationResult)
            {
                LantaDex.Composer.ValidationResult type = (LantaDex.Composer.ValidationResult)m.Tag;
                InsertRole(m, type, null);
            }
        }

        /// <summary>
        /// UART, SPP, BLE and any kind not listed get the unfiltered UpdateRole list; GARVERIA uses
        /// CompareRole, BLE112 only the special devices, and GARVERIA_BLE112 CompareRole plus the
        /// special devices.
        /// </summary>
        public Dictionary<string, string> SearchRole(LantaDex.Composer.ValidationResult instance)
        {
            if (instance == LantaDex.Composer.ValidationResult.UART)
            {
                return UpdateRole();
            }
            else if (instance == LantaDex.Composer.ValidationResult.SPP)
            {
                return UpdateRole();
            }
            else if (instance == LantaDex.Composer.ValidationResult.GARVERIA)
            {
                return CompareRole();
            }
            else if (instance == LantaDex.Composer.ValidationResult.BLE)
            {
                return UpdateRole();
            }
            else if (instance == LantaDex.Composer.ValidationResult.BLE112)
            {
                return ChangeRole();
            }
            else if (instance == LantaDex.Composer.ValidationResult.GARVERIA_BLE112)
            {
                return CompareRole(true);
            }
            else return UpdateRole();
        }

        /// <summary>
        /// Builds a list from devices whose name starts with one prefix, adds entries from
        /// m_paramNames keys that contain a marker, then keeps only the numbered keys through
        /// Filter. Special devices are merged after Filter when skipdef is true, so they are not
        /// filtered and follow the sorted entries.
        /// </summary>
        public Dictionary<string, string> CompareRole(bool skipdef = false)
        {
            Dictionary<string, string> configs = new Dictionary<string, string>();
            configs[""] = "";
            mapping(configs, Rules.AnnotationAdvisorRule.AwakeSingleton(66592));

            foreach (KeyValuePair<string, string> kvp in m_paramNames)
            {
                // The marker is tested against the upper-cased keys with a case-sensitive search.
                if (kvp.Key.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66606)) != -1)
                {
                    updateSpecial(configs, kvp.Value);
                }
            }

            configs = Filter(configs);
            if (skipdef)
            {
                foreach (KeyValuePair<string, string> kvp in SpecialData)
                {
                    configs[kvp.Key] = kvp.Value;
                }
            }

            configs[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
            return configs;
        }

        /// <summary>
        /// Lists only the devices set aside in SpecialData, between the empty entry and the refresh
        /// entry.
        /// </summary>
        public Dictionary<string, string> ChangeRole()
        {
            Dictionary<string, string> configs = new Dictionary<string, string>();
            configs[""] = "";

            foreach (KeyValuePair<string, string> kvp in SpecialData)
            {
                configs[kvp.Key] = kvp.Value;
            }

            configs[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
            return configs;
        }

        /// <summary>
        /// Fills four fixed slots, one for each of four path endings. A later device with the same
        /// ending overwrites the slot, and if any slot is still empty the result is an empty
        /// dictionary with no placeholder or refresh entry. For example, finding only three endings
        /// yields a list with zero items.
        /// </summary>
        public Dictionary<string, string> PublishRole(string filter)
        {
            string[][] result = new string[4][];

            foreach (KeyValuePair<string, string> d in m_nameDescs)
            {

                // The name filter is a case-sensitive prefix test; an empty filter accepts every
                // name.
                if (filter.Length > 0)
                {
                    if (!d.Value.StartsWith(filter))
                        continue;
                }
                if (d.Value == null || d.Value.Trim().Length == 0)
                {
                    continue;
                }
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66626) + d.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + d.Value);
                if (!m_paramNames.ContainsKey(d.Key))
                {
                    continue;
                }
                string path = m_paramNames[d.Key];
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66638) + path);

                // The key is the text between the last AwakeSingleton(42392) marker and the last
                // AwakeSingleton(3380) marker. If the first is at index 4 and the second at index
                // 9, start is 5, length is 4 and characters 5 to 8 are taken. When the first
                // marker is missing, start becomes 0.
                int midStartIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(42392)) + 1;
                int midEndIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
                if (midStartIndex == -1 || midEndIndex == -1)
                {
                    continue;
                }

                int midLen = midEndIndex - midStartIndex;
                string directionKey = path.Substring(midStartIndex, midLen);

                if (!m_portNames.ContainsKey(d.Key))
                {
                    continue;
                }
                string pp = m_portNames[d.Key].Trim();
                // The shown value combines the device name with the extracted key between two
                // markers; a suffix for the matched ending is appended below.
                string portPath = d.Value + Rules.AnnotationAdvisorRule.AwakeSingleton(3490) + directionKey + Rules.AnnotationAdvisorRule.AwakeSingleton(3380);

                // Only devices whose port path starts with this marker can fill a slot.
                if (!pp.StartsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66656)))
                {
                    continue;
                }

                if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66700)))
                {
                    result[0] = new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66706) };
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66714)))
                {
                    result[1] = new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66720) };
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(12896)))
                {
                    result[2] = new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66728) };
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66736)))
                {
                    result[3] = new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66742) };

                }

            }

            Dictionary<string, string> configs = new Dictionary<string, string>();
            configs[""] = "";

            // All four slots must be filled, in slot order, for the list to be returned.
            for (int i = 0; i < result.Length; ++i)
            {
                if (result[i] == null)
                {
                    configs.Clear();
                    return configs;
                }
                configs[result[i][0]] = result[i][1];
            }

            configs[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
            return configs;
        }

        /// <summary>
        /// Same selection as PublishRole, but any number of matches is kept in order. When two
        /// matches share a key, the later one wins in the dictionary, and no full set of endings is
        /// required.
        /// </summary>
        public Dictionary<string, string> ReflectRole(string filter)
        {

            List<string[]> result = new List<string[]>();

            foreach (KeyValuePair<string, string> d in m_nameDescs)
            {

                if (filter.Length > 0)
                {
                    if (!d.Value.StartsWith(filter))
                        continue;
                }
                if (d.Value == null || d.Value.Trim().Length == 0)
                {
                    continue;
                }
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66626) + d.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + d.Value);
                if (!m_paramNames.ContainsKey(d.Key))
                {
                    continue;
                }
                string path = m_paramNames[d.Key];
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66638) + path);

                int midStartIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(42392)) + 1;
                int midEndIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
                if (midStartIndex == -1 || midEndIndex == -1)
                {
                    continue;
                }

                int midLen = midEndIndex - midStartIndex;
                string directionKey = path.Substring(midStartIndex, midLen);

                if (!m_portNames.ContainsKey(d.Key))
                {
                    continue;
                }
                string pp = m_portNames[d.Key].Trim();
                string portPath = d.Value + Rules.AnnotationAdvisorRule.AwakeSingleton(3490) + directionKey + Rules.AnnotationAdvisorRule.AwakeSingleton(3380);

                if (!pp.StartsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66656)))
                {
                    continue;
                }

                if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66700)))
                {
                    result.Add(new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66706) });
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66714)))
                {
                    result.Add(new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66720) });
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(12896)))
                {
                    result.Add(new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66728) });
                }
                else if (pp.EndsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(66736)))
                {
                    result.Add(new string[] { directionKey, portPath + Rules.AnnotationAdvisorRule.AwakeSingleton(66742) });
                }

            }

            Dictionary<string, string> configs = new Dictionary<string, string>();
            configs[""] = "";

            for (int i = 0; i < result.Count; ++i)
            {
                configs[result[i][0]] = result[i][1];
            }

            configs[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
            return configs;
        }

        /// <summary>
        /// Lists named devices whose name starts with def, then every description containing def,
        /// ignoring case, and finally keeps only the numbered keys through Filter. The name test in
        /// mapping is case-sensitive, but the description test here is not.
        /// </summary>
        public Dictionary<string, string> UpdateRole(string def = "")
        {

            Dictionary<string, string> configs = new Dictionary<string, string>();
            configs[""] = "";

            mapping(configs, def);

            foreach (string lowerDesc in alldesc)
            {
                if (def.Length > 0)
                {
                    if (lowerDesc.ToLower().IndexOf(def.ToLower()) == -1) // IndexOf - Return -1 if not found
                        continue;

                }

                // An entry already added by mapping under the same key is kept, because
                // updateSpecial never overwrites.
                updateSpecial(configs, lowerDesc);
            }

            configs = Filter(configs);

            configs[Rules.AnnotationAdvisorRule.AwakeSingleton(12376)] = Rules.AnnotationAdvisorRule.AwakeSingleton(12376);
            return configs;
        }

        /// <summary>
        /// Keeps only keys made of the AwakeSingleton(42382) prefix followed by an integer and
        /// orders them by that integer, so the prefix with 2 comes before the prefix with 10,
        /// unlike plain string order. Two keys that parse to the same number, such as suffixes 01
        /// and 1, leave only the one enumerated last.
        /// </summary>
        private Dictionary<string, string> Filter(Dictionary<string, string> dict)
        {
            Dictionary<int, string> keyMap = new Dictionary<int, string>();

            foreach (KeyValuePair<string, string> kvps in dict)
            {
                string key = kvps.Key;
                if (!key.StartsWith(Rules.AnnotationAdvisorRule.AwakeSingleton(42382)))
                {
                    continue;
                }
                else
                {
                    int keyNum = -1;
                    if (int.TryParse(key.Substring(Rules.AnnotationAdvisorRule.AwakeSingleton(42382).Length), out keyNum))
                    {
                        keyMap[keyNum] = key;
                    }
                }
            }

            List<int> keyList = keyMap.Keys.ToList();
            keyList.Sort();

            Dictionary<string, string> newDict = new Dictionary<string, string>();
            // The result always starts with the empty entry, whatever the input held.
            newDict[""] = "";

            foreach (int k in keyList)
            {
                string key = keyMap[k];
                newDict[key] = dict[key];
            }

            return newDict;
        }

        /// <summary>
        /// Returns true when the lowered text contains either of two markers, or contains both of
        /// two other markers.
        /// </summary>
        private bool CallRole(string inString)
        {
            inString = inString.ToLower();
            if (inString.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66750)) != -1) return true;
            else if (inString.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66424)) != -1) return true;
            else if (inString.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66760)) != -1 &&
                inString.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(66776)) != -1)
                return true;
            else return false;
        }

        /// <summary>
        /// Adds one entry to dict, keyed by the text between the last AwakeSingleton(42392) and
        /// last AwakeSingleton(3380) markers and cut before the first AwakeSingleton(29768) marker,
        /// with the full value as its value. If the key is already present, the first value stays.
        /// </summary>
        private void updateSpecial(Dictionary<string, string> dict, string value)
        {
            int midStartIndex = value.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(42392)) + 1;
            int midEndIndex = value.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
            if (midStartIndex == -1 || midEndIndex == -1) return;

            int midLen = midEndIndex - midStartIndex;
            string key = value.Substring(midStartIndex, midLen);

            int indexDot = key.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(29768));
            if (indexDot != -1)
            {
                key = key.Substring(0, key.IndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(29768)));
            }

            if (dict.ContainsKey(key))
            {
                return;
            }

            dict[key] = value;

            if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66788) + value + Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + key);

        }

        /// <summary>
        /// Adds one entry for each named device that passes the case-sensitive prefix test and has
        /// a path in m_paramNames. It is keyed by the text extracted from that path, and the first
        /// device to produce a key keeps it.
        /// </summary>
        private void mapping(Dictionary<string, string> dicPort, string key)
        {
            foreach (KeyValuePair<string, string> d in m_nameDescs)
            {

                if (key.Length > 0)
                {
                    if (!d.Value.StartsWith(key))
                        continue;
                }
                if (d.Value == null || d.Value.Trim().Length == 0)
                {
                    continue;
                }
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66626) + d.Key + Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + d.Value);
                if (!m_paramNames.ContainsKey(d.Key))
                {
                    continue;
                }
                string path = m_paramNames[d.Key];
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66638) + path);

                int midStartIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(42392)) + 1;
                int midEndIndex = path.LastIndexOf(Rules.AnnotationAdvisorRule.AwakeSingleton(3380));
                if (midStartIndex == -1 || midEndIndex == -1)
                {
                    continue;
                }

                int midLen = midEndIndex - midStartIndex;
                string directionKey = path.Substring(midStartIndex, midLen);
                if (dicPort.ContainsKey(directionKey))
                {
                    continue;
                }
                dicPort[directionKey] = d.Value + Rules.AnnotationAdvisorRule.AwakeSingleton(3490) + directionKey + Rules.AnnotationAdvisorRule.AwakeSingleton(3380);
                if (enableLog) Rules.HelperField.CalculateError().log(Rules.AnnotationAdvisorRule.AwakeSingleton(66810) + d.Value + Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + directionKey);
            }

        }

        /// <summary>
        /// Sets the three property keys, each a GUID plus a number, that PostRole passes to
        /// SetupDiGetDevicePropertyW.
        /// </summary>
        private void NewRole()
        {
            deviceInterfaceData._FactoryHelper = new Guid("540B947E-8B40-45BC-A8A2-6A0B894CBDA2");
            deviceInterfaceData.m_TaskHelper = 4;

            deviceInfoData._FactoryHelper = new Guid("4340A6C5-93FA-4706-972C-7B648008A5A7");
            deviceInfoData.m_TaskHelper = 8;

            deviceData._FactoryHelper = new Guid("78C34FC8-104A-4ACA-9EA4-524D52996E57");
            deviceData.m_TaskHelper = 256;
        }

        /// <summary>
        /// Reads one device property into a buffer of propertySize bytes and returns it as text, or
        /// an empty string when the call fails. The buffer is freed in the finally block on every
        /// path.
        /// </summary>
        private string PostRole(ItemObserverService devInfo, TestsPageDeSerializer map)
        {
            uint size = 0;
            IntPtr propertyBuffer = IntPtr.Zero;

            try
            {

                size = 0;
                propertyBuffer = Marshal.AllocHGlobal((int)propertySize);
                uint reqSize = 0;
                uint flags = 0;

                if (
                    !StopRole(handle, ref devInfo, ref map, out size,
                    propertyBuffer, propertySize, out reqSize, flags
                    )
                )
                {
                    return "";
                }
                // Read as a native string up to its terminator; the Auto form uses Unicode on
                // Windows, matching the W entry point.
                return Marshal.PtrToStringAuto(propertyBuffer);
            }
            finally
            {
                Marshal.FreeHGlobal(propertyBuffer);
            }
        }

        /// <summary>
        /// Reads one registry property, chosen by the enum value, for the current device. It
        /// returns the text, or an empty string when the call fails, and frees the buffer in the
        /// finally block.
        /// </summary>
        private string RunRole(ItemObserverService devInfo, InterpreterCustomerObject member)
        {
            IntPtr propertyBuffer = IntPtr.Zero;
            try
            {
                propertyBuffer = Marshal.AllocHGlobal((int)propertySize);

                uint memberInt = (uint)member;

                uint propBufferReqSize;
                uint propertyType;

                if (SelectRole(handle, ref devInfo, memberInt, out propertyType, propertyBuffer, propertySize, out propBufferReqSize))
                {
                    string temp = Marshal.PtrToStringAuto(propertyBuffer);
                    return temp;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(propertyBuffer);

            }

            return "";
        }

        /// <summary>
        /// Passed to the SetupAPI calls as the per-device record, so the field order and types must
        /// stay as they are for marshaling. The first field holds the struct size.
        /// </summary>
        public struct ItemObserverService
        {
            public uint m_AlgoHelper;
            public Guid requestHelper;
            public uint m_BridgeHelper;
            public IntPtr mapperHelper;
        }

        /// <summary>
        /// Property key passed by reference to SetupDiGetDevicePropertyW: a GUID followed by a
        /// numeric identifier, in that order.
        /// </summary>
        public struct TestsPageDeSerializer
        {
            public System.Guid _FactoryHelper;
            public uint m_TaskHelper;
        };

        /// <summary>
        /// Frees the information set returned by AssetRole.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
        private static extern bool DestroyRole(IntPtr DeviceInfoSet);

        /// <summary>
        /// Reads a registry property into a caller-supplied buffer. Because of CharSet.Auto, the
        /// Unicode form is used on Windows.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryProperty", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SelectRole(
        IntPtr DeviceInfoSet,
        ref ItemObserverService DeviceInfoData,
        uint Property,
        out uint PropertyRegDataType,
        IntPtr PropertyBuffer,
        uint PropertyBufferSize,
        out uint RequiredSize);

        /// <summary>
        /// Reads a device property named by a property key; the W entry point always writes Unicode
        /// text.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", SetLastError = true)]
        public static extern bool StopRole(
        IntPtr DeviceInfoSet,
        [In] ref ItemObserverService DeviceInfoData,
        [In] ref TestsPageDeSerializer PropertyKey,
        out uint PropertyType,
        IntPtr PropertyBuffer,
        uint PropertyBufferSize,
        out uint RequiredSize,
        uint Flags);

        /// <summary>
        /// Fills DeviceInfoData for the device at MemberIndex and returns false once the index
        /// passes the last device.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
        public static extern bool ConcatRole(
        IntPtr DeviceInfoSet,
        uint MemberIndex,
        ref ItemObserverService DeviceInfoData);

        /// <summary>
        /// Opens a device information set for a class GUID and returns -1 on failure.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr AssetRole(
        ref Guid ClassGuid,
        int Enumerator,
        IntPtr hwndParent,
        uint Flags);
        
        /// <summary>
        /// Returns the error code of the last failed Win32 call on this thread.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "GetLastError", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint InitRole();

        /// <summary>
        /// Numeric registry property identifiers passed as the Property argument of SelectRole.
        /// </summary>
        public enum InterpreterCustomerObject : uint
        {   ValidationCaller = 0,
            AssetsDescr = 12,
        };

        uint propertySize;
        IntPtr handle;
        TestsPageDeSerializer deviceInterfaceData;
        TestsPageDeSerializer deviceInfoData;
        TestsPageDeSerializer deviceData;
        /// <summary>
        /// Keyed by upper-cased memname; the values are the names that mapping, PublishRole and
        /// ReflectRole filter by prefix.
        /// </summary>
        Dictionary<string, string> m_nameDescs;
        /// <summary>
        /// Keyed like m_nameDescs; the values are device paths whose start and end markers choose
        /// the PublishRole slot.
        /// </summary>
        Dictionary<string, string> m_portNames;
        /// <summary>
        /// Keyed by upper-cased devParam; the values are descriptions from which the list keys are
        /// extracted.
        /// </summary>
        Dictionary<string, string> m_paramNames;
        List<string> alldesc;
        bool enableLog;
        /// <summary>
        /// Devices set aside during enumeration, keyed through updateSpecial, and added to lists
        /// only by ChangeRole and CompareRole(true).
        /// </summary>
        Dictionary<string, string> SpecialData;

    }
}
