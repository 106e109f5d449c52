/*
 * Builds an MMI_Mapping from an MMI XML string. The constructor picks the format version from the
 * root's header element, copies the PA, ECO and name fields, and keeps two version strings. parse
 * then adds the ConfigItem elements and reads DefineData. DefineData comes from the document
 * itself or, when the document has none, from a cust data file and a DSP parameter file located by
 * those version strings and passed through Utils.unzipDecrypt. DefineOut entries become
 * Cust_Struct records and DSP parameter items, and DefineList entries fill the mapping's lookup
 * dictionaries through the loadKeyValue and loadValueKey overloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using WeldaRex.enum_struct;
using WeldaRex.mmi_db;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.mmi_mapping
{
    public class MMI_XML_Reader
    {
        /// <summary>
        /// Format versions stored in _xml_version; in this class only VERSION_OLD_MMI changes
        /// behaviour, in the button status key shift.
        /// </summary>
        public const int VERSION_OLD_MMI = 0;
        public const int VERSION_SIMPLEY_MMI = 1;
        public const int VERSION_MMIV2 = 2;

        int _xml_version;
        /// <summary>
        /// Everything parsed lands here; the mapping is complete once the constructor returns.
        /// </summary>
        public MMI_Mapping _MMI_Mapping = new MMI_Mapping();

        String _cust_data_image_version = ""; //可能會是 aa..., 或是 f1low...., 或是 1530001.xml 這種檔名
        /// <summary>
        /// Stays empty when the document has no header; both version strings are used only when the
        /// document lacks DefineData.
        /// </summary>
        String _dsp_tbl_version = "";

        public MMI_XML_Reader(String xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML text are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // No header element means the oldest format, and a header without xml_version means
            // VERSION_SIMPLEY_MMI. A non-numeric xml_version throws from Convert.ToInt32, because
            // that call lies outside the try.
            if (Utils.getChildren(doc.DocumentElement, "header").Count == 0)
            {
                _xml_version = VERSION_OLD_MMI;
            }
            else
            {
                XmlElement xe = Utils.getSingleChild(doc.DocumentElement, "header");
                _xml_version = VERSION_SIMPLEY_MMI;
                if (xe.GetAttribute("xml_version").Length > 0)
                {
                    _xml_version = Convert.ToInt32(xe.GetAttribute("xml_version"));
                }
                // PA, ECO and name share one try: if pa fails to convert, eco and pa_name are not
                // read, and the error is only printed.
                try
                {
                    if (xe.GetAttribute("pa").Length > 0)
                        _MMI_Mapping.PA_NO = Utils.toByte(xe.GetAttribute("pa"));

                    if (xe.GetAttribute("eco").Length > 0)
                        _MMI_Mapping.ECO_NO = Utils.toByte(xe.GetAttribute("eco"));

                    _MMI_Mapping.PA_Name = xe.GetAttribute("pa_name");
                }
                catch (Exception e) { Console.WriteLine(e.Message); }

                _cust_data_image_version = xe.GetAttribute("cust_data_image_version");
                _dsp_tbl_version = xe.GetAttribute("dsp_tbl_version");
            }
            parse(doc);
        }

        private void parse(XmlDocument doc)
        {
            // ConfigItem data is loaded first, before parseCustData looks up _dicNameId_SI for
            // display fields.
            parseConfigItem(Utils.getChildren(doc.DocumentElement, "ConfigItem"));

            //換句話說, 有 cust_data_image_version 一定沒有 DefineData, 反之 有 DefineData 一定沒有 version
            if (Utils.getChildren(doc.DocumentElement, "DefineData").Count == 0)
            {
                // Both file names derive from the header's version strings; the DSP table version
                // must convert to a byte.
                String fn_cust_data = DB2StructUtil.getCustDataXmlFilename(_cust_data_image_version);
                String fn_dsp_param = DB2StructUtil.getDspParamXmlFilename(Utils.toByte(_dsp_tbl_version));

                if (!File.Exists(fn_cust_data))
                {
                    //fullimage , 版本號是不連續的
                    //例如 要找 3217002.xml, 但次版號是連續的 , 那就把 近的那個(可能是3216010.xml) 切成新的檔名讀起來
                    //3217002.xml = 偷用 3216010.xml
                    fn_cust_data = FullImageFindXML.find_near_cust_xml(_cust_data_image_version);
                }

                // The fallback lookup may return null; either way, a missing cust data file ends
                // parsing with an exception naming the version.
                if (fn_cust_data == null || !File.Exists(fn_cust_data))
                    throw new Exception("Cust Data Version : " + _cust_data_image_version + " not found");
                if (!File.Exists(fn_dsp_param))
                    throw new Exception("DSP Table Version : " + _dsp_tbl_version + " not found");

                XmlDocument doc_cust_data = new XmlDocument();
                doc_cust_data.XmlResolver = null;
                // unzipDecrypt must return the XML text itself, since LoadXml parses its result
                // directly.
                doc_cust_data.LoadXml(Utils.unzipDecrypt(fn_cust_data));
                this.parse_cust_data(doc_cust_data);

                XmlDocument doc_dsp_param = new XmlDocument();
                doc_dsp_param.XmlResolver = null;
                doc_dsp_param.LoadXml(Utils.unzipDecrypt(fn_dsp_param));
                // Cust data is parsed before DSP parameters, and each file must contain its own
                // DefineData or parse_cust_data throws.
                this.parse_cust_data(doc_dsp_param);
                //Cust Data + DSP Param
            }
            else
            {
                // Inline DefineData takes precedence: the header's version strings are then not
                // used to find any file.
                parse_cust_data(doc);
            }
        }

        /// <summary>
        /// Only the first DefineData element is read; any further ones are ignored. DefineOut is
        /// processed before DefineList.
        /// </summary>
        private void parse_cust_data(XmlDocument doc)
        {
            List<XmlElement> list_data = Utils.getChildren(doc.DocumentElement, "DefineData");
            if (list_data.Count == 0)
                throw new Exception("DefineData not found");

            XmlElement xe = list_data[0];

            parseCustData(Utils.getChildren(xe, "DefineOut"));
            parseDefineList(Utils.getChildren(xe, "DefineList"));
        }

        private void parseConfigItem(List<XmlElement> listXe)
        {
            // Each ConfigItem element is appended as-is, then fetchNameId_DisplayName runs over
            // the mapping's list.
            _MMI_Mapping._listConfigItem.AddRange(listXe);
            _MMI_Mapping.fetchNameId_DisplayName();
        }

        /// <summary>
        /// Dispatches each DefineList by its lower-cased Name attribute; the first matching branch
        /// wins, and unknown names are skipped. Most lists go through loadValueKey, so the numeric
        /// value attribute becomes the dictionary key. button_event and button_status are compared
        /// without ToLower, so they match only when those constants are already lower-case.
        /// </summary>
        private void parseDefineList(List<XmlElement> listXe)
        {
            if (listXe.Count == 0)
                return;

            foreach (XmlElement xe in listXe)
            {
                String list_name = xe.GetAttribute("Name").ToLower();

                if (list_name.Equals(DB2XML.button_event))
                {
                    // Strips the APP_MMI_ prefix from event names and also fills the
                    // visible-events dictionary for entries not marked visible="N".
                    loadValueKey(xe, _MMI_Mapping._dicEvent, "APP_MMI_", _MMI_Mapping._dicEvent_InVisible);
                }
                else if (list_name.Equals(DB2XML.button_triggle_type.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dicTriggle_type, "BUTTON_");
                }
                else if (list_name.Equals("ledonff"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LEDOnff);
                }
                else if (list_name.Equals("ledidle"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LEDIdle);
                }
                else if (list_name.Equals("led_flash_mode"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_led_flash_mode);
                }
                else if (list_name.Equals("led_state"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_State);
                }
                else if (list_name.Equals("led_tip"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_Tip);
                }
                else if (list_name.Equals("led_status"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_Status);
                }
                else if (list_name.Equals("led_event"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_Event);
                }
                else if (list_name.Equals("old_led_status"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_old_LED_Status);
                }
                else if (list_name.Equals("pa"))
                {
                    loadKeyValue(xe, _MMI_Mapping._dic_PA);
                }
                else if (list_name.Equals("eco"))
                {
                    loadKeyValue(xe, _MMI_Mapping._dic_ECO);
                }
                else if (list_name.Equals(DB2XML.button_status))
                {
                    loadValueKey(xe, _MMI_Mapping._dicButtonStatus, "MMI_STATE_");
                    //沒有 idle stae   1~15
                    //舊版XML         IDLE=0, ACTIVE=1 ... CHARGER_CASE=15
                    if (_xml_version == MMI_XML_Reader.VERSION_OLD_MMI)
                    {
                        // Every key is shifted down by one into a new dictionary that replaces the
                        // old one; value 1 becomes key 0, and a key of 0 wraps to 255 in the byte
                        // cast under the default unchecked context.
                        Dictionary<byte, String> tt = new Dictionary<byte, String>();
                        foreach (KeyValuePair<byte, String> kv in _MMI_Mapping._dicButtonStatus)
                        {
                            byte new_key = (byte)(kv.Key - 1);
                            tt[new_key] = kv.Value;
                        }
                        _MMI_Mapping._dicButtonStatus = tt;
                    }
                }
                else if (list_name.Equals(DB2XML.LED3_STATUS.ToLower()))
                {
                    // LED3 status also fills its visible dictionary, with no prefix stripped.
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_STATUS, "", _MMI_Mapping._dic_LED3_STATUS_InVisible);
                }
                else if (list_name.Equals(DB2XML.LED3_MODE.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_MODE);
                }
                else if (list_name.Equals(DB2XML.LED3_DEVICE_STATUS_AND_ROLE.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_DEVICE_STATUS_AND_ROLE);
                }
                else if (list_name.Equals(DB2XML.LED3_ON.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_ON);
                }
                else if (list_name.Equals(DB2XML.LED3_OFF.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_OFF);
                }
                else if (list_name.Equals(DB2XML.LED3_IDLE.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_IDLE);
                }
                else if (list_name.Equals(DB2XML.LED3_H2L_SHAPE_H.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_H2L_SHAPE_H);
                }
                else if (list_name.Equals(DB2XML.LED3_H2L_SHAPE_L.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_H2L_SHAPE_L);
                }
                else if (list_name.Equals(DB2XML.LED3_BREATH_LED_ON.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_BREATH_LED_ON);
                }
                else if (list_name.Equals(DB2XML.LED3_L2H_SHAPE_H.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_L2H_SHAPE_H);
                }
                else if (list_name.Equals(DB2XML.LED3_L2H_SHAPE_L.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_L2H_SHAPE_L);
                }
                else if (list_name.Equals(DB2XML.LED3_BREATH_LED_OFF.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED3_BREATH_LED_OFF);
                }
                //MMI2.2
                else if (list_name.Equals("dac_level_gain_table"))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_dac_level_gain_table);
                }


                //MMI v2

                else if (list_name.Equals(DB2XML.LED2_LED_NAME.ToLower()))
                {
                    // The v2 LED name list likewise fills a visible dictionary alongside the full
                    // one.
                    loadValueKey(xe, _MMI_Mapping._dic_LED_NAME_v2, "", _MMI_Mapping._dic_LED_NAME_v2_InVisible);
                }
                else if (list_name.Equals(DB2XML.LED2_LED_continue.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_continue);
                }
                else if (list_name.Equals(DB2XML.LED2_LED_non_continue.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_LED_non_continue);
                }
                else if (list_name.Equals(DB2XML.LED2_LED_flash_type.ToLower()))
                {
                    // Loaded key-to-value first; if that yields two or fewer entries, the
                    // dictionary is cleared and reloaded value-to-key from the same elements.
                    // Duplicate keys overwrite each other, so the count can be smaller than the
                    // number of enum elements.
                    _MMI_Mapping._dic_LED_flash_type.Clear();
                    loadKeyValue(xe, _MMI_Mapping._dic_LED_flash_type);
                    if (_MMI_Mapping._dic_LED_flash_type.Count <= 2)
                    {
                        _MMI_Mapping._dic_LED_flash_type.Clear();
                        loadValueKey(xe, _MMI_Mapping._dic_LED_flash_type);
                    }
                }
                else if (list_name.Equals(DB2XML.VOICE_PROMPT_EVENT.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dic_VP_Event);
                }
                else if (list_name.Equals(DB2XML.LED3_STATUS_REPEAT.ToLower()))
                {
                    // Unlike the other LED3 lists, this one is read key-to-value.
                    loadKeyValue(xe, _MMI_Mapping._dic_LED3_STATUS_repeat);
                }
                //MMI v3
                else if (list_name.Equals(DB2XML.GPIO_NAME.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dicGPIO);
                }

                //==============Dongle==============
                else if (list_name.Equals(DB2XML.button_event_dongle.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dicEvent_dongle);
                }
                else if (list_name.Equals(DB2XML.button_triggle_type_dongle.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dicTriggle_type_dongle);
                }
                else if (list_name.Equals(DB2XML.button_status_dongle.ToLower()))
                {
                    loadValueKey(xe, _MMI_Mapping._dicButtonStatus_dongle);
                }
            }
        }

        /// <summary>
        /// Replaces _listDspp from comma-separated text, one item per line. Lines without exactly
        /// five fields, and a title line whose first field is "type", are skipped. Example: "int8,
        /// a, gain, b, 1" yields name "gain_30", type "int8", width "1"; Trim also removes the
        /// carriage return left by splitting on \n. This overload calls replaceID, whereas the XML
        /// overload calls addID.
        /// </summary>
        public static void parseDspParam(MMI_Mapping mm, String txt)
        {
            String[] lines = txt.Split('\n');
            mm._listDspp.Clear();
            foreach (String line in lines)
            {
                String[] cs = line.Split(',');
                if (cs.Length != 5)
                    continue; //格式錯誤用的

                if (cs[0].ToLower().Equals("type"))
                    continue; //title

                MMI_Excel2XML.UI_Setting_Item x = new MMI_Excel2XML.UI_Setting_Item();
                x.name = cs[2].Trim() + "_30";
                x.type = cs[0].Trim();
                x.width = cs[4].Trim();
                mm._listDspp.Add(x);
                mm.replaceID(x.name, x);
            }
        }

        /// <summary>
        /// Reached from parseCustData for a DefineOut with ID 30. The list is cleared on every
        /// call, so if more than one ID 30 element is read, only the last one's items remain in
        /// _listDspp.
        /// </summary>
        public void parseDspParam(XmlElement xe30)
        {
            _MMI_Mapping._listDspp.Clear();
            List<XmlElement> list = Utils.getChildren(xe30, "OutList");
            foreach (XmlElement item in list)
            {
                MMI_Excel2XML.UI_Setting_Item x = new MMI_Excel2XML.UI_Setting_Item();
                x.name = item.GetAttribute("Name");
                x.type = item.GetAttribute("Type");
                x.width = item.GetAttribute("Width");
                x.default_value = item.GetAttribute("DefValue");
                _MMI_Mapping._listDspp.Add(x);

                // The suffix is added only when missing, so the registered ID always ends in _30
                // and a name that already has it is not doubled.
                if (!x.name.EndsWith("_30"))
                    x.name += "_30";
                _MMI_Mapping.addID(x.name, x);
            }
        }

        /// <summary>
        /// Turns each DefineOut into a Cust_Struct, except ID 30, which goes to parseDspParam, and
        /// ID 4, which is skipped. Any other ID must convert to a byte.
        /// </summary>
        private void parseCustData(List<XmlElement> listXe)
        {
            foreach (XmlElement xe in listXe)
            {
                String id_str = xe.GetAttribute("ID");
                if (id_str.Equals("30")) //dsp_param
                {
                    parseDspParam(xe);
                    continue;
                }

                if (id_str.Equals("4"))
                    continue; //Scope必須跳過..

                Cust_Struct x = new Cust_Struct();
                x.cust_id = Utils.toByte(id_str);
                x.category = xe.GetAttribute("Name");


                foreach (XmlElement item in Utils.getChildren(xe, "OutList"))
                {
                    Cust_Struct.Cust_Struct_item y = new Cust_Struct.Cust_Struct_item();
                    y.name = item.GetAttribute("Name");

                    // Every item is registered with addID under its full XML name before y.name is
                    // shortened below.
                    MMI_Excel2XML.UI_Setting_Item x_UI_Item = new MMI_Excel2XML.UI_Setting_Item();//暫存
                    x_UI_Item.name = item.GetAttribute("Name");
                    x_UI_Item.type = item.GetAttribute("Type");
                    x_UI_Item.width = item.GetAttribute("Width");
                    x_UI_Item.default_value = item.GetAttribute("DefValue");
                    //From V1.5
                    x_UI_Item.unit = item.GetAttribute("Unit");
                    x_UI_Item.Min = item.GetAttribute("Min_value");
                    x_UI_Item.Max = item.GetAttribute("Max_value");
                    x_UI_Item.Display_name = item.GetAttribute("Display_Name");
                    x_UI_Item.Display_Category = item.GetAttribute("Display_Category");
                    x_UI_Item.Display_Description = item.GetAttribute("Desc");
                    x_UI_Item.enum_ = item.GetAttribute("Enum");
                    x_UI_Item.default_value = item.GetAttribute("DefValue");
                    _MMI_Mapping.addID(x_UI_Item.name, x_UI_Item);

                    //DSP Param 不會有UI_setting
                    if (_MMI_Mapping._dicNameId_SI.ContainsKey(x_UI_Item.name))
                    {
                        // Display data from the ConfigItem entry replaces the XML's own
                        // attributes; default_value is copied only in the else branch, so a
                        // ConfigItem match leaves y.default_value at its initial value.
                        MMI_Excel2XML.UI_Setting_Item ref_setting_item = _MMI_Mapping._dicNameId_SI[x_UI_Item.name];
                        y.display_name = ref_setting_item.Display_name;
                        y.display_description = ref_setting_item.Display_Description;
                        y.enum_ = ref_setting_item.enum_;
                        y.unit = ref_setting_item.unit;
                        y.display_category = ref_setting_item.Display_Category;
                    }
                    else
                    {
                        //不是 From ConfigItem, 用XML 自帶的
                        y.display_name = x_UI_Item.Display_name;
                        y.display_category = x_UI_Item.Display_Category;
                        y.display_description = x_UI_Item.Display_Description;
                        y.enum_ = x_UI_Item.enum_;
                        y.unit = x_UI_Item.unit;
                        y.default_value = x_UI_Item.default_value;
                    }

                    // Drops everything from the last underscore on: "volume_12" becomes "volume",
                    // "a_b_c" becomes "a_b", and a name with no underscore is kept whole.
                    int xx_pow = y.name.LastIndexOf('_');
                    if(xx_pow != -1)
                        y.name = y.name.Substring(0, xx_pow);

                    String type_name = item.GetAttribute("Type");
                    String width_str = item.GetAttribute("Width");
                    // Type must name a Cust_Struct_item_type member, matched case-sensitively, and
                    // Width must be an integer; either failure aborts the whole parse.
                    if (!Enum.TryParse<Cust_Struct.Cust_Struct_item_type>(type_name, out y.type))
                        throw new Exception("Cust item type error, name : " + y.name + ", type : " + type_name);
                    if (!int.TryParse(width_str, out y.width))
                        throw new Exception("param width error, name : " + y.name + ", width : " + y.width);

                    //default value
                    y.value_str = item.GetAttribute("DefValue");

                    //min & max
                    y.min_vaule = item.GetAttribute("Min_value");
                    // Min and max are kept as raw strings; no range check happens here.
                    y.max_value = item.GetAttribute("Max_value");
                    x.items.Add(y);
                }

                // A Cust_Struct is added even when it has no OutList items.
                _MMI_Mapping._listCustStruct.Add(x);
            }
        }

        /// <summary>
        /// Copies enum elements key-to-value, with the key converted to a byte. Elements missing
        /// either attribute are skipped, later duplicates overwrite earlier ones, and a conversion
        /// error is rethrown with the key and value in its message.
        /// </summary>
        private static void loadKeyValue(XmlElement root, Dictionary<byte, String> dic)
        {
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    dic[Utils.toByte(key)] = value;
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }

            }
        }
        /// <summary>
        /// Stores reversed pairs: the numeric value attribute becomes the key, and the text key,
        /// minus prefix_replace, becomes the value. Example: key "APP_MMI_POWER_ON", value "5" and
        /// prefix "APP_MMI_" store 5 → "POWER_ON". Replace removes every occurrence of the prefix,
        /// not only the leading one.
        /// </summary>
        private static void loadValueKey(XmlElement root, Dictionary<ushort, String> dic, String prefix_replace = "", Dictionary<ushort, String> dicVisible = null)
        {
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                String visible = enumElement.GetAttribute("visible");
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    if (prefix_replace.Length > 0 && key.StartsWith(prefix_replace))
                    {
                        key = key.Replace(prefix_replace, "");
                    }
                    ushort ii = Utils.toUInt16(value);
                    dic[ii] = key;

                    // Entries go into dicVisible unless visible is exactly "N"; a missing
                    // attribute reads as empty and counts as visible. Nothing is ever removed from
                    // dicVisible.
                    if (dicVisible != null && !visible.Equals("N"))
                    {
                        dicVisible[ii] = key;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }

            }
        }
        /// <summary>
        /// Same rules as the ushort overload, with the value converted by Utils.toByte; the
        /// dictionary's declared key type decides which overload a call reaches.
        /// </summary>
        private static void loadValueKey(XmlElement root, Dictionary<byte, String> dic, String prefix_replace = "", Dictionary<byte, String> dicVisible = null)
        {
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                String visible = enumElement.GetAttribute("visible");//v2使用
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    if (prefix_replace.Length > 0 && key.StartsWith(prefix_replace))
                    {
                        key = key.Replace(prefix_replace, "");
                    }
                    byte ii = Utils.toByte(value);
                    dic[ii] = key;
                    if (dicVisible != null && !visible.Equals("N"))
                    {
                        dicVisible[ii] = key;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }
            }
        }
        /// <summary>
        /// Plain string copy: nothing is converted, so only an empty key or value skips an entry.
        /// </summary>
        private static void loadKeyValue(XmlElement root, Dictionary<String, String> dic)
        {
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    dic[key] = value;
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }

            }
        }
        //mmi v2
        private static void loadValueKey(XmlElement root, Dictionary<String, String> dic)
        {
            // Maps value text to key text with no conversion; a repeated value overwrites the
            // earlier key.
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    dic[value] = key;
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }

            }
        }
        /// <summary>
        /// Value must be decimal text for Convert.ToInt32; anything else, such as a hex literal,
        /// fails and is rethrown with the key and value.
        /// </summary>
        private static void loadValueKey(XmlElement root, Dictionary<int, String> dic)
        {
            List<XmlElement> items = Utils.getChildren(root, "enum");
            foreach (XmlElement enumElement in items)
            {
                String key = enumElement.GetAttribute("key");
                String value = enumElement.GetAttribute("value");
                if (key.Length == 0 || value.Length == 0)
                    continue;
                try
                {
                    int ii = Convert.ToInt32(value);
                    dic[ii] = key;
                }
                catch (Exception e)
                {
                    throw new Exception("Error, " + key + "," + value + "\r\n" + e.Message);
                }

            }
        }


    }
}
