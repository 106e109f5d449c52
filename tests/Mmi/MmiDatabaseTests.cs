using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using MySql.Data.MySqlClient;
using WeldaRex;
using WeldaRex.mmi_db;
using WeldaRex.mmi_db.dao;
using WeldaRex.mmi_excel2xml;
using Xunit;

namespace Tests.Mmi
{
    /// <summary>Runs against the MariaDB that .ci/start-mariadb.sh starts (database and user mmi; mysql_server_ip unset, so this machine).</summary>
    public class MmiDatabaseTests
    {
        const int Project = 90;

        static MmiDatabaseTests()
        {
            using (MySqlConnection conn = MySQLUtil.getConn())
            {
                var cmd = new MySqlCommand("replace into c_project (project_id, project_name, image_version_prj, is_visible) values (@id, 'TEST_PRJ', '3', 'Y')", conn);
                cmd.Parameters.AddWithValue("@id", Project);
                cmd.ExecuteNonQuery();
            }
        }

        static R_CUST_SETTING Setting(R_CUST_SETTING.SettingType type, List<MMI_Excel2XML.UI_Setting_Item> items)
        {
            var rcs = new R_CUST_SETTING
            {
                project_id = Project, cust_version = "3", cust_sub_version = "12", cust_sub2_version = "0", dsp_tbl_version = "33",
                comment_text = "test", lm_user = "tester", lm_time = DateTime.Now, display_template_name = "",
                image_version = "3.3.12.0.0.0", setting_type = type
            };
            rcs.listUI.AddRange(items);
            return rcs;
        }

        static MMI_Excel2XML Design()
        {
            string path = MmiExcel2XmlTests.DesignWorkbook();
            var e2x = new MMI_Excel2XML(path);
            File.Delete(path);
            return e2x;
        }

        [Fact]
        public void CustomerSettingIsStoredReadBackAsXmlAndDeleted()
        {
            var e2x = Design();
            R_CUST_SETTING rcs = Setting(R_CUST_SETTING.SettingType.CT, e2x.toCustItem());
            byte[] image = { 0x0C, 0x07, 0xAA, 0x55 };
            rcs.dic_img_data[FileSystemTable.ImageName.CUST_DEFAULT.ToString()] = image;

            MMI_SQL_Util.add_cust_setting(rcs);
            int id = rcs.ct_setting_id;
            try
            {
                Assert.Equal(image, MMI_SQL_Util.query_image(id, FileSystemTable.ImageName.CUST_DEFAULT));
                Assert.Equal(id, MMI_SQL_Util.query_last_setting_id(Project, "CT"));
                DataTable items = MMI_SQL_Util.query_cust_item(id);
                Assert.Equal(2, items.Rows.Count);
                Assert.Equal("0x0C", items.Rows[0]["user_value_l"]);

                var xml = new XmlDocument();
                xml.LoadXml(new DB2XML(id).toXML());
                var header = (XmlElement)xml.SelectSingleNode("ConfigSet/header");
                Assert.Equal("3", header.GetAttribute("image_version_prj"));
                Assert.Equal("12", header.GetAttribute("cust_sub_version"));
                Assert.Equal("3", ((XmlElement)xml.SelectSingleNode("ConfigSet/DefineData/DefineOut[@ID='12']/*[@Name='volume_12']")).GetAttribute("DefValue"));

                // The customer XML of every active CT setting is written encrypted, once, and found by image version.
                using (new OutputBase())
                {
                    Assert.True(new DownloadCustXML().UpdateCount >= 1);
                    Assert.Equal(0, new DownloadCustXML().UpdateCount);
                    xml.LoadXml(FullImageFindXML.findXML_cust_data("3.3.12.0.0.0"));
                    Assert.Equal(id.ToString(), ((XmlElement)xml.SelectSingleNode("ConfigSet/header")).GetAttribute("ct_setting_id"));
                }
            }
            finally
            {
                MMI_SQL_Util.del_cust_setting(id);
            }
            Assert.Equal(0, MMI_SQL_Util.query_cust_setting(id).Rows.Count);
            Assert.Equal(0, MMI_SQL_Util.query_cust_item(id).Rows.Count);
        }
    
