/*
 * Builds a per-region report for a file system table by reading each valid region's headers
 * through ReadImageHeader over the given reader. Every valid region except DSP1_DYNAMIC_CODE gets
 * an ElementInfo with its reserved size. When a header can be read, the entry also gets the image
 * length, version text, optional data and usage percentage. Non-code regions are read as image
 * data headers; AP_Code, AP_Parameter and USER_BOOT_CODE as cascaded code headers; other code
 * regions as a single code header. The non-code and single-header reads write image_size back into
 * the table's elements, so the passed table is changed.
 */
using System;
using System.Collections.Generic;
using WeldaRex.ota_rd;

namespace WeldaRex.enum_struct
{
    public class ReadFSTInfo
    {
        public List<ElementInfo> _listResult = new List<ElementInfo>();

        public ReadFSTInfo(FileSystemTable fst, ICommonRW crw)
        {
            ReadImageHeader rih = new ReadImageHeader(crw);
            foreach (var fe in fst.toFileElements())
            {
                if (fe.isValid() == false)
                {
                    continue;
                }
                if (fe.name == FileSystemTable.ImageName.DSP1_DYNAMIC_CODE)
                {
                    continue;
                }
                ElementInfo ei = new ElementInfo();
                ei.name = fe.name;
                ei.size = fe.size;
                // The entry is added before its header is read, so a failed read can take it back
                // out.
                _listResult.Add(ei);
                if (fe.is_code == false)
                {
                    try
                    {
                        var img_header_data = rih.readImageDataHeader(fe);
                        fe.image_size = img_header_data.total_length;
                        ei.image_length = img_header_data.total_length;
                        ei.image_version = img_header_data.ToVersionString();
                        ei.optional_data = img_header_data.code_header == null? "" : img_header_data.code_header.optional_data;
                        // Usage is computed in integer arithmetic before it reaches the double, so
                        // it is truncated: 3000 bytes in a 4096-byte region gives 73, not 73.24. A
                        // region size of 0 throws inside the try and is handled like a failed
                        // read.
                        ei.usage = img_header_data.total_length * 100 / fe.size;
                        ei.format_version = img_header_data.format_version.ToString();
                        // customer_version stays null unless the header holds a value above 0.
                        if (img_header_data.code_header != null && img_header_data.code_header.customer_version > 0)
                        {
                            ei.customer_version = Utils.uintToVersionText(img_header_data.code_header.customer_version);
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failed read keeps the entry marked no_image when
                        // ConnectManager.IS_RD_VERSION is set, and drops it from the report
                        // otherwise; the other two branches follow the same rule.
                        if (ConnectManager.IS_RD_VERSION)
                        {
                            ei.image_version = "no_image";
                        }
                        else
                        {
                            _listResult.Remove(ei);
                        }
                    }

                }
                else if (fe.name == FileSystemTable.ImageName.AP_Code
                    || fe.name == FileSystemTable.ImageName.AP_Parameter
                    || fe.name == FileSystemTable.ImageName.USER_BOOT_CODE )
                {
                    try
                    {
                        var islist = rih.readImageCodeHeaderCascade(fe);
                        ReadImageFile.ImageInfo ii = new ReadImageFile.ImageInfo();
                        ReadImageFile.fillImageInfo(ii, islist);
                        ei.image_version = ii.image_version;
                        // Length and usage here come from fe.image_size as it stands after the
                        // cascade read, since this branch does not assign it.
                        ei.image_length = fe.image_size;
                        ei.usage = fe.image_size * 100 / fe.size;
                        ei.optional_data = ii.optional_data;
                        ei.format_version = ii.format_version.ToString();
                        if(ii.customer_version > 0)
                        {
                            ei.customer_version = Utils.uintToVersionText(ii.customer_version);
                        }
                        if(fe.name == FileSystemTable.ImageName.USER_BOOT_CODE)
                        {
                            ei.is_cpt = ii.isCPT() ? "Y" : "N";
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ConnectManager.IS_RD_VERSION)
                        {
                            ei.image_version = "no_image";
                        }
                        else
                        {
                            _listResult.Remove(ei);
                        }
                    }
                }
                else if (fe.is_code)
                {

                    try
                    {
                        fs_code_image_header_t fcih = rih.readImageCodeHeader(fe);
                        fe.image_size = fcih.total_length;

                        ei.image_version = fcih.ToVersionString();
                        ei.image_length = fe.image_size;
                        ei.optional_data = fcih.optional_data;
                        ei.usage = fcih.total_length * 100 / fe.size;
                        ei.format_version = fcih._version.ToString();
                        if(fcih.customer_version > 0)
                        {
                            ei.customer_version = Utils.uintToVersionText(fcih.customer_version);
                        }
                        if (fe.name == FileSystemTable.ImageName.DSP_CODE || fe.name == FileSystemTable.ImageName.DHA_CODE)
                        {
                            ei.is_cpt = fcih.isCPT() ? "Y" : "N";
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ConnectManager.IS_RD_VERSION)
                        {
                            ei.image_version = "no_image";
                        }
                        else
                        {
                            _listResult.Remove(ei);
                        }
                    }

                }
            }

        }
        public class ElementInfo
        {
            public FileSystemTable.ImageName name;
            public uint size;
            public uint image_length;
            public double usage;
            public string image_version;
            public string customer_version;
            public string optional_data;
            /// <summary>
            /// Only USER_BOOT_CODE, DSP_CODE and DHA_CODE entries get Y or N; all others keep this
            /// empty default.
            /// </summary>
            public string is_cpt = "";
            public string format_version;

            public string to_size_text()
            {
                // Sizes are shown in KB with two decimals; 1536 bytes gives 1.5 KB.
                return Math.Round(size / 1024.0, 2) + " KB";
            }
            public string to_image_length_text()
            {
                // An image_length of 0, as in no_image entries, shows as empty text; to_usage_text
                // applies the same test.
                if (image_length == 0)
                {
                    return "";
                }
                return Math.Round(image_length / 1024.0, 2) + " KB";
            }
            public string to_usage_text()
            {
                if (image_length == 0)
                {
                    return "";
                }
                return usage + "%";
            }
        }

    }
}
