/*
 * Loads an Intel HEX text file into a list of records and turns them into a flat byte image of a
 * fixed size. The constructor parses every line at once through IntelHexRecord, so a malformed or
 * blank line makes construction throw. toImageData then walks the stored records in file order and
 * stops at the end-of-file record.
 */
namespace WeldaRex.intelhex
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class IntelHexParser
    {
        private List<IntelHexRecord> _listIhr = new List<IntelHexRecord>();
        private string _filename = "";
        private int _size;

        public IntelHexParser(string filename, int size)
        {
            this._size = size;
            this._filename = new FileInfo(filename).Name;
            string[] strArray = File.ReadAllLines(filename);
            this._listIhr.Clear();
            foreach (string str in strArray)
            {
                IntelHexRecord item = new IntelHexRecord(str);
                this._listIhr.Add(item);
            }
        }

        public List<IntelHexRecord> getRecord()
        {
            // Returns the stored list itself, so changes the caller makes show up in later calls
            // to toImageData.
            return this._listIhr;
        }

        public byte[] toImageData()
        {
            byte[] dst = new byte[this._size];
            for (int j = 0; j < dst.Length; j++)
            {
                // Bytes that no data record covers stay 0xFF in the returned image.
                dst[j] = 0xff;
            }
            bool flag = false;
            int num2 = 0;
            int num3 = 0;
            foreach (IntelHexRecord record in this._listIhr)
            {
                if (record.Record_type == 0)
                {
                    // num2 is set only by a type 4 record and must be zero, so the target index is
                    // the record's own 16-bit address. For example, 16 bytes at 0x0100 fill
                    // indexes 0x100 to 0x10F and raise num3 to 0x110. A record reaching past _size
                    // makes Array.Copy throw.
                    int sourceIndex = record.Address + num2;
                    Array.Copy(record.Data, 0, dst, sourceIndex, record.Data.Length);
                    if ((sourceIndex + record.Data.Length) > num3)
                    {
                        num3 = sourceIndex + record.Data.Length;
                    }
                }
                else if (record.Record_type == 1)
                {
                    // Records after the end-of-file record are never read; if there is no such
                    // record, the method throws after the loop.
                    flag = true;
                    break;
                }
                else if (record.Record_type == 4)
                {
                    // The upper 16 address bits come from the first two data bytes. Any non-zero
                    // value is refused, which limits the image to 16-bit addresses.
                    num2 = ((record.Data[0] << 8) | record.Data[1]) << 0x10;
                    if (num2 != 0)
                    {
                        throw new Exception("unconfirm_base_addr=0x" + num2.ToString("X"));
                    }
                    Console.WriteLine("baseAddr=0x" + num2.ToString("X"));
                }
                else if (record.Record_type == 3)
                {
                    Console.WriteLine(record);
                    // The start address is only printed and does not enter the image.
                    uint num5 = BitConverter.ToUInt32(record.Data, 0);
                    Console.WriteLine("StartSegmentAddress=0x" + num5.ToString("X"));
                }
                else
                {
                    // Types 2 and 5, and any unknown value, are refused.
                    throw new Exception("Not support RecordType : " + record.Record_type.ToString());
                }
            }
            if (!flag)
            {
                throw new Exception("EndOfFile not found");
            }
            Console.WriteLine("maxAddr=0x" + num3.ToString("X"));
            return dst;
        }

        public string Filename
        {
            get
            {
                return this._filename;
            }
        }

        /// <summary>
        /// The values 0 to 5 follow declaration order and match the raw Record_type numbers that
        /// toImageData tests.
        /// </summary>
        public enum RecordType
        {
            Data,
            EndOfFile,
            ExtendedSegmentAddress,
            StartSegmentAddress,
            ExtendedLinearAddress,
            StartLinearAddress,
        }
    }
}
