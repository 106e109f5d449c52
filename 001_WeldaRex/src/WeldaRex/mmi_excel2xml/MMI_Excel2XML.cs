/*
 * Reads a configuration workbook through ExcelDataReader into lists of setting items plus
 * ready-made XML fragment strings, and turns that state into a ConfigSet XML document, WinForms
 * tree nodes, DataTables, Cust_Struct lists and LED and button image converters. The full
 * constructor parses sheets in a fixed order, because the LED version, user-value names, button
 * data length and PA/ECO lookups found by early parsers steer later ones; it then resolves the
 * PA/ECO bytes and indexes the fragments by name in _dicKeyMappingData. toXML writes define data
 * before the display tree. The static parse methods fill only part of this state. Items are shared
 * by reference, so merging and value conversion change the same objects the lists hold.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Data;
using System.IO;
using ExcelDataReader;

using System.Xml;

using System.Text;
using WeldaRex.enum_struct;


namespace WeldaRex.mmi_excel2xml
{
    /// <summary>
    /// One instance holds everything parsed from a workbook. The string-argument constructor fills
    /// all of it. The static parse methods start from the empty constructor and fill only the lists
    /// their sheets feed, so on those instances every other field keeps its empty initial value.
    /// </summary>
    public class MMI_Excel2XML
    {
        /// <summary>
        /// "Y" selects the LED v2 sheets, define lists and headers, and any other text selects v1.
        /// parse_ui_setting reads it from row 0, column 6 of ui_setting and falls back to "N" when
        /// that cell is blank, so it must run before anything that branches on it.
        /// </summary>
        private string sLEDv2 = "N";

        /// <summary>
        /// initVal sets both bytes by looking up the PA and ECO names in the PA_ID and ECO_version
        /// define lists. toXML writes them as two hex digits, so 10 becomes "0x0A".
        /// </summary>
        public byte _PA = 0;
        public byte _ECO = 0;
        /// <summary>
        /// Raw cell text from ui_setting (row 1 and row 2, column 1). It feeds the IC attribute,
        /// the output file name and the PA/ECO lookups in initVal.
        /// </summary>
        public string _PA_name = "";
        public string _ECO_name = "";
        /// <summary>
        /// Set as a side effect of toXML, so it is empty until toXML has run at least once.
        /// </summary>
        public string _outXmlFileName = "";
        /// <summary>
        /// Part number of the current toXML call. A non-empty value lets to_ui_display_tree_imp
        /// apply per-part visibility overrides.
        /// </summary>
        private string _part_no_current = "";

        /// <summary>
        /// True only for an exact "Y". Any other text, including a lower-case "y", counts as v1.
        /// </summary>
        public bool IsLEDV2
        {
            get { return sLEDv2.Equals("Y"); }
        }

        /// <summary>
        /// Column of User_Values used for leaf default values in the XML. to_Cust_Struct overwrites
        /// it, so it holds whatever index the last to_Cust_Struct call received.
        /// </summary>
        private int _userValueIndex = 0;
        /// <summary>
        /// Visibility overrides keyed "visibleKey,partNo". Stored by toXML for the recursive tree
        /// writer.
        /// </summary>
        private Dictionary<string, bool> _dicVisibleCurrent = null;
        /// <summary>
        /// Byte length of the Button block, computed by parse_user_event as 9 plus 7 per event row
        /// and written into the Button DefineOut.
        /// </summary>
        private int _buttonDataLength = 0;

        /// <summary>
        /// Builds the whole ConfigSet XML as a string: a root element with header attributes, then
        /// DefineData, then the display tree. userValueIndex picks the user-value column for
        /// defaults. A non-empty part_no replaces the PA name in IC, and together with dicVisible
        /// it switches on per-part visibility overrides.
        /// </summary>
        public string toXML(int userValueIndex = 0, string part_no = "", Dictionary<string, bool> dicVisible = null)
        {
            // Requires ui_setting to have been parsed, because the type cell and the versions
            // below read that sheet.
            if (_dt_ui_setting == null)
            {
                throw new Exception("no ui_setting data");
            }

            // Stored in fields rather than passed along, because to_ui_display_tree_imp is
            // recursive and reads them at every level.
            _part_no_current = part_no;
            _dicVisibleCurrent = dicVisible;
            _userValueIndex = userValueIndex;

            // Each of these throws when its source is missing: row 0 of ui_setting, a cust_sub_ver
            // item in ui_setting, or a TblVer item in dsp_config.
            string cust_ver = getCustVersion();
            string cust_sub_ver = getCustSubVersion();
            string dsp_ver = getDspVersion();
            // The two stamps come from separate clock reads and are joined into the XVer attribute
            // and the file name as a ten-character yyMMdd plus hhmm string.
            string yyMMdd = DateTime.Now.ToString("yyMMdd");
            string hhmm = DateTime.Now.ToString("hhmm");
            // Ctn counts every parsed ui_setting and dsp_config row, including rows without a
            // type, so it can differ from the number of ConfigData entries written.
            string ctn = (_listSI.Count + _listDspp.Count).ToString();
            string version = cust_ver + "." + cust_sub_ver + "." + dsp_ver;
            // Type comes from row 1, column 4 of ui_setting. A blank cell falls back to "267".
            string type = _dt_ui_setting.Rows[1][4].ToString();
            if (type.Length == 0)
            {
                type = "267";
            }

            // For example, part_no "X1" with ECO name "B" gives "X1(B)". An empty part_no uses the
            // PA name instead.
            string IC = (part_no.Length == 0 ? _PA_name : part_no) + "(" + _ECO_name + ")";

            // Throws ArgumentOutOfRangeException when userValueIndex is not a valid position in
            // the user-value names. For example, IC "X1(B)", user value "AW1" and version "1.2.3"
            // give "X1(B)@AW1_1.2.3(stamp).xml".
            _outXmlFileName = IC + "@" + _listUserValueName[userValueIndex] + "_" + version + "(" + yyMMdd + hhmm + ").xml";

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Environment.NewLine);
            sb.Append("<ConfigSet ");
            sb.Append("Product='001' ");
            sb.Append("Version='" + version + "' ");
            sb.Append("Ctn='" + ctn + "' ");
            sb.Append("Dex='N' ");
            sb.Append("IC='" + IC + "' ");
            sb.Append("Type='" + type + "' ");
            sb.Append("XVer='" + (yyMMdd + hhmm) + "' ");
            sb.Append("LEDv2='" + sLEDv2 + "' ");
            sb.Append("PA='0x" + _PA.ToString("X").PadLeft(2, '0') + "' ");
            sb.Append("ECO='0x" + _ECO.ToString("X").PadLeft(2, '0') + "' ");
            sb.Append(" >").Append(Environment.NewLine);

            // Define data must come first because it sets _userValueIndex through
            // to_DefineOut before the tree uses it.
            to_DefineData(sb);
            // Written after DefineData. By then to_DefineOut has called to_Cust_Struct and set
            // _userValueIndex for the tree's default values.
            to_ui_display_tree(sb);
            sb.Append("</ConfigSet>");

            return sb.ToString();
        }



        /// <summary>
        /// True when the ECO byte resolved by initVal equals 6.
        /// </summary>
        public bool is267G()
        {
            return _ECO == 6;
        }

        /// <summary>
        /// Builds an image file name such as partNo + "(ECO)" + version + "@" + userValueName + "_"
        /// + yyyyMMdd + "__" + CRC hex + ".img". The version parts are concatenated without dots
        /// here, unlike toXML. As a side effect, _ECO_name is re-read from ui_setting.
        /// </summary>
        public string getFullImageFilename(string partNo, int userValueIndex, ushort crc)
        {
            _ECO_name = _dt_ui_setting.Rows[2][1].ToString(); // ECO

            string cust_ver = _dt_ui_setting.Rows[0][1].ToString(); // cust_ver
            string cust_sub_ver = getCustSubVersion(); // cust_sub_ver
            string dsp_ver = getDspVersion();
            string version = cust_ver + cust_sub_ver + dsp_ver;

            StringBuilder sb = new StringBuilder();
            sb.Append(partNo);
            sb.Append("(").Append(_ECO_name).Append(")");
            sb.Append(version).Append("@");
            sb.Append(_listUserValueName[userValueIndex]).Append("_");
            sb.Append(DateTime.Now.ToString("yyyyMMdd")).Append("__");
            // The CRC's bytes come out in machine order, so on a little-endian machine 0x1234
            // becomes "3412" once the dashes are removed.
            sb.Append(BitConverter.ToString(BitConverter.GetBytes(crc)).Replace("-", ""));
            sb.Append(".img");

            return sb.ToString();
        }

        /// <summary>
        /// Assembles a Cust_Image from the cust structures, the button settings and whichever LED
        /// model matches the LED version flag. The default index of -1 makes to_Cust_Struct use
        /// each item's default_value instead of a user value.
        /// </summary>
        public Cust_Image getCustImage(int index = -1)
        {
            // to_Cust_Struct also sets _userValueIndex, so a later toXML call overrides it again
            // through to_DefineOut.
            List<Cust_Struct> listCust = to_Cust_Struct(index);
            Cust_Image Cust_Img = new Cust_Image(listCust, true);
            ConverButtonXml2Image cbx2Img = getConverButtonXml2Image();
            Cust_Img._button_setting = cbx2Img.bss;
            // Only one LED model is filled in on the image. The v2 converter reads the led_table
            // data, while v1 reads led_parameter and several v1-only lists.
            if (IsLEDV2)
            {
                ConvertLedXml2Image_V2 cl2v2 = this.getConvertLedXml2Image_V2();
                Cust_Img._MMI_LEDV2 = cl2v2._MMI_LEDV2;
            }
            else
            {
                ConvertLedXml2Image cl2i = getConvertLedXml2Image();
                Cust_Img._MMI_LED = cl2i._MMI_LED;
            }

            return Cust_Img;
        }

        /// <summary>
        /// The four required lists are DefineList sheets indexed by their Name attribute in the
        /// constructor. A workbook without any of them makes this throw before the converter is
        /// built.
        /// </summary>
        public ConvertLedXml2Image_V2 getConvertLedXml2Image_V2()
        {
            if (!_dicKeyMappingData.ContainsKey("LED_NAME"))
            {
                throw new Exception("LED_NAME mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LEDOnff"))
            {
                throw new Exception("LEDOnff mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LEDIdle"))
            {
                throw new Exception("LEDIdle mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("led_flash_mode"))
            {
                throw new Exception("led_flash_mode mapping not found");
            }
            // v2 LED data comes from the led_table sheet, which to_DefineData emits only when the
            // LED version flag is "Y".
            string v1_xml_LEDData_led_parameter = this._xml_LEDData_led_table;
            string v2_xml_LED_State = (string)this._dicKeyMappingData["LED_NAME"];
            string v3_xml_LEDOnff = (string)this._dicKeyMappingData["LEDOnff"];
            string v4_xml_LEDIdle = (string)this._dicKeyMappingData["LEDIdle"];
            string v5_xml_ledv2_Flash_type = (string)this._dicKeyMappingData["led_flash_mode"];

            ConvertLedXml2Image_V2 convertLedXml2Image = new ConvertLedXml2Image_V2(v1_xml_LEDData_led_parameter, v2_xml_LED_State, v3_xml_LEDOnff, v4_xml_LEDIdle, v5_xml_ledv2_Flash_type);
            return convertLedXml2Image;
        }

        /// <summary>
        /// v1 LED converter. It combines the led_parameter data, the led_status_mapping block and
        /// eight name-indexed define lists.
        /// </summary>
        public ConvertLedXml2Image getConvertLedXml2Image()
        {
            if (!_dicKeyMappingData.ContainsKey("LED_State"))
            {
                throw new Exception("LED_State mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LED_Tip"))
            {
                throw new Exception("LED_Tip mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LED_Status"))
            {
                throw new Exception("LED_Status mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("old_LED_Status"))
            {
                throw new Exception("old_LED_Status mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LEDOnff"))
            {
                throw new Exception("LEDOnff mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("LEDIdle"))
            {
                throw new Exception("LEDIdle mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("led_flash_mode"))
            {
                throw new Exception("led_flash_mode mapping not found");
            }
            // led_parameter data and the LED mapping block are read from their own fields, not
            // from the dictionary.
            string v1_xml_LEDData_led_parameter = this._xml_LEDData_led_parameter;
            string v2_xml_LED_State = (string)this._dicKeyMappingData["LED_State"];
            string v3_xml_LED_Tip = (string)this._dicKeyMappingData["LED_Tip"];
            string v4_xml_LED_Status = (string)this._dicKeyMappingData["LED_Status"];
            string v5_xml_LEDMapping = this._xml_LEDMapping;
            string v6_xml_LED_EVENT_TYPE = (string)this._dicKeyMappingData["LED_Event"];
            string v7_xml_old_LED_State = (string)this._dicKeyMappingData["old_LED_Status"];
            string v8_xml_LEDOnff = (string)this._dicKeyMappingData["LEDOnff"];
            string v9_xml_LEDIdle = (string)this._dicKeyMappingData["LEDIdle"];
            string v10_xml_ledv2_Flash_type = (string)this._dicKeyMappingData["led_flash_mode"];

            ConvertLedXml2Image convertLedXml2Image = new ConvertLedXml2Image(v1_xml_LEDData_led_parameter, v2_xml_LED_State, v3_xml_LED_Tip, v4_xml_LED_Status, v5_xml_LEDMapping, v6_xml_LED_EVENT_TYPE, v7_xml_old_LED_State, v8_xml_LEDOnff, v9_xml_LEDIdle, v10_xml_ledv2_Flash_type);
            return convertLedXml2Image;
        }


        /// <summary>
        /// Button image converter built from the Logical Input list, the user_event button block
        /// and the Event and Triggle type define lists. Those two names must match the Name cells
        /// in their sheets exactly, including spelling.
        /// </summary>
        public ConverButtonXml2Image getConverButtonXml2Image()
        {
            if (!_dicKeyMappingData.ContainsKey("Event"))
            {
                throw new Exception("Event mapping not found");
            }
            if (!_dicKeyMappingData.ContainsKey("Triggle type"))
            {
                throw new Exception("Triggle type mapping not found");
            }
            string xml_Logical_Input = _xml_Logical_Input;
            string xml_ButtonData = _xml_ButtonData;
            string key_Event = (string)_dicKeyMappingData["Event"];
            string key_Triggle_type = (string)_dicKeyMappingData["Triggle type"];

            ConverButtonXml2Image convert = new ConverButtonXml2Image(xml_Logical_Input, xml_ButtonData, key_Event, key_Triggle_type);
            return convert;
        }

        /// <summary>
        /// Shared log instance used for error logging during parsing.
        /// </summary>
        private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Rows of ui_setting after its CUST_ID header row. parseDisplayTemplate replaces this list
        /// with mmi_v2_display rows instead.
        /// </summary>
        public List<UI_Setting_Item> _listSI = new List<UI_Setting_Item>();
        /// <summary>
        /// Column headers found after the "User Value" header that start with "AW" or "PXI". Their
        /// order sets the order of every item's User_Values.
        /// </summary>
        public List<string> _listUserValueName = new List<string>();
        /// <summary>
        /// Rows of dsp_config. The constructor and parse methods set every row's CUST_ID to "30"
        /// after parsing, which matches the "_30" name suffix used in the DSP XML.
        /// </summary>
        public List<UI_Setting_Item> _listDspp = new List<UI_Setting_Item>();
        /// <summary>
        /// Rows of the MP sheet. get_RF_xml fills CUST_ID down the rows and merges user values into
        /// default values.
        /// </summary>
        public List<UI_Setting_Item> _listMP = new List<UI_Setting_Item>();

        #region mapping

        /// <summary>
        /// One &lt;DefineList&gt; fragment per define-list sheet, in parse order. to_DefineList
        /// emits them all, and the constructor indexes each one by its Name attribute.
        /// </summary>
        private List<string> _listDefineXmlList = new List<string>();
        
        /// <summary>
        /// Fragments built from single sheets by the parse_* methods. They stay empty when their
        /// sheet is absent, and the empty text is then appended to the XML as is.
        /// </summary>
        private string _xml_LED_EVENT_TYPE = "";
        private string _xml_old_LED_State = "";
        private string _xml_LED_State = "";
        private string _xml_Logical_Input = "";
        private string _xml_LEDOnff = "";
        private string _xml_LEDIdle = "";
        private string _xml_ButtonData = "";
        private string _xml_LEDMapping = "";
        private string _xml_LEDData_led_parameter = "";
        private string _xml_LEDData_led_table = "";

        /// <summary>
        /// LED v2-only fragments, written by to_DefineList only when the LED version flag is "Y".
        /// </summary>
        private string _xml_ledv2_Flash_type = "";
        private string _xml_ledv2_led_continue = "";
        private string _xml_ledv2_led_non_continue = "";


        /// <summary>
        /// Single-entry define lists built by get_RF_xml from the enum_ of the BR_Power_0,
        /// EDR_Power_0 and BLE_Power_0 MP rows.
        /// </summary>
        private string _xml_BR_Power = "";
        private string _xml_EDR_Power = "";
        private string _xml_BLE_Power = "";

        /// <summary>
        /// Name-keyed store for the converters and callers. Values are either item lists or XML
        /// fragment strings, so readers must cast to the right type.
        /// </summary>
        public Dictionary<string, object> _dicKeyMappingData = new Dictionary<string, object>();

        #endregion

        /// <summary>
        /// Maps the value column (column 1) of the PA_ID sheet to its key column. initVal looks up
        /// the PA name here and converts the result into the PA byte.
        /// </summary>
        public Dictionary<string, string> Mapping_PA
        {
            get
            {
                return _dicPA;
            }
        }

        public Dictionary<string, string> Mapping_ECO
        {
            get
            {
                return _dicECO;
            }
        }

        /// <summary>
        /// Replaced wholesale by parse_DefineList when the PA_ID or ECO_version sheet is parsed.
        /// </summary>
        private Dictionary<string, string> _dicPA = new Dictionary<string, string>();
        private Dictionary<string, string> _dicECO = new Dictionary<string, string>();


        /// <summary>
        /// Builds the merged, sorted list once and checks it for duplicates. Later calls return the
        /// cached list without rebuilding or re-checking.
        /// </summary>
        public List<MMI_Excel2XML.UI_Setting_Item> getMergeCustDsp()
        {
            if (_listMergeCustDsp == null)
            {
                _listMergeCustDsp = toMergeCustDspList();
                checkKeyDuplicate(_listMergeCustDsp);
            }

            return _listMergeCustDsp;
        }

        /// <summary>
        /// Throws at the first repeated Display_Tree, or at the first repeated CUST_ID,name pair.
        /// Pairs are checked only when both parts are non-empty.
        /// </summary>
        private void checkKeyDuplicate(List<MMI_Excel2XML.UI_Setting_Item> listUI)
        {
            List<string> listDisplayTree = new List<string>();
            List<string> listCust_nameInternal = new List<string>();

            foreach (MMI_Excel2XML.UI_Setting_Item ui in listUI)
            {
                if (listDisplayTree.Contains(ui.Display_Tree))
                {
                    throw new Exception("Display Tree duplicate : " + ui.Display_Tree);
                }
                listDisplayTree.Add(ui.Display_Tree);

                // Category rows have no name, so they are exempt from the pair check but still
                // count toward Display_Tree uniqueness.
                if (ui.CUST_ID.Length > 0 && ui.name.Length > 0)
                {
                    string cust_nameInternal = ui.CUST_ID + "," + ui.name;
                    if (listCust_nameInternal.Contains(cust_nameInternal))
                    {
                        throw new Exception("Cust ID and name duplicate : " + cust_nameInternal);
                    }
                    listCust_nameInternal.Add(cust_nameInternal);
                }
            }
        }

        /// <summary>
        /// Cache for getMergeCustDsp. toTreeNodeList reassigns it with a fresh merge that skips the
        /// duplicate check.
        /// </summary>
        public List<MMI_Excel2XML.UI_Setting_Item> _listMergeCustDsp = null;

        /// <summary>
        /// Turns the merged, sorted items into a node forest keyed by their dotted Display_Tree
        /// numbers. Sorting guarantees each parent is seen before its children. Nodes are keyed by
        /// getTreeNode, so "8.06" and "8.6" name the same node.
        /// </summary>
        public List<TreeNode> toTreeNodeList(bool is_visible_only = true)
        {
            _listMergeCustDsp = toMergeCustDspList();
            Dictionary<string, TreeNode> dicTN = new Dictionary<string, TreeNode>();

            List<TreeNode> listTreeNodeRoot = new List<TreeNode>();

            foreach (MMI_Excel2XML.UI_Setting_Item c in _listMergeCustDsp)
            {
                // Rows with an empty type are category rows. They are kept even when hidden, so
                // hidden containers still hold their visible children.
                if (is_visible_only && c.type.Length > 0 && !c.Visible.Equals("Y"))
                {
                    continue;
                }

                // Label fallback order is Display_Category, then Display_name, then name.
                string displayCategory = c.Display_Category.Length > 0 ? c.Display_Category : c.Display_name;
                if (displayCategory.Length == 0)
                {
                    displayCategory = c.name;
                }

                // A single-number tree such as "8" makes a root, and every root can take children.
                if (c._dtv.Length == 1)
                {
                    TreeNode tn = new TreeNode(c.Display_Tree + " " + displayCategory);
                    tn.Tag = c;

                    dicTN[c.getTreeNode()] = tn;
                    listTreeNodeRoot.Add(tn);
                    continue;
                }

                TreeNode tnChild = new TreeNode(c.Display_Tree + " " + displayCategory);
                tnChild.Tag = c;

                // Only rows without a Display_Type are registered as possible parents, so value
                // rows never receive children.
                if (c.Display_Type.Length == 0)
                {
                    dicTN[c.getTreeNode()] = tnChild;
                }

                // For "3.02.01" the lookup tries "3.2", then "3". A row whose parent sits two
                // levels up still attaches when the middle level is missing.
                string parentTN = c.getTreeNodeParent(1);
                if (dicTN.ContainsKey(parentTN))
                {
                    dicTN[parentTN].Nodes.Add(tnChild);
                    continue;
                }

                parentTN = c.getTreeNodeParent(2);
                if (dicTN.ContainsKey(parentTN))
                {
                    dicTN[parentTN].Nodes.Add(tnChild);
                    continue;
                }

                // A row with no registered parent at either level stops the whole build.
                throw new Exception("parent not_found=" + c.Display_Tree + "," + displayCategory);
            }

            return listTreeNodeRoot;
        }


        #region display xml

        /// <summary>
        /// Escapes or replaces the four characters that would break the attribute text the XML
        /// builder writes. Each replacement is logged with the original text. Null becomes "".
        /// </summary>
        public static string removeInvalidXmlChar(string str)
        {
            if (str == null)
            {
                return "";
            }

            // Ampersands are escaped first, before the other replacements. For example, "a<b & c"
            // becomes "a small_than b &amp; c".
            if (str.IndexOf("&") != -1)
            {
                LogBinMsg.getLog().log("[removeInvalidXmlChar]" + str);
                str = str.Replace("&", "&amp;");
            }
            if (str.IndexOf("\"") != -1)
            {
                LogBinMsg.getLog().log("[removeInvalidXmlChar]" + str);
                // Double quotes become apostrophes because Name and Desc are written inside double
                // quotes.
                str = str.Replace("\"", "'");
            }
            if (str.IndexOf("<") != -1)
            {
                LogBinMsg.getLog().log("[removeInvalidXmlChar]" + str);
                str = str.Replace("<", " small_than ");
            }
            if (str.IndexOf(">") != -1)
            {
                LogBinMsg.getLog().log("[removeInvalidXmlChar]" + str);
                str = str.Replace(">", " great_than ");
            }

                return str;
        }

        /// <summary>
        /// Writes the children of one tree node. Leaves become self-closing &lt;ConfigData&gt;
        /// elements and nodes with children become &lt;ConfigItem&gt; elements that recurse, so the
        /// XML nesting mirrors the TreeNode nesting.
        /// </summary>
        private void to_ui_display_tree_imp(StringBuilder sb, TreeNode tn)
        {
            foreach (TreeNode tnc in tn.Nodes)
            {
                UI_Setting_Item item = (UI_Setting_Item)tnc.Tag;

                if (tnc.Nodes.Count == 0)
                {
                    // The ID joins name and CUST_ID, matching the OutList names written by
                    // to_DefineOut and to_DefineOut_DSP.
                    string ui_display_id = item.name + "_" + item.CUST_ID;
                    string xml_ui_type = item.Display_Type;
                    // A "uint" display type is narrowed by the data type: type "U16" gives
                    // "uint16", and "UB" is treated as "U8" and gives "uint8".
                    if (xml_ui_type.Equals("uint"))
                    {
                        xml_ui_type = item.type;
                        if (xml_ui_type.Equals("UB"))
                        {
                            xml_ui_type = "U8";
                        }
                        xml_ui_type = item.Display_Type + xml_ui_type.Replace("U", "");
                    }
                    // The default comes from the selected user-value column when the item has one
                    // at that index. Otherwise it comes from User_Value, which dsp rows fill but
                    // ui_setting rows leave null.
                    string defVal = item.default_value;
                    if (item.User_Values != null && _userValueIndex < item.User_Values.Length)
                    {
                        defVal = item.User_Values[_userValueIndex];
                    }
                    else
                    {
                        defVal = item.User_Value;
                    }
                    string visible_yn = item.Visible;

                    // An override applies only when a part number is given and the map has the key
                    // "name,CUST_ID,partNo" (or "Display_Tree,partNo" for unnamed rows). The
                    // change is echoed to the console.
                    if (_part_no_current.Length > 0 && _dicVisibleCurrent != null)
                    {
                        string visibleKey = item.getVisibleKey() + "," + _part_no_current;
                        if (_dicVisibleCurrent.ContainsKey(visibleKey))
                        {
                            visible_yn = (_dicVisibleCurrent[visibleKey] ? "Y" : "N");
                            Console.WriteLine("[change_visible][" + visibleKey + "]" + item.Visible + "->" + visible_yn);
                        }
                    }

                    
                    // Only Name and Desc pass through removeInvalidXmlChar. The other values are
                    // written exactly as parsed.
                    sb.Append("<ConfigData ID='" + ui_display_id + "' ");
                    sb.Append("Name=\"" + removeInvalidXmlChar(item.Display_name) + "\" ");
                    sb.Append("Type=\"" + xml_ui_type + "\" ");
                    sb.Append("DefVal=\"" + defVal + "\" ");
                    sb.Append("Width=\"" + item.width + "\" ");
                    sb.Append("Visible='" + visible_yn + "' ");
                    sb.Append("Desc=\"" + removeInvalidXmlChar(item.Display_Description) + "\" ");
                    sb.Append("Unit=\"" + item.unit + "\" ");
                    sb.Append("group=\"" + item.Group + "\" ");

                    // Enum text is attached only for enum and listbox items. Array items get a
                    // fixed Dimension of 1 instead.
                    if (item.Display_Type.Equals("enum") || item.Display_Type.Equals("listbox"))
                    {
                        sb.Append("Enum=\"" + item.enum_ + "\" ");
                    }
                    else if (item.Display_Type.Equals("Array"))
                    {
                        sb.Append("Dimension='1' ");
                    }

                    // Max 100 with Min 0 gives "Max:100;Min:0". When only one of them is set, only
                    // that one is written. When neither is set, the Range attribute is left out.
                    string range = "";
                    if (item.Max.Length > 0)
                    {
                        range = "Max:" + item.Max;
                    }
                    if (item.Min.Length > 0)
                    {
                        if (range.Length > 0)
                        {
                            range += ";";
                        }
                        range += "Min:" + item.Min;
                    }
                    if (range.Length > 0)
                    {
                        sb.Append("Range=\"" + range + "\" ");
                    }

                    sb.Append("data_type=\"" + item.type + "\" ");
                    sb.Append("display_type=\"" + item.Display_Type + "\" ");



                    sb.Append("/>").Append(Environment.NewLine);
                    continue;


                }

                // Container nodes get the same per-part visibility override as leaves before their
                // children are written.
                string visableYN = "Visible='" + item.Visible + "'";
                if (_part_no_current.Length > 0 && _dicVisibleCurrent != null)
                {
                    string visibleKey = item.getVisibleKey() + "," + _part_no_current;
                    if (_dicVisibleCurrent.ContainsKey(visibleKey))
                    {
                        bool visible_yn = _dicVisibleCurrent[visibleKey];
                        visableYN = "Visible='" + (visible_yn ? "Y" : "N") + "'";
                        Console.WriteLine("[change_visible][" + visibleKey + "]" + item.Visible + "->" + visableYN);
                    }
                }

                if (item.Display_Tree.Equals("8.06"))
                {
                    Console.WriteLine("visible_yn=" + visableYN);
                }

                sb.Append("<ConfigItem Name='" + item.Display_Category + "' Node='Basic' " + visableYN + " Display_Tree='" + item.Display_Tree + "' >").Append(Environment.NewLine);
                to_ui_display_tree_imp(sb, tnc);
                sb.Append("</ConfigItem>").Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Emits two fixed containers, Button and LED, then one top-level ConfigItem per root of
        /// the full tree. Hidden items are included and their visibility is carried in the Visible
        /// attribute.
        /// </summary>
        private void to_ui_display_tree(StringBuilder sb)
        {
            // The fixed arrays name headers written by to_DefineHeader (user_event, Button_IO and
            // LED event), with 255, 8 and 255 entries.
            sb.Append("<ConfigItem Name='Button' Node='Basic' >").Append(Environment.NewLine);

            sb.Append("<ConfigArray Name='user_event' Width='' Dimension='255' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='mapping' Node='Basic' >").Append(Environment.NewLine);
            sb.Append("<ConfigArray Name='Button_IO' Width='' Dimension='8' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            

            sb.Append("<ConfigItem Name='LED' Node='Basic' >").Append(Environment.NewLine);
            sb.Append("<ConfigArray Name='LED event' Width='' Dimension='255' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            // Passing false keeps hidden rows in the tree, so the XML lists every item with its
            // Visible flag.
            foreach (System.Windows.Forms.TreeNode tn in toTreeNodeList(false))
            {
                MMI_Excel2XML.UI_Setting_Item item = (MMI_Excel2XML.UI_Setting_Item)tn.Tag;

                // Root entries take Visible straight from the item. Only nested entries consult
                // the per-part overrides.
                string visableYN = "Visible='" + item.Visible + "'";

                sb.Append("<ConfigItem Name='" + item.Display_Category + "' Node='Basic' " + visableYN + " Display_Tree='" + item.Display_Tree + "' >").Append(Environment.NewLine);
                to_ui_display_tree_imp(sb, tn);
                sb.Append("</ConfigItem>").Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes the DefineData block in a fixed order: cust OutLists, the Button block length,
        /// DSP OutLists, define lists, headers, button data, LED data for the active LED version,
        /// then MP data.
        /// </summary>
        private void to_DefineData(StringBuilder sb)
        {
            sb.Append("<DefineData>").Append(Environment.NewLine);

            to_DefineOut(sb);
            // Uses the length that parse_user_event stored. Without a user_event sheet it stays 0.
            sb.Append("<DefineOut ID='4' Name='Button' length='" + _buttonDataLength.ToString() + "' />").Append(Environment.NewLine);
            to_DefineOut_DSP(sb);

            to_DefineList(sb);
            to_DefineHeader(sb);

            sb.Append(_xml_ButtonData);
            // v1 writes the LED mapping block and led_parameter data. v2 writes only the led_table
            // data.
            if (sLEDv2.Equals("N"))
            {
                sb.Append(_xml_LEDMapping);
                sb.Append(_xml_LEDData_led_parameter);
            }
            else
            {
                sb.Append(_xml_LEDData_led_table);
            }

            to_MPData(sb);

            sb.Append("</DefineData>").Append(Environment.NewLine);
        }

        /// <summary>
        /// Groups MP rows by CUST_ID and writes one MPItem per group, in the order each CUST_ID
        /// first appears. Rows with no type or no CUST_ID are skipped.
        /// </summary>
        private void to_MPData(StringBuilder sb)
        {
            List<string> cust_id_order = new List<string>();

            Dictionary<string, List<UI_Setting_Item>> dic_mpItem = new Dictionary<string, List<MMI_Excel2XML.UI_Setting_Item>>();
            //[{MPItem,id}, [MPList]]

            List<UI_Setting_Item> listMPItem = null;


            foreach (UI_Setting_Item item in _listMP)
            {
                if (item.type.Length == 0)
                {
                    continue;
                }
                if (item.CUST_ID.Length == 0)
                {
                    continue;
                }

                // A parallel list keeps the first-seen order, because dictionary enumeration order
                // is not something to rely on.
                if (!dic_mpItem.ContainsKey(item.CUST_ID))
                {
                    dic_mpItem[item.CUST_ID] = new List<UI_Setting_Item>();
                    cust_id_order.Add(item.CUST_ID);
                }

                dic_mpItem[item.CUST_ID].Add(item);


            }


            sb.Append("<MPData Name='MP' >").Append(Environment.NewLine);
            foreach (string cust_id in cust_id_order)
            {
                listMPItem = dic_mpItem[cust_id];
                // The group's Type attribute is taken from the width of its first row.
                sb.Append("<MPItem ID='" + cust_id + "' Type='" + listMPItem[0].width + "' >").Append(Environment.NewLine);
                for (int i = 0; i < listMPItem.Count; i++)
                {
                    // Keys are 1-based positions within the group. For example, three rows for
                    // CUST_ID "5" become keys 1, 2 and 3.
                    sb.Append("<MPList key='" + (i + 1).ToString() + "' vis='" + listMPItem[i].Visible + "' value=\"" + listMPItem[i].default_value + "\" />").Append(Environment.NewLine);
                }
                sb.Append("</MPItem>").Append(Environment.NewLine);
            }
            sb.Append("</MPData>").Append(Environment.NewLine);

        }

        /// <summary>
        /// Writes one DefineHeader per Array item from ui_setting and dsp_config, followed by the
        /// fixed headers for button events and LED events. Items whose name starts with "rev_" are
        /// skipped.
        /// </summary>
        private void to_DefineHeader(StringBuilder sb)
        {
            foreach (UI_Setting_Item item in _listSI)
            {
                if (item.name.StartsWith("rev_"))
                {
                    continue;
                }
                if (!item.Display_Type.Equals("Array"))
                {
                    continue;
                }

                string headerName = item.name + "_" + item.CUST_ID;
                sb.Append("<DefineHeader Name='" + headerName + "'>").Append(Environment.NewLine);

                // A non-numeric width makes Convert.ToInt32 throw and stops the XML build.
                int width = Convert.ToInt32(item.width);
                for (int i = 1; i <= width; i++)
                {
                    // U8 arrays get width entries named "Word 1" to "Word n". Any other type gets
                    // enums named "0" to "n-1", each bound to dac_level_gain_table.
                    if (item.type.Equals("U8"))
                    {
                        sb.Append("<ConfigItem Name='Word " + i + "' Type='uint8' />").Append(Environment.NewLine);
                    }
                    else
                    {
                        sb.Append("<ConfigItem Name='" + (i - 1) + "' Type='enum' >").Append(Environment.NewLine);
                        sb.Append("<ConfigList Name='dac_level_gain_table' />").Append(Environment.NewLine);
                        sb.Append("</ConfigItem>").Append(Environment.NewLine);
                    }
                }

                sb.Append("</DefineHeader>").Append(Environment.NewLine);
            }
            foreach (UI_Setting_Item item in _listDspp)
            {
                if (item.name.StartsWith("rev_"))
                {
                    continue;
                }
                if (!item.Display_Type.Equals("Array"))
                {
                    continue;
                }

                // DSP headers use the fixed "_30" suffix, matching the CUST_ID the loader assigns
                // to every dsp row.
                sb.Append("<DefineHeader Name='" + item.name + "_30'>").Append(Environment.NewLine);

                int width = Convert.ToInt32(item.width);
                for (int i = 1; i <= width; i++)
                {
                    if (item.type.Equals("U8"))
                    {
                        sb.Append("<ConfigItem Name='Word " + i + "' Type='uint8' />").Append(Environment.NewLine);
                    }
                    else
                    {
                        sb.Append("<ConfigItem Name='" + (i - 1) + "' Type='enum' >").Append(Environment.NewLine);
                        sb.Append("<ConfigList Name='dac_level_gain_table' />").Append(Environment.NewLine);
                        sb.Append("</ConfigItem>").Append(Environment.NewLine);

                    }
                }

                sb.Append("</DefineHeader>").Append(Environment.NewLine);
            }

            #region user-event
            // Column definitions for the Button_IO and user_event arrays. Each ConfigList name
            // points at a DefineList that to_DefineList has already emitted.
            sb.Append("<DefineHeader Name='Button_IO'>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='Button_ID' Type='string' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='IO_PIN' Type='enum' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='IO_PIN' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("</DefineHeader>").Append(Environment.NewLine);
            
            sb.Append("<DefineHeader Name='user_event'>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='User Event' Type='enum' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='Event' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='Btn' Type='bitfield' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='Logical Input' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='Button Timing' Type='enum' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='Triggle type' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='Button Status' Type='bitfield' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='button_status' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            sb.Append("</DefineHeader>").Append(Environment.NewLine);
            #endregion

            #region LED event
            // Layout of one LED event entry. The event list and the priority field change with the
            // LED version, and the per-LED timings are fixed.
            sb.Append("<DefineHeader Name='LED event'>").Append(Environment.NewLine);

            sb.Append("<ConfigItem Name='ID' Type='bitfield' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED Event' Type='enum' >").Append(Environment.NewLine);
            if (sLEDv2.Equals("Y"))
            {
                sb.Append("<ConfigList Name='LED_NAME' />").Append(Environment.NewLine);
            }
            else
            {
                sb.Append("<ConfigList Name='LED_EVENT_TYPE' />").Append(Environment.NewLine);
            }
           
            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            if (sLEDv2.Equals("Y"))
            {
                // v2 priority is an inline enum of four keys. v1 refers to the LED_priority list
                // of 1 to 6 that to_DefineList writes.
                sb.Append("<ConfigItem Name='LED_priority' Type='enum' >").Append(Environment.NewLine);
                sb.Append(" <enum key='0' value='1' /> ").Append(Environment.NewLine);
                sb.Append(" <enum key='1' value='1' /> ").Append(Environment.NewLine);
                sb.Append(" <enum key='2' value='2' /> ").Append(Environment.NewLine);
                sb.Append(" <enum key='3' value='3' /> ").Append(Environment.NewLine);
            }
            else
            {
                sb.Append("<ConfigItem Name='LED_priority' Type='bitfield' >").Append(Environment.NewLine);
                sb.Append("<ConfigList Name='LED_priority' />").Append(Environment.NewLine);
            }

            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            // v2 flash modes are a bitfield over the Flash_type list built from led_mapping. v1
            // uses an enum over the led_flash_mode list.
            string SType = (sLEDv2.Equals("Y") ? "bitfield" : "enum");
            string SType1 = (sLEDv2.Equals("Y") ? "Flash_type" : "led_flash_mode");
            // With step 25 and maximum 6375, the on/off times allow 256 values from 0. Idle time
            // uses step 50 up to 12750, which is also 256 values.
            sb.Append("<ConfigItem Name='LED1 On time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED1 Off time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED1 Idle time' Type='uint16' Range='Min:0;Max:12750;incre:50' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED1 Flash Mode' Type='" + SType + "' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='" + SType1 + "' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED2 On time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED2 Off time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED2 Idle time' Type='uint16' Range='Min:0;Max:12750;incre:50' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED2 Flash Mode' Type='" + SType + "' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='" + SType1 + "' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED2 Follow' Type='enum' >").Append(Environment.NewLine);
            sb.Append(" <enum key='N' value='0' /> ").Append(Environment.NewLine);
            sb.Append(" <enum key='Y' value='1' /> ").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED3 On time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED3 Off time' Type='uint16' Range='Min:0;Max:6375;incre:25' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED3 Idle time' Type='uint16' Range='Min:0;Max:12750;incre:50' />").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED3 Flash Mode' Type='" + SType + "' >").Append(Environment.NewLine);
            sb.Append("<ConfigList Name='" + SType1 + "' />").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);
            sb.Append("<ConfigItem Name='LED3 Follow' Type='enum' >").Append(Environment.NewLine);
            sb.Append(" <enum key='N' value='0' /> ").Append(Environment.NewLine);
            sb.Append(" <enum key='Y' value='1' /> ").Append(Environment.NewLine);
            sb.Append("</ConfigItem>").Append(Environment.NewLine);

            sb.Append("</DefineHeader>").Append(Environment.NewLine);
            #endregion

        }

        /// <summary>
        /// Appends every parsed DefineList sheet, then the lists that depend on the LED version,
        /// then the fragments built by the single-sheet parsers. The order matters only for
        /// readability.
        /// </summary>
        private void to_DefineList(StringBuilder sb)
        {
            foreach (string defineXml in _listDefineXmlList)
            {
                sb.Append(defineXml);
            }

            if (sLEDv2.Equals("N"))
            {

                sb.Append("<DefineList Name='LED_priority'>").Append(Environment.NewLine);

                            // LED v1 priority list: keys and values 1 to 6.
                            for (int i = 1; i <= 6; i++)
                            {
                                sb.Append("<enum key='" + i.ToString() + "' value='" + i.ToString() + "' />").Append(Environment.NewLine);
                            }
                
                sb.Append("</DefineList>").Append(Environment.NewLine);

                sb.Append(_xml_LED_EVENT_TYPE);
            }

            if (sLEDv2.Equals("Y"))
            {
                sb.Append(_xml_ledv2_Flash_type);
                sb.Append(_xml_ledv2_led_continue);
                sb.Append(_xml_ledv2_led_non_continue);


            }

            sb.Append(_xml_old_LED_State);
            sb.Append(_xml_LED_State);
            sb.Append(_xml_BR_Power);
            sb.Append(_xml_EDR_Power);
            sb.Append(_xml_BLE_Power);
            sb.Append(_xml_Logical_Input);
            sb.Append(_xml_LEDOnff);
            sb.Append(_xml_LEDIdle);

        }


        /// <summary>
        /// Writes the DSP OutLists and computes the block length by packing item bit widths into
        /// 24-bit words. Throws for any type other than UB, U24 or F24.
        /// </summary>
        private void to_DefineOut_DSP(StringBuilder sb)
        {
            int bitCount = 0;
            int temp_bit = 0;

            StringBuilder sbName = new StringBuilder();

            foreach (UI_Setting_Item item in _listDspp)
            {
                // Rows missing a type, name or width are skipped entirely and do not add to the
                // length.
                if (item.type.Length == 0
                    || item.name.Length == 0
                    || item.width.Length == 0)
                {
                    continue;
                }

                // Prefers User_Value over default_value. Arrays get the literal "Array", and their
                // values are described by their DefineHeader.
                string defVal = item.getDefaultVal();
                if (item.Display_Type.Equals("Array"))
                {
                    defVal = "Array";
                }

                sbName.Append("<OutList Name='" + item.name + "_30' Type='" + item.type + "' Width='" + item.width + "' DefValue='" + defVal + "' />");
                sbName.Append(Environment.NewLine);

                #region count bit
                // UB counts its width in bits, while U24 and F24 count 24 bits per element. For
                // example, UB width 8 is 8 bits, and U24 width 2 is 48 bits.
                int width = Convert.ToInt32(item.width);
                int temp_bit_item = 0;

                if (DSP_Struct.DSP_param_type.UB.ToString().Equals(item.type))
                {
                    temp_bit_item = width;
                }
                else if (DSP_Struct.DSP_param_type.U24.ToString().Equals(item.type))
                {
                    temp_bit_item = width * 24;
                }
                else if (DSP_Struct.DSP_param_type.F24.ToString().Equals(item.type))
                {
                    temp_bit_item = width * 24;
                }
                else
                {
                    throw new Exception("unknow type=" + item.type);
                }


                // A pending partial word that cannot fit the next item is closed as a full 24
                // bits. For example, 8 pending bits followed by a 24-bit item add 24 for the
                // padded word, then 24 more for the item: 48 bits, or 6 bytes.
                if (temp_bit > 0 && temp_bit + temp_bit_item > 24)
                {
                    bitCount += 24;
                    temp_bit = 0;
                }

                temp_bit += temp_bit_item;

                // Items that reach 24 bits must end on a word boundary. For example, 16 pending
                // bits plus a 24-bit item cannot reach this point, because the padding step
                // already closed the partial word. A UB of width 30, however, leaves 30 bits and
                // throws.
                if (temp_bit >= 24)
                {
                    bitCount += temp_bit;
                    if ((temp_bit % 24) != 0)
                    {
                        throw new Exception(" % 24 error = " + item.ToString());
                    }

                    temp_bit = 0;
                }

                #endregion

            }

            // A trailing partial word still takes a full 24 bits.
            if (temp_bit > 0)
            {
                bitCount += 24;
            }

            // The length is in bytes, so whole 24-bit words give 3 bytes each.
            sb.Append("<DefineOut ID='30' Name='DSP' length='" + (bitCount / 8).ToString() + "'>").Append(Environment.NewLine);
            sb.Append(sbName);
            sb.Append("</DefineOut>").Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes one DefineOut per CUST_ID group from to_Cust_Struct. The length comes from
        /// Cust_Struct.byteCount and each OutList carries the value chosen for the current
        /// user-value index.
        /// </summary>
        private void to_DefineOut(StringBuilder sb)
        {
            List<Cust_Struct> listCust = to_Cust_Struct(_userValueIndex);

            foreach (Cust_Struct cs in listCust)
            {
                sb.Append("<DefineOut ID='" + cs.cust_id + "' Name='" + cs.category + "' length='" + cs.byteCount() + "'>").Append(Environment.NewLine);

                foreach (Cust_Struct.Cust_Struct_item item in cs.items)
                {
                    string defVal = item.value_str;
                    // Array items write the literal "Array" as the DefValue, because their
                    // contents are described by a DefineHeader.
                    if (item.display_type.Equals("Array"))
                    {
                        defVal = "Array";
                    }

                    string item_name = item.name + "_" + cs.cust_id;
                    sb.Append("<OutList Name='" + item_name + "' Type='" + item.type + "' Width='" + item.width + "' DefValue='" + defVal + "' />").Append(Environment.NewLine);
                }

                sb.Append("</DefineOut>").Append(Environment.NewLine);
            }

        }

        #endregion











        /// <summary>
        /// Row 0, column 1 of ui_setting. Any failure in reading it, including a missing row, is
        /// rethrown as "Cust Version not found".
        /// </summary>
        public string getCustVersion()
        {
            try
            {
                return _dt_ui_setting.Rows[0][1].ToString();
            }
            catch (Exception)
            {
                throw new Exception("Cust Version not found");
            }
        }

        /// <summary>
        /// Uses the first user-value column of the first cust_sub_ver row. Hex is converted to
        /// decimal, so "0x1A" becomes "26". Other text is returned unchanged.
        /// </summary>
        public string getCustSubVersion()
        {
            foreach (UI_Setting_Item ui in _listSI)
            {
                if (ui.name.Equals("cust_sub_ver") && ui.User_Values.Length > 0)
                {
                    string val = ui.User_Values[0];
                    if (val.StartsWith("0x"))
                    {
                        val = val.Substring(2);
                        val = Convert.ToInt32(val, 16).ToString();
                    }
                    return val;
                }
            }

            throw new Exception("Cust Sub Version not found");
        }

        /// <summary>
        /// Returns User_Value of the first TblVer row. ui_setting rows never set User_Value, so
        /// only dsp rows are searched.
        /// </summary>
        public string getDspVersion()
        {
            foreach (UI_Setting_Item ui in _listDspp)
            {
                if (ui.name.Equals("TblVer"))
                {
                    return ui.User_Value;
                }
            }

            throw new Exception("DSP Version not found");
        }

        /// <summary>
        /// Leaves every list empty. It is used by the static parse methods, which fill only the
        /// state they need.
        /// </summary>
        public MMI_Excel2XML() { }

        /// <summary>
        /// Loads every sheet of the workbook into memory and parses it in dependency order.
        /// ui_setting sets the LED version and user-value names, dsp_config and MP are read next,
        /// then define lists, button, LED and typedef sheets. PA/ECO resolution and name indexing
        /// run last. Any parse failure propagates as an exception.
        /// </summary>
        public MMI_Excel2XML(string filename)
        {
            Console.WriteLine(filename);
            DateTime dtStart = DateTime.Now;

            string sheet2get , sheet2get_LEDV2 ;

            // LED v2
            string sheet2get_1 = "typedef_btn_event,typedef_LED_event,typedef_btn_tirggle,typedef_gpio,dac_level_gain_table,button_status,led_event,led_tip,led_flash_mode,PA_ID,ECO_version,Project,led_mapping";
            // Mirror sheets are re-read with column 2 as the key column, producing a second
            // DefineList named by row 0, column 2.
            string sheet2get_LEDV2_1 = "led_tip,led_event,led_mapping,typedef_btn_event";

            string sheet2get_2 = "typedef_btn_event,typedef_LED_event,typedef_btn_tirggle,typedef_gpio,dac_level_gain_table,button_status,led_event,led_tip,led_flash_mode,PA_ID,ECO_version,Project";
            string sheet2get_LEDV2_2 = "led_tip,led_event,typedef_btn_event";

            // Defaults to the v1 sheet lists. They are replaced after ui_setting has been parsed
            // and the LED version is known.
            sheet2get = sheet2get_2;
            sheet2get_LEDV2 = sheet2get_LEDV2_2;


            #region
            // FileShare.ReadWrite lets the workbook be read while another program holds it open
            // for writing.
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
                {
                    // With no configuration, every sheet row, headers included, becomes a
                    // DataTable row. This is why the parsers start data at row 1 or search for
                    // their header row.
                    DataSet ds = excelReader.AsDataSet();
                    Dictionary<String, DataTable> dicSheet = new Dictionary<string, DataTable>();
                    foreach (DataTable dt in ds.Tables)
                    {
                        dicSheet[dt.TableName] = dt;
                    }

                    // Must run before the sheet lists are chosen, because it sets the LED version
                    // flag and the user-value names.
                    if (dicSheet.ContainsKey("ui_setting"))
                    {
                        parse_ui_setting(dicSheet["ui_setting"]);
                    }

                    if (dicSheet.ContainsKey("dsp_config"))
                    {
                        parse_dsp_config(dicSheet["dsp_config"], _listDspp);
                    }

                    // The DSP rows have no CUST_ID of their own, so they all take "30".
                    foreach (UI_Setting_Item dsp in _listDspp)
                    {
                        dsp.CUST_ID = "30";
                    }

                    // get_RF_xml must follow parse_dsp_config here, because it fills CUST_ID down
                    // the MP rows and merges user values before checkEnum validates them.
                    if (dicSheet.ContainsKey("MP"))
                    {
                        parse_dsp_config(dicSheet["MP"], _listMP);
                        get_RF_xml();
                    }

                    // Validates MP values against their enum text and throws at the first value
                    // that is not found.
                    checkEnum();

                    // v2 adds the led_mapping sheet to both lists.
                    if (sLEDv2.Equals("Y"))
                    {
                        sheet2get = sheet2get_1;
                        sheet2get_LEDV2 = sheet2get_LEDV2_1;
                    }

                    List<string> sheetOrder = new List<string>();
                    List<string> sheetOrder_Mirror = new List<string>();

                    sheetOrder.AddRange(sheet2get.Split(new char[] { ',' }));
                    sheetOrder_Mirror.AddRange(sheet2get_LEDV2.Split(new char[] { ',' }));







                    // PA_ID and ECO_version are among these sheets, and parsing them fills _dicPA
                    // and _dicECO for initVal.
                    foreach (string sheetName in sheetOrder)
                    {
                        if (dicSheet.ContainsKey(sheetName))
                        {
                            parse_DefineList(dicSheet[sheetName]);
                        }
                    }

                    foreach (string sheetName in sheetOrder_Mirror)
                    {
                        if (dicSheet.ContainsKey(sheetName))
                        {
                            parse_DefineList(dicSheet[sheetName], true);
                        }
                    }

                    if (dicSheet.ContainsKey("LED_EVENT_ENUM"))
                    {
                        parse_LED_EVENT_ENUM(dicSheet["LED_EVENT_ENUM"]);
                    }
                    if (dicSheet.ContainsKey("button_status"))
                    {
                        parse_button_status(dicSheet["button_status"]);
                    }
                    if (dicSheet.ContainsKey("typedef"))
                    {
                        parse_typedef(dicSheet["typedef"]);
                    }
                    if (dicSheet.ContainsKey("user_event"))
                    {
                        // user_event must come before button_mapping, because the Logical Input
                        // list writes the button length that parse_user_event computes.
                        parse_user_event(dicSheet["user_event"]);
                    }
                    if (dicSheet.ContainsKey("button_mapping"))
                    {
                        parse_button_mapping(dicSheet["button_mapping"]);
                    }
                    if (dicSheet.ContainsKey("led_status_mapping"))
                    {
                        parse_led_status_mapping(dicSheet["led_status_mapping"]);
                    }

                    if (dicSheet.ContainsKey("led_parameter"))
                    {
                        parse_led_parameter(dicSheet["led_parameter"]);
                    }

                    if (dicSheet.ContainsKey("led_table"))
                    {
                        parse_led_table(dicSheet["led_table"]);
                    }

                    if (dicSheet.ContainsKey("led_mapping"))
                    {
                        parse_led_mapping(dicSheet["led_mapping"]);
                    }
                    if (dicSheet.ContainsKey("led_flash_mode"))
                    {
                        parse_led_flash_mode(dicSheet["led_flash_mode"]);
                    }

                }
            }
            #endregion

            // Runs after the PA_ID and ECO_version lists exist. It throws when the PA or ECO name
            // from ui_setting is not in them.
            initVal();

            // Fixed keys first. A DefineList whose Name collides with one of them, such as
            // LEDOnff, makes the loop below throw "duplicated".
            _dicKeyMappingData["ui_setting"] = _listSI;
            _dicKeyMappingData["dsp_config"] = _listDspp;
            _dicKeyMappingData["MP"] = _listMP;
            _dicKeyMappingData["LED_EVENT_TYPE"] = _xml_LED_EVENT_TYPE;
            _dicKeyMappingData["old_LED_State"] = _xml_old_LED_State;
            _dicKeyMappingData["LED_State"] = _xml_LED_State;
            _dicKeyMappingData["Logical_Input"] = _xml_Logical_Input;
            _dicKeyMappingData["LEDOnff"] = _xml_LEDOnff;
            _dicKeyMappingData["LEDIdle"] = _xml_LEDIdle;
            _dicKeyMappingData["ButtonData"] = _xml_ButtonData;
            _dicKeyMappingData["LEDMapping"] = _xml_LEDMapping;
            _dicKeyMappingData["LEDData_led_parameter"] = _xml_LEDData_led_parameter;
            _dicKeyMappingData["LEDData_led_table"] = _xml_LEDData_led_table;

            // Each fragment is parsed as XML only to read its Name attribute. A fragment that is
            // not well-formed makes LoadXml throw and stops construction.
            foreach (string dl in _listDefineXmlList)
            {
                try
                {
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(dl);
                    string name = xml.DocumentElement.GetAttribute("Name");
                    if (_dicKeyMappingData.ContainsKey(name))
                    {
                        throw new Exception("duplicated : " + name);
                    }
                    _dicKeyMappingData[name] = dl;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            Console.WriteLine("time=" + DateTime.Now.Subtract(dtStart).TotalSeconds.ToString());
        }


        /// <summary>
        /// Reads the display template: ui_setting and dsp_config as usual, but replaces the cust
        /// list with rows from the mmi_v2_display sheet when that sheet exists. PA/ECO resolution
        /// and define lists are not built.
        /// </summary>
        public static MMI_Excel2XML parseDisplayTemplate(string filename)
        {
            MMI_Excel2XML _new = new MMI_Excel2XML();

            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
                {
                    DataSet ds = excelReader.AsDataSet();
                    Dictionary<String, DataTable> dicSheet = new Dictionary<string, DataTable>();
                    foreach (DataTable dt in ds.Tables)
                    {
                        dicSheet[dt.TableName] = dt;
                    }

                    if (dicSheet.ContainsKey("ui_setting"))
                    {
                        _new.parse_ui_setting(dicSheet["ui_setting"]);
                    }

                    if (dicSheet.ContainsKey("dsp_config"))
                    {
                        _new.parse_dsp_config(dicSheet["dsp_config"], _new._listDspp);
                        foreach (UI_Setting_Item dsp in _new._listDspp)
                        {
                            dsp.CUST_ID = "30";
                        }
                    }

                    if (dicSheet.ContainsKey(MMI_Excel2XML.SheetName_MMIV2))
                    {
                        DataTable dtMMI = dicSheet[MMI_Excel2XML.SheetName_MMIV2];
                        _new._listSI = toList(dtMMI);
                    }
                }
            }

            return _new;
        }

        /// <summary>
        /// Converts mmi_v2_display rows into items with exactly two user values, from columns 17
        /// and 18. Rows whose first cell is "CUST_ID" are header rows and are skipped.
        /// </summary>
        public static List<UI_Setting_Item> toList(DataTable dt)
        {
            List<UI_Setting_Item> list = new List<MMI_Excel2XML.UI_Setting_Item>();
            
            foreach (DataRow dr in dt.Rows)
            {
                // Unlike parse_ui_setting, CUST_ID is not filled down here, so each row keeps its
                // own cell.
                if (dr[0].ToString().Equals("CUST_ID"))
                {
                    continue;
                }

                UI_Setting_Item item = new UI_Setting_Item();
                item.CUST_ID = dr[0].ToString();
                item.Display_Tree = dr[1].ToString().Trim();
                item.Display_Category = dr[2].ToString().Trim();
                item.type = dr[3].ToString().Trim();
                item.Display_Type = dr[4].ToString().Trim();
                item.name = dr[5].ToString(); // key
                item.Display_name = dr[6].ToString().Trim();
                item.width = dr[7].ToString().Trim();
                item.default_value = dr[8].ToString().Trim();
                item.enum_ = dr[9].ToString().Trim();
                item.Visible = dr[10].ToString().Trim();
                item.unit = dr[11].ToString().Trim();
                item.Display_Description = dr[12].ToString().Trim();
                item.Description = dr[13].ToString().Trim();
                item.Max = dr[14].ToString().Trim();
                item.Min = dr[15].ToString().Trim();
                item.Group = dr[16].ToString().Trim();
                item.User_Values = new string[2];
                item.User_Values[0] = dr[17].ToString().Trim();
                item.User_Values[1] = dr[18].ToString().Trim();


                // Parses Display_Tree right away, so a non-numeric segment such as "8.a" throws
                // and stops the load.
                try
                {
                    item.to_display_tree_values();
                }
                catch (Exception e)
                {
                    throw e;
                }
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Reads only ui_setting. The result has the cust items, the LED version flag and the
        /// user-value names, but no PA/ECO bytes.
        /// </summary>
        public static MMI_Excel2XML parseCustData(string filename)
        {
            MMI_Excel2XML _new = new MMI_Excel2XML();

            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
                {
                    DataSet ds = excelReader.AsDataSet();
                    Dictionary<String, DataTable> dicSheet = new Dictionary<string, DataTable>();
                    foreach (DataTable dt in ds.Tables)
                    {
                        dicSheet[dt.TableName] = dt;
                    }

                    if (dicSheet.ContainsKey("ui_setting"))
                    {
                        _new.parse_ui_setting(dicSheet["ui_setting"]);
                    }
                }
            }

            return _new;
        }

        /// <summary>
        /// Reads only dsp_config and throws when that sheet is missing. Each row gets CUST_ID "30"
        /// and a Dimension tag taken from AudioParams.getGroupTag for its name.
        /// </summary>
        public static MMI_Excel2XML parseDspParam(string filename)
        {
            MMI_Excel2XML _new = new MMI_Excel2XML();

            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
                {
                    DataSet ds = excelReader.AsDataSet();
                    Dictionary<String, DataTable> dicSheet = new Dictionary<string, DataTable>();
                    foreach (DataTable dt in ds.Tables)
                    {
                        dicSheet[dt.TableName] = dt;
                    }


                    if (dicSheet.ContainsKey("dsp_config"))
                    {
                        DataTable dt = dicSheet["dsp_config"];
                        // Tables with 10 or fewer columns are read with the shorter column layout
                        // of parse_dsp_config_hans.
                        if(dt.Columns.Count <= 10)
                        {
                            _new.parse_dsp_config_hans(dt, _new._listDspp);
                        }
                        else
                        {
                            _new.parse_dsp_config(dt, _new._listDspp);
                        }
                        
                        foreach (UI_Setting_Item dsp in _new._listDspp)
                        {
                            dsp.CUST_ID = "30";
                            dsp.Dimension = WeldaRex.audio_tuning.AudioParams.getGroupTag(dsp.name).ToString();
                        }
                    }
                    else
                    {
                        throw new Exception("sheet 'dsp_config' not found");
                    }
                }
            }

            return _new;
        }

        /// <summary>
        /// Resolves the PA and ECO bytes. The names come from ui_setting row 1 and row 2, column 1,
        /// they are looked up in the define-list maps, and Utils.toByte converts the mapped text.
        /// </summary>
        private void initVal()
        {
            if (_dt_ui_setting == null)
            {
                throw new Exception("ui_setting not_found");
            }

            _PA_name = _dt_ui_setting.Rows[1][1].ToString(); // PA
            _ECO_name = _dt_ui_setting.Rows[2][1].ToString(); // ECO

            // Matching is exact, so a name with different case or extra spaces throws.
            if (!_dicPA.ContainsKey(_PA_name))
            {
                throw new Exception("PA not found : " + _PA_name);
            }
            if (!_dicECO.ContainsKey(_ECO_name))
            {
                throw new Exception("ECO not found :" + _ECO_name);
            }


            // A mapped value that Utils.toByte cannot convert is logged and replaced by a generic
            // "PA or ECO not found" error.
            try
            {
                _PA = Utils.toByte(_dicPA[_PA_name]);
                _ECO = Utils.toByte(_dicECO[_ECO_name]);
            }
            catch (Exception e)
            {
                _log.writeError(e);
                throw new Exception("PA or ECO not found");
            }
        }

        /// <summary>
        /// Checks each named MP row's User_Value against its enum text through isInEnum. Rows
        /// without enum text always pass.
        /// </summary>
        private void checkEnum()
        {
            foreach (UI_Setting_Item dr in _listMP)
            {
                if (dr.name.Length == 0)
                {
                    continue;
                }

                string val = dr.User_Value;

                // For comma lists the last part is checked, so "a,b,c" checks "c". CUST_ID "3"
                // with exactly three parts checks the middle part "b" instead.
                if (dr.User_Value.IndexOf(',') != -1)
                {
                    string[] part = dr.User_Value.Split(new char[] { ',' });
                    val = part[part.Length - 1];

                    if (dr.CUST_ID.Equals("3") && part.Length == 3) //A & BT setting
                    {
                        val = part[1];
                    }
                }

                if (!dr.isInEnum(val))
                {
                    throw new Exception(dr.name + " value not in enum\r\n value=" + dr.User_Value + "\r\n enum=" + dr.enum_);
                }
            }
        }

        /// <summary>
        /// Prepares the MP rows: it fills blank CUST_ID cells from the row above, merges user
        /// values into multi-part defaults and builds the three RF power define lists.
        /// </summary>
        private void get_RF_xml()
        {
            string cur_CUST_ID = "";

            foreach (UI_Setting_Item dr in _listMP)
            {
                if (dr.type.Length == 0)
                {
                    continue;
                }

                // Only typed rows take part in the fill-down, so untyped rows neither set nor
                // receive a CUST_ID.
                if (dr.CUST_ID.Length > 0)
                {
                    cur_CUST_ID = dr.CUST_ID;
                }
                else
                {
                    dr.CUST_ID = cur_CUST_ID;
                }
            }

            // An empty user value takes the default. A comma default keeps all but its last part
            // and appends the user value, so default "1,2,3" with user "9" becomes "1,2,9".
            foreach (UI_Setting_Item item in _listMP)
            {
                if (item.User_Value.Length == 0)
                {
                    item.User_Value = item.default_value;
                }
                else if (item.default_value.Split(new char[] { ',' }).Length > 1
                    && item.User_Value.Length > 0)
                {
                    int last_index = item.default_value.LastIndexOf(',');

                    item.User_Value = item.default_value.Substring(0, last_index) + "," + item.User_Value;
                }


                // Each power list has a single "All" entry whose value is the row's raw enum_
                // text.
                if (item.name.Equals("BR_Power_0"))
                {

                    _xml_BR_Power = "<DefineList Name='BR_Power'>" + Environment.NewLine
                    + "<enum key='All' value='" + item.enum_ + "' /></DefineList>" + Environment.NewLine;
                }
                else if (item.name.Equals("EDR_Power_0"))
                {
                    _xml_EDR_Power = "<DefineList Name='EDR_Power'>" + Environment.NewLine
                    + "<enum key='All' value='" + item.enum_ + "' /></DefineList>" + Environment.NewLine;
                }
                else if (item.name.Equals("BLE_Power_0"))
                {
                    _xml_BLE_Power = "<DefineList Name='BLE_Power'>" + Environment.NewLine
                    + "<enum key='All' value='" + item.enum_ + "' /></DefineList>" + Environment.NewLine;
                }
            }
        }

        #region led
        /// <summary>
        /// Builds the v2 led_continue and led_non_continue lists from two column pairs. Sheets with
        /// fewer than 8 columns are ignored and leave both fragments empty.
        /// </summary>
        private void parse_led_flash_mode(DataTable dt)
        {
            if (dt.Columns.Count < 8)
            {
                return;
            }

            StringBuilder sb_continue = new StringBuilder();
            StringBuilder sb_non_continue = new StringBuilder();
            
            sb_continue.Append("<DefineList Name='led_continue' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            sb_non_continue.Append("<DefineList Name='led_non_continue' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            // Continuous modes use columns 6 (key) and 7 (value), and rows missing either cell are
            // skipped.
            for(int i = 1; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string name_continue = dr[6].ToString().Trim();
                string key_continue = dr[7].ToString().Trim();
                if(name_continue.Length > 0 && key_continue.Length > 0)
                {
                    sb_continue.Append("<enum key=\"" + name_continue + "\" value=\"" + key_continue + "\" />").Append(Environment.NewLine);
                }
            }
            // Non-continuous modes use columns 3 (key) and 4 (value), and rows missing either cell
            // are skipped.
            for(int i = 1; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string name_no_continue = dr[3].ToString().Trim();
                string key_no_continue = dr[4].ToString().Trim();
                if(name_no_continue.Length > 0 && key_no_continue.Length > 0)
                {
                    sb_non_continue.Append("<enum key=\"" + name_no_continue + "\" value=\"" + key_no_continue + "\" />").Append(Environment.NewLine);
                }
            }

            sb_continue.Append("</DefineList>").Append(Environment.NewLine);
            sb_non_continue.Append("</DefineList>").Append(Environment.NewLine);
            _xml_ledv2_led_continue = sb_continue.ToString();
            _xml_ledv2_led_non_continue = sb_non_continue.ToString();

        }
        /// <summary>
        /// Builds the v2 Flash_type list from column 0 (key) and column 3 (value) of led_mapping,
        /// skipping rows missing either.
        /// </summary>
        private void parse_led_mapping (DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DefineList Name='Flash_type' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for(int i  = 1; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string col_0 = dr[0].ToString().Trim();
                string col_3 = dr[3].ToString().Trim();

                if(col_0.Length > 0 && col_3.Length > 0)
                {
                    sb.Append("<enum key=\"" + col_0 +"\" value=\""+col_3+"\" />").Append(Environment.NewLine);
                }
            }
            sb.Append("</DefineList>").Append(Environment.NewLine);
            _xml_ledv2_Flash_type = sb.ToString();
        }

        /// <summary>
        /// Packs columns 1 to 17 of every row after the title into one $-separated Data string. For
        /// example, cells "1","0",… become "1$0$…$", with a trailing $. Blank rows are kept as
        /// strings of dollar signs.
        /// </summary>
        private void parse_led_table(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<LEDData Name='LED setting' table_name='"+dt.TableName+"' >");

            for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
            {
                DataRow dr = dt.Rows[i];
                string data_temp = "";
                for (int j = 1; j <= 17; j++)  // j1 = 1:Remove enum key name
                {
                    data_temp += dr[j].ToString().Trim() + "$";
                }
                sb.Append("<ConfigItem Data=\"" + data_temp + "\" />").Append(Environment.NewLine);
            }

            sb.Append("</LEDData>");
            _xml_LEDData_led_table = sb.ToString();
        }

        /// <summary>
        /// Same packing as parse_led_table, but the result feeds the v1 LED data. Fewer than 18
        /// columns makes the cell access throw.
        /// </summary>
        private void parse_led_parameter(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<LEDData Name='LED setting' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);

                for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
                {
                    DataRow dr = dt.Rows[i];
                    string data_temp = "";
                    for (int j = 1; j <= 17; j++)  // j1 = 1:Remove enum key name
                    {
                        data_temp += dr[j].ToString().Trim() + "$";
                    }
                    sb.Append("<ConfigItem Data=\"" + data_temp + "\" />").Append(Environment.NewLine);
                }

                sb.Append("</LEDData>").Append(Environment.NewLine);
                _xml_LEDData_led_parameter = sb.ToString();
        }

        /// <summary>
        /// Packs columns 0 to 3 as "name$c1$c2$c3" for each row after the title that has a name.
        /// </summary>
        private void parse_led_status_mapping(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<LEDMapping Name='LED mapping' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
            {
                DataRow dr = dt.Rows[i];
                string data_temp = dr[0].ToString().Trim(); //name
                if (data_temp.Length == 0)
                {
                    continue;
                }

                data_temp += "$" + dr[1].ToString().Trim();
                data_temp += "$" + dr[2].ToString().Trim();
                data_temp += "$" + dr[3].ToString().Trim();
                sb.Append("<ConfigItem Data=\"" + data_temp + "\" />").Append(Environment.NewLine);
            }

            sb.Append("</LEDMapping>").Append(Environment.NewLine);
            _xml_LEDMapping = sb.ToString();
        }

        #endregion

        #region button

        /// <summary>
        /// Turns each user_event row into "name$buttons$ms$triggers". Column 1 is the name, columns
        /// 2–9 flag buttons, column 10 is the time and columns 11–42 flag trigger numbers. Any row
        /// with a name counts toward the button block length.
        /// </summary>
        private void parse_user_event(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ButtonData Name='Button' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            int buttonDataRowCount = 0;
            for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
            {
                DataRow dr = dt.Rows[i];
                string data_temp = dr[1].ToString().Trim(); //name
                if (data_temp.Length == 0)
                {
                    continue;
                }

                string event_name = "";
                string event_ms = dr[10].ToString().Trim();
                string triger_name = "";
                // A "1" in column j adds BTN_(j-2). For example, flags in columns 2 and 4 give
                // "BTN_0,BTN_2".
                for (int j = 2; j <= 9; j++)
                {
                    if (dr[j].ToString().Trim().Equals("1"))
                    {
                        if (event_name.Length > 0)
                        {
                            event_name += ",";
                        }
                        event_name += "BTN_" + (j - 2);
                    }
                }



                // A "1" in column j adds trigger number j-10. For example, column 11 gives 1 and
                // column 42 gives 32.
                for (int j = 11; j <= 42; j++)
                {
                    if (dr[j].ToString().Trim().Equals("1"))
                    {
                        if (triger_name.Length > 0)
                        {
                            triger_name += ",";
                        }
                        triger_name += (j - 10);
                    }
                }

                // For example, "Power$BTN_0$1000$1,3".
                data_temp += "$" + event_name + "$" + event_ms + "$" + triger_name;
                sb.Append("<ConfigItem Data='" + data_temp + "' />").Append(Environment.NewLine);


                buttonDataRowCount++;
            }

            // For example, 3 event rows give 9 + 3 × 7 = 30 bytes.
            _buttonDataLength = 9 + buttonDataRowCount * 7;

            sb.Append("</ButtonData>").Append(Environment.NewLine);
            _xml_ButtonData = sb.ToString();
        }
        #endregion

        #region typedef
        /// <summary>
        /// Builds two define lists from the typedef sheet. LEDOnff pairs column 5 with the value in
        /// column 9, and LEDIdle pairs column 6 with the same column 9, skipping rows whose key is
        /// blank.
        /// </summary>
        private void parse_typedef(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<DefineList Name='LEDOnff' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
            {
                DataRow dr = dt.Rows[i];
                string enum_name = dr[5].ToString().Trim(); //name
                string enum_val = dr[9].ToString().Trim();
                if (enum_name.Length == 0)
                {
                    continue;
                }

                sb.Append("<enum key=\"" + enum_name + "\" value=\"" + enum_val + "\" />").Append(Environment.NewLine);
            }

            sb.Append("</DefineList>").Append(Environment.NewLine);
            _xml_LEDOnff = sb.ToString();

            sb = new StringBuilder();
            sb.Append("<DefineList Name='LEDIdle' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for (int i = 1; i < dt.Rows.Count; i++)  //i = 1: Remove title,enum name 
            {
                DataRow dr = dt.Rows[i];
                string enum_name = dr[6].ToString().Trim(); //name
                string enum_val = dr[9].ToString().Trim();

                if (enum_name.Length == 0)
                {
                    continue;
                }

                sb.Append("<enum key=\"" + enum_name + "\" value=\"" + enum_val + "\" />").Append(Environment.NewLine);
            }

            sb.Append("</DefineList>").Append(Environment.NewLine);
            _xml_LEDIdle = sb.ToString();
        }
        #endregion

        #region button_mapping

        /// <summary>
        /// Builds the Logical Input list from rows 4 to 11 (eight buttons). A sheet with fewer than
        /// 12 rows throws on the row access. Column 0 is the button and column 1 the pin, and the
        /// width attribute holds the pin number.
        /// </summary>
        private void parse_button_mapping(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DefineList Name='Logical Input' length=\"" + _buttonDataLength + "\" table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for (int i = 4; i <= 11; i++)
            {
                DataRow dr = dt.Rows[i];
                string data_temp = dr[0].ToString().Trim();
                string data_temp1 = dr[1].ToString().Trim();//Pin name
                string data_temp2 = "";
                // PWON_N maps to "31". Other pins lose their "IO" prefix, so "IO12" gives "12".
                if (data_temp1.Equals("PWON_N"))
                {
                    data_temp2 = "31";
                }
                else
                {
                    data_temp2 = data_temp1.Replace("IO", "");
                }
                // Rows without a button name are skipped, but only after the pin text has been
                // read.
                if (data_temp.Length == 0)
                {
                    continue;
                }
                sb.Append("<enum key='" + data_temp + "' value='" + data_temp1 + "'  width='" + data_temp2 + "' />").Append(Environment.NewLine);
            }

            sb.Append("</DefineList>").Append(Environment.NewLine);
            _xml_Logical_Input = sb.ToString();
        }

        /// <summary>
        /// Builds old_LED_State (column 0 to column 2) and LED_State (column 3 to column 2) from
        /// button_status. Errors are logged and swallowed, leaving both fragments at whatever they
        /// held before.
        /// </summary>
        private void parse_button_status(DataTable dt)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<DefineList Name='old_LED_State' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string data_temp = dr[0].ToString().Trim();
                    string data_temp2 = dr[2].ToString().Trim();


                    if (data_temp.Length == 0 || data_temp2.Length == 0)
                    {
                        continue;
                    }
                    sb.Append("<enum key='" + data_temp + "' value='" + data_temp2 + "' />").Append(Environment.NewLine);
                }

                sb.Append("</DefineList>").Append(Environment.NewLine);
                _xml_old_LED_State = sb.ToString();


                sb = new StringBuilder();
                sb.Append("<DefineList Name='LED_State' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string data_temp = dr[3].ToString().Trim();

                    string data_temp2 = dr[2].ToString().Trim();


                    if (data_temp.Length == 0 || data_temp2.Length == 0)
                    {
                        continue;
                    }
                    sb.Append("<enum key='" + data_temp + "' value='" + data_temp2 + "' />").Append(Environment.NewLine);
                }

                sb.Append("</DefineList>").Append(Environment.NewLine);
                _xml_LED_State = sb.ToString();
            }
            catch (Exception e)
            {
                _log.writeError(e);
            }
        }

        /// <summary>
        /// Writes every row after the title with five untrimmed attributes. Blank rows are not
        /// skipped.
        /// </summary>
        private void parse_LED_EVENT_ENUM(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<DefineList Name='LED_EVENT_TYPE' table_name='" + dt.TableName + "' >").Append(Environment.NewLine);
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string data_1 = dr[0].ToString();
                string data_2 = dr[1].ToString();
                string data_3 = dr[2].ToString();
                string data_4 = dr[3].ToString();
                string data_5 = dr[4].ToString();

                sb.Append("<enum key='" + data_1 + "' value='" + data_2 + "' width='" + data_3 + "' mapping='" + data_4 + "' state='" + data_5 + "' />").Append(Environment.NewLine);
            }

            sb.Append("</DefineList>").Append(Environment.NewLine);
            _xml_LED_EVENT_TYPE = sb.ToString();
        }

        #endregion

        #region DefineList & PADSuni_display
        /// <summary>
        /// Turns a two-column sheet into a DefineList named by its first cell. Mirror mode reads
        /// both the name and the keys from column 2. Column 1 is always the value, and rows missing
        /// a key or value are skipped.
        /// </summary>
        public void parse_DefineList(DataTable dt, bool isMirror = false)
        {
            try
            {
                Dictionary<string, string> dicDC = new Dictionary<string, string>();
                StringBuilder sb = new StringBuilder();

                string key_name = dt.Rows[0][0].ToString();
                if (isMirror)
                {
                    key_name = dt.Rows[0][2].ToString();
                }

                sb.Append("<DefineList Name=\"" + key_name + "\"  table_name='" + dt.TableName + "' >").Append(Environment.NewLine);

                // The IO_PIN list starts with an entry whose key is blank spaces and whose value
                // is 255, ahead of the sheet's own rows.
                if (key_name.Equals("IO_PIN"))
                {
                    sb.Append("<enum key=\"                                                               \" value=\"255\" />").Append(Environment.NewLine);
                }

                int keyIndex = isMirror ? 2 : 0;

                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    string data_temp = dr[keyIndex].ToString().Trim();
                    string data_temp1 = dr[1].ToString().Trim();
                    if (data_temp.Length == 0 || data_temp1.Length == 0)
                    {
                        continue;
                    }

                    sb.Append("<enum key=\"" + data_temp + "\" value=\"" + data_temp1 + "\" />").Append(Environment.NewLine);
                    // The map is reversed, from value to key. A repeated value keeps the last key
                    // seen, which matters for the PA and ECO lookups.
                    dicDC[data_temp1] = data_temp;
                }

                sb.Append("</DefineList>").Append(Environment.NewLine);
                _listDefineXmlList.Add(sb.ToString());

                // Only the PA_ID and ECO_version sheets replace the lookup maps that initVal uses.
                if (dt.TableName.Equals("PA_ID"))
                {
                    _dicPA = dicDC;

                }
                else if (dt.TableName.Equals("ECO_version"))
                {
                    _dicECO = dicDC;
                }

            }
            catch (Exception e)
            {
                // Any failure, including a sheet with too few columns, is logged and rethrown with
                // the table name.
                _log.writeError(e);
                throw new Exception("parse_DefineList fail, table_name=" + dt.TableName + "\r\n" + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Reader for the short dsp_config layout. Data starts after a row whose first cell is
        /// "supported" in any case. Column 5 is not read, and rows missing a name, type or width
        /// are dropped.
        /// </summary>
        public void parse_dsp_config_hans(DataTable dt, List<UI_Setting_Item> list)
        {
            bool first_line = false;

            list.Clear();

            foreach (DataRow dr in dt.Rows)
            {
                if (!first_line)
                {
                    if (dr[0].ToString().Trim().ToLower().Equals("supported"))
                    {
                        first_line = true;
                        continue;
                    }
                }
                else
                {
                    UI_Setting_Item item = new UI_Setting_Item();
                    item.Supported = dr[0].ToString().Trim();
                    item.CUST_ID = dr[1].ToString().Trim();
                    item.category = dr[2].ToString().Trim();
                    item.type = dr[3].ToString().Trim();
                    item.name = dr[4].ToString().Trim();
                    item.width = dr[6].ToString().Trim();
                    item.default_value = dr[7].ToString().Trim();
                    item.User_Value = dr[8].ToString().Trim();

                    
                    

                    if (item.name.Length == 0 || item.type.Length == 0 || item.width.Length == 0)
                    {
                        continue;
                    }

                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Reader for the full dsp_config layout of 22 columns. It starts after the row whose first
        /// cell is exactly "Supported", and the target list is cleared first.
        /// </summary>
        public void parse_dsp_config(DataTable dt, List<UI_Setting_Item> list)
        {
            bool first_line = false;

            list.Clear();

            foreach (DataRow dr in dt.Rows)
            {
                if (!first_line)
                {
                    if (dr[0].ToString().Trim().Equals("Supported"))
                    {
                        first_line = true;
                        continue;
                    }
                }
                else
                {
                    UI_Setting_Item item = new UI_Setting_Item();
                    item.Supported = dr[0].ToString().Trim();
                    item.CUST_ID = dr[1].ToString().Trim();
                    item.Display_Tree = dr[2].ToString().Trim();
                    item.category = dr[3].ToString().Trim();
                    item.Display_Category = dr[4].ToString().Trim();
                    item.type = dr[5].ToString().Trim();
                    item.Display_Type = dr[6].ToString().Trim();
                    item.name = dr[7].ToString().Trim();
                    item.Display_name = dr[8].ToString().Trim();
                    item.width = dr[9].ToString().Trim();
                    item.default_value = dr[10].ToString().Trim();
                    item.help = dr[11].ToString().Trim();
                    item.enum_ = dr[12].ToString().Trim();
                    item.Visible = dr[13].ToString().Trim();
                    item.Dimension = dr[14].ToString().Trim();
                    item.unit = dr[15].ToString().Trim();
                    item.Display_Description = dr[16].ToString().Trim();
                    item.Description = dr[17].ToString().Trim();
                    item.Max = dr[18].ToString().Trim();
                    item.Min = dr[19].ToString().Trim();
                    item.Group = dr[20].ToString().Trim();
                    item.User_Value = dr[21].ToString().Trim();

                    
                    

                    // A row is dropped only when all five checked cells are empty. Partly filled
                    // rows are kept.
                    if (item.Display_Tree.Length == 0
                        && item.type.Length == 0
                        && item.width.Length == 0
                        && item.default_value.Length == 0
                        && item.Visible.Length == 0)
                    {
                        continue;
                    }

                    list.Add(item);

                    // The EndMark row is kept in the list and ends the read, so rows below it are
                    // ignored.
                    if (item.name.Equals("EndMark"))
                    {
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the typed dsp rows after validating all of them. Errors are collected and thrown
        /// together as one multi-line exception.
        /// </summary>
        public List<UI_Setting_Item> toDspItem()
        {
            List<UI_Setting_Item> listDi = new List<UI_Setting_Item>();

            StringBuilder sb = new StringBuilder();

            foreach (UI_Setting_Item si in _listDspp)
            {
                if (si.type.Length == 0)
                {
                    continue;
                }

                checkItem(si, sb);

                listDi.Add(si);

            }

            if (sb.Length > 0)
            {
                throw new Exception(sb.ToString());
            }

            return listDi;
        }

        /// <summary>
        /// Appends one line per problem instead of throwing, so a single pass reports every bad
        /// row. The checks cover the type name, an integer width and, for visible enum items, the
        /// enum text.
        /// </summary>
        private void checkItem(UI_Setting_Item si, StringBuilder sb)
        {
            Cust_Struct.Cust_Struct_item_type struct_item_type = Cust_Struct.Cust_Struct_item_type.U8;

            try
            {
                // When the type does not parse, U8 stays as the type used for the enum check
                // below, alongside the reported error.
                struct_item_type = (Cust_Struct.Cust_Struct_item_type)Enum.Parse(typeof(Cust_Struct.Cust_Struct_item_type), si.type, true);

            }
            catch (Exception)
            {
                sb.Append("Cust item type error, name : " + si.name + ", type : " + si.type).Append(Environment.NewLine);
            }

            int si_width;
            // A failed parse leaves si_width at 0 for the enum check.
            if (!int.TryParse(si.width, out si_width))
            {
                sb.Append("param width error, name : " + si.name + ", width : " + si.width).Append(Environment.NewLine);
            }

            if (si.Display_Type != null
                && si.Display_Type.Equals("enum")
                && si.Visible.Equals("Y"))
            {
                Cust_Struct.Cust_Struct_item tempItem = new Cust_Struct.Cust_Struct_item();
                tempItem.type = struct_item_type;
                tempItem.width = si_width;

                if (!tempItem.isEnumOK(si.enum_))
                {
                    sb.Append("enum NOT OK, name : " + si.name + ", " + si.enum_).Append(Environment.NewLine);
                }
                Console.WriteLine("enum_OK=" + si.name);
            }
        }

        /// <summary>
        /// Returns the ui_setting rows that have both a width and a CUST_ID, after the same
        /// all-errors validation as toDspItem.
        /// </summary>
        public List<UI_Setting_Item> toCustItem()
        {
            List<UI_Setting_Item> listCust = new List<UI_Setting_Item>();

            StringBuilder sb = new StringBuilder();

            foreach (UI_Setting_Item si in _listSI)
            {
                if (si.width.Trim().Length == 0
                    || si.CUST_ID.Length == 0)
                {
                    continue;
                }


                checkItem(si, sb);

                listCust.Add(si);

            }

            if (sb.Length > 0)
            {
                throw new Exception(sb.ToString());
            }

            return listCust;
        }

        /// <summary>
        /// Groups cust rows by numeric CUST_ID into Cust_Struct blocks, in order of first
        /// appearance. It takes the category from each block's first row and picks each value from
        /// the chosen user-value column. dicValue entries keyed "name,CUST_ID" override the result.
        /// </summary>
        public List<Cust_Struct> to_Cust_Struct(int userValueIndex = 0, Dictionary<string,string> dicValue = null)
        {
            // This index is kept for to_ui_display_tree_imp, so to_DefineOut's call decides
            // which user value column the XML defaults use.
            _userValueIndex = userValueIndex;
            List<Cust_Struct> list = new List<Cust_Struct>();


            Dictionary<byte, Cust_Struct> dicCS = new Dictionary<byte, Cust_Struct>();

            foreach (UI_Setting_Item si in _listSI)
            {
                if (si.width.Trim().Length == 0
                    || si.CUST_ID.Length == 0)
                {
                    continue;
                }

                // Convert.ToByte throws on non-numeric text or values above 255.
                byte cust_id = Convert.ToByte(si.CUST_ID);
                Cust_Struct cs = null;
                if (dicCS.ContainsKey(cust_id))
                {
                    cs = dicCS[cust_id];
                }
                else
                {
                    cs = new Cust_Struct();
                    cs.cust_id = cust_id;
                    // Later rows of the same CUST_ID do not change the category.
                    cs.category = si.category;
                    list.Add(cs);
                    dicCS[cust_id] = cs;
                }

                Cust_Struct.Cust_Struct_item csi = new Cust_Struct.Cust_Struct_item();
                csi.name = si.name;
                try
                {
                    // Unlike checkItem, a bad type or width throws immediately.
                    csi.type = (Cust_Struct.Cust_Struct_item_type)Enum.Parse(typeof(Cust_Struct.Cust_Struct_item_type), si.type, true);

                }
                catch (Exception)
                {
                    throw new Exception("Cust item type error, name : " + csi.name + ", type : " + si.type);
                }
                if (!int.TryParse(si.width, out csi.width))
                {
                    throw new Exception("param width error, name : " + csi.name + ", width : " + si.width);
                }

                csi.display_name = si.Display_name;
                csi.unit = si.unit;
                csi.display_description = si.Display_Description;
                csi.description = si.Description;
                csi.display_type = si.Display_Type;
                // Index -1 selects default_value. An empty user value also falls back to the
                // default.
                csi.value_str = (_userValueIndex == -1 ? si.default_value : si.User_Values[_userValueIndex]);
                if (csi.value_str.Length == 0)
                {
                    csi.value_str = si.default_value;
                }

                if (dicValue != null)
                {

                    string key = si.name + "," + si.CUST_ID;
                    if (dicValue.ContainsKey(key))
                    {
                        csi.value_str = dicValue[key];
                        Console.WriteLine("[value_change][" + key + "]" + csi.value_str);
                    }
                }

                cs.items.Add(csi);
            }

            return list;
        }

        /// <summary>
        /// Joins ui_setting, dsp_config and visible MP rows that have a Display_Tree, and sorts
        /// them by tree number. Items are not copied, so the parsing and optional value conversion
        /// here write into the items shared with the source lists.
        /// </summary>
        public List<MMI_Excel2XML.UI_Setting_Item> toMergeCustDspList(bool isValueStr2value = false)
        {
            List<MMI_Excel2XML.UI_Setting_Item> list = new List<UI_Setting_Item>();

            foreach (UI_Setting_Item item in _listSI)
            {
                if (item.Display_Tree.Length == 0)
                {
                    continue;
                }
                item.to_display_tree_values();
                // Conversion overwrites User_Values in place, so converting twice runs the
                // converter on already-converted text.
                if (isValueStr2value && item.width.Length > 0 && item.type.Length > 0)
                {
                    item.User_Values[0] = valueStr2value(item, item.User_Values[0]);
                    item.User_Values[1] = valueStr2value(item, item.User_Values[1]);
                }
                list.Add(item);
            }

            foreach (UI_Setting_Item item in _listDspp)
            {
                if (item.Display_Tree.Length == 0)
                {
                    continue;
                }
                item.to_display_tree_values();
                if (isValueStr2value && item.width.Length > 0 && item.type.Length > 0)
                {
                    // DSP and MP rows get a fresh two-slot User_Values array holding the same
                    // value twice.
                    item.User_Values = new string[2];
                    item.User_Values[0] = valueStr2value(item, item.User_Value);
                    item.User_Values[1] = item.User_Values[0];
                }

                
                list.Add(item);
            }

            foreach (UI_Setting_Item item in _listMP)
            {
                if (item.Display_Tree.Length == 0)
                {
                    continue;
                }

                if (!item.Visible.Equals("Y"))
                {
                    continue;
                }

                item.to_display_tree_values();

                if (item.width.Length > 0 && item.type.Length > 0)
                {
                    item.User_Values = new string[2];
                    item.User_Values[0] = item.User_Value;
                    item.User_Values[1] = item.User_Values[0];
                }

                list.Add(item);
            }


            // CompareTo orders by tree numbers, so "8.6" comes before "8.10". List.Sort is not
            // stable, so items with equal trees may come out in any order.
            list.Sort(
                (x,y) =>
                {
                    return x.CompareTo(y);
                }
            );



            return list;
        }

        /// <summary>
        /// Normalises a cell value into numeric text for its type before handing the parts to
        /// Utils.toStr. Any failure is logged and rethrown with the item name, value, type and
        /// width.
        /// </summary>
        private static string valueStr2value(UI_Setting_Item ui, string value_str)
        {
            try
            {
                int width = Convert.ToInt32(ui.width);

                List<string> listVS = new List<string>();

                // "mute" in any case becomes -118, and each part must fit a signed byte. For
                // example, "mute,3" gives -118 and 3.
                if (ui.type.Equals("S8"))
                {
                    string[] part = value_str.Split(new char[] { ',' });
                    for (int i = 0; i < part.Length; i++)
                    {
                        if (part[i].ToLower().Equals("mute"))
                        {
                            part[i] = "-118";
                        }
                        listVS.Add(Convert.ToSByte(part[i]).ToString());
                    }

                    return Utils.toStr(listVS);
                }
                else if (ui.type.Equals("U8"))
                {
                    // Parts are split on commas, or on spaces when there is no comma, and anything
                    // beyond width parts is dropped.
                    string[] part = (value_str.IndexOf(",") != -1 ? value_str.Split(new char[] { ',' }) : value_str.Split(new char[] { ' ' }));
                    for (int i = 0; i < part.Length && i < width; i++)
                    {
                        // When the whole value is exactly "0,0,0,0", pin_code parts are taken as
                        // characters, so "0" becomes its UTF-8 byte 48.
                        if (ui.name.Equals("pin_code") && (!part[i].ToLower().StartsWith("0x")) && value_str.Equals("0,0,0,0"))
                        {
                            byte b = System.Text.Encoding.UTF8.GetBytes(part[i])[0];
                            listVS.Add(b.ToString());
                        }
                        else
                        {
                            listVS.Add(Utils.toByte(part[i]).ToString());
                        }

                    }
                    return Utils.toStr(listVS);
                }
                else if (ui.type.Equals("U16"))
                {
                    string[] part = (value_str.IndexOf(",") != -1 ? value_str.Split(new char[] { ',' }) : value_str.Split(new char[] { ' ' }));
                    for (int i = 0; i < part.Length; i++)
                    {
                        listVS.Add(Utils.toUInt16(part[i]).ToString());
                    }
                    return Utils.toStr(listVS);
                }
                else if (ui.type.Equals("U32"))
                {
                    string[] part = (value_str.IndexOf(",") != -1 ? value_str.Split(new char[] { ',' }) : value_str.Split(new char[] { ' ' }));
                    for (int i = 0; i < part.Length; i++)
                    {
                        listVS.Add(Utils.toUInt32(part[i]).ToString());
                    }
                    return Utils.toStr(listVS);
                }
                else if (ui.type.Equals("UB"))
                {
                    // Only the first space-separated token is used, so "5 (note)" gives 5.
                    if (value_str.IndexOf(" ") != -1)
                    {
                        value_str = value_str.Split(new char[] { ' ' })[0];
                    }
                    return Utils.toUInt32(value_str).ToString();
                }
                else if (ui.type.Equals("STR"))
                {
                    // The width limit counts UTF-8 bytes, so multi-byte characters use up more
                    // than one unit.
                    if (System.Text.Encoding.UTF8.GetBytes(value_str).Length > width)
                    {
                        throw new Exception("string length exceed width");
                    }
                    return value_str;
                }
                else if (ui.type.Equals("U24"))
                {
                    // Negative parts pass through untouched. "mute" becomes -118 only in exact
                    // lower case here, unlike the S8 branch.
                    string[] part = (value_str.IndexOf(",") != -1 ? value_str.Split(new char[] { ',' }) : value_str.Split(new char[] { ' ' }));
                    for (int i = 0; i < part.Length; i++)
                    {
                        if (part[i].Equals("mute"))
                        {
                            listVS.Add("-118");
                        }
                        else if (part[i].StartsWith("-"))
                        {
                            listVS.Add(part[i]);
                        }
                        else
                        {
                            listVS.Add(Utils.toUInt32(part[i]).ToString());
                        }

                    }
                    return Utils.toStr(listVS);
                }

                throw new Exception("unkonw type");

            }
            catch (Exception e)
            {
                LogBinMsg.getLog().writeError(e);
                throw new Exception("[excel value error] name=" + ui.name + ",value=" + value_str + ",type=" + ui.type + ",width=" + ui.width + "\r\n" + e.Message);
            }
        }

        public DataTable to_display_table()
        {

            return to_data_table(toMergeCustDspList());
        }
        /// <summary>
        /// Builds a table with one column per public field of UI_Setting_Item, found by reflection,
        /// and one row per item.
        /// </summary>
        private static DataTable to_data_table(List<UI_Setting_Item> list)
        {
            DataTable dt = new DataTable();

            System.Reflection.MemberInfo[] members = typeof(UI_Setting_Item).GetMembers();
            List<System.Reflection.MemberInfo> fields = new List<System.Reflection.MemberInfo>();

            foreach (System.Reflection.MemberInfo mi in members)
            {
                // Field members are selected only from public nested types, which keeps the item
                // class's own public fields and drops methods and properties.
                if (mi.MemberType == System.Reflection.MemberTypes.Field
                    && mi.DeclaringType.IsNestedPublic)
                {
                    dt.Columns.Add(mi.Name);
                    fields.Add(mi);
                }
            }

            foreach (UI_Setting_Item item in list)
            {
                DataRow dr = dt.NewRow();

                foreach (System.Reflection.MemberInfo field in fields)
                {
                    object val = typeof(UI_Setting_Item).GetField(field.Name).GetValue(item);
                    dr[field.Name] = val;
                }


                dt.Rows.Add(dr);
            }

            return dt;

        }
        public DataTable to_mp_table()
        {
            return to_data_table(_listMP);
        }

        public DataTable to_dsp_config()
        {
            return to_data_table(_listDspp);
        }

        /// <summary>
        /// Writes ui_setting rows back with fixed columns followed by one column per user-value
        /// name. Each item needs at least that many User_Values, or the row fill throws.
        /// </summary>
        public DataTable to_ui_setting()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CUST_ID");
            dt.Columns.Add("Display_Tree");
            dt.Columns.Add("category");
            dt.Columns.Add("Display_Category");
            dt.Columns.Add("type");
            dt.Columns.Add("Display_Type");
            dt.Columns.Add("name");
            dt.Columns.Add("Display_name");
            dt.Columns.Add("width");
            dt.Columns.Add("default_value");
            dt.Columns.Add("help");
            dt.Columns.Add("enum_");
            dt.Columns.Add("Visible");
            dt.Columns.Add("Dimension");
            dt.Columns.Add("unit");
            dt.Columns.Add("Display_Description");
            dt.Columns.Add("Description");
            dt.Columns.Add("Max");
            dt.Columns.Add("Min");
            dt.Columns.Add("Group");

            foreach (string uvn in _listUserValueName)
            {
                dt.Columns.Add(uvn);
            }

            foreach (UI_Setting_Item item in _listSI)
            {
                DataRow dr = dt.NewRow();

                dr["CUST_ID"] = item.CUST_ID;
                dr["Display_Tree"] = item.Display_Tree;
                dr["category"] = item.category;
                dr["Display_Category"] = item.Display_Category;
                dr["type"] = item.type;
                dr["Display_Type"] = item.Display_Type;
                dr["name"] = item.name;
                dr["Display_name"] = item.Display_name;
                dr["width"] = item.width;
                dr["default_value"] = item.default_value;
                dr["help"] = item.help;
                dr["enum_"] = item.enum_;
                dr["Visible"] = item.Visible;
                dr["Dimension"] = item.Dimension;
                dr["unit"] = item.unit;
                dr["Display_Description"] = item.Display_Description;
                dr["Description"] = item.Description;
                dr["Max"] = item.Max;
                dr["Min"] = item.Min;
                dr["Group"] = item.Group;
                for (int i = 0; i < _listUserValueName.Count; i++)
                {
                    string key = _listUserValueName[i];
                    dr[key] = item.User_Values[i];
                }



                dt.Rows.Add(dr);
            }

            return dt;

        }

        /// <summary>
        /// Collects header cells from the "User Value" column onward whose text starts with "AW" or
        /// "PXI", in column order.
        /// </summary>
        private List<string> getUserValueName(DataRow dr)
        {
            List<string> listUVN = new List<string>();

            bool foundUserValue = false;

            for (int i = 0; i < dr.Table.Columns.Count; i++)
            {
                string val = dr[i].ToString();

                if (val.Equals("User Value"))
                {
                    foundUserValue = true;
                }

                if (foundUserValue && (val.StartsWith("AW") || val.StartsWith("PXI")))
                {
                    listUVN.Add(val);
                }
            }

            return listUVN;

        }

        /// <summary>
        /// Name of the display template sheet read by parseDisplayTemplate.
        /// </summary>
        public static readonly string SheetName_MMIV2 = "mmi_v2_display";
        /// <summary>
        /// Raw ui_setting sheet kept for cell lookups: row 0 for versions, rows 1 and 2 for PA and
        /// ECO names, row 1, column 4 for Type.
        /// </summary>
        public DataTable _dt_ui_setting = null;

        /// <summary>
        /// Keeps the raw sheet, reads the LED version flag and turns every row after the CUST_ID
        /// header into an item. CUST_ID is filled down for named rows, and user values are read
        /// from column 22 onward.
        /// </summary>
        private void parse_ui_setting(DataTable dt)
        {
            _dt_ui_setting = dt;

            _listSI.Clear();

            _listUserValueName.Clear();

            sLEDv2 = _dt_ui_setting.Rows[0][6].ToString().Trim();

            if (sLEDv2.Length == 0)
            {
                sLEDv2 = "N";
            }

            bool is_first = false;

            string cur_CUST_ID = "";

            foreach (DataRow dr in dt.Rows)
            {
                string fstRetVal = dr[1].ToString();
                // Every row up to and including the header is passed to getUserValueName, so the
                // header row's result is the one that sticks.
                if (!is_first)
                {
                    if (fstRetVal.Equals("CUST_ID"))
                    {
                        is_first = true;
                    }

                    _listUserValueName = getUserValueName(dr);
                    foreach (string uvn in _listUserValueName)
                    {
                        Console.WriteLine("\t" + uvn);
                    }

                    continue;
                }

                string lstRetVal = dr[7].ToString().Trim();
                if (fstRetVal.Length > 0)
                {
                    cur_CUST_ID = fstRetVal;
                }
                UI_Setting_Item item = new UI_Setting_Item();
                // Named rows inherit the last non-blank CUST_ID. Unnamed rows keep their own cell,
                // usually blank.
                item.CUST_ID = (lstRetVal.Length > 0 ? cur_CUST_ID : fstRetVal);
                item.Display_Tree = dr[2].ToString().Trim();
                item.category = dr[3].ToString().Trim();
                item.Display_Category = dr[4].ToString().Trim();
                item.type = dr[5].ToString().Trim();
                item.Display_Type = dr[6].ToString().Trim();
                item.name = lstRetVal;
                item.Display_name = dr[8].ToString().Trim();
                item.width = dr[9].ToString().Trim();
                item.default_value = dr[10].ToString().Trim();
                item.help = dr[11].ToString().Trim();
                item.enum_ = dr[12].ToString().Trim();
                item.Visible = dr[13].ToString().Trim();
                item.Dimension = dr[14].ToString().Trim();
                item.unit = dr[15].ToString().Trim();
                item.Display_Description = dr[16].ToString().Trim();
                item.Description = dr[17].ToString().Trim();
                item.Max = dr[18].ToString().Trim();
                item.Min = dr[19].ToString().Trim();
                item.Group = dr[20].ToString().Trim();
                item.Supported = "";
                // Sized to the user-value names, so cells in column 22 and beyond line up by
                // position. For example, two names read columns 22 and 23.
                item.User_Values = new string[_listUserValueName.Count];

                int uvn_index = 22;
                for (int i = 0; i < item.User_Values.Length; i++)
                {
                    item.User_Values[i] = dr[uvn_index].ToString().Trim();
                    uvn_index++;
                }



                _listSI.Add(item);
            }
        }


        /// <summary>
        /// One spreadsheet row from any of the sheets. Every field is kept as trimmed text. _dtv
        /// holds the parsed tree numbers used for tree building and sorting.
        /// </summary>
        public class UI_Setting_Item
        {
            public string Supported;
            public string CUST_ID;
            public string Display_Tree;
            public string category;
            public string Display_Category;
            public string type;
            public string Display_Type;
            public string name;
            public string Display_name;
            public string width;
            public string default_value;
            public string help;
            public string enum_;
            public string Visible;
            public string Dimension;
            public string unit;
            public string Display_Description;
            public string Description;
            public string Max;
            public string Min;
            public string Group;

            /// <summary>
            /// One value per user-value column. dsp and MP rows get a two-slot array only when they
            /// are merged.
            /// </summary>
            public string[] User_Values;
            public string User_Value;

            public string display_name_review;
            public string display_description_review;
            public string enable_name;
            public string comm_attr;
            public string ct_item_id;
            public string ct_setting_id;


            /// <summary>
            /// Display_Tree split into integers, filled by to_display_tree_values. For example,
            /// "8.06" becomes [8, 6].
            /// </summary>
            public int[] _dtv;

            public List<UI_Setting_Item> Children;

            /// <summary>
            /// Shallow copy: User_Values, _dtv and Children are shared with the source, so changing
            /// an element shows in both copies.
            /// </summary>
            public UI_Setting_Item copy()
            {
                UI_Setting_Item item = new UI_Setting_Item();

                item.Supported = this.Supported;
                item.CUST_ID = this.CUST_ID;
                item.Display_Tree = this.Display_Tree;
                item.category = this.category;
                item.Display_Category = this.Display_Category;
                item.type = this.type;
                item.Display_Type = this.Display_Type;
                item.name = this.name;
                item.Display_name = this.Display_name;
                item.width = this.width;
                item.default_value = this.default_value;
                item.help = this.help;
                item.enum_ = this.enum_;
                item.Visible = this.Visible;
                item.Dimension = this.Dimension;
                item.unit = this.unit;
                item.Display_Description = this.Display_Description;
                item.Description = this.Description;
                item.Max = this.Max;
                item.Min = this.Min;
                item.Group = this.Group;
                item.User_Values = this.User_Values;
                item.User_Value = this.User_Value;
                item.enable_name = this.enable_name;
                item.ct_item_id = this.ct_item_id;
                item.ct_setting_id = this.ct_setting_id;
                item._dtv = this._dtv;
                item.Children = this.Children;

                return item;
            }

            public bool IsLeaf
            {
                get
                {
                    return Children == null || Children.Count == 0;
                }
            }

            /// <summary>
            /// enum_ holds "name=value" pairs separated by semicolons, and the value side is
            /// matched exactly. For example, "Off=0;On=1" accepts "1" but rejects "On". Empty or
            /// null enum text accepts anything.
            /// </summary>
            public bool isInEnum(string val)
            {

                if (enum_ == null || enum_.Length == 0)
                {
                    return true;
                }

                string[] enumVal = enum_.Split(new char[] { ';' });
                bool isInEnum = false;
                foreach (string p in enumVal)
                {
                    string[] enumkv = p.Split(new char[] { '=' });
                    if (enumkv.Length < 2)
                    {
                        continue;
                    }

                    if (enumkv[1].Equals(val))
                    {
                        isInEnum = true;
                        break;
                    }
                }

                return isInEnum;
            }

            /// <summary>
            /// "name,CUST_ID" when both are set, otherwise the raw Display_Tree. toXML appends
            /// ",partNo" to form the override key.
            /// </summary>
            public string getVisibleKey()
            {
                if (CUST_ID != null && CUST_ID.Length > 0
                    && name != null && name.Length > 0)
                {
                    return (name + "," + CUST_ID);
                }
                if(Display_Tree == null)
                {
                    return "";
                }
                return Display_Tree;
            }

            /// <summary>
            /// Increments the last segment and pads it to two digits below 10. For example, "8.05"
            /// gives "8.06" and "8.09" gives "8.10". A tree with no dot makes Substring throw.
            /// </summary>
            public string nextDisplayTree()
            {
                int lastDotIndex = Display_Tree.LastIndexOf('.');

                string fh = Display_Tree.Substring(0, lastDotIndex);
                int sh = Convert.ToInt32(Display_Tree.Substring(lastDotIndex + 1));
                sh++;

                return fh + "." + (sh < 10 ? "0" : "") + sh;
            }


            /// <summary>
            /// Blank trees become [999], which sorts after typical top-level numbers. Non-numeric
            /// segments throw FormatException.
            /// </summary>
            public void to_display_tree_values()
            {
                if (Display_Tree == null || Display_Tree.Trim().Length == 0)
                {
                    _dtv = new int[] { 999 };
                    return;
                }


                string[] dtv = Display_Tree.Split(new char[] { '.' });
                _dtv = new int[dtv.Length];
                for (int i = 0; i < dtv.Length; i++)
                {
                    _dtv[i] = Convert.ToInt32(dtv[i]);
                }


            }

            /// <summary>
            /// Rebuilt from the integers, so leading zeros vanish: "8.06" gives "8.6". Tree lookups
            /// must use this form.
            /// </summary>
            public string getTreeNode()
            {
                StringBuilder tn = new StringBuilder();

                for (int i = 0; i < _dtv.Length; i++)
                {
                    if (tn.Length > 0)
                    {
                        tn.Append(".");
                    }

                    tn.Append(_dtv[i]);
                }

                return tn.ToString();
            }

            /// <summary>
            /// Drops the last level segments. For example, [3, 2, 1] with level 1 gives "3.2", and
            /// with level 2 gives "3". Returns "" when nothing would remain.
            /// </summary>
            public string getTreeNodeParent(int level = 1)
            {
                if (_dtv.Length <= level)
                {
                    return "";
                }

                StringBuilder tn = new StringBuilder();

                for (int i = 0; i < _dtv.Length - level; i++)
                {
                    if (tn.Length > 0)
                    {
                        tn.Append(".");
                    }

                    tn.Append(_dtv[i]);
                }

                return tn.ToString();
            }

            /// <summary>
            /// this vs b
            /// this = b , 0
            /// this is smaller than b is -1
            /// this is bigger than b is 1
            /// </summary>
            /// <param name="b"></param>
            /// <returns></returns>
            public int CompareTo(UI_Setting_Item b)
            {
                // Parses either side's tree lazily when it has not been parsed yet. Segments
                // compare numerically, and a shorter prefix sorts first, so [8] is before [8, 1].
                if (_dtv == null)
                {
                    to_display_tree_values();
                }
                if (b._dtv == null)
                {
                    b.to_display_tree_values();
                }

                int len = _dtv.Length < b._dtv.Length ? _dtv.Length : b._dtv.Length;
                for (int i = 0; i < len; i++)
                {
                    int r = _dtv[i].CompareTo(b._dtv[i]);
                    if (r != 0)
                    {
                        return r;
                    }
                }

                return _dtv.Length - b._dtv.Length;
            }

            /// <summary>
            /// Non-empty User_Value wins, then default_value, then "".
            /// </summary>
            public string getDefaultVal()
            {
                if (User_Value != null && User_Value.Length > 0)
                {
                    return User_Value;
                }
                else if (default_value != null && default_value.Length > 0)
                {
                    return default_value;
                }

                return "";
            }


            /// <summary>
            /// Comma-joined fields from Supported through Group, with a trailing comma. It is used
            /// in error messages such as the DSP word-alignment error.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(Supported).Append(",");
                sb.Append(CUST_ID).Append(",");
                sb.Append(Display_Tree).Append(",");
                sb.Append(category).Append(",");
                sb.Append(Display_Category).Append(",");
                sb.Append(type).Append(",");
                sb.Append(Display_Type).Append(",");
                sb.Append(name).Append(",");
                sb.Append(Display_name).Append(",");
                sb.Append(width).Append(",");
                sb.Append(default_value).Append(",");
                sb.Append(help).Append(",");
                sb.Append(enum_).Append(",");
                sb.Append(Visible).Append(",");
                sb.Append(Dimension).Append(",");
                sb.Append(unit).Append(",");
                sb.Append(Display_Description).Append(",");
                sb.Append(Description).Append(",");
                sb.Append(Max).Append(",");
                sb.Append(Min).Append(",");
                sb.Append(Group).Append(",");

                return sb.ToString();
            }

            /// <summary>
            /// True for exactly eleven display-type names. Matching is case-sensitive, so "Enum" is
            /// rejected.
            /// </summary>
            public static bool isDisplayType(string s)
            {
                return s.Equals("string") ||
                        s.Equals("uint") ||
                        s.Equals("bool") ||
                        s.Equals("enum") ||
                        s.Equals("str") ||
                        s.Equals("int8") ||
                        s.Equals("listbox") ||
                        s.Equals("stringNumber") ||
                        s.Equals("stringHex") ||
                        s.Equals("int") ||
                        s.Equals("Array");


            }
        }
    }
}
