namespace VELROVIO
{
    using WeldaRex;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using WeldaRex.intelhex;
    using WeldaRex.Common;

    /// <summary>
    /// Wraps one 0x6000-byte (24 KB) image with three checksummed blocks: 0x0000–0x1EFD with its
    /// checksum at 0x1EFE, the 0xFE-byte header at 0x1F00 with its checksum at 0x1FFE, and
    /// 0x2000–0x5FFD with its checksum at 0x5FFE. Each checksum is stored high byte first.
    /// </summary>
    public class AW_MXIC_Image
    {
        private LogBinMsg _ExceptionItem;
        public string _AttrItem;
        private byte[] repositoryItem;

        private string _RecordItem;

        private string _FilterItem;

        private string m_InstanceItem;

        private byte[] _AnnotationItem;

        private byte[] m_ServiceItem;

        private byte[] definitionItem;

        private byte[] _InterpreterItem;

        private byte[] m_AccountItem;

        private byte[] statusItem;

        private byte[] _SingletonItem;

        private byte[] merchantItem;

        private byte[] _ListenerItem;

        private byte[] m_ComparatorItem;

        private byte[] m_PublisherItem;

        private byte[] _PrototypeItem;

        private byte[] m_ObjectItem;

        private byte[] m_ObserverItem;

