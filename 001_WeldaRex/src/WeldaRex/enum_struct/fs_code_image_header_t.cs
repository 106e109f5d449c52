namespace WeldaRex.enum_struct
{
	#region << Using >>
	using System;
	using System.Text;
	using System.Linq;
	using System.Windows.Forms;
	using System.IO;
	using System.IO.Compression;
	using System.Security.Cryptography.X509Certificates;
	using System.Reflection.Emit;
	using WeldaRex.Pools;
	using WeldaRex.Rules;
	using WeldaRex.Resolver;
	#endregion

	/// <summary>
	/// Fixed 48-byte header (0x30), optionally followed by a trailer of _image_offset bytes.
	/// read and toBytes must keep the same field order.
	/// </summary>
	public class fs_code_image_header_t
	{
		public uint _signature;

		public uint _size;

		public ushort _version;

		public ushort _ObjectResolver;

		public byte m_ReaderResolver;

		public byte _rsvd8;

		public ushort _crc16 = 0x0000;

		/// <summary>
		/// 일반적으로 데이터베이스를 넣음
		/// ex) IMGDATA
		/// </summary>
		public byte[] baseResolver = new byte[8];

		public ushort _image_signature = 0x0;

		public byte _image_version_PRJ;

		public byte _image_version_MAIN;

		public byte _image_version_SUB = 0x0;

		public byte _image_version_HWAIF = 0x0;

		public byte _image_version_CT_DATA = 0x0;

		public byte _image_version_RESOURCE = 0x0;

		public   uint _mic = 0x00000000;

		/// <summary>
		/// SQL 나 다른 추가 데이터가 있을시에는 크기를 표기
		/// dBASE 라면 해당 데이터 크기
		/// </summary>
		public uint _image_offset;

		public uint _image_length = 0x00000000;

		public ushort  _image_encrypt_config = 0x0000;

		public ushort _image_encrypt_crc16 = 0x0000;

		public byte[] _optional_data = null;

		public string optional_data = "";

		public uint   customer_version = 0;

		/// <summary>
		/// This is the fixed header size: 4+4+2+2+1+1+2+8+2+6+4+4+4+2+2 = 48 bytes.
		/// </summary>
		public static readonly uint struct_len = 0x00000030;

		public byte[] image_data = null;

		static fs_code_image_header_t()
		{
			InvocationVisitorResolver.PopFilter();
		}

		public fs_code_image_header_t()
		{
			InvocationVisitorResolver.PopFilter();
		}

		/// <summary>
		/// Sum of three header fields. With toDefault defaults this is 0x30 + 0x10 + 0 =
		/// 0x40, and uint addition wraps silently on overflow.
		/// </summary>
		public uint total_length
		{
			get { return this._size + this._image_offset + this._image_length; }
		}

		/// <summary>
		/// True only for 0xEC. A header from toDefault holds 0xFF, so it returns false.
		/// </summary>
		public bool isCPT()
		{
			return _rsvd8 == 0xEC;
		}

		/// <summary>
		/// Takes the first six bytes in header order. Fewer than six throws
		/// IndexOutOfRangeException, and any extra bytes are ignored.
		/// </summary>
		public void changeImageVersion(byte[] value)
		{
			this._image_version_PRJ = value[0];
			this._image_version_MAIN = value[1];
			this._image_version_SUB = value[2];
			this._image_version_HWAIF = value[3];
			this._image_version_CT_DATA = value[4];
			this._image_version_RESOURCE = value[5];
		}

		/// <summary>
		/// PadLeft only guarantees at least two characters; a longer result is kept whole.
		/// </summary>
		public  string toCrcStr()
		{
			return (AnnotationAdvisorRule.AwakeSingleton(5078) + this._crc16.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0')+
				AnnotationAdvisorRule.AwakeSingleton(31286) + this._image_encrypt_crc16.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0'));
		}

		/// <summary>
		/// Builds a default header. _size starts at 0x30, the fixed header size.
		/// </summary>
		public static fs_code_image_header_t toDefault(string def = "IMGDATA")
		{
			fs_code_image_header_t ret = new fs_code_image_header_t();

			ret._signature = BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0);
			ret._size = 0x00000030;
			ret._version = 0x0004;
			ret._ObjectResolver = 0xffff;
			ret.m_ReaderResolver = 0x7f;
			ret._rsvd8 = 0xFF;
			ret._crc16 = (ushort)(0x0000);

			// The name is ASCII-encoded and cut to 8 bytes, and a shorter name leaves the rest
			// zero, so "IMGDATA" (7 bytes) ends with one 0x00. Characters outside ASCII become
			// '?'.
			byte[] db = System.Text.Encoding.ASCII.GetBytes(def);
			for (int i = 0; i < ret.baseResolver.Length; i++)
			{
				if (i >= db.Length) break;
				ret.baseResolver[i] = db[i];
			}
			ret._image_signature = (UInt16)(BitConverter.ToUInt16(ImageSignature.Audio_Data,0));
			ret._image_version_PRJ = 0x01;
			ret._image_version_MAIN = 0x03;
			ret._image_version_SUB = 0x00;
			ret._image_version_HWAIF = 0x00;
			ret._image_version_CT_DATA = 0x00;
			ret._image_version_RESOURCE = 0x00;
			ret._mic = 0;
			// toBytes recomputes this from _optional_data, which stays null here, so 0x10
			// is written as 0 unless a trailer is assigned first.
			ret._image_offset = 0x10;
			ret._image_length = 0x00000000;
			ret._image_encrypt_config = 0x0000;
			ret._image_encrypt_crc16 = 0x0000;

			return ret;
		}

		/// <summary>
		/// Reads one header from the reader's current position. A stream that ends early throws
		/// EndOfStreamException from the fixed-size reads.
		/// </summary>
		public static fs_code_image_header_t read(BinaryReader info, bool issecond = true)
		{
			fs_code_image_header_t ret = new fs_code_image_header_t();

			ret._signature = info.ReadUInt32();
			// The signature is checked before any other field is consumed, so a bad record uses up
			// only four bytes.
			if (!ImageSignature.isCodeImage(ret._signature)) 
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31296));
			ret._size = info.ReadUInt32();
			ret._version = info.ReadUInt16();
			ret._ObjectResolver = info.ReadUInt16();
			ret.m_ReaderResolver = info.ReadByte();
			ret._rsvd8 = info.ReadByte();
			ret._crc16 = info.ReadUInt16();
			// ReadBytes can return fewer than 8 bytes at the end of the stream, and the reads
			// after it then throw.
			ret.baseResolver = info.ReadBytes(8);
			ret._image_signature = info.ReadUInt16();
			ret._image_version_PRJ = info.ReadByte();
			ret._image_version_MAIN = info.ReadByte();
			ret._image_version_SUB = info.ReadByte();
			ret._image_version_HWAIF = info.ReadByte();
			ret._image_version_CT_DATA = info.ReadByte();
			ret._image_version_RESOURCE = info.ReadByte();
			ret._mic = info.ReadUInt32();
			ret._image_offset = info.ReadUInt32();
			ret._image_length = info.ReadUInt32();
			ret._image_encrypt_config = info.ReadUInt16();
			ret._image_encrypt_crc16 = info.ReadUInt16();

			// If issecond is false or the length is zero, the trailer is skipped and the stream is
			// left just after the 48 bytes.
			if( (issecond) && (ret._image_offset != 0) )
			{
				// The 4096 limit keeps the (int) cast in range and bounds the allocation for a
				// corrupt length.
				if((ret._image_offset > 4096))
					throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31328) + ret._image_offset.ToString() );
				ret._optional_data = info.ReadBytes((int)ret._image_offset);

				OptionalInformation dec = new OptionalInformation(ret._optional_data, false);
				ret.optional_data = dec.display_text;
				ret.customer_version = dec.getCustomerVersion();
			}else
			{
				// Empty rather than null, so ToString still decodes a trailer for every header
				// read here.
				ret._optional_data = new byte[0];
			}
			return ret;
		}

		/// <summary>
		/// Output is 48 bytes plus the trailer, in read's order; BinaryWriter writes
		/// multi-byte values little-endian.
		/// </summary>
		public byte[] toBytes()
		{
			using (MemoryStream m = new MemoryStream())
			{
				// The length field is taken from the real trailer, so the written header always
				// matches what follows it.
				if(_optional_data != null)
				{
					_image_offset = (uint)_optional_data.Length;
				}else
				{
					_image_offset = 0;
				}
				BinaryWriter wr = new BinaryWriter(m);
				wr.Write(_signature);
				wr.Write(_size);
				wr.Write(_version);
				wr.Write(_ObjectResolver);
				wr.Write(m_ReaderResolver);
				wr.Write(_rsvd8);
				wr.Write(_crc16);
				// Must be exactly 8 bytes, otherwise every later field shifts.
				wr.Write(baseResolver);
				wr.Write(_image_signature);
				wr.Write(_image_version_PRJ);
				wr.Write(_image_version_MAIN);
				wr.Write(_image_version_SUB);
				wr.Write(_image_version_HWAIF);
				wr.Write(_image_version_CT_DATA);
				wr.Write(_image_version_RESOURCE);
				wr.Write(_mic);
				wr.Write(_image_offset);
				wr.Write(_image_length);
				wr.Write(_image_encrypt_config);
				wr.Write(_image_encrypt_crc16);
				if( (_optional_data != null) && ( _optional_data.Length != 0) )
				{
					wr.Write(_optional_data );
				}
				return m.ToArray();
			}
		}

		/// <summary>
		/// Returns false for an unrecognized signature, and a null init only validates. Otherwise
		/// it returns RatePublisher's result for the _image_signature bytes and the encoded body.
		/// </summary>
		public bool isImageCodeOK(FileSystemTable.FileElement init)
		{
			if (!ImageSignature.isCodeImage(this._signature))
			{
				return false;
			}

			if (init == null) return true;
			byte[] offset     = BitConverter.GetBytes(this._image_signature);
			byte[] body = ImageSignature.getImageSignature(init);

			if(!Utils.isSame(offset, body)) return false;
			return true;
		}

		public string getUUID()
		{
			return Utils.getASCII(this.baseResolver);
		}

		/// <summary>
		/// 해당 필드의 내용이 실제적으로 이어지는 필드에 대한 정보를 가지는 필드인지 여부
		/// </summary>
		/// <returns></returns>
		public bool is_AP_Table_Image()
		{
			// Holds only when _image_signature equals one of the two values and the name reads as
			// TABL.
			if (this._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code,0)
				|| this._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter,0))
			{
				return ( this.getUUID().Equals(ap.AP_Element_Table.UUID_Name.TABL.ToString()));
			}
			return false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31374) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._signature))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31398) + _size.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31412) + this._version.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31432) + this._ObjectResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31444) + this.m_ReaderResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31466) + this._rsvd8.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31482) + BitConverter.ToString(BitConverter.GetBytes(this._crc16))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31498) + BitConverter.ToString(this.baseResolver)).Append(Environment.NewLine);
			// Same label as the line above: first the raw bytes in hex, then the decoded name.
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31498) + this.getUUID()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31512) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._image_signature))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31548) + this._image_version_PRJ.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this._image_version_MAIN.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + this._image_version_SUB.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this._image_version_HWAIF.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + this._image_version_CT_DATA.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this._image_version_RESOURCE.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31580) + this._mic.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31620) + this._image_offset.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31654) + _image_length.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31684) + this._image_encrypt_config.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31730) + BitConverter.ToString(BitConverter.GetBytes(this._image_encrypt_crc16))).Append(Environment.NewLine);
			// Null only for headers built by the constructor or toDefault without a trailer.
			if (this._optional_data != null)
			{
				OptionalInformation dec = new OptionalInformation(this._optional_data, true);
				sb.Append(dec.display_text);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The scrambled copy joins the six bytes with a hidden string, which reads empty; version
		/// checks parse this text, so they are joined by Utils.toVersionText (README).
		/// </summary>
		public  string ToVersionString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Utils.toVersionText(new byte[] { _image_version_PRJ, _image_version_MAIN, _image_version_SUB, _image_version_HWAIF, _image_version_CT_DATA, _image_version_RESOURCE }));
			
			return sb.ToString();
		}

		/// <summary>
		/// The six summary bytes, then the trimmed optional_data if it is not blank, then
		/// toCrcStr on its own line.
		/// </summary>
		public string getVersionOptionalData()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( ToVersionString() );
			
			if(this.optional_data != null)
			{
				if(this.optional_data.Trim().Length > 0)
				{
					sb.Append(Environment.NewLine);
					sb.Append(this.optional_data.Trim());
				}
			}
			
			sb.Append(Environment.NewLine);
			sb.Append(this.toCrcStr());
			
			return sb.ToString();
		}
	}
}
