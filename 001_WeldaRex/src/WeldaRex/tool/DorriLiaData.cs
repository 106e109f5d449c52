/*
 * Reads and writes a bundle of optional device records. read decrypts the buffer with AesCrypto,
 * unzips it, checks the leading marker and then walks the records into the public fields.
 * toBinaryData does the reverse: it writes the marker and one record per filled field, then zips
 * and encrypts the result. The public fields are shared state, so callers set them before
 * toBinaryData or read them after read or the byte[] constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using WeldaRex.util.crypto;

namespace WeldaRex.tool
{
    /// <summary>
    /// Bundle format: the "VELROVIO_RD" marker followed by records of one id byte, a 4-byte
    /// length and a payload; the whole buffer is zipped and then AES-encrypted.
    /// </summary>
    public class DorriLiaData
    {
        /// <summary>
        /// Written as raw UTF-8 bytes, so the marker takes 11 bytes with no length prefix, and read
        /// compares exactly that many bytes.
        /// </summary>
        private string _header = "VELROVIO_RD";
        private LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Record ids. Each record is this byte, then a 4-byte length, then the payload, so a
        /// record with an unknown id can still be skipped by its length.
        /// </summary>
        public const byte ID_COMPARE_IMAGE_DIFF_REPORT = 1;
        public const byte ID_EFUSE_DATA = 2;
        public const byte ID_EQ_DATA = 3;
        public const byte ID_CHIP_ID = 4;

        public ota_rd.compare.CompareImageData _cid;
        public string _efuseBitStr;
        public Dictionary<string, Dictionary<string, audio_tuning.EQ_Data>> _dicEqData;
        /// <summary>
        /// Zero means absent: toBinaryData writes no chip id record when this is 0, and clearData
        /// resets it to 0.
        /// </summary>
        public uint _chip_id;

        public DorriLiaData()
        {

        }
        /// <summary>
        /// Parses at construction, so any decrypt, unzip, marker or record error surfaces as an
        /// exception from this constructor.
        /// </summary>
        public DorriLiaData(byte[] buf_entrypt)
        {
            read(buf_entrypt);
        }
        private void clearData()
        {
            _cid = null;
            _efuseBitStr = null;
            _dicEqData = null;
            _chip_id = 0;
        }

        public void read(byte[] buf_entrypt)
        {
            // Clearing first keeps values from an earlier read from surviving when the new bundle
            // lacks that record.
            clearData();
            var buf = Utils.unzipBytes(AesCrypto.AesDecryptBytes(buf_entrypt));
            if (buf.Length < 8)//velrovio_rd + ... 
                throw new Exception("data length not enough");

            using (var ms = new MemoryStream(buf))
            {
                var br = new BinaryReader(ms);
                // Reads as many bytes as the marker encodes to; a shorter or different prefix
                // fails the string comparison and throws.
                var head = br.ReadBytes(Encoding.UTF8.GetBytes(_header).Length);
                if (!Encoding.UTF8.GetString(head).Equals(_header))
                {
                    throw new Exception("not_VELROVIO_data");
                }
                read(br);
            }
        }
        private void read(BinaryReader br)
        {
            // Each pass consumes one whole record until the stream ends. ReadByte and ReadUInt32
            // throw EndOfStreamException if a record header is cut off.
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                var id = br.ReadByte();
                // BinaryReader reads the length little-endian. For example, a chip id record is
                // 04, then 04 00 00 00, then four payload bytes, nine bytes in all.
                var len = br.ReadUInt32();
                // If the payload is truncated, ReadBytes returns only the bytes that remain rather
                // than throwing.
                var data = br.ReadBytes((int)len);
                if (id == ID_COMPARE_IMAGE_DIFF_REPORT)
                {
                    var str = Encoding.UTF8.GetString(data);
                    _cid = TinyJson.JSONParser.FromJson<ota_rd.compare.CompareImageData>(str);
                }
                else if(id == ID_EFUSE_DATA)
                {
                    _efuseBitStr = Encoding.UTF8.GetString(data);
                }
                else if(id == ID_EQ_DATA)
                {
                    var str = Encoding.UTF8.GetString(data);
                    _dicEqData = TinyJson.JSONParser.FromJson<Dictionary<string, Dictionary<string, audio_tuning.EQ_Data>>>(str);
                }
                else if(id == ID_CHIP_ID)
                {
                    // Takes the first four payload bytes through BitConverter, in the machine's
                    // byte order, which is how toBinaryData writes them.
                    _chip_id = BitConverter.ToUInt32(data, 0);
                }
                else
                {
                    // The payload has already been consumed above, so an unknown id is only logged
                    // and the loop moves on to the next record. If an id repeats, the later record
                    // overwrites the field.
                    _log.log("unknow_id=" + id + ",len=" + len);
                }
            }
        }
        public byte[] toBinaryData()
        {
            using (var ms = new MemoryStream())
            {
                var bw = new BinaryWriter(ms);
                // GetBytes writes the raw marker bytes with no length prefix, matching the bytes
                // that read checks for.
                bw.Write(Encoding.UTF8.GetBytes(_header));
                // Records go out in id order 1 to 4, each only when its field has content. Empty
                // strings and empty dictionaries are not written, so they read back as null.
                if (_cid != null)
                {
                    var str = TinyJson.JSONWriter.ToJson(_cid);
                    var buf = Encoding.UTF8.GetBytes(str);
                    uint len = (uint)buf.Length;
                    bw.Write(ID_COMPARE_IMAGE_DIFF_REPORT);
                    bw.Write(BitConverter.GetBytes(len));
                    bw.Write(buf);
                }
                if (_efuseBitStr != null && _efuseBitStr.Length > 0)
                {
                    var buf = Encoding.UTF8.GetBytes(_efuseBitStr);
                    uint len = (uint)buf.Length;
                    bw.Write(ID_EFUSE_DATA);
                    bw.Write(BitConverter.GetBytes(len));
                    bw.Write(buf);
                }
                if(_dicEqData != null && _dicEqData.Count > 0)
                {
                    var str = TinyJson.JSONWriter.ToJson(_dicEqData);
                    var buf = Encoding.UTF8.GetBytes(str);
                    uint len = (uint)buf.Length;
                    bw.Write(ID_EQ_DATA);
                    bw.Write(BitConverter.GetBytes(len));
                    bw.Write(buf);
                }
                // Example: _chip_id 0x12345678 produces id byte 4, length 4 and the four bytes
                // from BitConverter.GetBytes.
                if(_chip_id > 0)
                {
                    byte[] buf = BitConverter.GetBytes(_chip_id);
                    uint len = (uint)buf.Length;
                    bw.Write(ID_CHIP_ID);
                    bw.Write(BitConverter.GetBytes(len));
                    bw.Write(buf);
                }

                // Flush moves any buffered bytes into the MemoryStream before ToArray. The plain
                // buffer is zipped and then encrypted, the inverse of the order read undoes.
                bw.Flush();
                return AesCrypto.AesEncryptBytes(Utils.zipBytes(ms.ToArray()));
            }
        }
    }
}
