/*
 * Reads and rebuilds a fixed 32-byte firmware header: three single bytes, 5 reserved bytes, the
 * project id at offset 8, 3 reserved bytes, two 16-bit CRC fields at offsets 12 and 14, and a
 * 16-byte password at offset 16. The byte constructor loads the header and then checks it; copy
 * round-trips through toImageData. computeCRC and checkCRC both run CRC16 over the serialized
 * header with the header-CRC slot set to 0xffff, so the stored value never covers itself. A
 * mismatch is only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.mmi_db.dao;

namespace WeldaRex.enum_struct {
    public class FullImageHeader {
        public byte _pa;//	0	
        public byte _eco;//	6?FFh 
        public byte _password_len;
        public byte[] _reserved1 = new byte[5];
        public byte _project_id;
        public byte[] _reserved2 = new byte[3];

        public UInt16 _crc16_header; //2
        public UInt16 _crc16_image; //2
        public byte[] _password = new byte[16];

        public FullImageHeader() {
            // Bytes 0-7 stay zero and bytes 8-31 become 0xff, so project_id is 255, both CRC
            // fields are 0xffff, and hasProjectId returns false.
            byte[] header = new byte[32];
            for (int i = 8; i < header.Length; i++) {//8开始无数据
                header[i] = (byte)0xff;
            }
            this.loadImage(header);
        }
        public FullImageHeader(byte[] buf) {
            this.loadImage(buf);
            this.checkCRC();
        }
        public FullImageHeader copy() {
            FullImageHeader header = new FullImageHeader();
            header.loadImage(this.toImageData());
            return header;
        }
        public void computeCRC() {
            // The 0xffff placeholder has to be in place before serializing, because toImageData
            // includes the CRC field itself; checkCRC rebuilds the same input the same way.
            this._crc16_header = 0xffff;
            this._crc16_header = Crc16.ComputeCRC16(this.toImageData());
        }
        /// <summary>
        /// 验证CRC
        /// </summary>
        public void checkCRC() {
            // Headers without a valid project id skip the check entirely.
            if (!this.hasProjectId()) {
                return;
            }
            // Below project_id_327, a stored CRC of 0 or 0xffff counts as "not set" and is
            // accepted without computing anything.
            if (this._project_id < C_PROJECT.project_id_327) {
                if (this._crc16_header == 0x0 || this._crc16_header == 0xffff) {
                    return;
                }
            }
            // The check works on a copy so that resetting the CRC field does not change this
            // instance's stored value.
            FullImageHeader test_header = this.copy();
            test_header._crc16_header = 0xffff;
            if (this._crc16_header != Crc16.ComputeCRC16(test_header.toImageData())) {
                LogBinMsg.getLog().log("full_image_header_error");
            }
        }
        void loadImage(byte[] buf) {
            // Only exactly 32 bytes are accepted; null or any other length throws before any field
            // changes.
            if (buf == null || buf.Length != 32) {
                throw new Exception("data error");
            }
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buf))) {
                this._pa = reader.ReadByte();
                this._eco = reader.ReadByte();
                this._password_len = reader.ReadByte();
                this._reserved1 = reader.ReadBytes(5);
                this._project_id = reader.ReadByte();
                this._reserved2 = reader.ReadBytes(3);
                this._crc16_header = reader.ReadUInt16();
                this._crc16_image = reader.ReadUInt16();
                this._password = reader.ReadBytes(16);
            }

        }
        public bool hasProjectId() {
            // The valid range starts at project_id_267c and excludes 255, which is the 0xff fill
            // the default constructor leaves in byte 8.
            return this._project_id >= C_PROJECT.project_id_267c && this._project_id < 255;
        }
        public byte[] toImageData() {
            // These length checks keep the output at exactly 3+5+1+3+2+2+16 = 32 bytes, so
            // loadImage can read it back.
            if (this._reserved1 == null || this._reserved1.Length != 5) {
                throw new Exception("data error");
            }
            if (this._reserved2 == null || this._reserved2.Length != 3) {
                throw new Exception("data error");
            }
            if (this._password == null || this._password.Length != 16) {
                throw new Exception("data error");
            }
            List<byte> list = new List<byte>() { this._pa, this._eco, this._password_len };
            list.AddRange(this._reserved1);
            list.Add(this._project_id);
            list.AddRange(this._reserved2);
            list.AddRange(BitConverter.GetBytes(this._crc16_header));
            list.AddRange(BitConverter.GetBytes(this._crc16_image));
            list.AddRange(this._password);
            return list.ToArray();
        }
    }
}
