/*
 * Parses a comma-separated tuning table from an embedded resource into one process-wide instance,
 * keyed by values of the CheckinOptions enum. It then uses that table to fill in and compare
 * WinForms controls. The static constructor builds the instance. The private constructor keeps
 * only rows that have exactly 20 fields and whose eighth field names an enum member, stores one
 * record per member, and writes each row's effective value into the shared map on
 * ItemErrorAdapter. LoginRef walks a control tree and loads each ComboBox, CheckBox and
 * NumericUpDown from the record that matches its trimmed name. AwakeRef later recolours a
 * companion control depending on whether the current value still equals the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LantaDex.Adapter;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Consumers
{
    public class AdvisorResolverConsumer
    {
        // Singleton
        private static AdvisorResolverConsumer _ListenerCustomer = null;
        /// <summary>
        /// Holds one parsed table row. The row's columns map to fields as follows: 0 to
        /// _RegistryAdapter, 7 to contextAdapter, 8 to m_ClassAdapter, 10 to _IndexerAdapter, 12 to
        /// m_FactoryAdapter, 16 to algoAdapter, 17 to requestAdapter and 19 to _BridgeAdapter.
        /// </summary>
        public class ProxyVisitorResolver
        {
            public UInt32 _RegistryAdapter;
            public String contextAdapter;
            public string m_ClassAdapter;
            public string _IndexerAdapter;
            public string algoAdapter;
            public string requestAdapter;
            /// <summary>
            /// When this is non-empty it takes precedence over _IndexerAdapter as the effective
            /// value in the constructor, AwakeRef and ManageRef. LoginRef reads only
            /// _IndexerAdapter.
            /// </summary>
            public string _BridgeAdapter;
            /// <summary>
            /// Set only when column 12 is non-empty, otherwise it stays null. Keys are the text
            /// after '=' and values the text before it, so "Low=0;High=1" gives
            /// {"0":"Low","1":"High"}.
            /// </summary>
            public Dictionary<string, string> _MapperAdapter;
            public string m_FactoryAdapter;
            /// <summary>
            /// Every string starts as empty rather than null, so the Length checks elsewhere cannot
            /// throw.
            /// </summary>
            public ProxyVisitorResolver()
            {
                InvocationVisitorResolver.PopFilter();
                _RegistryAdapter = 0;
                contextAdapter = "";
                m_ClassAdapter = "";
                _IndexerAdapter = "";
                algoAdapter = "";
                requestAdapter = "";
                _BridgeAdapter = "";
                m_FactoryAdapter = "";
            }
            public override string ToString()
            {
                // Joins the number and six text fields with separator strings. m_FactoryAdapter
                // and _MapperAdapter are left out.
                return AnnotationAdvisorRule.AwakeSingleton(16496) + _RegistryAdapter.ToString() + AnnotationAdvisorRule.AwakeSingleton(18594) + contextAdapter + AnnotationAdvisorRule.AwakeSingleton(18594) + m_ClassAdapter + AnnotationAdvisorRule.AwakeSingleton(18594)
                        + _IndexerAdapter + AnnotationAdvisorRule.AwakeSingleton(18594) + algoAdapter + AnnotationAdvisorRule.AwakeSingleton(18594) + requestAdapter + AnnotationAdvisorRule.AwakeSingleton(18594) + _BridgeAdapter + AnnotationAdvisorRule.AwakeSingleton(15762);
            }
        }
        /// <summary>
        /// Receives, through CompareError, the exceptions raised while parsing rows.
        /// </summary>
        private HelperField m_DatabaseCustomer{get; set;}
        /// <summary>
        /// Holds one record per enum value. A later row naming the same value overwrites the
        /// earlier record.
        /// </summary>
        public Dictionary<ItemErrorAdapter.CheckinOptions, ProxyVisitorResolver> _ErrorCustomer;
        // Singleton
        private AdvisorResolverConsumer()
        {
            InvocationVisitorResolver.PopFilter();
            // Loaded tuning
            m_DatabaseCustomer = HelperField.CalculateError();
            _ErrorCustomer = new Dictionary<ItemErrorAdapter.CheckinOptions, ProxyVisitorResolver>();
            try
            {
                // The text is split on '\n' only, so a trailing '\r' stays on column 19. The Trim
                // on that column removes it.
                String[] cols = Properties.Resources.dsp_tuning_params.Split('\n');
                // Load enum in base
                List<String> enum_names = new List<string>();
                // The row name must match a member name exactly before Enum.Parse is tried, so
                // unknown names are skipped without logging.
                enum_names.AddRange(Enum.GetNames(typeof(ItemErrorAdapter.CheckinOptions)));
                foreach (String col in cols)
                {
                    String[] detail = col.Split(',');
                    // Rows with any other field count are skipped silently, including an empty
                    // final line.
                    if (detail.Length != 20) continue;
                    try
                    {
                        String cfg = detail[7].Trim();
                        if (!enum_names.Contains(cfg)) continue;
                        ItemErrorAdapter.CheckinOptions dic =
                            ItemErrorAdapter.CheckinOptions.A_IIREQEna;
                        try
                        {
                            dic = (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), cfg);
                        }
                        catch (Exception e1)
                        {
                            Console.WriteLine(e1.Message + AnnotationAdvisorRule.AwakeSingleton(4034) + cfg);
                            continue;
                        }
                        String map = detail[12].Trim();
                        ProxyVisitorResolver value = new ProxyVisitorResolver();
                        // A non-numeric column 0 throws here. The per-row catch logs it, and the
                        // row is never stored.
                        value._RegistryAdapter = Convert.ToUInt32(detail[0]);
                        value.contextAdapter = cfg;
                        value.m_ClassAdapter = detail[8].Trim();
                        value._IndexerAdapter = detail[10].Trim();
                        value.algoAdapter = detail[16].Trim();
                        value.requestAdapter = detail[17].Trim();
                        value._BridgeAdapter = detail[19].Trim();
                        value.m_FactoryAdapter = map;
                        try
                        {
                            // The effective value is column 19 if it is non-empty, otherwise
                            // column 10. For example, "3" and "" give 3, while "3" and "5" give 5.
                            // A conversion failure is only reported, and the row is still stored
                            // below.
                            String valueIn = value._BridgeAdapter.Length > 0 ? value._BridgeAdapter : value._IndexerAdapter;
                            ItemErrorAdapter.WriteMap().configurationRole[cfg] = Convert.ToUInt32(valueIn);
                        }
                        catch (Exception inex)
                        {
                            m_DatabaseCustomer.CompareError(inex);
                        }
                        // The row is stored before its map is parsed. ProxyVisitorResolver is a
                        // class, so the _MapperAdapter set afterwards is visible through the
                        // dictionary.
                        _ErrorCustomer[dic] = value;
                        if (map.Length == 0) continue;
                        value._MapperAdapter =
                                new Dictionary<string, string>();
                        // Pieces without exactly one '=' are ignored. When the same value appears
                        // twice, the later label wins.
                        String[] combo_map = map.Split(';');
                        foreach (String mapstring in combo_map)
                        {
                            String[] map1 = mapstring.Split('=');
                            if (map1.Length == 2)
                                value._MapperAdapter[map1[1]] = map1[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        m_DatabaseCustomer.CompareError(ex);
                    }
                }
                // Runs once, after every row has been processed.
                if (ItemErrorAdapter._StructRole)
                {
                    // For Export file gen code but can be avoided
                    ItemErrorAdapter.WriteMap().GetMap();
                }
            }
            catch (Exception exc)
            {
                // If the resource itself cannot be read or split, this logs the error and the
                // table stays empty. The instance is still created.
                Console.WriteLine(exc.Message);
                m_DatabaseCustomer.CompareError(exc);
            }
        }

        /// <summary>
        /// Compares the control in role with its record's effective value. cust gets the normal
        /// text colour on a match and blue otherwise. If there is no record, nothing changes.
        /// </summary>
        public void AwakeRef(ItemErrorAdapter.CheckinOptions reference, Control cust, Control role)
        {
            ProxyVisitorResolver pv = PopRef(reference);
            if (pv == null) return;
            String value = pv._BridgeAdapter.Length > 0 ? pv._BridgeAdapter : pv._IndexerAdapter;
            bool check = false;
            if (role is ComboBox)
            {
                ComboBox cbox = (ComboBox)role;
                // A null SelectedValue is compared as empty text.
                check = value.Equals(cbox.SelectedValue != null ? cbox.SelectedValue.ToString() : "");

            }
            else if (role is CheckBox)
            {
                CheckBox cbox = (CheckBox)role;
                check = value.Equals(cbox.Checked ? AnnotationAdvisorRule.AwakeSingleton(19016) : AnnotationAdvisorRule.AwakeSingleton(28658));
                if (reference == ItemErrorAdapter.CheckinOptions.DMHpfDis ||
                        reference == ItemErrorAdapter.CheckinOptions.SpkNRHpfDis) {
                    // For these two options the checked state maps to the opposite string, which
                    // matches the inverted loading in LoginRef.
                    check = value.Equals(cbox.Checked ? AnnotationAdvisorRule.AwakeSingleton(28658) : AnnotationAdvisorRule.AwakeSingleton(19016));
                }
            }
            else if (role is NumericUpDown)
            {
                NumericUpDown cbox = (NumericUpDown)role;
                // The comparison is textual, so stored text such as "05" never matches a value of
                // 5.
                check = cbox.Value.ToString().Equals(value);
                
            }
            else
            {
                // Any other control type is rejected by throwing.
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(185296) + role.GetType().Name);
            }
            if (check)
            {
                cust.ForeColor = System.Drawing.SystemColors.ControlText;
            } else
            {
                cust.ForeColor = System.Drawing.Color.Blue;
            }
        }

        /// <summary>
        /// Loads values into every supported control under item, recursing into Panel and GroupBox.
        /// UserControls are skipped and not searched. Labels and Buttons are ignored, and any other
        /// type is only logged.
        /// </summary>
        public void LoginRef(Control item)
        {
            foreach (Control c in item.Controls)
            {
                if (c is UserControl)
                {
                }
                else if (c is Panel)
                {
                    LoginRef((Panel)c);
                }
                else if (c is GroupBox)
                {
                    LoginRef((GroupBox)c);
                }
                else if (c is ComboBox)
                {
                    ComboBox box = (ComboBox)c;
                    // After the two fixed substrings are removed, the name must equal an enum
                    // member. ManageRef throws otherwise, and that exception reaches the caller.
                    string result = box.Name.Replace(AnnotationAdvisorRule.AwakeSingleton(185330), "");
                    result = result.Replace(AnnotationAdvisorRule.AwakeSingleton(185356), "");
                    ManageRef(box, result);
                }
                else if (c is CheckBox)
                {
                    string result = c.Name.Replace(AnnotationAdvisorRule.AwakeSingleton(185378), "");
                    result = result.Replace(AnnotationAdvisorRule.AwakeSingleton(185404), "");
                    // Load ref parameter
                    String value = "";
                    // An unknown name makes Enum.Parse throw, and the empty catch leaves the
                    // checkbox unchanged.
                    try
                    {
                        ItemErrorAdapter.CheckinOptions dic =
                            (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), result);
                        if (_ErrorCustomer.ContainsKey(dic)) {
                            // Reads only _IndexerAdapter, unlike AwakeRef, which prefers
                            // _BridgeAdapter. If the option has no record, value stays empty and
                            // is compared the same way.
                            value = _ErrorCustomer[dic]._IndexerAdapter;
                        }
                        CheckBox cbox = (CheckBox)c;
                        // Binary parameter field
                        if (dic == ItemErrorAdapter.CheckinOptions.DMHpfDis ||
                             dic == ItemErrorAdapter.CheckinOptions.SpkNRHpfDis) {
                              // For these two options the checkbox is checked when the stored
                              // value is the other string, which inverts the sense.
                              cbox.Checked = value.Equals(AnnotationAdvisorRule.AwakeSingleton(28658));
                             
                        } else {
                             cbox.Checked = value.Equals(AnnotationAdvisorRule.AwakeSingleton(19016));
                        }

                    }
                    catch (Exception e)
                    {
                    }
                }
                else if (c is NumericUpDown)
                {
                    string result = c.Name.Replace(AnnotationAdvisorRule.AwakeSingleton(185426), "");
                    result = result.Replace(AnnotationAdvisorRule.AwakeSingleton(185462), "");
                    result = result.Replace(AnnotationAdvisorRule.AwakeSingleton(185498), "");
                    // Load ref parameter
                    try
                    {
                        ItemErrorAdapter.CheckinOptions dic =
                            (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), result);
                        // A missing record throws KeyNotFoundException, which is swallowed and
                        // leaves the box untouched.
                        ProxyVisitorResolver pv = _ErrorCustomer[dic];
                        NumericUpDown box = (NumericUpDown)c;
                        // The bounds are set before Value, so the stored value is checked against
                        // the table's range. A value outside it throws and is swallowed, but the
                        // new bounds are kept.
                        if (pv.algoAdapter.Length > 0) box.Maximum = Convert.ToDecimal(pv.algoAdapter);
                        if (pv.requestAdapter.Length > 0) box.Minimum = Convert.ToDecimal(pv.requestAdapter);
                        box.Value = Convert.ToDecimal(pv._IndexerAdapter);

                    }
                    catch (Exception e)
                    {
                    }
                }
                else
                {
                    if (c is Label) continue;
                    if (c is Button) continue;
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(185296) + c.GetType().ToString());
                }
            }
        }

        /// <summary>
        /// Binds a combo box to its record's map and selects the effective value. The four names
        /// above are skipped, a missing record is logged, and an empty or null map leaves the box
        /// unchanged.
        /// </summary>
        private void ManageRef(ComboBox item, string result)
        {
            // ehq temp ignore
            if (result.Equals(AnnotationAdvisorRule.AwakeSingleton(185530))) return;
            if (result.Equals(AnnotationAdvisorRule.AwakeSingleton(185554))) return;
            if (result.Equals(AnnotationAdvisorRule.AwakeSingleton(185588))) return;
            if (result.Equals(AnnotationAdvisorRule.AwakeSingleton(185622))) return;
            ItemErrorAdapter.CheckinOptions dic =
                (ItemErrorAdapter.CheckinOptions)Enum.Parse(typeof(ItemErrorAdapter.CheckinOptions), result);
            if (!(_ErrorCustomer.ContainsKey(dic)))
            {
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(185654) + result);
                return;
            }
            ProxyVisitorResolver detail = _ErrorCustomer[dic];
            Dictionary<String, String> value = detail._MapperAdapter;
            if (value == null || value.Count == 0) return;
            item.DropDownStyle = ComboBoxStyle.DropDownList;
            item.DisplayMember = AnnotationAdvisorRule.AwakeSingleton(66568);
            item.ValueMember = AnnotationAdvisorRule.AwakeSingleton(66582);
            // The list items are the dictionary's KeyValuePair<string,string> entries.
            item.DataSource = new BindingSource(value, null);
            item.SelectedValue = (detail._BridgeAdapter.Length > 0 ? detail._BridgeAdapter : detail._IndexerAdapter);
        }

        /// <summary>
        /// Rebinds from the table, then restores the previous selection, so the user's choice
        /// overrides the stored default.
        /// </summary>
        public static void MapRef(ComboBox reference, String cfg)
        {
            object save = reference.SelectedValue;
            CustomizeRef().ManageRef(reference, cfg);
            reference.SelectedValue = save;
        }

        /// <summary>
        /// Parses map text with the same rule as the constructor and rebinds while keeping the
        /// selection. It does not set DisplayMember or ValueMember, so those come from an earlier
        /// ManageRef.
        /// </summary>
        public static void ForgotRef(ComboBox value, String map)
        {
            Dictionary<String, String> list = new Dictionary<String, String>();
            String[] combo_map = map.Split(';');
            foreach (String mapstring in combo_map)
            {
                String[] map1 = mapstring.Split('=');
                if (map1.Length == 2)
                    list[map1[1]] = map1[0];
            }
            object save = value.SelectedValue;
            value.DataSource = new BindingSource(list, null);
            value.SelectedValue = save;
        }

        // Getter
        public static AdvisorResolverConsumer CustomizeRef()
        {
            return _ListenerCustomer;
        }
        /// <summary>
        /// Returns null when the option has no loaded record. AwakeRef relies on this to return
        /// early.
        /// </summary>
        public ProxyVisitorResolver PopRef(ItemErrorAdapter.CheckinOptions config)
        {
            if (_ErrorCustomer.ContainsKey(config))
            {
                return _ErrorCustomer[config];
            }
            return null;
        }
        /// <summary>
        /// Returns the names of the loaded options in the dictionary's enumeration order.
        /// </summary>
        public List<String> DisableRef()
        {
            // Load enum des item
            List<String> result = new List<String>();
            ItemErrorAdapter.CheckinOptions[] value = _ErrorCustomer.Keys.ToArray();
            foreach (ItemErrorAdapter.CheckinOptions dics in value)
            {
                result.Add(dics.ToString());
            }
            return result;
        }
        // Singleton
        // Weird construct but required as we use static to replace self
        static AdvisorResolverConsumer()
        {
            InvocationVisitorResolver.PopFilter();
            // Runs once, before the class is first used, so CustomizeRef never returns an unbuilt
            // instance.
            _ListenerCustomer = new AdvisorResolverConsumer();
        }
        /// <summary>
        /// Reparses the resource into a new instance. References obtained earlier from CustomizeRef
        /// keep the old table.
        /// </summary>
        public static void DeleteRef()
        {
            _ListenerCustomer = new AdvisorResolverConsumer();
        }
    }
}
