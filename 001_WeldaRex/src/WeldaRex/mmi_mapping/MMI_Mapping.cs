/*
 * Holds the lookup tables and setting items read from a customer-data XML description, and
 * converts between byte codes and display names. The static getByCustData methods locate the XML
 * through FullImageFindXML and return the instance exposed by an MMI_XML_Reader built from it. The
 * top-level elements in _listConfigItem are walked recursively to build a display list, a WinForms
 * tree or an ID-to-item map. Each walk pairs XML ConfigData attributes with the UI_Setting_Item
 * objects registered through addID or replaceID in _dicAllSI. Forward lookups fall back to a hex
 * string for unknown codes, while reverse lookups build and cache a reversed table on first use
 * and throw on unknown names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using WeldaRex.mmi_util;
using static WeldaRex.mmi_excel2xml.MMI_Excel2XML;

namespace WeldaRex.mmi_mapping
{
    /// <summary>
    /// All state is held in public fields, so other code can read or change the tables directly.
    /// The lazily built reverse tables are only rebuilt when they are set back to null.
    /// </summary>
    public class MMI_Mapping
    {
        /// <summary>
        /// Reverse (name to code) caches built on first use by the matching R lookup methods from
        /// the code-to-name tables. Null means not built yet; replaceButtonEvent sets _dicEventR
        /// back to null so the next EventR call rebuilds it.
        /// </summary>
        public Dictionary<string, byte> _dicEventR_dongle = null;
        public Dictionary<string,byte> _dicTriggle_typeR_dongle = null;
        public Dictionary<string, byte> _dicEventR = null;
        public Dictionary<string, byte> _dicTriggle_typeR = null;
        public Dictionary<string,byte> _dic_LED3_STATUS_R = null;

        /// <summary>
        /// Registry of setting items by ID. The list keeps insertion order and is what addID checks
        /// for duplicates, while the dictionary gives lookup. addID, replaceID and replaceDspParam
        /// update both together.
        /// </summary>
        public List<string> _listAllID = new List<string>();
        public Dictionary<string, UI_Setting_Item> _dicAllSI = new Dictionary<string, UI_Setting_Item>();
        public List<Cust_Struct> _listCustStruct = new List<Cust_Struct>();
        /// <summary>
        /// Current DSP parameter items. replaceDspParam swaps them in and out of the registry, and
        /// toAudioTuningCsv and checkDisplayDspParamInStructure read them.
        /// </summary>
        public List<UI_Setting_Item> _listDspp=new List<UI_Setting_Item>();

        public ProductInfo _product_info;

        /// <summary>
        /// Code-to-name tables. Each matching lookup method below returns the name for a code that
        /// is present, or otherwise the code formatted as hex.
        /// </summary>
        public Dictionary<byte, string> _dicEvent = new Dictionary<byte, string>();
        /// <summary>
        /// Written alongside _dicEvent by replaceButtonEvent, so both receive the same replacement
        /// names.
        /// </summary>
        public Dictionary<byte, string> _dicEvent_InVisible = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dicTriggle_type = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dicButtonStatus = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dicEvent_dongle = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dicTriggle_type_dongle = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dicButtonStatus_dongle = new Dictionary<byte, string>();

        public Dictionary<byte, string> _dicGPIO = new Dictionary<byte, string>();

        public Dictionary<byte, string> _dic_LED_State = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_Tip = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_Status = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_Event = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_old_LED_Status = new Dictionary<byte, string>();

        public Dictionary<byte, string> _dic_LEDOnff = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LEDIdle = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_led_flash_mode = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_NAME_v2 = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_NAME_v2_InVisible = new Dictionary<byte, string>();


        public Dictionary<byte, string> _dic_LED_continue = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED_non_continue = new Dictionary<byte, string>();
        public Dictionary<string, string> _dic_LED_flash_type = new Dictionary<string, string>();

        public Dictionary<byte, string> _dic_LED3_STATUS = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_STATUS_InVisible = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_MODE = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_ON = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_OFF = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_IDLE = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_H2L_SHAPE_H = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_H2L_SHAPE_L = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_BREATH_LED_ON = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_L2H_SHAPE_H = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_L2H_SHAPE_L = new Dictionary<byte, string>();
        public Dictionary<byte, string> _dic_LED3_BREATH_LED_OFF = new Dictionary<byte, string>();
        public Dictionary<string, string> _dic_LED3_STATUS_repeat = new Dictionary<string, string>();

        public Dictionary<ushort, string> _dic_LED3_DEVICE_STATUS_AND_ROLE = new Dictionary<ushort, string>();

        public Dictionary<int, string> _dic_dac_level_gain_table = new Dictionary<int, string>();

        public Dictionary<byte, string> _dic_VP_Event = new Dictionary<byte, string>();

        public Dictionary<byte, string> _dic_PA = new Dictionary<byte, string>();

        public Dictionary<byte, string> _dic_ECO = new Dictionary<byte, string>();

        public byte PA_NO;
        public string PA_Name = "";

        public byte ECO_NO;

        /// <summary>
        /// Top-level ConfigItem elements. Every tree walk starts from these, so this list must be
        /// filled before fetchNameId_DisplayName, toDisplayList or loadTreeView is called.
        /// </summary>
        public List<XmlElement> _listConfigItem = new List<XmlElement>();

        /// <summary>
        /// Items collected by the most recent toDisplayList or loadTreeView call, each of which
        /// clears it first. toDisplayList adds only items with a non-empty group, while
        /// loadTreeView adds every visible item.
        /// </summary>
        public List<UI_Setting_Item> _listAllDisplayUI = new List<UI_Setting_Item>();

        /// <summary>
        /// Set only by the header overload of getByCustData; the version-byte overload leaves it
        /// empty.
        /// </summary>
        public string image_version = "";
        public string dsp_tbl_version = "";

        /// <summary>
        /// Filled by fetchNameId_DisplayName with newly created items keyed by ConfigData ID,
        /// separate from the registered items in _dicAllSI.
        /// </summary>
        public Dictionary<string, UI_Setting_Item> _dicNameId_SI = new Dictionary<string, UI_Setting_Item>();

        /// <summary>
        /// Leaves every table empty and the reverse caches null.
        /// </summary>
        public MMI_Mapping()
        {
        }

        /// <summary>
        /// Prefers the image's code header when one is present, which also sets image_version.
        /// Otherwise it finds the XML by the image's version and sub-version bytes.
        /// </summary>
        public static MMI_Mapping getByCustData(Cust_Image ci)
        {
            if (ci._img_header_data_t != null && ci._img_header_data_t.code_header != null)
            {
                return getByCustData(ci._img_header_data_t.code_header);
            }
            return getByCustData(ci._version, ci._sub_version);
        }

        /// <summary>
        /// There is no catch here, so a failure to find or read the XML propagates without being
        /// logged. image_version is stamped from the header after the reader returns.
        /// </summary>
        public static MMI_Mapping getByCustData(fs_code_image_header_t header)
        {
            var xml = FullImageFindXML.findXML_cust_data(header);
            var xr = new MMI_XML_Reader(xml);
            var ret = xr._MMI_Mapping;
            ret.image_version = header.ToVersionString();
            return ret;
        }

        /// <summary>
        /// A failure to find or read the XML is logged and then rethrown, so the caller still
        /// receives the exception.
        /// </summary>
        public static MMI_Mapping getByCustData(byte cust_version, byte cust_sub_version)
        {
            try
            {
                var xml = FullImageFindXML.findXML_cust_data(cust_version, cust_sub_version);
                var xr = new MMI_XML_Reader(xml);
                return xr._MMI_Mapping;
            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
                throw e;
            }
        }

        /// <summary>
        /// Adds or overwrites each given entry in both the event table and its invisible
        /// counterpart, and keeps codes not in dic unchanged. It then drops the cached reverse
        /// table so EventR sees the new names. The dongle event tables are not touched.
        /// </summary>
        public void replaceButtonEvent(Dictionary<byte, string> dic)
        {
            foreach (var kv in dic)
            {
                this._dicEvent[kv.Key] = kv.Value;
                this._dicEvent_InVisible[kv.Key] = kv.Value;
            }
            _dicEventR = null;
        }

        /// <summary>
        /// First removes every name of the previous DSP list from both registry structures, even
        /// when another item was registered under the same name. It then registers the new items
        /// through replaceID, so later lookups by ID return the new objects.
        /// </summary>
        public void replaceDspParam(List<UI_Setting_Item> listDspp)
        {
            foreach (var si in _listDspp)
            {
                if (_listAllID.Contains(si.name))
                {
                    _listAllID.Remove(si.name);
                }
                if (_dicAllSI.ContainsKey(si.name))
                {
                    _dicAllSI.Remove(si.name);
                }
            }
            _listDspp.Clear();
            _listDspp.AddRange(listDspp);
            foreach (var si in _listDspp)
            {
                replaceID(si.name, si);
            }
        }

        /// <summary>
        /// Relies on fetchNameId_DisplayName having filled _dicNameId_SI. Each ID ending in _30
        /// whose Visible attribute is exactly Y must also be the name of a DSP item, or the method
        /// throws for the first one missing. For example, a visible Gain_30 with no Gain_30 in
        /// _listDspp throws not_in_dsp_structure=Gain_30.
        /// </summary>
        public void checkDisplayDspParamInStructure()
        {
            Dictionary<string, UI_Setting_Item> dic = new Dictionary<string, UI_Setting_Item>();
            foreach (var si in _listDspp)
            {
                dic[si.name] = si;
            }
            foreach (KeyValuePair<string, UI_Setting_Item> item in this._dicNameId_SI)
            {
                if (item.Key.EndsWith("_30") && item.Value.Visible.Equals("Y"))
                {
                    Console.WriteLine("checkDisplayDspParamInStructure=" + item.Key);
                    if (dic.ContainsKey(item.Key) == false)
                    {
                        throw new Exception("not_in_dsp_structure=" + item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line per DSP item in the form type,,name,,width, in list order. The _30
        /// suffix is stripped from names except 3BandDRCEq_30, which keeps it. For example, type
        /// int, name Gain_30 and width 16 give int,,Gain,,16. The method throws when no DSP items
        /// are loaded.
        /// </summary>
        public string toAudioTuningCsv()
        {
            if (_listDspp == null || _listDspp.Count == 0)
            {
                throw new Exception("dsp_param_data_not_found");
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (var si in this._listDspp)
            {
                string valueName = si.name;
                if (!valueName.Equals("3BandDRCEq_30"))
                {
                    if (valueName.EndsWith("_30"))
                    {
                        valueName = valueName.Substring(0, valueName.Length - 3);
                    }
                }
                sb.Append(si.type).Append(",");
                sb.Append("").Append(",");
                sb.Append(valueName).Append(",");
                sb.Append("").Append(",");
                sb.Append(si.width).Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds _dicNameId_SI from scratch on every call by walking each top-level element.
        /// </summary>
        public void fetchNameId_DisplayName()
        {
            this._dicNameId_SI.Clear();
            foreach (XmlElement ie in this._listConfigItem)
            {
                fetchNameId_DisplayName(ie);
            }
        }

        /// <summary>
        /// Recurses into nested ConfigItem elements first, then adds this element's ConfigData
        /// entries as new items. Display_Category is taken from the Name of the element directly
        /// enclosing the data. An ID that appears twice anywhere in the tree throws, and whatever
        /// was added before the throw stays in the map.
        /// </summary>
        private void fetchNameId_DisplayName(XmlElement xe)
        {
            List<XmlElement> listConfigItem = Utils.getChildren(xe, "ConfigItem");
            List<XmlElement> listConfigData = Utils.getChildren(xe, "ConfigData");

            foreach (XmlElement xe2 in listConfigItem)
            {
                string name = xe2.GetAttribute("Name");
                fetchNameId_DisplayName(xe2);
            }
            foreach (XmlElement xe2 in listConfigData)
            {
                string id = xe2.GetAttribute("ID");
                string name = xe2.GetAttribute("Name");
                if (this._dicNameId_SI.ContainsKey(id))
                {
                    throw new Exception("duplicated ID : " + id + ", Name=" + name);
                }
                UI_Setting_Item ui = new UI_Setting_Item();
                fillUI(ui, xe2);
                ui.Display_Category = xe.GetAttribute("Name");
                this._dicNameId_SI[id] = ui;
            }
        }

        /// <summary>
        /// Builds one root item per top-level ConfigItem, skipping those named Button or LED, and
        /// gives each root the nested children found by the private overload. IDs in listID_NoData
        /// are left out of the result. After the walk, group2enableName links grouped items to
        /// their switch item.
        /// </summary>
        public List<UI_Setting_Item> toDisplayList(List<string> listID_NoData = null)
        {
            var ret = new List<UI_Setting_Item>();
            _listAllDisplayUI.Clear();
            foreach (XmlElement ie in _listConfigItem)
            {
                String value = ie.GetAttribute("Name");
                if (value.Equals("Button") || value.Equals("LED"))
                {
                    continue;
                }
                UI_Setting_Item ui = new UI_Setting_Item();
                ui.Display_name = value;
                ui.Display_Tree = ie.GetAttribute("Display_Tree");
                ret.Add(ui);
                ui.Visible = ie.GetAttribute("Visible");
                // The root is already in the result and the child count is ignored here, so a root
                // is returned even when it ends up with no children.
                toDisplayList(ie, ui, listID_NoData);
            }
            group2enableName();
            return ret;
        }

        /// <summary>
        /// Within _listAllDisplayUI, an item whose group ends in * acts as the switch for that
        /// group. Every other item in the same group gets enable_name set to the switch item's ID.
        /// For example, a switch with group EQ* and ID eq_en gives items with group EQ the
        /// enable_name eq_en.
        /// </summary>
        private void group2enableName()
        {
            Dictionary<string, UI_Setting_Item> enableUi = new Dictionary<string, UI_Setting_Item>();
            Dictionary<string, List<UI_Setting_Item>> dicG2UI = new Dictionary<string, List<MMI_Excel2XML.UI_Setting_Item>>();
            foreach (var su in _listAllDisplayUI)
            {
                if (su.Group == null || su.Group.Length == 0)
                {
                    continue;
                }
                // Replace removes every star in the group, not only the trailing one. If two
                // switches map to the same group, the later one in the list wins.
                if (su.Group.EndsWith("*"))
                {//開關
                    string g = su.Group.Replace("*", "");
                    enableUi[g] = su;
                }
                else
                {
                    List<UI_Setting_Item> group = null;
                    if (dicG2UI.ContainsKey(su.Group))
                    {
                        group = dicG2UI[su.Group];
                    }
                    else
                    {
                        group = new List<UI_Setting_Item>();
                        dicG2UI[su.Group] = group;
                    }
                    group.Add(su);
                }
            }
            // Groups with no switch keep the enable_name that fillUI gave them, which equals their
            // group text.
            foreach (var kv in dicG2UI)
            {
                if (enableUi.ContainsKey(kv.Key))
                {
                    string g = enableUi[kv.Key].name;
                    foreach (var su in kv.Value)
                    {
                        su.enable_name = g;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches nested ConfigItem branches only when their own count is above zero, so empty
        /// branches are pruned. ConfigData is attached only when its ID is registered in _dicAllSI
        /// and is not in listID_NoData. The Visible attribute is not checked here.
        /// </summary>
        private int toDisplayList(XmlElement xe, UI_Setting_Item ui, List<string> listID_NoData = null)
        {
            List<XmlElement> listConfigItem = Utils.getChildren(xe, "ConfigItem");
            List<XmlElement> listConfigData = Utils.getChildren(xe, "ConfigData");
            if (listConfigItem.Count == 0 && listConfigData.Count == 0)
            {
                return 0;
            }
            int cc = 0;
            if (ui.Children == null)
            {
                ui.Children = new List<UI_Setting_Item>();
            }
            foreach (XmlElement xe2 in listConfigItem)
            {
                string name = xe2.GetAttribute("Name");
                UI_Setting_Item ui3 = new UI_Setting_Item();
                ui3.Display_name = name;
                ui3.Visible = xe2.GetAttribute("Visible");
                ui3.Display_Tree = xe2.GetAttribute("Display_Tree");
                int l = this.toDisplayList(xe2, ui3, listID_NoData);
                if (l > 0)
                {
                    ui.Children.Add(ui3);
                    cc++;
                    continue;
                }
            }

            foreach (XmlElement xe2 in listConfigData)
            {
                string id = xe2.GetAttribute("ID");
                if (_dicAllSI.ContainsKey(id) == false)
                {
                    continue;
                }
                if (listID_NoData != null && listID_NoData.Contains(id))
                {
                    continue;
                }
                // The registered object itself is reused and overwritten by fillUI rather than
                // copied, so changes made through the display tree are also seen through
                // _dicAllSI.
                UI_Setting_Item ui3 = _dicAllSI[id];
                fillUI(ui3, xe2);

                ui.Children.Add(ui3);
                if (ui3.Group != null && ui3.Group.Length > 0)
                {
                    this._listAllDisplayUI.Add(ui3);
                }
            }
            // Callers only compare this value against zero to decide whether a branch is kept.
            return cc + ui.Children.Count;
        }

        /// <summary>
        /// Rebuilds the tree with one node per top-level ConfigItem. Unlike toDisplayList, it does
        /// not skip Button or LED, and it adds each top-level node even when it has nothing under
        /// it.
        /// </summary>
        public void loadTreeView(TreeView treeView)
        {
            treeView.Nodes.Clear();
            _listAllDisplayUI.Clear();
            foreach (var ie in _listConfigItem)
            {
                TreeNode tn = new TreeNode(ie.GetAttribute("Name"));
                treeView.Nodes.Add(tn);
                loadTreeView(ie, tn);
            }
        }
        /// <summary>
        /// ConfigData whose Visible attribute is exactly Y becomes a List of UI_Setting_Item stored
        /// in the node's Tag. Child nodes are attached only when their subtree has at least one
        /// visible entry, and the returned count is only tested against zero.
        /// </summary>
        private int loadTreeView(XmlElement xe, TreeNode tn)
        {
            List<XmlElement> listConfigItem = Utils.getChildren(xe, "ConfigItem");
            List<XmlElement> listConfigData = Utils.getChildren(xe, "ConfigData");
            int cc = 0;
            foreach (XmlElement xe1 in listConfigItem)
            {
                TreeNode tn2 = new TreeNode(xe1.GetAttribute("Name"));
                if (loadTreeView(xe1, tn2) > 0)
                {
                    tn.Nodes.Add(tn2);
                    cc++;
                }
            }
            List<UI_Setting_Item> list = new List<UI_Setting_Item>();
            foreach (var xe2 in listConfigData)
            {
                if (xe2.GetAttribute("Visible").Equals("Y"))
                {
                    UI_Setting_Item ui = null;
                    string id = xe2.GetAttribute("ID");
                    if (_dicAllSI.ContainsKey(id))
                    {
                        ui = _dicAllSI[id];
                    }
                    else
                    {
                        // An ID with no registered item gets a new item that is filled and shown
                        // but is not added to _dicAllSI.
                        ui = new UI_Setting_Item();
                        Console.WriteLine("[no_ui_settting_item]" + id);
                    }
                    fillUI(ui, xe2);
                    list.Add(ui);
                }
            }
            if (list.Count > 0)
            {
                tn.Tag = list;
                _listAllDisplayUI.AddRange(list);
            }
            return cc + list.Count;
        }

        /// <summary>
        /// Copies the element's attributes onto the item, overwriting earlier values.
        /// XmlElement.GetAttribute returns an empty string for a missing attribute, so absent
        /// attributes become empty text. enable_name starts out equal to the group and may later be
        /// replaced by group2enableName.
        /// </summary>
        private void fillUI(UI_Setting_Item ui, XmlElement xe2)
        {
            ui.name = xe2.GetAttribute("ID");
            ui.Display_name = xe2.GetAttribute("Name");
            ui.Visible = xe2.GetAttribute("Visible");
            ui.type = xe2.GetAttribute("data_type");
            ui.Display_Type = xe2.GetAttribute("display_type");
            ui.Display_Description = xe2.GetAttribute("Desc");
            ui.unit = xe2.GetAttribute("Unit");
            ui.enum_ = xe2.GetAttribute("Enum");
            ui.Group = xe2.GetAttribute("group");
            ui.enable_name = ui.Group;
            ui.comm_attr = xe2.GetAttribute("comm_attr");

            // Range is split on semicolons, and parts starting with Max: or Min: (case-sensitive)
            // set the limit text. For example, Min:0;Max:15 gives Min 0 and Max 15. Other parts
            // are ignored, and a limit that is absent keeps its previous value.
            string ra = xe2.GetAttribute("Range");
            if (ra.Length > 0)
            {
                string[] ary = ra.Split(new char[] { ';' });
                foreach (var item in ary)
                {
                    if (item.StartsWith("Max:"))
                    {
                        ui.Max = item.Substring(4);
                    }
                    else if (item.StartsWith("Min:"))
                    {
                        ui.Min = item.Substring(4);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the ID is already registered, so each ID can be added only once through this
        /// path.
        /// </summary>
        public void addID(string id, UI_Setting_Item ui)
        {
            if (_listAllID.Contains(id))
            {
                throw new Exception("ID duiplcated, id : " + id);
            }
            _listAllID.Add(id);
            _dicAllSI[id] = ui;
        }

        /// <summary>
        /// Unlike addID, this silently replaces an existing item and adds the ID to the list only
        /// when it is new.
        /// </summary>
        public void replaceID(string id, UI_Setting_Item ui)
        {
            if (!_listAllID.Contains(id))
            {
                _listAllID.Add(id);
            }
            _dicAllSI[id] = ui;
        }

        /// <summary>
        /// Unknown codes are rendered as 0x followed by at least two uppercase hex digits. For
        /// example, 10 gives 0x0A and 255 gives 0xFF. The other forward lookups below use the same
        /// fallback.
        /// </summary>
        public string LED_NAME_v2(byte value)
        {
            if (_dic_LED_NAME_v2.ContainsKey(value))
            {
                return _dic_LED_NAME_v2[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string ECO(byte eco)
        {
            if (_dic_ECO.ContainsKey(eco))
            {
                return _dic_ECO[eco];
            }
            else
            {
                return "0x" + eco.ToString("X").PadLeft(2, '0');
            }
        }

        public string PA(byte pa)
        {
            if (_dic_PA.ContainsKey(pa))
            {
                return _dic_PA[pa];
            }
            else
            {
                return "0x" + pa.ToString("X").PadLeft(2, '0');
            }
        }


        /// <summary>
        /// The null checks let a caller clear a table by setting it to null; the lookup then always
        /// returns the hex form.
        /// </summary>
        public string OLD_LED_Status(byte value)
        {
            if (_dic_old_LED_Status != null && _dic_old_LED_Status.ContainsKey(value))
            {
                return _dic_old_LED_Status[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED_Event(byte value)
        {
            if (_dic_LED_Event != null && _dic_LED_Event.ContainsKey(value))
            {
                return _dic_LED_Event[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED_Tip(byte value)
        {
            if (_dic_LED_Tip != null && _dic_LED_Tip.ContainsKey(value))
            {
                return _dic_LED_Tip[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED_Status(byte value)
        {
            if (_dic_LED_Status != null && _dic_LED_Status.ContainsKey(value))
            {
                return _dic_LED_Status[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED_State(byte value)
        {
            if (_dic_LED_State != null && _dic_LED_State.ContainsKey(value))
            {
                return _dic_LED_State[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }
        public string LED_flash_mode(byte value)
        {
            if (_dic_led_flash_mode != null && _dic_led_flash_mode.ContainsKey(value))
            {
                return _dic_led_flash_mode[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LEDIdle(byte value)
        {
            if (_dic_LEDIdle != null && _dic_LEDIdle.ContainsKey(value))
            {
                return _dic_LEDIdle[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LEDOnff(byte value)
        {
            if (_dic_LEDOnff != null && _dic_LEDOnff.ContainsKey(value))
            {
                return _dic_LEDOnff[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Builds the reversed trigger table on first call and keeps it, so later edits to
        /// _dicTriggle_type are not seen unless the cache is set back to null. An unknown name
        /// throws instead of returning a default.
        /// </summary>
        public byte ButtonTriggleR(string str)
        {
            if (_dicTriggle_typeR == null)
            {
                _dicTriggle_typeR = Utils.reverseKV(_dicTriggle_type);
            }
            if (_dicTriggle_typeR.ContainsKey(str))
            {
                return _dicTriggle_typeR[str];
            }
            else
            {
                throw new Exception("define not found : " + str);
            }
        }

        /// <summary>
        /// Same as ButtonTriggleR but with its own cache built from the dongle trigger table.
        /// </summary>
        public byte ButtonTriggleR_dongle(string str)
        {
            if (_dicTriggle_typeR_dongle == null)
            {
                _dicTriggle_typeR_dongle = Utils.reverseKV(_dicTriggle_type_dongle);
            }
            if (_dicTriggle_typeR_dongle.ContainsKey(str))
            {
                return _dicTriggle_typeR_dongle[str];
            }
            else
            {
                throw new Exception("define not found : " + str);
            }
        }


        /// <summary>
        /// For names present in the table, this is the inverse of ButtonTriggleR.
        /// </summary>
        public string ButtonTriggle(byte value)
        {
            if (_dicTriggle_type != null && _dicTriggle_type.ContainsKey(value))
            {
                return _dicTriggle_type[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string ButtonTriggle_dongle(byte value)
        {
            if (_dicTriggle_type_dongle != null && _dicTriggle_type_dongle.ContainsKey(value))
            {
                return _dicTriggle_type_dongle[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Caches the reversed event table on first use, and replaceButtonEvent resets it. An
        /// unknown name throws define not found.
        /// </summary>
        public byte EventR(string str)
        {
            if (this._dicEventR == null)
            {
                this._dicEventR = Utils.reverseKV(_dicEvent);
            }
            if (this._dicEventR.ContainsKey(str))
            {
                return this._dicEventR[str];
            }
            else
            {
                throw new Exception("define not found : " + str);
            }
        }

        /// <summary>
        /// Uses a cache separate from EventR, built from the dongle event table; replaceButtonEvent
        /// does not reset it.
        /// </summary>
        public byte EventR_dongle(string str)
        {
            if (this._dicEventR_dongle == null)
            {
                this._dicEventR_dongle = Utils.reverseKV(_dicEvent_dongle);
            }
            if (this._dicEventR_dongle.ContainsKey(str))
            {
                return this._dicEventR_dongle[str];
            }
            else
            {
                throw new Exception("define not found : " + str);
            }
        }

        public string Event(byte value)
        {
            if (_dicEvent != null && _dicEvent.ContainsKey(value))
            {
                return _dicEvent[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string Event_dongle(byte value)
        {
            if (_dicEvent_dongle != null && _dicEvent_dongle.ContainsKey(value))
            {
                return _dicEvent_dongle[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Returns the keys of dicAll that are missing from dic, in dicAll's enumeration order. For
        /// example, dicAll with keys 1, 2 and 3 and dic with key 2 gives 1 and 3.
        /// </summary>
        public static List<byte> toInVisibleList(Dictionary<byte, string> dicAll, Dictionary<byte, string> dic)
        {
            List<byte> list = new List<byte>();
            foreach (var item in dicAll)
            {
                if (dic.ContainsKey(item.Key) == false)
                {
                    list.Add(item.Key);
                }
            }
            return list;

        }

        /// <summary>
        /// Returns a new dictionary of the entries whose key is not in list. Applied to
        /// toInVisibleList(dicAll, dic), it returns the entries of dicAll whose keys are in dic,
        /// with dicAll's values.
        /// </summary>
        public static Dictionary<byte, string> toVisibleDic(Dictionary<byte, string> dic, List<byte> list)
        {
            Dictionary<byte, string> dicLED3_STATUS_InVisible = new Dictionary<byte, string>();
            foreach (var item in dic)
            {
                if (list.Contains(item.Key) == false)
                {
                    dicLED3_STATUS_InVisible[item.Key] = item.Value;
                }
            }
            return dicLED3_STATUS_InVisible;
        }

        /// <summary>
        /// Keeps the modes whose name contains DONT_CARE, FLASH, BREATH or ALWAYS as a
        /// case-sensitive substring.
        /// </summary>
        public Dictionary<byte, string> toLED3_MODE_Repeat()
        {
            Dictionary<byte, string> ret = new Dictionary<byte, string>();
            foreach (var item in this._dic_LED3_MODE)
            {
                if (item.Value.IndexOf("DONT_CARE") != -1
                    || item.Value.IndexOf("FLASH") != -1
                    || item.Value.IndexOf("BREATH") != -1
                     || item.Value.IndexOf("ALWAYS") != -1)
                {
                    ret[item.Key] = item.Value;
                }
            }
            return ret;
        }
        /// <summary>
        /// Keeps the modes containing NON_CONT or ALWAYS, and also those containing DONT_CARE when
        /// the flag is set. Modes containing ALWAYS therefore appear both here and in
        /// toLED3_MODE_Repeat.
        /// </summary>
        public Dictionary<byte, string> toLED3_MODE_NonRepeat(bool is_POWN_ON_OFF_DONT_CARE = false)
        {
            Dictionary<byte, string> ret = new Dictionary<byte, string>();
            foreach (var item in this._dic_LED3_MODE)
            {
                if (item.Value.IndexOf("NON_CONT") != -1
                     || item.Value.IndexOf("ALWAYS") != -1)
                {
                    ret[item.Key] = item.Value;
                }
                if (is_POWN_ON_OFF_DONT_CARE && item.Value.IndexOf("DONT_CARE") != -1)
                {
                    ret[item.Key] = item.Value;
                }

            }
            return ret;
        }


        public string LED3_STATUS(byte value)
        {
            if (_dic_LED3_STATUS != null && _dic_LED3_STATUS.ContainsKey(value))
            {
                return _dic_LED3_STATUS[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_STATUS_InVisible(byte value)
        {
            if (_dic_LED3_STATUS_InVisible != null && _dic_LED3_STATUS_InVisible.ContainsKey(value))
            {
                return _dic_LED3_STATUS_InVisible[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Finds the code for a status name through a reverse table cached on first use, and
        /// reports true when that code is 112 or higher. Unlike the other reverse lookups, an
        /// unknown name returns false instead of throwing.
        /// </summary>
        public bool IsLED3_Repeat_Status(string status_name)
        {
            if (_dic_LED3_STATUS_R == null)
            {
                _dic_LED3_STATUS_R = Utils.reverseKV(_dic_LED3_STATUS);
            }
            if (!_dic_LED3_STATUS_R.ContainsKey(status_name))
            {
                return false;
            }
            byte idx = _dic_LED3_STATUS_R[status_name];

            return idx >= 112;
        }

        public string LED3_MODE(byte value)
        {
            if (_dic_LED3_MODE != null && _dic_LED3_MODE.ContainsKey(value))
            {
                return _dic_LED3_MODE[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_ON(byte value)
        {
            if (_dic_LED3_ON != null && _dic_LED3_ON.ContainsKey(value))
            {
                return _dic_LED3_ON[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_OFF(byte value)
        {
            if (_dic_LED3_OFF != null && _dic_LED3_OFF.ContainsKey(value))
            {
                return _dic_LED3_OFF[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_IDLE(byte value)
        {
            if (_dic_LED3_IDLE != null && _dic_LED3_IDLE.ContainsKey(value))
            {
                return _dic_LED3_IDLE[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_H2L_SHAPE_H(byte value)
        {
            if (_dic_LED3_H2L_SHAPE_H != null && _dic_LED3_H2L_SHAPE_H.ContainsKey(value))
            {
                return _dic_LED3_H2L_SHAPE_H[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_H2L_SHAPE_L(byte value)
        {
            if (_dic_LED3_H2L_SHAPE_L != null && _dic_LED3_H2L_SHAPE_L.ContainsKey(value))
            {
                return _dic_LED3_H2L_SHAPE_L[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_BREATH_LED_ON(byte value)
        {
            if (_dic_LED3_BREATH_LED_ON != null && _dic_LED3_BREATH_LED_ON.ContainsKey(value))
            {
                return _dic_LED3_BREATH_LED_ON[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_L2H_SHAPE_H(byte value)
        {
            if (_dic_LED3_L2H_SHAPE_H != null && _dic_LED3_L2H_SHAPE_H.ContainsKey(value))
            {
                return _dic_LED3_L2H_SHAPE_H[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_L2H_SHAPE_L(byte value)
        {
            if (_dic_LED3_L2H_SHAPE_L != null && _dic_LED3_L2H_SHAPE_L.ContainsKey(value))
            {
                return _dic_LED3_L2H_SHAPE_L[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }

        public string LED3_BREATH_LED_OFF(byte value)
        {
            if (_dic_LED3_BREATH_LED_OFF != null && _dic_LED3_BREATH_LED_OFF.ContainsKey(value))
            {
                return _dic_LED3_BREATH_LED_OFF[value];
            }
            else
            {
                return "0x" + value.ToString("X").PadLeft(2, '0');
            }
        }


        /// <summary>
        /// With no product info set, every GPIO counts as visible; otherwise the decision is left
        /// to ProductInfo.
        /// </summary>
        public bool isGPIOVisible(byte gpio)
        {
            if (this._product_info == null)
            {
                return true;
            }
            else
            {
                return this._product_info.isGPIOVisible(gpio);
            }
        }

        /// <summary>
        /// Returns a new dictionary holding only the button-status entries whose codes are 5, 6 or
        /// 7. Any of these codes missing from the table is simply absent from the result.
        /// </summary>
        public Dictionary<byte, string> KWS_Event()
        {
            Dictionary<byte, string> ret = new Dictionary<byte, string>();
            foreach (var item in this._dicButtonStatus)
            {
                if (item.Key == 5 || item.Key == 6 || item.Key == 7)
                {
                    ret[item.Key] = item.Value;
                }
            }
            return ret;
        }
    }
}
