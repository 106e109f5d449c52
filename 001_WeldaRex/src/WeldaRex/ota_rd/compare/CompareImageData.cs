/*
 * Compares two sets of firmware images, side A and side B, and collects their differences into
 * lists of rows for display. Side A is built in the constructor, either by parsing raw image files
 * or by reading a connected device's flash and image headers. Side B is supplied later to
 * compareAll, which clears every result list and then runs the per-image steps in a fixed order.
 * Each step appends one summary row to _listSumm, and some also append detailed rows to their own
 * list. Data images are parsed and compared field by field, while code images only have their
 * version strings recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.enum_struct;
using WeldaRex.audio_tuning;
using WeldaRex.mmi_mapping;
using WeldaRex.voice_prompt;


namespace WeldaRex.ota_rd.compare {
    public class CompareImageData {
        /// <summary>
        /// Shared logger; the device constructor writes header-read failures here instead of
        /// letting them stop the comparison.
        /// </summary>
        private LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Returns the side A image set, which is filled only by the constructors.
        /// </summary>
        public ReadImageFile getReadImageFileA(){
            return _rifA;
        }

        /// <summary>
        /// Returns the side B image set; after compareAll(bool, ReadImageFile) this is the instance
        /// passed to that call.
        /// </summary>
        public ReadImageFile getReadImageFileB() {
            return _rifB;
        }

        /// <summary>
        /// Side A images; all of the constructors' parsing goes into this one instance.
        /// </summary>
        ReadImageFile _rifA = new ReadImageFile();
        /// <summary>
        /// Side B images; replaced on every compareAll call.
        /// </summary>
        ReadImageFile _rifB = new ReadImageFile();
        public string _image_name_A = "";
        public string _image_name_B = "";
        /// <summary>
        /// Summary rows, each keyed by image_name, image_version_a, image_version_b, param_count_a,
        /// param_count_b and diff_count; missing values are empty strings, or -1 for an absent
        /// audio count.
        /// </summary>
        public List<Dictionary<string, string>> _listSumm = new List<Dictionary<string, string>>();
        /// <summary>
        /// Detailed difference rows, one list per compared area; a side with no value holds an
        /// empty string.
        /// </summary>
        public List<ComparedItem> _listComapredResultCust = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultDsp = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultMp = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultAudioData = new List<ComparedItem>();

        /// <summary>
        /// The three LED comparisons all append to _listComapredResultCust_LED, so that list can
        /// hold rows from more than one LED format.
        /// </summary>
        public List<ComparedItem> _listComapredResultCust_Button = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultCust_Button2 = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultCust_LED = new List<ComparedItem>();
        public List<ComparedItem> _listComapredResultCust_IO_MUX = new List<ComparedItem>();

        /// <summary>
        /// When true, AUDIO_DATA is parsed and compared item by item; when false, only its version
        /// string is reported like a code image.
        /// </summary>
        bool _is_compare_audio_data_content = true;
        /// <summary>
        /// Side A version string per image name, filled once at construction and read by
        /// getCodeVersion; side B versions are taken from _rifB instead.
        /// </summary>
        Dictionary<FileSystemTable.ImageName, string> _dicCodeVersion = new Dictionary<FileSystemTable.ImageName, string>();

        /// <summary>
        /// Parses each array into the same _rifA in argument order, then stores every listed
        /// image's version from its parsed data.
        /// </summary>
        public CompareImageData(params byte[][] full_image_datas) {
            _is_compare_audio_data_content = true;
            foreach (byte[] d in full_image_datas) {
                _rifA.read(d);
            }

            List<ReadImageFile.ImageInfo> listImgA = _rifA.getImageList(true);
            _dicCodeVersion.Clear();
            foreach (ReadImageFile.ImageInfo si0 in listImgA) {
                _dicCodeVersion[si0.name] = si0.getVersionOptionalData();
            }
        }

        /// <summary>
        /// from device and rif
        /// </summary>
        public CompareImageData(DeviceObj dev,ReadImageFile rif,bool is_compare_audio_data_content) {
            _is_compare_audio_data_content = is_compare_audio_data_content;
            // A null table means the device did not answer, which makes the constructor throw
            // before any flash is read.
            FileSystemTable fileSystemTable = dev.send_OTA_CMD_GET_FILESYSTEM_TABLE();

            if (fileSystemTable == null) {
                throw new Exception("No response");
            }
            
            List<ReadImageFile.ImageInfo> listImgA = rif.getImageList(true);
            _dicCodeVersion.Clear();
            foreach (ReadImageFile.ImageInfo si0 in listImgA) {
                _dicCodeVersion[si0.name] = "";
                FileSystemTable.FileElement fe = fileSystemTable.getFileElement(si0.name);
                if (fe != null) {
                    // CUST_DEFAULT, DSP_PARAM and MP_DATA are always read in full. AUDIO_DATA is
                    // read in full only when its content is compared; otherwise it falls through
                    // to the generic data-header branch, which still records its version.
                    if (si0.name == FileSystemTable.ImageName.CUST_DEFAULT || si0.name == FileSystemTable.ImageName.DSP_PARAM 
                        || (si0.name == FileSystemTable.ImageName.AUDIO_DATA && is_compare_audio_data_content)
                        || si0.name == FileSystemTable.ImageName.MP_DATA
                        ) {
                        // Reads the whole flash region for this element with a 20000 timeout
                        // argument; the data is padded with 0xFF to a multiple of four bytes
                        // before _rifA parses it.
                        List<Byte> data = dev.readFlash(fe, 20000);
                        Utils.fourBytesAlignment(data, 4, 0xFF);
                        _rifA.read(data.ToArray());
                    
                    } else if (si0.name == FileSystemTable.ImageName.MCU_CODE
                        ||si0.name == FileSystemTable.ImageName.AP_Code
                        ||si0.name == FileSystemTable.ImageName.AP_Parameter
                        ) {
                        try {
                            // These three images carry a chain of code headers; the chain is
                            // folded into a temporary ImageInfo only to extract the version
                            // string.
                            enum_struct.ReadImageHeader rih = new enum_struct.ReadImageHeader(dev);
                            List< fs_code_image_header_t> listHeader = rih.readImageCodeHeaderCascade(fe, 10000);
                            ReadImageFile.ImageInfo imgInfo1 = new ReadImageFile.ImageInfo();
                            ReadImageFile.fillImageInfo(imgInfo1, listHeader);
                            _dicCodeVersion[si0.name] = imgInfo1.getVersionOptionalData();
                        }
                        catch (Exception err) {
                            _log.writeError(err);
                        }
                    } else if (si0.name == FileSystemTable.ImageName.DSP_CODE
                        ||si0.name == FileSystemTable.ImageName.DHA_CODE
                            ) {
                        try{
                            // DSP and DHA code have a single code header, so one read is enough to
                            // get the version.
                            fs_code_image_header_t fsh = dev.readImageCodeHeader(fe, 10000);
                            _dicCodeVersion[si0.name] = fsh.getVersionOptionalData();
                        }
                        catch (Exception err) {
                            _log.writeError(err);
                        }
                    } else {
                        try {
                            // Any other image with an element in the table is treated as a data
                            // image with an img_header_data_t header.
                            img_header_data_t ihdt = dev.readImageDataHeader(fe, 10000);
                            _dicCodeVersion[si0.name] = ihdt.getVersionOptionalData();
                        }
                        catch (Exception err) {
                            _log.writeError(err);
                        }
                    }
                
                } //end if
            }//end foreach
        }

        /// <summary>
        /// from file
        /// </summary>
        public void compareAll(bool isFull2Full,params byte[][] full_image_datas) {
            foreach (byte[] d in full_image_datas) {
                _rifB.read(d);
            }

            compareAll(isFull2Full,_rifB);
        }

        /// <summary>
        /// Runs every comparison against the given side B, so the order of steps sets the order of
        /// rows in _listSumm. The customer rows come first, followed by DSP, MP, the code-version
        /// rows and, when enabled, the audio data row.
        /// </summary>
        public void compareAll(bool isFull2Full, ReadImageFile rifB) {
            _rifB = rifB;
            // All result lists are cleared here, so each call reports only its own comparison and
            // the counts written into summary rows are not inflated by earlier calls.
            _listSumm.Clear();
            _listComapredResultCust.Clear();
            _listComapredResultDsp.Clear();
            _listComapredResultMp.Clear();
            _listComapredResultAudioData.Clear();
            _listComapredResultCust_Button.Clear();
            _listComapredResultCust_Button2.Clear();
            _listComapredResultCust_LED.Clear();
            _listComapredResultCust_IO_MUX.Clear();


            // Any of the first three steps can throw in full-to-full mode, which leaves the result
            // lists partly filled.
            step1cust_data(isFull2Full);

            step2dsp_param(isFull2Full);

            step3mp_data(isFull2Full);

            foreach (FileSystemTable.ImageName item in new FileSystemTable.ImageName[] {
                FileSystemTable.ImageName.MCU_CODE
                ,FileSystemTable.ImageName.DSP_CODE
                ,FileSystemTable.ImageName.DHA_CODE
                ,FileSystemTable.ImageName.AUDIO_DATA
                ,FileSystemTable.ImageName.ANC_Parameter
                ,FileSystemTable.ImageName.AP_Code
                ,FileSystemTable.ImageName.AP_Parameter
                ,FileSystemTable.ImageName.Customer0
                ,FileSystemTable.ImageName.Customer1
                ,FileSystemTable.ImageName.HA_Parameter
                ,FileSystemTable.ImageName.Customer3
            }) {
                // When audio content is compared, step4audio_data writes the AUDIO_DATA summary
                // row itself, so it is skipped here to avoid a second row.
                if (_is_compare_audio_data_content && item == FileSystemTable.ImageName.AUDIO_DATA) { 
                
                }else{
                    getCodeVersion(isFull2Full,item);
                }
            }

            if (_is_compare_audio_data_content) {
                step4audio_data(isFull2Full);
            }

        }

        /// <summary>
        /// Compares the parsed audio data item by item. Unlike the other data steps, it never
        /// throws, because it returns early when one side is a full image and the other side lacks
        /// audio data. When exactly one side has audio data and neither side is full, a summary row
        /// is still written, with -1 as the absent side's count and an empty diff_count.
        /// </summary>
        private void step4audio_data(bool isFull2Full) {
            ReadImageFile.ImageInfo cdA = _rifA.getImageInfo(FileSystemTable.ImageName.AUDIO_DATA);
            ReadImageFile.ImageInfo cdB = _rifB.getImageInfo(FileSystemTable.ImageName.AUDIO_DATA);

            if (cdA == null && cdB == null) return;
            if (_rifA.isFullImage() && cdB == null) return;
            if (_rifB.isFullImage() && cdA == null) return;

            AudioDataStruct adsA = cdA == null ? null : new AudioDataStruct(cdA.data);
            AudioDataStruct adsB = cdB == null ? null : new AudioDataStruct(cdB.data);

            CompareData cpbA = adsA == null ? null : adsA.toCompareData();
            CompareData cpbB = adsB == null ? null : adsB.toCompareData();

            // -1 marks a side that has no audio data, so the summary can tell an absent image
            // apart from an empty one.
            int count_cdA = adsA == null ? -1 : adsA.getDataCount();
            int count_cdB = adsB == null ? -1 : adsB.getDataCount();
            Dictionary<string, string> summ = new Dictionary<string, string>();

            summ["image_name"] = FileSystemTable.ImageName.AUDIO_DATA.ToString();
            summ["image_version_a"] = cdA == null ? "" : cdA.getVersionOptionalData();
            summ["image_version_b"] = cdB == null ? "" : cdB.getVersionOptionalData();
            summ["param_count_a"] = count_cdA.ToString();
            summ["param_count_b"] = count_cdB.ToString();
            _listSumm.Add(summ);

            // diff_count is filled only when both sides were parsed, and because the audio list is
            // cleared in compareAll, its count equals this comparison's differences.
            if (cpbA != null && cpbB != null) {
                _listComapredResultAudioData.AddRange(CompareData.comapre(cpbA,cpbB, true));
                summ["diff_count"] = _listComapredResultAudioData.Count.ToString();
            } else {
                summ["diff_count"] = "";
            }
        }


        /// <summary>
        /// step3: compare mp data
        /// </summary>
        private void step3mp_data(bool isFull2Full) {
            ReadImageFile.ImageInfo cdA = _rifA.getImageInfo(FileSystemTable.ImageName.MP_DATA);
            ReadImageFile.ImageInfo cdB = _rifB.getImageInfo(FileSystemTable.ImageName.MP_DATA);

            if (cdA == null && cdB == null) return;

            if (cdA != null && cdB == null){ 
                if(isFull2Full) throw new Exception("B_mp_data_image_not_found");
                return;
            }else if (cdA == null && cdB != null){  
                if(isFull2Full)throw new Exception("A_mp_data_image_not_found");
                return;
            }

            MP_Struct mpsA = new MP_Struct(cdA.data);
            MP_Struct mpsB = new MP_Struct(cdB.data);

            // Each MP entry becomes a dictionary with "key" and "value" entries, which
            // compareMpData matches by key.
            List<Dictionary<string, string>> listA = mpsA.toList();
            List<Dictionary<string, string>> listB = mpsB.toList();

            compareMpData(listA, listB);

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = FileSystemTable.ImageName.MP_DATA.ToString();
            summ["image_version_a"] = mpsA.getVersion();
            summ["image_version_b"] = mpsB.getVersion();
            summ["param_count_a"] = listA.Count.ToString();
            summ["param_count_b"] = listB.Count.ToString();
            // Read after compareMpData, so it counts exactly the MP differences found in this run.
            summ["diff_count"] = _listComapredResultMp.Count.ToString();
            _listSumm.Add(summ);
        }

        /// <summary>
        /// Compares DSP parameters by name, using the lists from getDspParamListOffsetEQ. It
        /// follows the same rules as the MP step: it throws on a one-sided image in full-to-full
        /// mode and otherwise skips it.
        /// </summary>
        private void step2dsp_param(bool isFull2Full) {
            ReadImageFile.ImageInfo cdA = _rifA.getImageInfo(FileSystemTable.ImageName.DSP_PARAM);
            ReadImageFile.ImageInfo cdB = _rifB.getImageInfo(FileSystemTable.ImageName.DSP_PARAM);

            if (cdA == null && cdB == null) return;

            if (cdA != null && cdB == null) {
                if (isFull2Full) throw new Exception("B_dsp_param_image_not_found");
                return;
            } else if (cdA == null && cdB != null) {
                if (isFull2Full) throw new Exception("A_dsp_param_image_not_found");
                return;
            }
            DSP_Param_Image dpiA = new DSP_Param_Image(cdA.data);
            DSP_Param_Image dpiB = new DSP_Param_Image(cdB.data);
            compareDspParam(dpiA.getDspParamListOffsetEQ(), dpiB.getDspParamListOffsetEQ());

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = FileSystemTable.ImageName.DSP_PARAM.ToString();
            summ["image_version_a"] = dpiA.getVersion();
            summ["image_version_b"] = dpiB.getVersion();
            summ["param_count_a"] = dpiA.getParamCount().ToString();
            summ["param_count_b"] = dpiB.getParamCount().ToString();
            summ["diff_count"] = _listComapredResultDsp.Count.ToString();
            _listSumm.Add(summ);
        }
        /// <summary>
        /// Parses both customer images and compares them. The comparison covers their structures
        /// and unknown data blocks, then the button, LED and IO mux settings. The customer summary
        /// row is added before the button, LED and IO mux rows, so it precedes them in _listSumm.
        /// </summary>
        private void step1cust_data(bool isFull2Full) {
            ReadImageFile.ImageInfo cdA = _rifA.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
            ReadImageFile.ImageInfo cdB = _rifB.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);

            if (cdA == null && cdB == null) return;
            
            if (cdA != null && cdB == null) {
                if (isFull2Full) throw new Exception("B_cust_image_not_found");
                return;
            } else if (cdA == null && cdB != null) {
                if (isFull2Full) throw new Exception("A_cust_image_not_found");
                return;
            }

            Cust_Image cia = new Cust_Image();
            cia.loadImage(cdA.data);
            // The MMI mapping is attached before any comparison because the button and LED
            // toCompareData calls take _mm as their argument.
            cia._mm = MMI_Mapping.getByCustData(cia);

            Cust_Image cib = new Cust_Image();
            cib.loadImage(cdB.data);
            cib._mm = MMI_Mapping.getByCustData(cib);


            comapreCust(cia, cib);

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = FileSystemTable.ImageName.CUST_DEFAULT.ToString();
            summ["image_version_a"] = cia.getVersion();
            summ["image_version_b"] = cib.getVersion();
            summ["param_count_a"] = cia.getParamCount().ToString();
            summ["param_count_b"] = cib.getParamCount().ToString();
            // At this point only comapreCust has written to this list, so the count covers
            // structure and unknown-data differences only.
            summ["diff_count"] = _listComapredResultCust.Count.ToString();
            _listSumm.Add(summ);

            // Each of these may add its own summary row; the button rows are always added, while
            // the LED and IO mux rows are added only when at least one side has entries.
            comapreCustButton(cia, cib);
            comapreCustButton2(cia, cib);
            compareCustLED(cia, cib);
            compareCustLED2(cia, cib);
            compareCustLED3(cia, cib);
            compareCustIOMUX(cia,cib);
        }

        /// <summary>
        /// Matches MP entries by key and records added, removed and changed values. When B holds a
        /// key more than once, the last value wins. For example, with A {k1:1, k2:2} and B {k2:3,
        /// k3:4}, the rows are k1 (1, ""), k2 (2, 3) and k3 ("", 4), with A's order first and
        /// B-only keys last.
        /// </summary>
        private void compareMpData(List<Dictionary<string, string>> listA, List<Dictionary<string, string>> listB) {
            Dictionary<string, string> dicB = new Dictionary<string, string>();
            foreach (Dictionary<string, string> dic in listB) {
                string key = dic["key"];
                string val = dic["value"];
                dicB[key] = val;
            }

            List<string> listKeyB = new List<string>();
            foreach (Dictionary<string, string> dicA in listA) {
                string key = dicA["key"];
                string val = dicA["value"];

                if (!dicB.ContainsKey(key)) {
                    addResultMp(key, val, "");
                } else {
                    // Remembers the keys found on both sides so the final loop reports only the
                    // keys that exist in B alone.
                    listKeyB.Add(key);

                    string bVal = dicB[key];
                    if (!val.Equals(bVal)) {
                        addResultMp(key, val, bVal);
                    }

                }
            }

            foreach (Dictionary<string, string> dic in listB) {
                string key = dic["key"];
                if (!listKeyB.Contains(key)) {
                    string valB = dic["value"];
                    addResultMp(key, "", valB);
                }
            }
        }

        /// <summary>
        /// Adds a version-only summary row for one image. In full-to-full mode a row appears if
        /// either side has a version. Otherwise both sides need one, so for example valA "1.0" with
        /// an empty valB gives a row only when isFull2Fulll is true.
        /// </summary>
        private void getCodeVersion(bool isFull2Fulll, FileSystemTable.ImageName imgn) {
            ReadImageFile.ImageInfo cdB = _rifB.getImageInfo(imgn);
            string valA = (_dicCodeVersion.ContainsKey(imgn) ? _dicCodeVersion[imgn] : "");
            string valB = cdB != null ? cdB.getVersionOptionalData() : "";


            // Nothing is reported when neither side has a version, for example an image absent
            // from both sides or one whose header read failed on the device.
            if (valA.Length == 0 && valB.Length == 0) return;

            if (!isFull2Fulll) {
                if (valA.Length == 0) return;
                if (valB.Length == 0) return;
            }

            Dictionary<string, string> item = new Dictionary<string, string>();
            item["image_name"] = imgn.ToString();
            item["image_version_a"] = valA;
            item["image_version_b"] = valB;
            item["param_count_a"] = "";
            item["param_count_b"] = "";
            item["diff_count"] = "";
            _listSumm.Add(item);
        }

        /// <summary>
        /// The key must hold at least one comma, because the part before the first comma becomes
        /// the id and the next part becomes the name; "12,Gain", for example, gives id "12" and
        /// name "Gain". A key with no comma throws IndexOutOfRangeException.
        /// </summary>
        private void addResultMp(string key, string a, string b) {
            string[] ks = key.Split(',');
            ComparedItem item = new ComparedItem();
            item.id = ks[0];
            item.name = ks[1];
            item.category = "MP";
            item.display_name = "";
            item.a_value = a;
            item.b_value = b;
            _listComapredResultMp.Add(item);
        }

        /// <summary>
        /// DSP rows have no id; the parameter name alone identifies them.
        /// </summary>
        private void addResultDsp(string name, string a, string b) {
            ComparedItem item = new ComparedItem();
            item.id = "";
            item.name = name;
            item.category = "DSP";
            item.display_name = "";
            item.a_value = a;
            item.b_value = b;
            _listComapredResultDsp.Add(item);
        }
        private void addResultCust(string id, string name, string category, string display_name, string a, string b) {
            ComparedItem item = new ComparedItem();
            item.id = id;
            item.name = name;
            item.category = category;
            item.display_name = display_name;
            item.a_value = a;
            item.b_value = b;
            _listComapredResultCust.Add(item);
        }

        /// <summary>
        /// Flattens the grouped DSP parameters and matches them by name, with the last duplicate in
        /// B winning. Equality is tested on the raw val field, but the rows show the text of
        /// getVal(). Each occurrence in A is checked separately, so a name repeated in A can
        /// produce repeated rows.
        /// </summary>
        private void compareDspParam(List<List<AudioParams.DSP_param_witdh>> listDspA, List<List<AudioParams.DSP_param_witdh>> listDspB) {
            Dictionary<string, AudioParams.DSP_param_witdh> dicB = new Dictionary<string, AudioParams.DSP_param_witdh>();
            foreach (List<AudioParams.DSP_param_witdh> li1 in listDspB) {
                foreach (AudioParams.DSP_param_witdh paramB in li1) {
                    dicB[paramB.name] = paramB;
                }
            }

            List<string> listBName = new List<string>();
            foreach (List<AudioParams.DSP_param_witdh> li1 in listDspA) {
                foreach (AudioParams.DSP_param_witdh paramA in li1) {
                    if (!dicB.ContainsKey(paramA.name)) {
                        addResultDsp(paramA.name, paramA.getVal() + "", "");
                    } else {
                        listBName.Add(paramA.name);
                        AudioParams.DSP_param_witdh paramB = dicB[paramA.name];
                        if(paramA.val != paramB.val) {
                            addResultDsp(paramA.name, paramA.getVal() + "", paramB.getVal() + "");
                        }
                    }
                }
            }

            foreach (List<AudioParams.DSP_param_witdh> li1 in listDspB) {
                foreach (AudioParams.DSP_param_witdh paramb in li1) {
                    if (!listBName.Contains(paramb.name)) {
                        addResultDsp(paramb.name, "", paramb.getVal() + "");
                    }
                }
            }
        }

        /// <summary>
        /// The count is the number of used GPIOs on each side. The summary first shows the
        /// difference between the two counts, and this is replaced by the real difference count
        /// only when both sides have IO mux settings to compare.
        /// </summary>
        private void compareCustIOMUX(Cust_Image cia, Cust_Image cib) {
            int count_a1 = (cia._IO_MUX_SETTING == null ? 0 : cia._IO_MUX_SETTING.getGPIOUsedList().Count);
            int count_b1 = (cib._IO_MUX_SETTING == null ? 0 : cib._IO_MUX_SETTING.getGPIOUsedList().Count);
            if (count_a1 == 0 && count_b1 == 0) return;

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "IO_MUX_SETTING";
            summ["image_version_a"] = "";
            summ["image_version_b"] = "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1-count_b1)  + "";
            _listSumm.Add(summ);

            if (cia._IO_MUX_SETTING == null || cib._IO_MUX_SETTING == null) return;
            CompareData dataA = cia._IO_MUX_SETTING.toCompareData();
            CompareData dataB = cib._IO_MUX_SETTING.toCompareData();

            _listComapredResultCust_IO_MUX.AddRange(CompareData.comapre(dataA, dataB, true));
            summ["diff_count"] = _listComapredResultCust_IO_MUX.Count.ToString();
        }

        private void compareCustLED3(Cust_Image cia, Cust_Image cib) {
            // The count for this LED format is the length of its led_setting array, and the
            // version cells hold a fixed label only for the side that has this format.
            int count_a1 = (cia._MMI_LEDV3 == null ? 0 : cia._MMI_LEDV3.led_setting.Length);
            int count_b1 = (cib._MMI_LEDV3 == null ? 0 : cib._MMI_LEDV3.led_setting.Length);
            if (count_a1 == 0 && count_b1 == 0) return;

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "LED_SETTING";
            summ["image_version_a"] = cia._MMI_LEDV3 != null ? "279LED" : "";
            summ["image_version_b"] = cib._MMI_LEDV3 != null ? "279LED" : "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1 - count_b1)+"";
            _listSumm.Add(summ);

            if (cia._MMI_LEDV3 == null || cib._MMI_LEDV3 == null) return;
            CompareData dataA = cia._MMI_LEDV3.toCompareData(cia._mm);
            CompareData dataB = cib._MMI_LEDV3.toCompareData(cib._mm);

            _listComapredResultCust_LED.AddRange(CompareData.comapre(dataA, dataB, true));
            // Because the LED list is shared, this count includes any rows added by the earlier
            // LED comparisons in the same run.
            summ["diff_count"] = _listComapredResultCust_LED.Count.ToString();
        }

        private void compareCustLED2(Cust_Image cia, Cust_Image cib) {
            // The count for this format is the number of LEDV2_ITEMS, and the label is set only
            // for the sides that have it.
            int count_a1 = (cia._MMI_LEDV2 == null ? 0 : cia._MMI_LEDV2.LEDV2_ITEMS.Length);
            int count_b1 = (cib._MMI_LEDV2 == null ? 0 : cib._MMI_LEDV2.LEDV2_ITEMS.Length);
            if (count_a1 == 0 && count_b1 == 0) return;

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "LED_SETTING";
            summ["image_version_a"] = cia._MMI_LEDV2 != null ? "267G" : "";
            summ["image_version_b"] = cib._MMI_LEDV2 != null ? "267G" : "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1 - count_b1) + "";
            _listSumm.Add(summ);

            if (cia._MMI_LEDV2 == null || cib._MMI_LEDV2 == null) return;
            CompareData dataA = cia._MMI_LEDV2.toCompareData(cia._mm);
            CompareData dataB = cib._MMI_LEDV2.toCompareData(cib._mm);

            _listComapredResultCust_LED.AddRange(CompareData.comapre(dataA, dataB, true));
            // This count also includes rows left in the shared LED list by compareCustLED earlier
            // in the run.
            summ["diff_count"] = _listComapredResultCust_LED.Count.ToString();
        }
        /// <summary>
        /// This is the first LED format checked, and its count is the event_table_number field
        /// rather than an array length.
        /// </summary>
        private void compareCustLED(Cust_Image cia, Cust_Image cib) {
            int count_a1 = (cia._MMI_LED == null ? 0 : cia._MMI_LED.event_table_number);
            int count_b1 = (cib._MMI_LED == null ? 0 : cib._MMI_LED.event_table_number);
            if (count_a1 == 0 && count_b1 == 0) return;

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "LED_SETTING";
            summ["image_version_a"] = cia._MMI_LED!= null ? "267" : "";
            summ["image_version_b"] = cib._MMI_LED != null ? "267" : "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1 - count_b1) + "";
            _listSumm.Add(summ);

            if (cia._MMI_LED == null || cib._MMI_LED == null) return;
            CompareData dataA = cia._MMI_LED.toCompareData(cia._mm);
            CompareData dataB = cib._MMI_LED.toCompareData(cib._mm);

            _listComapredResultCust_LED.AddRange(CompareData.comapre(dataA, dataB, true));
            summ["diff_count"] = _listComapredResultCust_LED.Count.ToString();
        }

        /// <summary>
        /// Unlike the LED and IO mux methods, this always adds a summary row, even when both counts
        /// are zero. The initial diff_count is the absolute difference of the event counts, for
        /// example 5 against 3 gives "2". It is replaced by the real difference count only when
        /// both sides have the setting.
        /// </summary>
        private void comapreCustButton(Cust_Image cia, Cust_Image cib) {
            int count_a1 = (cia._button_setting == null ? 0 : cia._button_setting.button_event_number);
            int count_b1 = (cib._button_setting == null ? 0 : cib._button_setting.button_event_number);

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "BUTTON_SETTING";
            summ["image_version_a"] = "";
            summ["image_version_b"] = "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1 - count_b1) + "";
            _listSumm.Add(summ);


            if (cia._button_setting == null || cib._button_setting == null) return;

            CompareData dataA = cia._button_setting.toCompareData(cia._mm);
            CompareData dataB = cib._button_setting.toCompareData(cib._mm);
            _listComapredResultCust_Button.AddRange(CompareData.comapre(dataA, dataB, true));

            summ["diff_count"] = _listComapredResultCust_Button.Count.ToString();
        }
        /// <summary>
        /// Same as comapreCustButton, but for the second button table and its own result list.
        /// </summary>
        private void comapreCustButton2(Cust_Image cia, Cust_Image cib) {
            int count_a1 = (cia._button_setting2 == null ? 0 : cia._button_setting2.button_event_number);
            int count_b1 = (cib._button_setting2 == null ? 0 : cib._button_setting2.button_event_number);

            Dictionary<string, string> summ = new Dictionary<string, string>();
            summ["image_name"] = "BUTTON_SETTING2";
            summ["image_version_a"] = "";
            summ["image_version_b"] = "";
            summ["param_count_a"] = count_a1.ToString();
            summ["param_count_b"] = count_b1.ToString();
            summ["diff_count"] = Math.Abs(count_a1 - count_b1) + "";
            _listSumm.Add(summ);


            if (cia._button_setting2 == null || cib._button_setting2 == null) return;

            CompareData dataA = cia._button_setting2.toCompareData(cia._mm);
            CompareData dataB = cib._button_setting2.toCompareData(cib._mm);
            _listComapredResultCust_Button2.AddRange(CompareData.comapre(dataA, dataB, true));

            summ["diff_count"] = _listComapredResultCust_Button2.Count.ToString();
        }

        /// <summary>
        /// Compares customer structures keyed by byte id. A structure on one side only has every
        /// item reported with the other value empty, while structures on both sides are compared
        /// item by item. It then does the same for unknown data blocks, which are compared as raw
        /// bytes and shown as binary text grouped by 8.
        /// </summary>
        public void comapreCust(Cust_Image cia, Cust_Image cib) {
            List<Byte> listIdA = new List<byte>();
            foreach (KeyValuePair<Byte, Cust_Struct> item in cia._dicCs) {
                Cust_Struct csA = item.Value;
                if (!cib._dicCs.ContainsKey(item.Key)) {
                    foreach (Cust_Struct.Cust_Struct_item f in csA.items) {
                        addResultCust(item.Key + "", f.name, item.Value.category , f.display_name, f.getValueStr(), "");
                    }
                } else {
                    Cust_Struct csB = cib._dicCs[item.Key];
                    compareCustItem(csA, csA.items, csB.items);
                    // This records the matched B structure's own cust_id; the next loop reports
                    // any B structure whose dictionary key is not in this list.
                    listIdA.Add(csB.cust_id);
                }
            }

            foreach (KeyValuePair<Byte, Cust_Struct> item in cib._dicCs) {
                if (!listIdA.Contains(item.Key)) {
                    foreach (Cust_Struct.Cust_Struct_item f in item.Value.items) {
                        addResultCust(item.Key + "", f.name, item.Value.category, f.display_name, "", f.getValueStr());
                    }
                }
            }



            //比较unknow data
            listIdA.Clear();
            // Unknown blocks with key 2 are tagged LED_SETTING and key 4 BUTTON_SETTING; any other
            // key gets an empty category.
            foreach (KeyValuePair<Byte, byte[]> item in cia._dicUnknowData) {
                string category = "";
                if (item.Key == 2) category = "LED_SETTING";
                else if (item.Key == 4) category = "BUTTON_SETTING";
                if (!cib._dicUnknowData.ContainsKey(item.Key)) {
                    addResultCust(item.Key + "", "unknow_data", category, "", Utils.toBinaryText(item.Value, 8), "");
                } else {
                    listIdA.Add(item.Key);
                    byte[] va = item.Value;
                    byte[] vb = cib._dicUnknowData[item.Key];
                    if (!Utils.isSame(va, vb)) {
                        addResultCust(item.Key + "", "unknow_data", category, "", Utils.toBinaryText(va, 8), Utils.toBinaryText(vb, 8));
                    }
                }
            }

            // Reports unknown blocks that exist only in B, with the A value left empty.
            foreach (KeyValuePair<Byte, byte[]> item in cib._dicUnknowData) {
                if (!listIdA.Contains(item.Key)) {
                    string category = "";
                    if (item.Key == 2) category = "LED_SETTING";
                    else if (item.Key == 4) category = "BUTTON_SETTING";
                    addResultCust(item.Key + "", "unknow_data", category, "", "", Utils.toBinaryText(item.Value, 8));
                }
            }
        }





        /// <summary>
        /// Matches the items of two structures by name and compares their values as strings from
        /// getValueStr. Every row takes the id and category from cs, the A structure, including
        /// rows for items that exist only in B.
        /// </summary>
        private void compareCustItem(Cust_Struct cs, List<Cust_Struct.Cust_Struct_item> itemsA, List<Cust_Struct.Cust_Struct_item> itemsB) {
            Dictionary<string, Cust_Struct.Cust_Struct_item> dicB = new Dictionary<string, Cust_Struct.Cust_Struct_item>();

            foreach (Cust_Struct.Cust_Struct_item f in itemsB) {
                dicB[f.name] = f;
            }

            List<string> listKeyB = new List<string>();
            foreach (Cust_Struct.Cust_Struct_item f in itemsA) {
                if (!dicB.ContainsKey(f.name)) { //B中没有该键，则处理完毕
                    addResultCust(cs.cust_id + "", f.name, cs.category, f.display_name, f.getValueStr(), "");
                } else {
                    Cust_Struct.Cust_Struct_item fb = dicB[f.name];
                    listKeyB.Add(fb.name);
                    if (!f.getValueStr().Equals(fb.getValueStr())) { //不相等则处理
                        addResultCust(cs.cust_id + "", f.name, cs.category, f.display_name, f.getValueStr(), fb.getValueStr());
                    }
                }

            }

            foreach (Cust_Struct.Cust_Struct_item f in itemsB) {
                if (!listKeyB.Contains(f.name)) {
                    addResultCust(cs.cust_id + "", f.name, cs.category, f.display_name, "", f.getValueStr());
                }
            }
        }
        /// <summary>
        /// One row of difference. An empty a_value or b_value means that side lacks the item;
        /// ToString leaves out category and display_name.
        /// </summary>
        public class ComparedItem {
            public string id;
            public string category;
            public string name;
            public string display_name;
            public string a_value;
            public string b_value;
            public override string ToString() {
                return "id=" + id + ", name=" + name + ", a_value=" + a_value + ", b_value=" + b_value;
            }
        }
    }
}
