using System;
using System.Collections.Generic;
using System.Xml;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.mmi_util
{
    /// <summary>
    /// One part's entry of product_info.xml.enc, the file DownloadProductInfo writes from
    /// c_part_no into the config folder.
    /// </summary>
    public class ProductInfo
    {
        public int part_id;
        public int project_id;
        public int pa;
        public int eco;
        public string part_name;
        public string eco_name;
        public string package_type;
        public FlashSize flash_size;
        public int led_number;
        /// <summary>
        /// GPIOs the part does not bring out; product_info.xml carries none, so all are visible.
        /// </summary>
        public List<byte> invisible_gpio = new List<byte>();

        public bool isGPIOVisible(byte gpio)
        {
            return !invisible_gpio.Contains(gpio);
        }

        /// <summary>
        /// Finds the part by project, PA and ECO; throws when the file or the part is missing.
        /// </summary>
        public static ProductInfo getProductInfo(byte project_id, byte pa, byte eco)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(Utils.unzipDecrypt(FullImageFindXML.output_dir_config + FullImageFindXML._product_info_filename_enc));
            foreach (XmlElement e in xml.SelectNodes("/data/product_infos/product_info"))
            {
                if (Convert.ToInt32(e.GetAttribute("project_id")) == project_id
                    && Convert.ToInt32(e.GetAttribute("pa")) == pa
                    && Convert.ToInt32(e.GetAttribute("eco")) == eco)
                {
                    return new ProductInfo
                    {
                        part_id = Convert.ToInt32(e.GetAttribute("part_id")),
                        project_id = project_id,
                        pa = pa,
                        eco = eco,
                        part_name = e.GetAttribute("part_name"),
                        eco_name = e.GetAttribute("eco_name"),
                        package_type = e.GetAttribute("package_type"),
                        flash_size = (FlashSize)Convert.ToInt32(e.GetAttribute("flash_size")),
                        led_number = Convert.ToInt32(e.GetAttribute("led_number"))
                    };
                }
            }
            throw new Exception("product_info_not_found, project_id=" + project_id + ", pa=" + pa + ", eco=" + eco);
        }
    }
}
