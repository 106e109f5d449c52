/*
 * Keeps an index of mapping entries, read from a plain or ".enc" encrypted XML file, that tie a
 * product (project id, PA, ECO) and its firmware or data versions to a config XML file under
 * output_dir. Entries live in _dicMI under the key "project_id,PA,ECO". find and findXmlFilename
 * resolve a device description to an entry, trying exact version matches first and then a nearest
 * or newest candidate, and may rewrite the caller's item along the way. addMappingItem merges new
 * entries, ToString rebuilds the XML from the index, and saveToDisk writes it encrypted back to
 * the file given to the constructor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using WeldaRex.enum_struct;

namespace WeldaRex.mmi_excel2xml
{
    public class ImageXmlMapping
    {
        /// <summary>
        /// The key is project_id, PA and ECO as decimal text joined by commas, e.g. "5,26,3"; each
        /// list holds that product's entries in file or insertion order.
        /// </summary>
        private Dictionary<string, List<MappingItem>> _dicMI = new Dictionary<string, List<MappingItem>>();

        /// <summary>
        /// Taken once when the object is created. Entries added later without their own timestamp
        /// get this value, and its fixed-width digits sort as text in time order.
        /// </summary>
        private string _time_stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        private LogBinMsg _log = LogBinMsg.getLog();
        private string _filename = "";
        public ImageXmlMapping()
        {

        }
        public ImageXmlMapping(string filename)
        {
            _dicMI = new Dictionary<string, List<MappingItem>>();
            _time_stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            _log = LogBinMsg.getLog();
            _filename = "";
            _filename = filename;
            // A missing file leaves the index empty but keeps the name, so saveToDisk later
            // creates that file.
            if (!File.Exists(filename))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            if (filename.EndsWith(".enc"))
            {
                string xml = WeldaRex.Utils.unzipDecrypt(filename);
                doc.LoadXml(xml);
            }
            else
            {
                doc.Load(filename);
            }

            XmlNodeList list = doc.DocumentElement.GetElementsByTagName("product");
            if (list == null)
            {
                return;
            }

            foreach (XmlNode node in list)
            {
                // Get Element
                if (node is XmlElement == false)
                {
                    continue;
                }
                XmlElement element = (XmlElement)node;

                string project_id = element.GetAttribute("project_id");
                byte sw = Utils.toByte(element.GetAttribute("pa"));
                byte hw = Utils.toByte(element.GetAttribute("eco"));
                // Products without a project_id are filed under project_id_267g.
                if (project_id.Length == 0)
                {
                    project_id = mmi_db.dao.C_PROJECT.project_id_267g.ToString();
                }
                string key = project_id + "," + sw + "," + hw;

                // A second product element with the same key starts a fresh list, dropping the
                // entries read for the first one.
                _dicMI[key] = new List<MappingItem>();

                parseItem(key, element);

            }
        }
        public void clearData()
        {
            _dicMI.Clear();
        }
        /// <summary>
        /// Sorts all entries newest first by comparing timestamp strings, which orders correctly
        /// for the yyyyMMdd_HHmmss form; returns "" when the index is empty.
        /// </summary>
        public string getLastTimestamp()
        {
            List<MappingItem> list = getAllMappingItem();
            list.Sort(delegate (MappingItem x, MappingItem y)
            {
                int a = y.time_stamp.CompareTo(x.time_stamp);
                return a;
            });

            if (list.Count > 0)
            {
                return list[0].time_stamp;
            }
            return "";
        }

        public List<MappingItem> getAllMappingItem()
        {
            List<MappingItem> listALl = new List<MappingItem>();
            foreach (KeyValuePair<string, List<MappingItem>> kv in _dicMI)
            {
                listALl.AddRange(kv.Value);
            }
            return listALl;
        }

        public void saveToDisk()
        {
            Utils.zipEntrypt(_filename, this.ToString());
        }
        /// <summary>
        /// Reports whether the product already holds an entry with the same cust/DSP version pair
        /// or the same MCU/DSP/DHA triple, and copies that entry's file name into mi; unlike find,
        /// it does not check the file on disk.
        /// </summary>
        public bool exist(MappingItem mi)
        {
            string key = mi.getKey();
            if (_dicMI.ContainsKey(key))
            {
                foreach (MappingItem item in _dicMI[key])
                {
                    if (mi.cust_data_version.Length > 0 && mi.dsp_param_version.Length > 0
                     && mi.cust_data_version.Equals(item.cust_data_version)
                     && mi.dsp_param_version.Equals(item.dsp_param_version))
                    {
                        mi.xml_filename = item.xml_filename;
                        return true;
                    }
                    else if (mi.mcu_version_info.Length > 0 && mi.dsp_version_info.Length > 0
                        && item.mcu_version_info.Equals(mi.mcu_version_info)
                        && item.dsp_version_info.Equals(mi.dsp_version_info)
                        && item.dha_version_info.Equals(mi.dha_version_info))
                    {
                        mi.xml_filename = item.xml_filename;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves the product key with up to two fallbacks, then looks for an exact version match
        /// whose file exists, and otherwise picks a nearest candidate; returns null when mi has
        /// neither a cust data version nor an MCU version.
        /// </summary>
        public MappingItem find(MappingItem mi)
        {
            string key = mi.getKey();
            if (!_dicMI.ContainsKey(key))
            {
                // The 279c_ha project reuses the 279c mappings; mi.project_id is rewritten, so
                // callers see the changed id afterwards.
                if (mi.project_id.Equals("" + mmi_db.dao.C_PROJECT.project_id_279c_ha))
                {
                    key = mmi_db.dao.C_PROJECT.project_id_279c + "," + mi.PA + "," + mi.ECO;
                    mi.project_id = "" + mmi_db.dao.C_PROJECT.project_id_279c;
                }

                if (!_dicMI.ContainsKey(key))
                {
                    // The last fallback maps the ECO through VersionCheckUtil and stores the
                    // result in mi.ECO; the project id used here may already be the rewritten one.
                    byte pid = Utils.toByte(mi.project_id);
                    byte eco = VersionCheckUtil.getDatabaseECO(pid, mi.ECO);
                    mi.ECO = eco;
                    key = pid + "," + mi.PA + "," + eco;
                }

                if (!_dicMI.ContainsKey(key))
                {
                    throw new Exception("Info not found : " + mi.project_id + ", 0x" + mi.PA.ToString("X").PadLeft(2, '0') + ", 0x" + mi.ECO.ToString("X").PadLeft(2, '0'));
                }


            }
            // An exact match means either both cust data and DSP param versions are equal, or the
            // MCU, DSP and DHA strings are all equal. mi.xml_filename is set even when the file is
            // absent, and the loop then continues.
            List<MappingItem> list = _dicMI[key];

            foreach (MappingItem item in list)
            {
                if (mi.cust_data_version.Length > 0 && mi.dsp_param_version.Length > 0
                    && mi.cust_data_version.Equals(item.cust_data_version)
                    && mi.dsp_param_version.Equals(item.dsp_param_version))
                {
                    mi.xml_filename = item.xml_filename;
                    if (File.Exists(FullImageFindXML.output_dir + item.xml_filename))
                    {
                        return item;
                    }
                }
                if (mi.mcu_version_info.Length > 0 && mi.dsp_version_info.Length > 0
                    && mi.mcu_version_info.Equals(item.mcu_version_info)
                    && mi.dsp_version_info.Equals(item.dsp_version_info)
                    && mi.dha_version_info.Equals(item.dha_version_info))
                {
                    mi.xml_filename = item.xml_filename;
                    if (File.Exists(FullImageFindXML.output_dir + item.xml_filename))
                    {
                        return item;
                    }
                }
            }

            // With no exact match on disk, cust data versions take precedence over MCU versions
            // for the fallback search.
            if (mi.cust_data_version.Length > 0)
            {
                return findLastByCustDataVersion(mi, list);
            }
            else if (mi.mcu_version_info.Length > 0)
            {
                return findLastByMCUVersion(mi, list);
            }
            return null;
        }

        /// <summary>
        /// Picks the entry whose imageVersion2Long value is closest to mi's cust data version; an
        /// exact hit ends the loop, and on a tie the first entry seen wins (differences 10, 4, 4
        /// keep the first 4). It then reconciles the DSP table version. It keeps the entry if its
        /// XML header matches; otherwise it loads a standalone DSP param file; otherwise it
        /// searches related entries for XML with that table version.
        /// </summary>
        private MappingItem findLastByCustDataVersion(MappingItem mi, List<MappingItem> list)
        {
            List<MappingItem> listTmp = new List<MappingItem>();
            long diff = long.MaxValue;
            MappingItem mi_near = null;

            foreach (MappingItem item in list)
            {
                // listTmp gathers entries that isCodeVersionMatchFirst2 accepts for both versions;
                // because of the break below, it only holds entries seen before an exact hit.
                if (VersionCheckUtil.isCodeVersionMatchFirst2(mi.cust_data_version, item.cust_data_version)
                 && VersionCheckUtil.isCodeVersionMatchFirst2(mi.dsp_param_version, item.dsp_param_version))
                {
                    listTmp.Add(item);
                }

                long d = (long)(Utils.imageVersion2Long(mi.cust_data_version) - Utils.imageVersion2Long(item.cust_data_version));
                if (d == 0)
                {
                    mi_near = item;
                    break;
                }
                else if (Math.Abs(d) < diff)
                {
                    mi_near = item;
                    diff = Math.Abs(d);
                }
            }

            if (mi_near == null)
            {
                return null;
            }
            // The decrypted XML is stored on the list entry itself, so it stays there for later
            // callers.
            string xml = WeldaRex.Utils.unzipDecrypt(FullImageFindXML.output_dir + mi_near.xml_filename);
            mi_near.xml = xml;
            byte dsp_tbl_ver = fecth_dsp_tbl_version(xml);
            if (dsp_tbl_ver == mi.dsp_tbl_version)
            {
                mi_near.dsp_tbl_version = dsp_tbl_ver;
                return mi_near;
            }
            else
            {
                // Working on a copy keeps the DSP table override below off the stored entry.
                mi_near = mi_near.copy();
                string filename = mmi_db.DB2StructUtil.getDspParamXmlFilename(mi.dsp_tbl_version);
                if (File.Exists(filename))
                {
                    mi_near.dsp_tbl_version = mi.dsp_tbl_version;
                    mi_near.xml_full_dsp_param = WeldaRex.Utils.unzipDecrypt(filename);
                    return mi_near;
                }

                // listTmp 排序
                listTmp.Sort(delegate (MappingItem x, MappingItem y)
                {
                    int a = y.time_stamp.CompareTo(x.time_stamp); //日期由近到遠排序
                    return a;
                });
                // When listTmp is empty, the copy is returned without any DSP override and without
                // searching the other products.
                if (listTmp.Count > 0)
                {
                    // 比對 dsp_tbl_version，取出該 xml
                    bool bSucc = find_dsp_tbl(mi.dsp_tbl_version, listTmp, mi_near);
                    if (!bSucc)
                    {
                        // 若沒有找到，再比對整個 _dicMI
                        foreach (KeyValuePair<string, List<MappingItem>> kv in _dicMI)
                        {
                            // StartsWith on the raw key also matches longer project ids, e.g.
                            // project "1" covers keys starting with "12,".
                            if (kv.Key.StartsWith(mi.project_id))
                            {                                
                                bSucc = find_dsp_tbl(mi.dsp_tbl_version, kv.Value, mi_near);
                                if (bSucc)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (bSucc == false)
                    {
                        return null;
                    }

                }
            }
            return mi_near;
        }

        /// <summary>
        /// Decrypts each listed entry in order and takes the first whose header table version
        /// equals the requested one, copying that version, its DSP param version and the full XML
        /// onto mi_near; the list order decides which entry wins.
        /// </summary>
        private bool find_dsp_tbl(byte dsp_tbl_version, List<MappingItem> listTmp, MappingItem mi_near)
        {
            for (int i = 0; i < listTmp.Count; i++)
            {
                MappingItem item = listTmp[i];
                string xml = WeldaRex.Utils.unzipDecrypt(FullImageFindXML.output_dir + item.xml_filename);
                byte dsp_tbl_ver = fecth_dsp_tbl_version(xml);
                if (dsp_tbl_ver == dsp_tbl_version)
                {
                    mi_near.dsp_tbl_version = dsp_tbl_ver;
                    mi_near.dsp_param_version = item.dsp_param_version;
                    mi_near.xml_full_dsp_param = xml;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry with exactly mi's cust data version whose table version matches.
        /// Failing that, it returns the newest entry in the matching family that has this table
        /// version, and failing that, the newest of the family regardless of table version. It
        /// records the table version on the stored entry.
        /// </summary>
        private MappingItem findLastByCustDataVersion2(MappingItem mi, List<MappingItem> list)
        {
            List<MappingItem> listTmp = new List<MappingItem>();

            foreach (MappingItem item in list)
            {
                if (VersionCheckUtil.isCodeVersionMatchFirst2(mi.cust_data_version, item.cust_data_version)
                 && VersionCheckUtil.isCodeVersionMatchFirst2(mi.dsp_param_version, item.dsp_param_version))
                {
                    listTmp.Add(item);
                }

                if (mi.cust_data_version.Equals(item.cust_data_version))
                {
                    string xml = WeldaRex.Utils.unzipDecrypt(FullImageFindXML.output_dir + item.xml_filename);
                    byte dsp_tbl_ver = fecth_dsp_tbl_version(xml);
                    if (dsp_tbl_ver == mi.dsp_tbl_version)
                    {
                        item.dsp_tbl_version = dsp_tbl_ver;
                        return item;
                    }
                }
            }
            // listTmp 排序
            listTmp.Sort(delegate (MappingItem x, MappingItem y)
            {
                int a = y.time_stamp.CompareTo(x.time_stamp); //日期由近到遠排序
                return a;
            });
            if (listTmp.Count > 0)
            {
                foreach (MappingItem item in listTmp)
                {
                    string xml = WeldaRex.Utils.unzipDecrypt(FullImageFindXML.output_dir + item.xml_filename);
                    byte dsp_tbl_ver = fecth_dsp_tbl_version(xml);
                    if (dsp_tbl_ver == mi.dsp_tbl_version)
                    {
                        item.dsp_tbl_version = dsp_tbl_ver;
                        return item;
                    }
                }
                Console.WriteLine(listTmp[0]);
                return listTmp[0];
            }
            return null;
        }

        /// <summary>
        /// Reads dsp_tbl_version from the root's header child; malformed XML throws XmlException
        /// from LoadXml.
        /// </summary>
        private byte fecth_dsp_tbl_version(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlElement header = Utils.getSingleChild(doc.DocumentElement, "header");
            byte dsp_tbl_ver = Utils.toByte(header.GetAttribute("dsp_tbl_version"));
            Console.WriteLine("dsp_tbl_ver=" + dsp_tbl_ver);
            return dsp_tbl_ver;
        }

        /// <summary>
        /// Collects entries with the same MCU version, or, for AWDC-format versions, the same first
        /// two dotted parts, then returns the newest whose config file exists on disk, or null.
        /// </summary>
        private MappingItem findLastByMCUVersion(MappingItem mi, List<MappingItem> list)
        {
            string version1 = mi.getMCU_Version();
            _log.log("mcu_version=" + version1);
            List<MappingItem> listTmp = new List<MappingItem>();

            foreach (MappingItem item in list)
            {
                string version2 = item.getMCU_Version();
                if (VersionCheckUtil.isImageFormatAWDC(version1))
                {
                    if (isMCU_first2version_match(version1, version2))
                        listTmp.Add(item);
                }
                else if (item.getMCU_Version().Equals(version1))
                {
                    listTmp.Add(item);
                }
            }
            listTmp.Sort(delegate (MappingItem x, MappingItem y)
            {
                int a = y.time_stamp.CompareTo(x.time_stamp); //日期由近到遠排序
                return a;
            });
            if (listTmp.Count > 0)
            {
                foreach (MappingItem item in listTmp)
                {
                    _log.log("found=" + item.xml_filename);
                    if (File.Exists(FullImageFindXML.output_dir + item.xml_filename))
                    {
                        return item;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Both strings must split into exactly six dotted parts and agree in the first two:
        /// "1.2.3.4.5.6" and "1.2.9.9.9.9" match, while "1.2.3" never does.
        /// </summary>
        private bool isMCU_first2version_match(string v1, string v2)
        {
            string[] ss1 = v1.Split('.');
            string[] ss2 = v2.Split('.');
            return ss1.Length == 6 && ss2.Length == 6 && ss1[0] == ss2[0] && ss1[1] == ss2[1];
        }

        /// <summary>
        /// Turns a null from find into an exception naming PA and ECO in hex plus the versions that
        /// were searched; find itself can still throw when no product key fits.
        /// </summary>
        public MappingItem findXmlFilename(MappingItem mi)
        {
            MappingItem im = find(mi);
            if (im != null)
            {
                return im;
            }
            if (mi.cust_data_version.Length > 0)
            {
                throw new Exception("config file not found\r\n0x" + mi.PA.ToString("X") + ",0x" + mi.ECO.ToString("X") + "\r\n" + mi.cust_data_version + "\r\n" + mi.dsp_param_version);
            }
            else
            {
                throw new Exception("config file not found\r\n0x" + mi.PA.ToString("X") + ",0x" + mi.ECO.ToString("X") + "\r\n" + mi.mcu_version_info + "\r\n" + mi.dsp_version_info + "\r\n" + mi.dha_version_info);
            }
        }
        /// <summary>
        /// Copies the product's attributes into every mapping item; absent attributes read as ""
        /// through GetAttribute, which the Length checks elsewhere rely on.
        /// </summary>
        private void parseItem(string key, XmlElement product)
        {
            XmlNodeList list = product.GetElementsByTagName("mapping");
            if (list == null)
            {
                return;
            }
            foreach (XmlNode node in list)
            {
                // Get Element
                if (node is XmlElement == false)
                {
                    continue;
                }
                XmlElement element = (XmlElement)node;

                MappingItem item = new MappingItem();
                item.project_id = product.GetAttribute("project_id");
                item.PA = Utils.toByte(product.GetAttribute("pa"));
                item.ECO = Utils.toByte(product.GetAttribute("eco"));
                item.PA_NAME = product.GetAttribute("pa_name");
                item.ECO_NAME = product.GetAttribute("eco_name");

                item.cust_data_version = element.GetAttribute("cust_data_version");
                item.dsp_param_version = element.GetAttribute("dsp_param_version");

                item.mcu_version_info = element.GetAttribute("mcu");
                item.dsp_version_info = element.GetAttribute("dsp");
                item.dha_version_info = element.GetAttribute("dha");

                item.xml_filename = element.GetAttribute("xml");
                item.time_stamp = element.GetAttribute("time_stamp");
                item.sha256 = element.GetAttribute("sha256");

                _dicMI[key].Add(item);
            }
        }
        /// <summary>
        /// Only the case where both PA and ECO are zero is rejected; either one alone may be zero.
        /// </summary>
        public void addMappingItem(MappingItem mi)
        {
            if (mi.PA == 0 && mi.ECO == 0)
            {
                throw new Exception("PA & ECO can not be empty");
            }
            string key = mi.getKey();
            if (_dicMI.ContainsKey(key) == false)
            {
                _dicMI[key] = new List<MappingItem>();
            }
            // An entry with the same version pair or triple is updated in place rather than
            // duplicated; the pair path copies mi's timestamp, while the triple path stamps this
            // object's creation time.
            foreach (MappingItem temp in _dicMI[key])
            {
                if (mi.cust_data_version.Length > 0 && mi.dsp_param_version.Length > 0
                    && temp.cust_data_version.Equals(mi.cust_data_version)
                    && temp.dsp_param_version.Equals(mi.dsp_param_version))
                {
                    _log.log("[override][" + temp.ToString() + "->" + mi.xml_filename);
                    temp.xml_filename = mi.xml_filename;
                    temp.sha256 = mi.sha256;
                    temp.time_stamp = mi.time_stamp;
                    return;
                }
                else if (mi.mcu_version_info.Length > 0 && mi.dsp_version_info.Length > 0
                   && temp.mcu_version_info.Equals(mi.mcu_version_info)
                   && temp.dsp_version_info.Equals(mi.dsp_version_info)
                   && temp.dha_version_info.Equals(mi.dha_version_info)
                )
                {
                    _log.log("[override][" + temp.ToString() + "->" + mi.xml_filename);
                    temp.xml_filename = mi.xml_filename;
                    temp.sha256 = mi.sha256;
                    temp.time_stamp = _time_stamp;
                    return;
                }

            }
            _dicMI[key].Add(mi);
            // Set after Add, but mi is the same reference, so the stored entry still gets the
            // timestamp.
            if (mi.time_stamp.Length == 0)
                mi.time_stamp = _time_stamp;

            return;
        }

        /// <summary>
        /// Maps an id to a timestamp parsed from file names shaped like "name(stamp)-id.xml.enc":
        /// "cfg(A1)-42.xml.enc" gives 42 → "A1". Files missing on disk or without "(" are skipped,
        /// and a later duplicate id overwrites an earlier one. A name without "-", or with a
        /// non-numeric id, throws.
        /// </summary>
        public Dictionary<int, string> getAllXmlIdTimestamp()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            foreach (KeyValuePair<string, List<MappingItem>> kv in _dicMI)
            {
                if (kv.Value.Count == 0)
                {
                    continue;
                }
                foreach (MappingItem mi in kv.Value)
                {
                    if (!File.Exists(FullImageFindXML.output_dir + mi.xml_filename))
                    {
                        continue;
                    }
                    string filename = mi.xml_filename;
                    if (!filename.EndsWith(".xml.enc"))
                        continue;

                    filename = filename.Substring(0, filename.Length - ".xml.enc".Length);
                    int idx1 = filename.LastIndexOf("(");
                    if (idx1 == -1)
                        continue;

                    filename = filename.Substring(idx1 + 1);
                    int idx2 = filename.IndexOf("-");
                    string xml_id = filename.Substring(idx2 + 1);
                    string timestamp = filename.Substring(0, idx2).Replace(")", "");
                    dic[Convert.ToInt32(xml_id)] = timestamp;
                }
            }

            return dic;
        }

        /// <summary>
        /// Deletes every top-level file in output_dir_config that no entry references, except names
        /// starting with "CUST", "dsp" or "product_info" (case-sensitive).
        /// </summary>
        public void moveConfigEnc2Backup()
        {
            List<string> keeplist = new List<string>();
            foreach (KeyValuePair<string, List<MappingItem>> kv in _dicMI)
            {
                if (kv.Value.Count == 0)
                {
                    continue;
                }
                foreach (MappingItem mi in kv.Value)
                {
                    keeplist.Add(mi.xml_filename);
                }
            }
            string[] xmlfiles = Directory.GetFiles(FullImageFindXML.output_dir_config);
            foreach (string xml in xmlfiles)
            {
                // Relies on output_dir_config lying inside output_dir, so that stripping
                // output_dir yields the same relative form stored in xml_filename.
                string relative_path = xml.Substring(FullImageFindXML.output_dir.Length);
                if (!keeplist.Contains(relative_path))
                {
                    FileInfo info = new FileInfo(xml);
                    if (info.Name.StartsWith("CUST") ||
                        info.Name.StartsWith("dsp") ||
                        info.Name.StartsWith("product_info")
                        )
                    {
                        continue;
                    }
                    File.Delete(xml);
                }
            }
        }
        /// <summary>
        /// Product attributes come from the first entry of each list. Entries whose file is missing
        /// are left out, so saving prunes them. Empty version fields are omitted, and parseItem
        /// reads them back as "".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Environment.NewLine);
            sb.Append("<mmi_mapping>").Append(Environment.NewLine);
            foreach (KeyValuePair<string, List<MappingItem>> kv in _dicMI)
            {
                if (kv.Value.Count == 0)
                {
                    continue;
                }
                MappingItem first = kv.Value[0];
                sb.Append("<product project_id='" + first.project_id + "' pa='0x" + first.PA.ToString("X") + "' eco='0x" + first.ECO.ToString("X")
                    + "' pa_name='" + first.PA_NAME + "' eco_name='" + first.ECO_NAME + "'  >").Append(Environment.NewLine);
                foreach (MappingItem mi in kv.Value)
                {
                    if (!File.Exists(FullImageFindXML.output_dir + mi.xml_filename))
                    {
                        continue;
                    }
                    sb.Append("<mapping ");
                    if (mi.cust_data_version.Length > 0)
                    {
                        sb.Append("cust_data_version='" + mi.cust_data_version + "' ");
                    }
                    if (mi.dsp_param_version.Length > 0)
                    {
                        sb.Append("dsp_param_version='" + mi.dsp_param_version + "' ");
                    }
                    if (mi.mcu_version_info.Length > 0)
                    {
                        sb.Append("mcu='" + mi.mcu_version_info + "' ");
                    }
                    if (mi.dsp_version_info.Length > 0)
                    {
                        sb.Append("dsp='" + mi.dsp_version_info + "' ");
                    }
                    if (mi.dha_version_info.Length > 0)
                    {
                        sb.Append("dha='" + mi.dha_version_info + "' ");
                    }
                    sb.Append("xml='" + mi.xml_filename + "' ");
                    sb.Append("time_stamp='" + mi.time_stamp + "' ");
                    sb.Append("sha256='" + mi.sha256 + "' ");

                    sb.Append(" />").Append(Environment.NewLine);
                }
                sb.Append("</product>").Append(Environment.NewLine);
            }
            sb.Append("</mmi_mapping>");
            return sb.ToString();
        }

        /// <summary>
        /// One mapping row: the product identity, either the cust/DSP data versions or the
        /// MCU/DSP/DHA version strings, the config file name relative to output_dir, and fields
        /// filled during lookup (xml, xml_full_dsp_param, dsp_tbl_version).
        /// </summary>
        public class MappingItem
        {
            public string project_id = "";
            public byte PA;
            public string PA_NAME = "";
            public byte ECO;
            public string ECO_NAME = "";

            public string mcu_version_info = "";
            public string dsp_version_info = "";
            public string dha_version_info = "";

            public string cust_data_version = "";
            public string dsp_param_version = "";
            public string time_stamp = "";

            public byte dsp_tbl_version = 9;
            public string xml_filename = "";
            public string xml = "";
            public string xml_full_dsp_param;
            public string sha256 = "";

            /// <summary>
            /// MemberwiseClone makes a shallow copy; every field is a string or a byte, so changing
            /// the copy's fields leaves the original unchanged.
            /// </summary>
            public MappingItem copy()
            {
                return (MappingItem)MemberwiseClone();
            }

            /// <summary>
            /// Writes PA and ECO in decimal, matching the keys built by the constructor.
            /// </summary>
            public string getKey()
            {
                return project_id + "," + PA.ToString() + "," + ECO.ToString();
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("project_id=").Append(this.project_id);
                sb.Append("PA=0x").Append(PA.ToString("X"));
                sb.Append("\r\nPA_NAME=").Append(PA_NAME);
                sb.Append("\r\nECO=0x").Append(ECO.ToString("X"));
                sb.Append("\r\nECO_NAME=").Append(ECO_NAME);

                sb.Append("\r\nmcu_version_info=").Append(mcu_version_info);
                sb.Append("\r\ndsp_version_info=").Append(dsp_version_info);
                sb.Append("\r\ndha_version_info=").Append(dha_version_info);
                return sb.ToString();
            }

            /// <summary>
            /// Cuts the MCU string at the first underscore: "1.2.3.4.5.6_x" gives "1.2.3.4.5.6";
            /// without an underscore the whole string is kept.
            /// </summary>
            public string getMCU_Version()
            {
                string ss = mcu_version_info;
                int idx = ss.IndexOf("_");
                if (idx != -1)
                {
                    ss = ss.Substring(0, idx);
                }
                return ss;
            }
        }
    }
}
