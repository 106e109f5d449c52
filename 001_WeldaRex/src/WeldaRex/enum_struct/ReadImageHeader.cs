/*
 * Reads image headers out of device flash through an ICommonRW reader and builds ImageInfo for a
 * FileElement. common_read_image_header picks a path by the element: AP and unknown code images
 * are walked as a chain of headers, other code images read one header, and data images read a data
 * header. Each header read takes struct_len bytes at an offset, treats an all-ones image length as
 * no image, and then reads the optional data that follows the header. Several paths write
 * fe.image_size as they go, so reading a header also updates the FileElement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.ota_rd;
using static WeldaRex.FileSystemTable;

namespace WeldaRex.enum_struct
{
    public class ReadImageHeader
    {
        /// <summary>
        /// Every flash read in this class goes through this reader, as common_read_flash(address,
        /// length, timeout).
        /// </summary>
        private ICommonRW _crw = null;
        public ReadImageHeader(ICommonRW crw) {
            _crw = crw;
        }
        public ICommonRW CommonRw { get { return _crw; } }

        /// <summary>
        /// get image header information
        /// </summary>
        public ReadImageFile.ImageInfo common_read_image_header(FileElement fe,int timeout = 20000) 
        {
            // Any failure in the chosen path is logged and turns into a null return, so callers
            // must check for null rather than catch.
            try
            {
                var info = new ReadImageFile.ImageInfo();

                if (fe.is_code)
                {
                    //get ap code header
                    if (fe.name == ImageName.UNKNOW || fe.name == ImageName.AP_Code || fe.name == ImageName.AP_Parameter) 
                    {
                        // AP kinds and unknown images may hold several headers back to back, so
                        // the cascade walk is used; for the AP kinds the optional data shown is
                        // then replaced by the UUID number taken from the filled info.
                        var codes = readImageCodeHeaderCascade(fe, timeout);
                        ReadImageFile.fillImageInfo(info, codes);
                        if (fe.name == ImageName.AP_Code || fe.name == ImageName.AP_Parameter) {
                            info.optional_data = info.get_UUID_No();
                        }
                    }
                    else //get mcu & dsp code header
                    {
                        var code = readImageCodeHeader(fe, timeout);
                        fe.image_size = code.total_length; //update real image snap size 
                        ReadImageFile.fillImageInfo(info, code);
                    }

                }
                else
                {
                    //get data header
                    var data = readImageDataHeader(fe, timeout);
                    fe.image_size = data.total_length; //update real image snap size
                    ReadImageFile.fillImageInfo(info, data);
                }

                return info;
            }
            catch (Exception ex) {
                WeldaRex.LogBinMsg.getLog().writeError(ex);
            }
            return null;
        }

        /// <summary>
        /// Walks consecutive code images from fd.offset, each one header plus optional data plus
        /// body, padded to 16 bytes, until the address reaches fd.offset + fd.size; if any header
        /// is an AP table image, the table's own list is returned instead and the headers gathered
        /// so far are dropped.
        /// </summary>
        public List<fs_code_image_header_t> readImageCodeHeaderCascade(FileElement fd, int timeout=10000) {
            var headers = new List<fs_code_image_header_t>();
            uint address = fd.offset;
            uint totalSize = 0;
            do //read all image
            {
                fs_code_image_header_t h;
                try
                {
                    h = readImageCodeHeader(address, timeout);
                    if (h.is_AP_Table_Image()) { 
                        //read all image body
                        return readAPImageTable(fd, h);
                    }
                }
                catch (Exception) { break; }

                uint totalLen = h._size + h._image_offset + h._image_length;
                uint padLen = 0;
                // Padding rounds the whole image up to a 16-byte boundary: a total of 4660 leaves
                // 4, so 12 pad bytes are added and the next header is read 4672 bytes on.
                if (totalLen % 16 > 0) {
                    padLen = 16 - totalLen % 16;
                }

                // The signature is printed as the ASCII of its raw bytes in BitConverter order.
                ConsoleX.WriteLine("image_signature=" + Encoding.ASCII.GetString(BitConverter.GetBytes( h._image_signature)));
                ConsoleX.WriteLine("UUID=" + h.getUUID());
                ConsoleX.WriteLine("image_version=" + h.ToVersionString());
                ConsoleX.WriteLine("padding_len=" + padLen.ToString());

                address = address + totalLen + padLen;// read next image code header
                totalSize = totalSize + totalLen + padLen; // caculate padding total length
                headers.Add(h);
            } while (address < fd.offset + fd.size);

            fd.image_size = totalSize; //update real image snap size
            return headers;
        }
        /// <summary>
        /// The table body after the header is read as pairs of 32-bit values, start address then
        /// length; each start address is relative to fd.offset and points to another code header.
        /// </summary>
        public List<fs_code_image_header_t> readAPImageTable(FileElement fd, fs_code_image_header_t table_h) {
            uint address = fd.offset;
            var headers = new List<fs_code_image_header_t>();
            headers.Add(table_h);
            address = address + table_h._size + table_h._image_offset;
            var table_body = _crw.common_read_flash(address, table_h._image_length, 10000);
            var all = new List<byte>();
            // The table header's image_data holds its own header bytes followed by the whole body.
            all.AddRange(table_h.toBytes());
            all.AddRange(table_body);
            table_h.image_data = all.ToArray();
            uint totalSize=0,start_address,length;
            using (BinaryReader br = new BinaryReader(new MemoryStream(table_body.ToArray()))){
                while (br.BaseStream.Position < br.BaseStream.Length) {
                    start_address = br.ReadUInt32();
                    length = br.ReadUInt32();
                    // A pair with either value all ones marks an empty slot and is skipped; apart
                    // from this test the length is not used.
                    if (start_address == 0xffffffff || length == 0xffffffff) { continue; }
                    try
                    {
                        headers.Add(readImageCodeHeader(fd.offset + start_address));
                    }
                    catch (Exception e) {
                        // Only a "not_code_image" or "not image" error is tolerated. Any other error is rethrown.
                        if (e == null || e.Message == null || !(e.Message.Equals("not_code_image") || e.Message.Equals("not image"))) { throw e; }
                    }
                }
            }
            totalSize = 0;
            // Unlike the cascade walk, image_size here is the sum of header, optional data and
            // body of the table and each listed image, with no 16-byte padding.
            foreach (var c in headers) { totalSize += (c._size + c._image_offset + c._image_length); }
            fd.image_size = totalSize; //update real image snap size
            return headers;
        }

        /// <summary>
        /// include  patch_code  & send_code
        /// </summary>
        public fs_code_image_header_t[] readImageMCUCodeHeader(FileElement fd, int timeout = 10000)
        {
            // Reads the first header at fd.offset; a header whose UUID is "patch" stands alone,
            // otherwise a second header is expected right after it.
            var result_patch = readImageCodeHeader(fd, timeout);
            if (result_patch.getUUID().Equals("patch")) {
                return new fs_code_image_header_t[] {result_patch  };
            }
            //read padding length
            uint h1_total_size = result_patch._size + result_patch._image_offset + result_patch._image_length;
            // Padding here comes from the body length only, not the whole total: a body of 100
            // bytes leaves 4, so 12 bytes are added.
            if (result_patch._image_length % 16 > 0)
            {
                uint padLeng = 16 - result_patch._image_length % 16;
                h1_total_size = h1_total_size + padLeng;
            }
            var rawdata = _crw.common_read_flash(fd.offset + h1_total_size, fs_code_image_header_t.struct_len, 10000);
            BinaryReader br = new BinaryReader( new MemoryStream(rawdata.ToArray()));
            try
            {
                var result = fs_code_image_header_t.read(br,false);
                if (result._image_length == 0xFFffFFff) {
                    throw new Exception(fd.name.ToString() + " image code length not correct.");
                }
                if (!result.isImageCodeOK(fd)) {
                    throw new Exception(fd.name.ToString() + " image code not correct.");
                }
                var re = new fs_code_image_header_t[] { result_patch, result };
                result.optional_data = readImageMCUCodeOptionalData((fd.offset + h1_total_size), result);
                return re;
            }catch(Exception e) {
                WeldaRex.LogBinMsg.getLog().writeError(e);
                return new fs_code_image_header_t[] { result_patch };
            }
        }

        /// <summary>
        /// get image header , flash address not -8
        /// </summary>
        public fs_code_image_header_t readImageCodeHeader(uint offset, int timeout = 10000)
        {
            // An all-ones offset is rejected before reading; the "not image" message below is one
            // of the two that readAPImageTable tolerates for listed entries.
            if (offset == 0xFFffFFff){
                throw new Exception(  "offset not correct.");
            }
            var rawdata = _crw.common_read_flash(offset, fs_code_image_header_t.struct_len, timeout);
            using (var br = new BinaryReader(new MemoryStream(rawdata.ToArray())))
            {
                var result = fs_code_image_header_t.read(br,false);
                if (result._image_length == 0xFFffFFff) {
                    throw new Exception("not image");
                }

                result.optional_data = readImageMCUCodeOptionalData((offset), result);
                return result;
            }
        }

        /// <summary>
        /// Same read as the address form but from fd.offset, with an extra isImageCodeOK check
        /// against fd, messages that name the image, and a 3000 ms default timeout.
        /// </summary>
        public fs_code_image_header_t readImageCodeHeader(FileElement fd, int timeout = 3000)
        {
            if (fd.offset == 0xFFffFFff)
            {
                throw new Exception(fd.name.ToString() + " image not exist correct.");
            }
            var rawdata = _crw.common_read_flash(fd.offset, fs_code_image_header_t.struct_len,timeout);
            using (var br = new BinaryReader(new MemoryStream(rawdata.ToArray())))
            {
                var result = fs_code_image_header_t.read(br,false);
                if (result._image_length == 0xFFffFFff)
                {
                    throw new Exception(fd.name.ToString()+ " image code length not correct.");
                }
                if (!result.isImageCodeOK(fd))
                {
                    throw new Exception(fd.name.ToString() + " image code not correct.");
                }

                result.optional_data = readImageMCUCodeOptionalData(fd.offset, result);
                return result;
            }
        }

        public img_header_data_t readImageDataHeader(FileElement fd, int timeout = 3000)
        {
            // The data header is parsed from a block of fs_code_image_header_t.struct_len bytes at
            // fd.offset.
            var rawdata = _crw.common_read_flash(fd.offset, fs_code_image_header_t.struct_len, timeout);
            var result = img_header_data_t.read(new BinaryReader(new MemoryStream(rawdata.ToArray())));

            // image_size is updated before checkImageHeader runs, so it keeps the read length even
            // when that check throws.
            fd.image_size = result.image_length;
            result.checkImageHeader(fd.name);

            // Only a data header that carries an embedded code header gets optional data filled
            // in.
            if (result.code_header != null)
            {
                result.code_header.optional_data = readImageMCUCodeOptionalData(fd.offset, result.code_header);
            }
            return result;
        }

        /// <summary>
        /// Optional data sits directly after the fixed header and is _image_offset bytes long; its
        /// raw bytes and customer version are stored on t, and its display text is returned.
        /// </summary>
        public string readImageMCUCodeOptionalData(uint offset, fs_code_image_header_t t)
        {
            // Zero length means no optional data: an empty string is returned and t is left
            // unchanged.
            if (t._image_offset == 0) { return ""; }//no optional data
            var rawdata = _crw.common_read_flash(offset + fs_code_image_header_t.struct_len, t._image_offset, 10000);
            t._optional_data = rawdata.ToArray();
            var op = new OptionalInformation(t._optional_data,false);
            t.customer_version = op.getCustomerVersion();
            return op.display_text;
        }
    }
}
