/*
 * Builds the customer-setting XML text for one setting id from database tables. The constructor
 * first loads the setting row. It then loads the item rows, the enum definitions and the project's
 * common-item rows, turning them into a list of Cust_Struct groups through toCustStruct and an
 * MMI_Mapping of named enum tables through toMM. toXML writes a header from the setting, one
 * DefineOut per group and one DefineList per non-empty enum table, building the text by string
 * concatenation in a StringBuilder. The loaders and the table writers are static and work only on
 * their arguments, while the instance methods read the fields the constructor filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.enum_struct;
using System.Data;
using WeldaRex.mmi_mapping;
using static WeldaRex.mmi_excel2xml.MMI_Excel2XML;
using WeldaRex.mmi_db.dao;

namespace WeldaRex.mmi_db
{
    public class DB2XML
    {
        /// <summary>
        /// Enum-name strings. Each one is matched against the enum_name column in toMM and is also
        /// written as the Name attribute of its DefineList, so changing one changes both the lookup
        /// and the output.
        /// </summary>
        public static readonly string button_triggle_type = "Triggle type";
        public static readonly string button_event = "event";
        public static readonly string button_status = "button_status";
        public static readonly string GPIO_NAME = "GPIO_NAME";

        public static readonly string button_triggle_type_dongle = "T_AUDIO_DONGLE_BUTTON_STATE";
        public static readonly string button_event_dongle = "T_AUDIO_DONGLE_APP_CMD";
        public static readonly string button_status_dongle = "T_AUDIO_DONGLE_STATE";

        public static readonly string LED2_LED_NAME = "LED_NAME";
        public static readonly string LED2_LEDOnff = "LEDOnff";
        public static readonly string LED2_LEDIdle = "LEDIdle";
        public static readonly string LED2_led_flash_mode = "led_flash_mode";
        public static readonly string LED2_LED_continue = "LED_continue";
        public static readonly string LED2_LED_non_continue = "LED_non_continue";
        public static readonly string LED2_LED_flash_type = "flash_type";
        
        public static readonly string LED3_STATUS = "LED3_STATUS";
        public static readonly string LED3_MODE = "LED3_MODE";
        public static readonly string LED3_ON = "LED3_ON";
        public static readonly string LED3_OFF = "LED3_OFF";
        public static readonly string LED3_IDLE = "LED3_IDLE";
        public static readonly string LED3_H2L_SHAPE_H = "LED3_H2L_SHAPE_H";
        public static readonly string LED3_H2L_SHAPE_L = "LED3_H2L_SHAPE_L";
        public static readonly string LED3_BREATH_LED_ON = "LED3_BREATH_LED_ON";
        public static readonly string LED3_L2H_SHAPE_H = "LED3_L2H_SHAPE_H";
        public static readonly string LED3_L2H_SHAPE_L = "LED3_L2H_SHAPE_L";
        public static readonly string LED3_BREATH_LED_OFF = "LED3_BREATH_LED_OFF";
        public static readonly string LED3_STATUS_REPEAT = "LED3_STATUS_REPEAT";
        public static readonly string LED3_DEVICE_STATUS_AND_ROLE = "LED3_DEVICE_STATUS_AND_ROLE";

        public static readonly string VOICE_PROMPT_EVENT = "VOICE_PROMPT_EVENT";
                
        /// <summary>
        /// Setting row loaded by the constructor; the header attributes, SettingID, toVersionStr
        /// and the project check in loadLed3StatusRepeat all read it.
        /// </summary>
        private R_CUST_SETTING _rcs;

        /// <summary>
        /// Item groups built by toCustStruct; appendDefine sorts this list in place by cust_id.
        /// </summary>
        public List<Cust_Struct> _listCs;
        /// <summary>
        /// Enum tables written by appendDefineList; the constructor also copies the setting's
        /// image_version into it.
        /// </summary>
        public MMI_Mapping _mm;


        /// <summary>
        /// Throws when no setting row exists for the id. The order of steps matters: _rcs must be
        /// set before the common-item query, which takes its project_id, and _mm must exist before
        /// image_version and the LED3 repeat table are written into it.
        /// </summary>
        public DB2XML(int ct_setting_id)
        {
            DataTable dtr1 = MMI_SQL_Util.query_cust_setting(ct_setting_id);
            if(dtr1.Rows.Count == 0)
            {
                throw new Exception("data_not_found, ct_setting_id="+ ct_setting_id);
            }
            // Writes each column name of the setting table to the console; nothing else uses this
            // loop.
            foreach (var item in dtr1.Columns)
            {
                Console.WriteLine(((DataColumn)item).ColumnName);
            }
            // Only the first row is used if the query returns more than one.
            _rcs = R_CUST_SETTING.toSetting(dtr1.Rows[0]);

            DataTable dtr2 = MMI_SQL_Util.query_cust_item(ct_setting_id);
            DataTable dtr3 = MMI_SQL_Util.query_cust_define_enum(ct_setting_id);
            DataTable dtr_common_item = MMI_SQL_Util.query_common_item(_rcs.project_id, "");

            _listCs = toCustStruct(dtr2, dtr_common_item);

            _mm = toMM(dtr3);

            _mm.image_version = _rcs.image_version;

            loadLed3StatusRepeat();

        }

        /// <summary>
        /// For C_PROJECT.project_id_279 only, replaces the LED3 repeat table with rows from a query
        /// that takes no setting id, keyed by led_status; a status that appears twice keeps its
        /// last is_repeat. For other projects it returns at once, and since toMM does not fill this
        /// table it keeps the contents the new MMI_Mapping was created with.
        /// </summary>
        private void loadLed3StatusRepeat()
        {
            if (_rcs.project_id != C_PROJECT.project_id_279)
            {
                return;
            }
            DataTable dtr = MMI_SQL_Util.query_define_enum_ledv3_repeat_status();

            _mm._dic_LED3_STATUS_repeat.Clear();

            foreach(DataRow dr in dtr.Rows)
            {
                String led_status = dr["led_status"].ToString();
                String is_repeat = dr["is_repeat"].ToString();

                _mm._dic_LED3_STATUS_repeat[led_status] = is_repeat;
            }
        }


        public R_CUST_SETTING CustSetting
        {
            get
            {
                return _rcs;
            }
        }

        public string toVersionStr()
        {
            return _rcs.image_version;
        }

        public int SettingID
        {
            get
            {
                return _rcs.ct_setting_id;
            }
        }

        /// <summary>
        /// Throws if _listCs is null, while an empty list still yields a document with no DefineOut
        /// elements. The element order is header, then all DefineOut groups, then all DefineList
        /// tables, with the last two inside DefineData under ConfigSet. Each call sorts _listCs
        /// again, so repeated calls give the same text.
        /// </summary>
        public string toXML()
        {
            if(_listCs == null)
            {
                throw new Exception("no_data");
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Environment.NewLine);
            sb.Append("<ConfigSet>").Append(Environment.NewLine);
            this.appendHeaderInfo(sb);
            sb.Append("<DefineData>").Append(Environment.NewLine);
            this.appendDefine(sb);
            this.appendDefineList(sb);
            sb.Append("</DefineData>").Append(Environment.NewLine);
            sb.Append("</ConfigSet>").Append(Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// Writes one self-closing header element with single-quoted values concatenated as they
        /// are. date_time uses the pattern yyyy-MM-dd_HH:mm:ss, with an underscore between the date
        /// and the time.
        /// </summary>
        public void appendHeaderInfo(StringBuilder sb)
        {
            sb.Append("<header ");
            sb.Append("image_version_prj='" + _rcs.image_version_prj + "' ");
            sb.Append("cust_version='" + _rcs.cust_version + "' ");
            sb.Append("cust_sub_version='" + _rcs.cust_sub_version + "' ");
            sb.Append("cust_sub2_version='" + _rcs.cust_sub2_version + "' ");
            sb.Append("ct_setting_id='" + _rcs.ct_setting_id.ToString() + "' ");
            sb.Append("project_id='" + _rcs.project_id.ToString() + "' ");
            sb.Append("dsp_tbl_version='" + _rcs.dsp_tbl_version + "' ");
            sb.Append("date_time='" + _rcs.lm_time.ToString("yyyy-MM-dd_HH:mm:ss") + "' ");
            sb.Append("image_version='" + _rcs.image_version + "' ");
            sb.Append(" />").Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes the enum tables in a fixed order. A table with no entries is skipped by the
        /// writer, so its DefineList is absent rather than empty. The three calls with a fourth
        /// argument pass the list built by MMI_Mapping.toInVisibleList, whose entries are marked
        /// visible='N'. flash_type and the LED3 repeat table go through appendDefineList_KV, which
        /// keeps keys and values in place.
        /// </summary>
        public void appendDefineList(StringBuilder sb)
        {
            appendDefineList(sb, button_event, _mm._dicEvent
                , MMI_Mapping.toInVisibleList(_mm._dicEvent, _mm._dicEvent_InVisible));
            appendDefineList(sb, button_triggle_type, _mm._dicTriggle_type);
            appendDefineList(sb, button_status, _mm._dicButtonStatus);

            appendDefineList(sb, button_event_dongle, _mm._dicEvent_dongle);
            appendDefineList(sb, button_triggle_type_dongle, _mm._dicTriggle_type_dongle);
            appendDefineList(sb, button_status_dongle, _mm._dicButtonStatus_dongle);

            // These names are passed as literals whose text equals LED2_LEDOnff and LED2_LEDIdle,
            // the names toMM loads these tables under.
            appendDefineList(sb, "LEDOnff", _mm._dic_LEDOnff);
            appendDefineList(sb, "LEDIdle", _mm._dic_LEDIdle);

            appendDefineList(sb, LED2_LED_NAME, _mm._dic_LED_NAME_v2
                , MMI_Mapping.toInVisibleList(_mm._dic_LED_NAME_v2, _mm._dic_LED_NAME_v2_InVisible));
            appendDefineList(sb, LED2_LED_continue, _mm._dic_LED_continue);
            appendDefineList(sb, LED2_LED_non_continue, _mm._dic_LED_non_continue);

            appendDefineList_KV(sb, LED2_LED_flash_type, _mm._dic_LED_flash_type);
            appendDefineList(sb, LED2_led_flash_mode, _mm._dic_led_flash_mode);

            appendDefineList(sb, LED3_STATUS, _mm._dic_LED3_STATUS
                , MMI_Mapping.toInVisibleList(_mm._dic_LED3_STATUS, _mm._dic_LED3_STATUS_InVisible));
            appendDefineList(sb, LED3_MODE, _mm._dic_LED3_MODE);

            appendDefineList(sb, LED3_DEVICE_STATUS_AND_ROLE, _mm._dic_LED3_DEVICE_STATUS_AND_ROLE);

            appendDefineList(sb, LED3_ON, _mm._dic_LED3_ON);
            appendDefineList(sb, LED3_OFF, _mm._dic_LED3_OFF);
            appendDefineList(sb, LED3_IDLE, _mm._dic_LED3_IDLE);
            appendDefineList(sb, LED3_H2L_SHAPE_H, _mm._dic_LED3_H2L_SHAPE_H);
            appendDefineList(sb, LED3_H2L_SHAPE_L, _mm._dic_LED3_H2L_SHAPE_L);
            appendDefineList(sb, LED3_BREATH_LED_ON, _mm._dic_LED3_BREATH_LED_ON);
            appendDefineList(sb, LED3_L2H_SHAPE_H, _mm._dic_LED3_L2H_SHAPE_H);
            appendDefineList(sb, LED3_L2H_SHAPE_L, _mm._dic_LED3_L2H_SHAPE_L);
            appendDefineList(sb, LED3_BREATH_LED_OFF, _mm._dic_LED3_BREATH_LED_OFF);

            appendDefineList_KV(sb, LED3_STATUS_REPEAT, _mm._dic_LED3_STATUS_repeat);

            appendDefineList(sb, VOICE_PROMPT_EVENT, _mm._dic_VP_Event);

            appendDefineList(sb, GPIO_NAME, _mm._dicGPIO);

        }


        /// <summary>
        /// Writes each pair with the dictionary key as key and the value as value; for example,
        /// led_status S1 with is_repeat 1 becomes &lt;enum key="S1" value='1' /&gt;. An empty table
        /// writes nothing.
        /// </summary>
        private static void appendDefineList_KV(StringBuilder sb, string name, Dictionary<String, String> dic)
        {
            if (dic.Count == 0)
            {
                return;
            }
            sb.Append("<DefineList Name='" + name + "' >").Append(Environment.NewLine);
            foreach (KeyValuePair<String, String> item in dic)
            {
                sb.Append("<enum key=\"" + item.Key + "\" value='" + item.Value + "' />").Append(Environment.NewLine);
            }
            sb.Append("</DefineList>").Append(Environment.NewLine);
        }

        /// <summary>
        /// Unlike appendDefineList_KV, this writes the dictionary Value as key and the Key as
        /// value. A pair loaded by the string loader as key_text to value_data therefore comes out
        /// with value_data in key and key_text in value. An empty table writes nothing.
        /// </summary>
        private static void appendDefineList(StringBuilder sb, string name, Dictionary<String, String> dic)
        {
            if (dic.Count == 0)
            {
                return;
            }
            sb.Append("<DefineList Name='" + name + "' >").Append(Environment.NewLine);
            foreach (KeyValuePair<String, String> item in dic)
            {
                sb.Append("<enum key=\"" + item.Value + "\" value='" + item.Key.ToString() + "' />").Append(Environment.NewLine);
            }
            sb.Append("</DefineList>").Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes the name string as key and the byte as uppercase hex with no padding, so 10
        /// becomes 0xA and 255 becomes 0xFF. An entry whose byte is in listInVisible also gets
        /// visible='N'; a null list marks nothing.
        /// </summary>
        private static void appendDefineList(StringBuilder sb, string name, Dictionary<byte, string> dic, List<byte> listInVisible = null)
        {
            if (dic.Count == 0)
            {
                return;
            }
            sb.Append("<DefineList Name='" + name + "' >").Append(Environment.NewLine);
            foreach (KeyValuePair<byte, string> item in dic)
            {
                string extandStr = "";
                if(listInVisible!=null && listInVisible.Contains(item.Key))
                {
                    extandStr = "visible='N'";
                }

                sb.Append("<enum key=\"" + item.Value + "\" value='0x" + item.Key.ToString("X") + "' "+ extandStr + " />").Append(Environment.NewLine);
            }
            sb.Append("</DefineList>").Append(Environment.NewLine);
        }

        /// <summary>
        /// Works like the byte overload but for ushort keys; for example, 4096 becomes 0x1000.
        /// </summary>
        private static void appendDefineList(StringBuilder sb, string name, Dictionary<ushort, string> dic, List<ushort> listInVisible=null)
        {
            if (dic.Count == 0)
            {
                return;
            }
            sb.Append("<DefineList Name='" + name + "' >").Append(Environment.NewLine);
            foreach (KeyValuePair<ushort, string> item in dic)
            {
                string extandStr = "";
                if (listInVisible != null && listInVisible.Contains(item.Key))
                {
                    extandStr = "visible='N'";
                }
                sb.Append("<enum key=\"" + item.Value + "\" value='0x" + item.Key.ToString("X") + "' " + extandStr + " />").Append(Environment.NewLine);
            }
            sb.Append("</DefineList>").Append(Environment.NewLine);
        }

        public void appendDefine(StringBuilder sb)
        {
            // Sorts in ascending cust_id order. Subtracting two byte ids gives a value between
            // -255 and 255, so the comparison cannot overflow. This sort changes the shared list
            // for later callers too.
            _listCs.Sort((x, y) => x.cust_id-y.cust_id);

            foreach (Cust_Struct cs in _listCs)
            {
                sb.Append("<DefineOut ID='" + cs.cust_id.ToString() + "' Name='" + cs.category + "' >").Append(Environment.NewLine);
                foreach (Cust_Struct.Cust_Struct_item item in cs.items)
                {
                    
                    // Item names are suffixed with their group id, so item VOL in group 3 is
                    // written as VOL_3; the same item name in different groups therefore stays
                    // distinct.
                    String name = item.name + "_" + cs.cust_id.ToString();

                    StringBuilder sb1 = new StringBuilder();
                    sb1.Append("Name='" + name).Append("' ");
                    sb1.Append("Type='" + item.type.ToString()).Append("' ");
                    sb1.Append("Width='" + item.width.ToString()).Append("' ");
                    sb1.Append("DefValue='" + item.getValueStr()).Append("' ");

                    // Unit, Min_value and Max_value are written only when non-empty. toCustStruct
                    // fills them with ToString on row cells, which gives an empty string rather
                    // than null for a DBNull cell.
                    if (item.unit.Length > 0)
                    {
                        sb1.Append("Unit='" + item.unit + "' ");
                    }

                    if (item.min_vaule.Length > 0)
                    {
                        sb1.Append("Min_value='" + item.min_vaule + "' ");
                    }

                    if (item.max_value.Length > 0)
                    {
                        sb1.Append("Max_value='" + item.max_value + "' ");
                    }

                    // Display_Name and Desc use double quotes and pass through
                    // removeInvalidXmlChar. These and the later optional attributes are
                    // null-checked because toCustStruct sets them only for items that have a
                    // matching common-item row.
                    if (item.display_name!=null && item.display_name.Length > 0)
                    {
                        sb1.Append("Display_Name=\"" + removeInvalidXmlChar(item.display_name)).Append("\" ");
                    }

                    
                    if (item.display_description!=null && item.display_description.Length > 0)
                    {
                        sb1.Append("Desc=\"" + removeInvalidXmlChar(item.display_description)).Append("\" ");
                    }

                    if (item.enum_!=null && item.enum_.Length>0)
                    {
                        sb1.Append("Enum='" + item.enum_).Append("' ");
                    }

                    if (item.display_category != null && item.display_category.Length > 0)
                    {
                        sb1.Append("Display_Category='" + item.display_category).Append("' ");
                    }

                    if (item.comm_attr != null && item.comm_attr.Length > 0)
                    {
                        sb1.Append("comm_attr=\"" + item.comm_attr).Append("\" ");
                    }

                    sb.Append("<OutList " + sb1.ToString() + " />").Append(Environment.NewLine);
                }
                sb.Append("</DefineOut>").Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Fills each table by scanning all definition rows for its enum name, so a name with no
        /// rows leaves its table empty and appendDefineList later skips it. The three button tables
        /// strip a prefix from stored names; for example, with prefix APP_MMI_, APP_MMI_POWER_ON is
        /// stored as POWER_ON.
        /// </summary>
        public static MMI_Mapping toMM(DataTable dt)
        {
            MMI_Mapping mm = new MMI_Mapping();
            loadKeyValue(mm._dicTriggle_type, dt, button_triggle_type, "BUTTON_");
            loadKeyValue(mm._dicEvent, dt, button_event, "APP_MMI_");
            loadKeyValue(mm._dicButtonStatus, dt, button_status, "MMI_STATE_");

            loadKeyValue(mm._dicTriggle_type_dongle, dt, button_triggle_type_dongle);
            loadKeyValue(mm._dicEvent_dongle, dt, button_event_dongle);
            loadKeyValue(mm._dicButtonStatus_dongle, dt, button_status_dongle);

            loadKeyValue(mm._dic_LED_NAME_v2, dt, LED2_LED_NAME);
            loadKeyValue(mm._dic_LEDOnff, dt, LED2_LEDOnff);
            loadKeyValue(mm._dic_LEDIdle, dt, LED2_LEDIdle);

            loadKeyValue(mm._dic_led_flash_mode, dt, LED2_led_flash_mode);
            loadKeyValue(mm._dic_LED_continue, dt, LED2_LED_continue);
            loadKeyValue(mm._dic_LED_non_continue, dt, LED2_LED_non_continue);
            loadKeyValue(mm._dic_LED_flash_type, dt, LED2_LED_flash_type);

            loadKeyValue(mm._dic_LED3_STATUS, dt, LED3_STATUS);
            loadKeyValue(mm._dic_LED3_MODE, dt, LED3_MODE);

            loadKeyValue(mm._dic_LED3_DEVICE_STATUS_AND_ROLE, dt, LED3_DEVICE_STATUS_AND_ROLE);
            loadKeyValue(mm._dic_LED3_ON, dt, LED3_ON);
            loadKeyValue(mm._dic_LED3_OFF, dt, LED3_OFF);
            loadKeyValue(mm._dic_LED3_IDLE, dt, LED3_IDLE);
            loadKeyValue(mm._dic_LED3_H2L_SHAPE_H, dt, LED3_H2L_SHAPE_H);
            loadKeyValue(mm._dic_LED3_H2L_SHAPE_L, dt, LED3_H2L_SHAPE_L);
            loadKeyValue(mm._dic_LED3_BREATH_LED_ON, dt, LED3_BREATH_LED_ON);
            loadKeyValue(mm._dic_LED3_L2H_SHAPE_H, dt, LED3_L2H_SHAPE_H);
            loadKeyValue(mm._dic_LED3_L2H_SHAPE_L, dt, LED3_L2H_SHAPE_L);
            loadKeyValue(mm._dic_LED3_BREATH_LED_OFF, dt, LED3_BREATH_LED_OFF);

            loadKeyValue(mm._dic_VP_Event, dt, VOICE_PROMPT_EVENT);

            mm._dicEvent_InVisible = mm._dicEvent;
            mm._dic_LED_NAME_v2_InVisible = mm._dic_LED_NAME_v2;
            mm._dic_LED3_STATUS_InVisible = mm._dic_LED3_STATUS;

            loadKeyValue(mm._dicGPIO, dt, GPIO_NAME);

            return mm;
        }

        /// <summary>
        /// Adds key_text to value_data for each row whose enum_name equals the argument. Equals is
        /// called on the cell object, so a DBNull cell never matches. A repeated key_text keeps the
        /// last row's value.
        /// </summary>
        private static void loadKeyValue(Dictionary<string, string> dic, DataTable dt, string enum_name)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["enum_name"].Equals(enum_name))
                {
                    string key_text = dr["key_text"].ToString();
                    string value_data = dr["value_data"].ToString();
                    dic[key_text] = value_data;
                }
            }
        }

        /// <summary>
        /// Convert.ToByte throws for key_data outside 0 to 255 or for a non-numeric cell, which
        /// aborts the whole load. The prefix must start the name for the check to pass, but Replace
        /// then removes every occurrence; with prefix BUTTON_, BUTTON_X_BUTTON_Y becomes X_Y. A
        /// repeated key keeps the last row.
        /// </summary>
        private static void loadKeyValue(Dictionary<byte, string> dic, DataTable dt, string enum_name, string prefix_replace = "")
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["enum_name"].Equals(enum_name))
                {
                    byte key_data = Convert.ToByte(dr["key_data"]);
                    string value_data = dr["value_data"].ToString();

                    if (prefix_replace.Length > 0 && value_data.StartsWith(prefix_replace))
                    {
                        value_data = value_data.Replace(prefix_replace, "");
                    }
                    dic[key_data] = value_data;
                }
            }
        }


        /// <summary>
        /// Works like the byte loader, except that Convert.ToUInt16 accepts keys from 0 to 65535.
        /// </summary>
        private static void loadKeyValue(Dictionary<ushort, string> dic, DataTable dt, string enum_name, string prefix_replace = "")
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["enum_name"].Equals(enum_name))
                {
                    ushort key_data = Convert.ToUInt16(dr["key_data"]);
                    string value_data = dr["value_data"].ToString();
                    if (prefix_replace.Length > 0 && value_data.StartsWith(prefix_replace))
                    {
                        value_data = value_data.Replace(prefix_replace, "");
                    }
                    dic[key_data] = value_data;
                }
            }
        }



        /// <summary>
        /// Groups item rows by cust_id into Cust_Struct objects, returned in the order each id
        /// first appears, with the category taken from that first row. Common-item rows are indexed
        /// by name_ and cust_id joined with a comma, so item VOL in group 3 uses key VOL,3. A match
        /// copies its display fields onto the item, and a null dtr_common_item leaves those fields
        /// unset.
        /// </summary>
        public static List<Cust_Struct> toCustStruct(DataTable dt, DataTable dtr_common_item = null)
        {
            List<Cust_Struct> li = new List<Cust_Struct>();

            Dictionary<String, DataRow> dic_common_item = new Dictionary<string, DataRow>();
            if (dtr_common_item != null)
            {
                foreach(DataRow dtr in dtr_common_item.Rows)
                {
                    // A later common-item row with the same name and cust_id replaces the earlier
                    // one.
                    string key = dtr["name_"]?.ToString() + "," + dtr["cust_id"]?.ToString();
                    dic_common_item[key] = dtr;
                }
            }

            Dictionary<byte,Cust_Struct> dic=new Dictionary<byte,Cust_Struct>();

            foreach (DataRow dr in dt.Rows)
            {
                // Throws if cust_id is not numeric or lies outside 0 to 255, because it is
                // converted to byte.
                byte cust_id = Convert.ToByte(dr["cust_id"]);
                String category = dr["category"].ToString();

                Cust_Struct cs = null;
                if (dic.ContainsKey(cust_id))
                {
                    cs = dic[cust_id];
                }
                else
                {
                    cs = new Cust_Struct();
                    cs.cust_id = cust_id;
                    cs.category = category;
                    dic[cust_id] = cs;
                    li.Add(cs);
                }

                Cust_Struct.Cust_Struct_item cssi = new Cust_Struct.Cust_Struct_item();
                // data_type is parsed case-insensitively. A name that is not in
                // Cust_Struct_item_type throws and stops the whole load.
                cssi.type = (Cust_Struct.Cust_Struct_item_type)Enum.Parse(typeof(Cust_Struct.Cust_Struct_item_type), dr["data_type"].ToString(), true);
                cssi.name = dr["name_"].ToString();
                cssi.width = Convert.ToInt32(dr["width"]);
                // value_str and default_value are both filled from the default_value column.
                cssi.value_str = dr["default_value"].ToString();
                cssi.unit = dr["unit"].ToString();
                cssi.min_vaule = dr["min_vaule"].ToString();
                cssi.max_value = dr["max_value"].ToString();
                cssi.default_value = dr["default_value"].ToString();

                String item_key = dr["name_"]?.ToString() + "," + dr["cust_id"]?.ToString();
                if (dic_common_item.ContainsKey(item_key))
                {
                    DataRow dtr_a = dic_common_item[item_key];
                    cssi.display_name = dtr_a["display_name"].ToString();
                    cssi.display_category = dtr_a["display_category"].ToString();
                    cssi.display_description = dtr_a["display_description"].ToString();
                    cssi.enum_ = dtr_a["enum_"].ToString();
                    cssi.comm_attr = dtr_a["comm_attr"].ToString();
                }

                cs.items.Add(cssi);
            }

            return li;
        }


    }
}