        /// <summary>
        /// When excludeord is false, checksum mismatches are only logged and loading goes on, so a
        /// damaged image can still be opened.
        /// </summary>
        public AW_MXIC_Image(byte[] config, bool excludeord)
        {
            ReaderProduct.FlushInitializer();
            this._ExceptionItem = LogBinMsg.getLog();
            // These defaults stay in place when the header marker check fails, leaving empty
            // labels and 0xFFFF codes.
            this._AttrItem = "";
            if (config == null || config.Length != 0x6000)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x21d66));
            }
            // The caller's array is kept, not copied, and saving later writes into it in place.
            this.m_ObserverItem = config;
            this.InterruptCallback("");
            this.PushCallback("");
            this.CloneCallback("");
            this.AwakeCallback(new byte[] { 0xff, 0xff });
            this.InitCallback(new byte[] { 0xff, 0xff });
            this.DisableCallback(new byte[] { 0xff, 0xff });
            byte[] data = null;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(config)))
            {
                // 0x1EE0 + 12 + 9 + 3 + 6 = 0x1EFE, so the two bytes read next are the first
                // block's stored checksum.
                reader.BaseStream.Position = 0x1ee0L;
                this.ManageCallback(reader.ReadBytes(12));
                this.CalcCallback(reader.ReadBytes(9));
                this.StopCallback(reader.ReadBytes(3));
                reader.ReadBytes(6);
                this.ReadCallback(reader.ReadBytes(2));
                reader.BaseStream.Position = 0x1f00L;
                // Reads the header without its own two checksum bytes, which follow at 0x1FFE.
                data = reader.ReadBytes(0xfe);
                this.RestartCallback(data);
                this.MoveCallback(reader.ReadBytes(2));
                // 0x5FE0 + 12 + 9 + 3 = 0x5FF8 is where the 4-byte field goes, and skipping 2 more
                // lands on the checksum at 0x5FFE.
                reader.BaseStream.Position = 0x5fe0L;
                this.ResetCallback(reader.ReadBytes(12));
                this.UpdateCallback(reader.ReadBytes(9));
                this.SetCallback(reader.ReadBytes(3));
                this.PublishCallback(reader.ReadBytes(4));
                reader.ReadBytes(2);
                this.RateCallback(reader.ReadBytes(2));
            }
            // Stored checksums are high byte first, so the bytes are swapped before BitConverter
            // reads them on a little-endian host. For example, file bytes 12 34 give 0x1234.
            ushort num2 = BitConverter.ToUInt16(new byte[] { this.InvokeCallback()[1], this.InvokeCallback()[0] }, 0);
            ushort num3 = BitConverter.ToUInt16(new byte[] { this.RegisterCallback()[1], this.RegisterCallback()[0] }, 0);
            ushort num4 = BitConverter.ToUInt16(new byte[] { this.ListCallback()[1], this.ListCallback()[0] }, 0);
            // The third argument is a length: 0x1EFE bytes from 0, or 0x3FFE bytes from 0x2000 (up
            // to 0x5FFD). Each range stops just before its checksum.
            ushort num5 = KH9210.CalculateChecksum(this.m_ObserverItem, 0, 0x1efe);
            ushort num6 = KH9210.CalculateChecksum(data, 0, data.Length);
            ushort num7 = KH9210.CalculateChecksum(this.m_ObserverItem, 0x2000, 0x3ffe);
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21d98) + num2.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21db2) + num5.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21dcc) + num3.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21de6) + num6.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21e00) + num4.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21e1a) + num7.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            if (excludeord)
            {
                if (num2 != num5)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(0x21e34));
                }
                if (num3 != num6)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(0x21e5a));
                }
                if (num4 != num7)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(0x21e86));
                }
            }
        }

        /// <summary>
        /// The image file 002 flashes (FormAWUpdate): loaded with the three block sums compared.
        /// </summary>
        public AW_MXIC_Image(string filename) : this(File.ReadAllBytes(filename), true)
        {
        }

        public byte[] ImageData => 
            this.DestroyCallback(true);

        /// <summary>
        /// Builds an image from a bare 256-byte header. All other bytes are zero, and the block
        /// checks still run over those zero-filled blocks.
        /// </summary>
        public static AW_MXIC_Image ConnectCallback(byte[] param)
        {
            if (param == null || param.Length != 0x100)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x21eae));
            }
            byte[] config = new byte[0x6000];
            Array.Copy(param, 0, config, 0x1f00, param.Length);
            return new AW_MXIC_Image(config, true);
        }

        public byte[] CreateCallback() => 
            this._InterpreterItem;

        private void StopCallback(byte[] spec)
        {
            this._InterpreterItem = spec;
        }

        private void CalcCallback(byte[] init)
        {
            this.definitionItem = init;
        }

        public byte[] CustomizeCallback() => 
            this.definitionItem;

        public byte[] DeleteCallback() => 
            this.m_ServiceItem;

        private void ManageCallback(byte[] asset)
        {
            this.m_ServiceItem = asset;
        }

        /// <summary>
        /// Header layout: marker 0x55 0x06, three 2-byte codes at offsets 2–7, one byte at 8
        /// (written as 0x53), the record list length at 9, and records from offset 10.
        /// </summary>
        private void RestartCallback(byte[] reference)
        {
            if (reference[0] != 0x55 && reference[1] != 6)
            {
                this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x21eec));
                return;
            }
            using (BinaryReader reader = new BinaryReader(new MemoryStream(reference)))
            {
                reader.ReadByte();
                reader.ReadByte();
                this.AwakeCallback(reader.ReadBytes(2));
                this.InitCallback(reader.ReadBytes(2));
                this.DisableCallback(reader.ReadBytes(2));
                reader.ReadByte();
                int length = reader.ReadByte();
                // Stops at the declared list end (length + 10) or the end of the buffer, whichever
                // comes first.
                while (reader.BaseStream.Position < reader.BaseStream.Length && reader.BaseStream.Position < length + 10)
                {
                    byte tag = reader.ReadByte();
                    // Unused header space is filled with 0xFF, so this tag marks the end of the
                    // records.
                    if (tag == 0xff)
                    {
                        return;
                    }
                    // The size byte counts the payload plus 2, so a record takes size + 1 bytes in
                    // total, counting its tag.
                    byte size = reader.ReadByte();
                    byte kind = reader.ReadByte();
                    if (kind != 3)
                    {
                        throw new Exception(CallbackProduct.ConnectDatabase(0x21f30));
                    }
                    // The payload is UTF-16 text, two bytes per character, so an odd size cannot
                    // be split into whole characters.
                    if (size % 2 != 0)
                    {
                        throw new Exception(CallbackProduct.ConnectDatabase(0x21f64) + size.ToString());
                    }
                    byte[] content = reader.ReadBytes(size - 2);
                    // Tag 0 holds a 2-byte value. The records written back always carry 09 04
                    // here, not the value read.
                    if (tag == 0)
                    {
                        if (content.Length != 2)
                        {
                            throw new Exception(CallbackProduct.ConnectDatabase(0x21f9c));
                        }
                        this.PopCallback(content);
                    }
                    else
                    {
                        // Labels are stored as UTF-16 little-endian and converted to .NET strings.
                        // Tags 1, 2 and 3 map to the three labels, and any other tag is rejected.
                        byte[] utf8 = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, content);
                        if (tag == 1)
                        {
                            this.InterruptCallback(Encoding.UTF8.GetString(utf8));
                        }
                        else if (tag == 2)
                        {
                            this.PushCallback(Encoding.UTF8.GetString(utf8));
                        }
                        else if (tag == 3)
                        {
                            this.CloneCallback(Encoding.UTF8.GetString(utf8));
                        }
                        else
                        {
                            throw new Exception(CallbackProduct.ConnectDatabase(0x21fd0) + tag.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the 256-byte header from the current codes and labels, and updates the stored
        /// header checksum as a side effect.
        /// </summary>
        public byte[] DefineCallback()
        {
            List<byte> list = new List<byte>();
            // Fixed tag-0 record: tag 0, size 4, kind 3, payload 09 04.
            list.Add(0);
            list.Add(4);
            list.Add(3);
            list.AddRange(new byte[] { 9, 4 });
            // Empty labels are left out entirely, and reading treats a missing label as empty.
            if (this.CalculateCallback().Length > 0)
            {
                list.AddRange(this.PrepareCallback(1, this.CalculateCallback()));
            }
            if (this.ExcludeCallback().Length > 0)
            {
                list.AddRange(this.PrepareCallback(2, this.ExcludeCallback()));
            }
            if (this.IncludeCallback().Length > 0)
            {
                list.AddRange(this.PrepareCallback(3, this.IncludeCallback()));
            }
            // 0xF4 = 244 = 0xFE − 10, which is the space between the record start at offset 10 and
            // the checksum at 0xFE.
            if (list.Count > 0xf4)
            {
                object[] objArray1 = new object[] { CallbackProduct.ConnectDatabase(0x21ffc), list.Count, CallbackProduct.ConnectDatabase(0x22036), (int) 0xf4 };
                throw new Exception(string.Concat(objArray1));
            }
            byte[] destinationArray = new byte[0x100];
            // Filling with 0xFF means the byte after the last record reads as the end tag.
            for (int i = 0; i < destinationArray.Length; i++)
            {
                destinationArray[i] = 0xff;
            }
            destinationArray[0] = 0x55;
            destinationArray[1] = 6;
            destinationArray[2] = this.ViewCallback()[0];
            destinationArray[3] = this.ViewCallback()[1];
            destinationArray[4] = this.ValidateCallback()[0];
            destinationArray[5] = this.ValidateCallback()[1];
            destinationArray[6] = this.FlushCallback()[0];
            destinationArray[7] = this.FlushCallback()[1];
            destinationArray[8] = 0x53;
            destinationArray[9] = (byte) list.Count;
            byte[] sourceArray = list.ToArray();
            Array.Copy(sourceArray, 0, destinationArray, 10, sourceArray.Length);
            // The checksum covers bytes 0–0xFD, so it is computed after every other header byte is
            // set.
            ushort item = KH9210.CalculateChecksum(destinationArray, 0, 0xfe);
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x22040) + item.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            // This holds the value in host (little-endian) order, which is why bytes [1] then [0]
            // are written to put the high byte first in the image.
            this.MoveCallback(BitConverter.GetBytes(item));
            destinationArray[0xfe] = this.RegisterCallback()[1];
            destinationArray[0xff] = this.RegisterCallback()[0];
            return destinationArray;
        }

        /// <summary>
        /// Example: "AB" becomes UTF-16 bytes 41 00 42 00, giving the record tag 06 03 41 00 42 00
        /// (7 bytes). The size byte is 2 + 4 = 6.
        /// </summary>
        private byte[] PrepareCallback(byte offset, string connection)
        {
            byte[] bytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, Encoding.UTF8.GetBytes(connection));
            List<byte> list = new List<byte>();
            list.Add(offset);
            list.Add((byte) (2 + bytes.Length));
            list.Add(3);
            list.AddRange(bytes);
            return list.ToArray();
        }

        /// <summary>
        /// With injectreference set, the image is returned exactly as loaded, with no rebuild and
        /// no checksum update.
        /// </summary>
        public byte[] DestroyCallback(bool injectreference = false)
        {
            if (injectreference)
            {
                return this.m_ObserverItem;
            }
            // All three codes must be exactly two bytes, because DefineCallback indexes [0] and
            // [1] directly.
            if (this.ViewCallback() == null || this.ViewCallback().Length != 2)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x2205e));
            }
            if (this.ValidateCallback() == null || this.ValidateCallback().Length != 2)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x22092));
            }
            if (this.FlushCallback() == null || this.FlushCallback().Length != 2)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x220c6));
            }
            // 0x5FF8 lies inside the third block, so this field must be written before that
            // block's checksum is computed below.
            if (this.ForgotCallback() == null || this.ForgotCallback().Length != 4)
            {
                throw new Exception(CallbackProduct.ConnectDatabase(0x22102));
            }
            byte[] bufferitem = this.DefineCallback();
            int index = 0x1f00;
            for (int i = 0; i < bufferitem.Length; i++)
            {
                this.m_ObserverItem[index + i] = bufferitem[i];
            }
            index = 0x5ff8;
            this.m_ObserverItem[index] = this.ForgotCallback()[0];
            this.m_ObserverItem[index + 1] = this.ForgotCallback()[1];
            this.m_ObserverItem[index + 2] = this.ForgotCallback()[2];
            this.m_ObserverItem[index + 3] = this.ForgotCallback()[3];
            // The first block (0–0x1EFD) is not changed by saving, but its checksum is recomputed
            // and rewritten anyway.
            ushort num3 = KH9210.CalculateChecksum(this.m_ObserverItem, 0, 0x1efe);
            ushort num4 = KH9210.CalculateChecksum(this.m_ObserverItem, 0x2000, 0x3ffe);
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x22140) + num3.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            this._ExceptionItem.log(CallbackProduct.ConnectDatabase(0x2215e) + num4.ToString(CallbackProduct.ConnectDatabase(0x89a)));
            // After saving, these arrays hold host byte order, whereas after loading they hold
            // file byte order. Only the values written to the image are high byte first in both
            // cases.
            this.ReadCallback(BitConverter.GetBytes(num3));
            this.RateCallback(BitConverter.GetBytes(num4));
            this.m_ObserverItem[0x1efe] = this.InvokeCallback()[1];
            this.m_ObserverItem[0x1eff] = this.InvokeCallback()[0];
            this.m_ObserverItem[0x5ffe] = this.ListCallback()[1];
            this.m_ObserverItem[0x5fff] = this.ListCallback()[0];
            // Returns the same array that was passed to the constructor, now modified.
            return this.m_ObserverItem;
        }

        public byte[] FindCallback() => 
            this.repositoryItem;

        private void PopCallback(byte[] i)
        {
            this.repositoryItem = i;
        }

        public string CalculateCallback() => 
            this._RecordItem;

        public void InterruptCallback(string i)
        {
            this._RecordItem = i;
        }

        public string ExcludeCallback() => 
            this._FilterItem;

        public void PushCallback(string value)
        {
            this._FilterItem = value;
        }

        public string IncludeCallback() => 
            this.m_InstanceItem;

        public void CloneCallback(string task)
        {
            this.m_InstanceItem = task;
        }

        public byte[] RegisterCallback() => 
            this._AnnotationItem;

        private void MoveCallback(byte[] def)
        {
            this._AnnotationItem = def;
        }

        public byte[] FlushCallback() => 
            this._SingletonItem;

        public void DisableCallback(byte[] value)
        {
            this._SingletonItem = value;
        }

        public byte[] GetCallback() => 
            this._ListenerItem;

        private void ResetCallback(byte[] ident)
        {
            this._ListenerItem = ident;
        }

        public byte[] InvokeCallback() => 
            this.merchantItem;

        private void ReadCallback(byte[] value)
        {
            this.merchantItem = value;
        }

        public byte[] ListCallback() => 
            this.m_ObjectItem;

        private void RateCallback(byte[] value)
        {
            this.m_ObjectItem = value;
        }

        public byte[] LogoutCallback() => 
            this.m_ComparatorItem;

        private void UpdateCallback(byte[] ident)
        {
            this.m_ComparatorItem = ident;
        }

        public byte[] ChangeCallback() => 
            this.m_PublisherItem;

        private void SetCallback(byte[] first)
        {
            this.m_PublisherItem = first;
        }

        public byte[] ForgotCallback() => 
            this._PrototypeItem;

        public void PublishCallback(byte[] i)
        {
            this._PrototypeItem = i;
        }

        /// <summary>
        /// Saves and reloads with strict checks, so any image built wrongly fails here instead of
        /// on the device.
        /// </summary>
        public AW_MXIC_Image RunCallback() => 
            new AW_MXIC_Image(this.DestroyCallback(false), true);

        public byte[] ViewCallback() => 
            this.m_AccountItem;

        public void AwakeCallback(byte[] setup)
        {
            this.m_AccountItem = setup;
        }

        public byte[] ValidateCallback() => 
            this.statusItem;

        public void InitCallback(byte[] init)
        {
            this.statusItem = init;
        }
    }
}
