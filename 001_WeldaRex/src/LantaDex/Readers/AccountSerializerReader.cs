/*
 * Reads and rewrites a fixed 24576-byte image that holds a 256-byte header block at offset 7936,
 * fixed fields around it, and stored 16-bit values next to the ranges they are computed from. The
 * constructor slices the image into fields, parses the header's entry list through ReflectAdapter,
 * and can check each stored value against one recomputed by BroadcasterListenerMap.MapAdapter. The
 * fields are edited through the public setters. VisitAdapter then rebuilds the header with
 * UpdateAdapter, writes it and the 4-byte block back into the same array, and recomputes and
 * stores the values. CallAdapter runs that and re-reads the result with checking on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex;
using WeldaRex.Maps;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Readers
{
    public class AccountSerializerReader
    {
        /// <summary>
        /// Log sink. The constructor creates it before ReflectAdapter runs, because the parse logs
        /// through it.
        /// </summary>
        private HelperField m_ParamDatabase;

        /// <summary>
        /// Two data bytes from a type-0 header entry. It stays null when the header has none, and
        /// UpdateAdapter writes fixed bytes rather than this field.
        /// </summary>
        private byte[] _QueueDatabase;

        /// <summary>
        /// Text from header entries of type 1, 2 and 3 (this one and the next two). An empty string
        /// means UpdateAdapter leaves that entry out.
        /// </summary>
        private string m_EventDatabase;

        private string m_ItemDatabase;

        private string _ValueDatabase;

        /// <summary>
        /// Stored value from bytes 254–255 of the header. After the constructor it holds the file's
        /// order (high byte first), and after UpdateAdapter it holds BitConverter.GetBytes order.
        /// </summary>
        private byte[] producerDatabase;

        /// <summary>
        /// This field and the next two come from 7904 (12, 9 and 3 bytes). They have only private
        /// setters, and VisitAdapter never writes them back.
        /// </summary>
        private byte[] m_IdentifierDatabase;

        private byte[] _SchemaDatabase;

        private byte[] m_AttrDatabase;

        private byte[] _WrapperDatabase;

        /// <summary>
        /// This field and _WrapperDatabase and m_CreatorDatabase are header bytes 2–7. Each
        /// defaults to two 0xFF bytes when the header is not parsed.
        /// </summary>
        private byte[] m_PoolDatabase;

        private byte[] m_CreatorDatabase;

        /// <summary>
        /// Stored pair at 7934–7935 that follows the range 0–7933.
        /// </summary>
        private byte[] m_DicDatabase;

        /// <summary>
        /// This field and the next two come from 24544 (12, 9 and 3 bytes) and are only read, never
        /// written back.
        /// </summary>
        private byte[] m_ConnectionDatabase;

        private byte[] _TestsDatabase;

        private byte[] _ServiceDatabase;

        /// <summary>
        /// Four bytes at 24568. They are set publicly and written back by VisitAdapter, which
        /// requires exactly 4.
        /// </summary>
        private byte[] m_DispatcherDatabase;

        /// <summary>
        /// Stored pair at 24574–24575 that follows the range 8192–24573.
        /// </summary>
        private byte[] _DescriptorDatabase;

        /// <summary>
        /// The caller's own array, kept by reference, so VisitAdapter's writes change the caller's
        /// buffer too.
        /// </summary>
        private byte[] initializerDatabase;

        public string m_TokenizerDatabase = "";

        public byte[] NewAdapter()
        {
            return _QueueDatabase;
        }

        private void PostAdapter(byte[] value)
        {
            _QueueDatabase = value;
        }

        public string SelectAdapter()
        {
            return m_EventDatabase;
        }

        public void StopAdapter(string value)
        {
            m_EventDatabase = value;
        }

        public string InitAdapter()
        {
            return m_ItemDatabase;
        }

        public void AssetAdapter(string value)
        {
            m_ItemDatabase = value;
        }

        public string InvokeAdapter()
        {
            return _ValueDatabase;
        }

        public void LogoutAdapter(string value)
        {
            _ValueDatabase = value;
        }

        public byte[] CalcAdapter()
        {
            return producerDatabase;
        }

        private void OrderAdapter(byte[] value)
        {
            producerDatabase = value;
        }

        public byte[] ValidateAdapter()
        {
            return m_IdentifierDatabase;
        }

        private void ConnectAdapter(byte[] value)
        {
            m_IdentifierDatabase = value;
        }

        public byte[] FindAdapter()
        {
            return _SchemaDatabase;
        }

        private void RegisterAdapter(byte[] value)
        {
            _SchemaDatabase = value;
        }

        public byte[] SetupAdapter()
        {
            return m_AttrDatabase;
        }

        private void AddAdapter(byte[] value)
        {
            m_AttrDatabase = value;
        }

        public byte[] RevertAdapter()
        {
            return _WrapperDatabase;
        }

        public void CancelParams(byte[] value)
        {
            _WrapperDatabase = value;
        }

        public byte[] PrepareParams()
        {
            return m_PoolDatabase;
        }

        public void SortParams(byte[] value)
        {
            m_PoolDatabase = value;
        }

        public byte[] CreateParams()
        {
            return m_CreatorDatabase;
        }

        public void PatchParams(byte[] value)
        {
            m_CreatorDatabase = value;
        }

        public byte[] CustomizeParams()
        {
            return m_DicDatabase;
        }

        private void PopParams(byte[] value)
        {
            m_DicDatabase = value;
        }

        public byte[] AwakeParams()
        {
            return m_ConnectionDatabase;
        }

        private void LoginParams(byte[] value)
        {
            m_ConnectionDatabase = value;
        }

        public byte[] MapParams()
        {
            return _TestsDatabase;
        }

        private void ForgotParams(byte[] value)
        {
            _TestsDatabase = value;
        }

        public byte[] GetParams()
        {
            return _ServiceDatabase;
        }

        private void IncludeParams(byte[] value)
        {
            _ServiceDatabase = value;
        }

        public byte[] ResolveParams()
        {
            return m_DispatcherDatabase;
        }

        public void CollectParams(byte[] value)
        {
            m_DispatcherDatabase = value;
        }

        public byte[] ResetParams()
        {
            return _DescriptorDatabase;
        }

        private void MoveParams(byte[] value)
        {
            _DescriptorDatabase = value;
        }

        /// <summary>
        /// Parses the image. With compare set, it throws when any stored value differs from its
        /// recomputed one.
        /// </summary>
        public AccountSerializerReader(byte[] file, bool compare)
        {
        	InvocationVisitorResolver.PopFilter();
            m_ParamDatabase = HelperField.CalculateError();
            m_TokenizerDatabase = "";
            // Only an image of exactly 24576 bytes is accepted. Every offset below assumes that
            // size.
            if (file == null || file.Length != 24576)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137088));
            }
            initializerDatabase = file;
            // Defaults are set first, so a header that fails the marker check in ReflectAdapter
            // still leaves non-null fields for UpdateAdapter and VisitAdapter.
            StopAdapter("");
            AssetAdapter("");
            LogoutAdapter("");
            CancelParams(new byte[]
            {
                byte.MaxValue,
                byte.MaxValue
            });
            SortParams(new byte[]
            {
                byte.MaxValue,
                byte.MaxValue
            });
            PatchParams(new byte[]
            {
                byte.MaxValue,
                byte.MaxValue
            });
            byte[] array = null;
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(file)))
            {
                // From 7904 the fields are 12, 9 and 3 bytes, then 6 skipped bytes, then the
                // stored pair. 7904+12+9+3+6 = 7934.
                binaryReader.BaseStream.Position = 7904L;
                ConnectAdapter(binaryReader.ReadBytes(12));
                RegisterAdapter(binaryReader.ReadBytes(9));
                AddAdapter(binaryReader.ReadBytes(3));
                binaryReader.ReadBytes(6);
                PopParams(binaryReader.ReadBytes(2));
                // The header's first 254 bytes are parsed here. Its last two bytes (file
                // 8190–8191) are the header's own stored value.
                binaryReader.BaseStream.Position = 7936L;
                array = binaryReader.ReadBytes(254);
                ReflectAdapter(array);
                OrderAdapter(binaryReader.ReadBytes(2));
                // From 24544 the fields are 12, 9, 3 and 4 bytes (the last at 24568), then 2
                // skipped bytes, then the stored pair at 24574.
                binaryReader.BaseStream.Position = 24544L;
                LoginParams(binaryReader.ReadBytes(12));
                ForgotParams(binaryReader.ReadBytes(9));
                IncludeParams(binaryReader.ReadBytes(3));
                CollectParams(binaryReader.ReadBytes(4));
                binaryReader.ReadBytes(2);
                MoveParams(binaryReader.ReadBytes(2));
            }
            // Stored pairs are high byte first, and swapping them before BitConverter.ToUInt16
            // gives the value on little-endian hosts. For file bytes 0x12 0x34 the array becomes
            // {0x34,0x12}, which reads as 0x1234.
            ushort num = BitConverter.ToUInt16(new byte[]
            {
                CustomizeParams()[1],
                CustomizeParams()[0]
            }, 0);
            ushort num2 = BitConverter.ToUInt16(new byte[]
            {
                CalcAdapter()[1],
                CalcAdapter()[0]
            }, 0);
            ushort num3 = BitConverter.ToUInt16(new byte[]
            {
                ResetParams()[1],
                ResetParams()[0]
            }, 0);
            // The arguments are offset and count, as in the call for the header with array.Length.
            // The ranges 0+7934 and 8192+16382 each end right before their stored pair (7934 and
            // 24574).
            ushort num4 = BroadcasterListenerMap.MapAdapter(this.initializerDatabase, 0, 7934);
            ushort num5 = BroadcasterListenerMap.MapAdapter(array, 0, array.Length);
            ushort num6 = BroadcasterListenerMap.MapAdapter(this.initializerDatabase, 8192, 16382);
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137138) + num.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137164) + num4.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137190) + num2.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137216) + num5.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137242) + num3.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137268) + num6.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            // Without compare the values are only logged. PublishAdapter and CallAdapter both pass
            // true.
            if (!compare)
            {
                return;
            }
            // Each stored value is checked against its own range: the 7934 pair, then the header
            // pair, then the 24574 pair.
            if (num != num4)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137294));
            }
            if (num2 != num5)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137332));
            }
            if (num3 != num6)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137376));
            }
        }

        /// <summary>
        /// Builds a reader from a 256-byte header alone. It places the header at its offset inside
        /// an otherwise zero image.
        /// </summary>
        public static AccountSerializerReader PublishAdapter(byte[] memory)
        {
            if (memory == null || memory.Length != 256)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137416));
            }
            // Every byte outside the header is zero. The first and third comparisons therefore
            // check MapAdapter's result over zeroed ranges against a stored zero.
            byte[] image = new byte[24576];
            Array.Copy(memory, 0, image, 7936, memory.Length);
            return new AccountSerializerReader(image, true);
        }

        private void ReflectAdapter(byte[] fi)
        {
            // Header bytes 0–1 must be 85, 6. Otherwise parsing stops, and the defaults from the
            // constructor remain.
            if (fi[0] != 85 || fi[1] != 6)
            {
                m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137478));
                return;
            }
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(fi)))
            {
                binaryReader.ReadByte();
                binaryReader.ReadByte();
                CancelParams(binaryReader.ReadBytes(2));
                SortParams(binaryReader.ReadBytes(2));
                PatchParams(binaryReader.ReadBytes(2));
                // Byte 8 is skipped (UpdateAdapter writes 83 there). Byte 9 is the length of the
                // entry list that starts at byte 10.
                binaryReader.ReadByte();
                int num = (int)binaryReader.ReadByte();
                // The loop stops at the end of the 254 bytes, at 10 plus the list length, or at a
                // 0xFF type byte. The 0xFF case is the filler UpdateAdapter leaves after the list.
                while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length && binaryReader.BaseStream.Position < (long)(num + 10))
                {
                    byte b = binaryReader.ReadByte();
                    if (b == 255)
                    {
                        break;
                    }
                    // Each entry has a type byte, a length byte and a byte that must be 3,
                    // followed by length−2 data bytes. For example, 1,6,3 followed by four bytes
                    // is a two-character type-1 string.
                    byte b2 = binaryReader.ReadByte();
                    byte b3 = binaryReader.ReadByte();
                    if (b3 != 3)
                    {
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137546));
                    }
                    // The length must be even because the data is UTF-16 and the length includes
                    // two bytes.
                    if (b2 % 2 != 0)
                    {
                        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137598) + b2.ToString());
                    }
                    byte[] s = binaryReader.ReadBytes((int)(b2 - 2));
                    // Type 0 must carry exactly two data bytes.
                    if (b == 0)
                    {
                        if (s.Length != 2)
                        {
                            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137654));
                        }
                        PostAdapter(s);
                    }
                    else
                    {
                        // The data is UTF-16 little-endian. It is converted to UTF-8 bytes and
                        // then decoded into a string.
                        byte[] bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, s);
                        if (b == 1)
                        {
                            StopAdapter(Encoding.UTF8.GetString(bytes));
                        }
                        else if (b == 2)
                        {
                            AssetAdapter(Encoding.UTF8.GetString(bytes));
                        }
                        else
                        {
                            // Any type above 3 (other than 0xFF, which already ended the loop)
                            // throws.
                            if (b != 3)
                            {
                                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137706) + b.ToString());
                            }
                            LogoutAdapter(Encoding.UTF8.GetString(bytes));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a 256-byte header in the layout ReflectAdapter reads, with its stored value in
        /// bytes 254–255.
        /// </summary>
        public byte[] UpdateAdapter()
        {
            List<byte> list = new List<byte>();
            // A fixed type-0 entry comes first: length 4, marker 3, and data bytes 9 and 4.
            list.Add(0);
            list.Add(4);
            list.Add(3);
            list.AddRange(new byte[]
            {
                9,
                4
            });
            if (SelectAdapter().Length > 0)
            {
                list.AddRange(DestroyAdapter(1, SelectAdapter()));
            }
            if (InitAdapter().Length > 0)
            {
                list.AddRange(DestroyAdapter(2, InitAdapter()));
            }
            if (InvokeAdapter().Length > 0)
            {
                list.AddRange(DestroyAdapter(3, InvokeAdapter()));
            }
            // The limit 244 is 254 minus the 10 bytes that precede the list, so the list never
            // reaches the stored value.
            if (list.Count > 244)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137750) + list.Count.ToString() + AnnotationAdvisorRule.AwakeSingleton(137808) + 244.ToString());
            }
            // Bytes after the list stay 0xFF, and ReflectAdapter treats a 0xFF type byte as the
            // end.
            byte[] array = new byte[256];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = byte.MaxValue;
            }
            array[0] = 85;
            array[1] = 6;
            array[2] = RevertAdapter()[0];
            array[3] = RevertAdapter()[1];
            array[4] = PrepareParams()[0];
            array[5] = PrepareParams()[1];
            array[6] = CreateParams()[0];
            array[7] = CreateParams()[1];
            array[8] = 83;
            // The list length goes in byte 9 and is the count ReflectAdapter uses to bound its
            // loop.
            array[9] = (byte)list.Count;
            byte[] array2 = list.ToArray();
            Array.Copy(array2, 0, array, 10, array2.Length);
            // The value is computed over the first 254 header bytes, after every byte it covers is
            // in place. It is stored high byte first, to match the constructor's read.
            ushort value = BroadcasterListenerMap.MapAdapter(array, 0, 254);
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(137818) + value.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            OrderAdapter(BitConverter.GetBytes(value));
            array[254] = CalcAdapter()[1];
            array[255] = CalcAdapter()[0];
            return array;
        }

        /// <summary>
        /// Encodes one string entry. For "Hi", the UTF-16 form is 4 bytes, so the entry is t, 6, 3
        /// followed by those 4 bytes.
        /// </summary>
        private byte[] DestroyAdapter(byte t, string p)
        {
            byte[] bytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, Encoding.UTF8.GetBytes(p));
            List<byte> list = new List<byte>();
            list.Add(t);
            list.Add((byte)(2 + bytes.Length));
            list.Add(3);
            list.AddRange(bytes);
            return list.ToArray();
        }

        /// <summary>
        /// Writes the edited fields into the image and re-parses the same array with checking on.
        /// The old and new readers share the array.
        /// </summary>
        public AccountSerializerReader CallAdapter()
        {
            return new AccountSerializerReader(VisitAdapter(), true);
        }

        public byte[] VisitAdapter()
        {
            // The setters accept any array, so lengths are checked here before anything is written
            // into the image.
            if (RevertAdapter() == null || RevertAdapter().Length != 2)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137848));
            }
            if (PrepareParams() == null || PrepareParams().Length != 2)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137900));
            }
            if (CreateParams() == null || CreateParams().Length != 2)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(137952));
            }
            if (ResolveParams() == null || ResolveParams().Length != 4)
            {
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(138012));
            }
            // Overwrites file bytes 7936–8191 with the rebuilt header, including its stored value.
            byte[] array = UpdateAdapter();
            int num = 7936;
            for (int i = 0; i < array.Length; i++)
            {
                initializerDatabase[num + i] = array[i];
            }
            // The 4-byte block at 24568 lies inside 8192–24573, so it must be written before num3
            // is computed.
            num = 24568;
            this.initializerDatabase[num] = ResolveParams()[0];
            this.initializerDatabase[num + 1] = ResolveParams()[1];
            this.initializerDatabase[num + 2] = ResolveParams()[2];
            this.initializerDatabase[num + 3] = ResolveParams()[3];
            ushort num2 = BroadcasterListenerMap.MapAdapter(this.initializerDatabase, 0, 7934);
            ushort num3 = BroadcasterListenerMap.MapAdapter(this.initializerDatabase, 8192, 16382);
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(138074) + num2.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            m_ParamDatabase.log(AnnotationAdvisorRule.AwakeSingleton(138104) + num3.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            // The fields now hold GetBytes order. Writing index 1 then 0 puts the high byte first
            // in the file, as the constructor expects.
            PopParams(BitConverter.GetBytes(num2));
            MoveParams(BitConverter.GetBytes(num3));
            initializerDatabase[7934] = CustomizeParams()[1];
            initializerDatabase[7935] = CustomizeParams()[0];
            initializerDatabase[24574] = ResetParams()[1];
            initializerDatabase[24575] = ResetParams()[0];
            // This is the same array the constructor received, now modified in place.
            return this.initializerDatabase;
        }
    }
}