        [Fact]
        public void DisplayTreeIsCopiedFromCustomerAndDspSettingsAndMapped()
        {
            var e2x = Design();
            R_CUST_SETTING ct = Setting(R_CUST_SETTING.SettingType.CT, e2x.toCustItem());
            R_CUST_SETTING dp = Setting(R_CUST_SETTING.SettingType.DP, e2x._listDspp);
            MMI_SQL_Util.add_cust_setting(ct, dp);
            // A display template (CDM) over the two, then a copy of it without its first item.
            R_CUST_SETTING template = Setting(R_CUST_SETTING.SettingType.CDM, e2x.toCustItem());
            template.display_template_name = "TPL";
            template.listRef.Add(ct);
            template.listRef.Add(dp);
            MMI_SQL_Util.add_cust_setting(template);
            int cdm = -1;
            try
            {
                Assert.Equal(template.ct_setting_id, MMI_SQL_Util.is_display_tree_exist(ct.ct_setting_id, dp.ct_setting_id));
                int removed = Convert.ToInt32(MMI_SQL_Util.query_cust_item(template.ct_setting_id).Rows[0]["ct_item_id"]);
                MMI_SQL_Util.copy_as_display_tree(template.ct_setting_id, "TPL2", "copied", ct.ct_setting_id, dp.ct_setting_id, new List<int> { removed });
                DataTable copies = MMI_SQL_Util.query_cust_setting("", "", "TEST_PRJ", "copied", false, "CDM");
                Assert.Equal(1, copies.Rows.Count);
                cdm = Convert.ToInt32(copies.Rows[0]["ct_setting_id"]);
                DataTable items = MMI_SQL_Util.query_cust_item(cdm);
                Assert.Equal(1, items.Rows.Count);
                Assert.Equal("volume", items.Rows[0]["name_"]);
                Assert.Equal(2, MMI_SQL_Util.query_ref_setting(cdm).Rows.Count);
                Assert.Equal(new List<string> { "TPL", "TPL2" }, MMI_SQL_Util.query_display_template_name(Project));
                Assert.True(MMI_SQL_Util.has_display_tree_new_version(Project));

                // The DSP parameter XML of the active DP setting is written once under its table version.
                using (new OutputBase())
                {
                    Assert.True(new DownloadDspParam().UpdateCount >= 1);
                    Assert.Equal(0, new DownloadDspParam().UpdateCount);
                    var xml = new XmlDocument();
                    xml.LoadXml(WeldaRex.Utils.unzipDecrypt(DB2StructUtil.getDspParamXmlFilename(33)));
                    Assert.Equal(dp.ct_setting_id.ToString(), ((XmlElement)xml.SelectSingleNode("ConfigSet/header")).GetAttribute("ct_setting_id"));
                    Assert.Equal("33", ((XmlElement)xml.SelectSingleNode("ConfigSet/DefineData/DefineOut[@ID='30']/OutList[@Name='TblVer']")).GetAttribute("DefValue"));
                }

                var mi = new R_MAPPING_INFO
                {
                    ct_setting_id = cdm, project_id = Project, part_id = 1, pa = 0x21, eco = 0x02, pa_name = "PA01", eco_name = "ECO_A",
                    cust_data_version = "3.3.12.0.0.0", dsp_param_version = "3.3.0.0.33.0", mcu_version = "1.2.3", dsp_version = "4.5.6",
                    dha_version = "", audio_data_version = "", mp_data_version = "", ha_parameter_version = "", lm_user = "tester", is_active = "Y",
                    items = new List<R_MAPPING_INFO_ITEM> { new R_MAPPING_INFO_ITEM { cust_id = "12", name_ = "volume", visible_ = "Y", user_value_l = "9", user_value_r = "8" } }
                };
                MMI_SQL_Util.add_mapping_info(false, mi);
                R_MAPPING_INFO back = MMI_SQL_Util.query_mapping_info(mi.mapping_id);
                Assert.Equal(new object[] { cdm, 0x21, "PA01", "1.2.3", "Y" }, new object[] { back.ct_setting_id, back.pa, back.pa_name, back.mcu_version, back.is_active });
                Assert.Equal("9", MMI_SQL_Util.query_mapping_info_item(mi.mapping_id).Rows[0]["user_value_l"]);
                MMI_SQL_Util.update_mapping_active(new List<int> { mi.mapping_id }, false);
                Assert.Equal("N", MMI_SQL_Util.query_mapping_info(mi.mapping_id).is_active);
                MMI_SQL_Util.del_mapping_info(mi.mapping_id);
                Assert.Throws<Exception>(() => MMI_SQL_Util.query_mapping_info(mi.mapping_id));
                Assert.Equal(0, MMI_SQL_Util.query_mapping_info_item(mi.mapping_id).Rows.Count);
            }
            finally
            {
                foreach (int id in new[] { ct.ct_setting_id, dp.ct_setting_id, template.ct_setting_id, cdm })
                    MMI_SQL_Util.del_cust_setting(id);
            }
        }
    }
}
