namespace WeldaRex
{
	#region << Using >>
	using System;
	using System.Text;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.IO;
	using System.IO.Compression;
	using System.Security.Cryptography.X509Certificates;
	using System.Reflection.Emit;
	using WeldaRex.Pools;
	using WeldaRex.Rules;
	using WeldaRex.Resolver;
	using WeldaRex.enum_struct;
	#endregion

	/// <summary>
	/// A 16-byte record (4+2+2+2+2+4), or a wrapper around an attached fs_code_image_header_t. While one
	/// is attached, most accessors use the watcher instead of the local fields.
	/// </summary>
	public class img_header_data_t
	{
		public uint _signature = 0;
		private ushort serverResolver;
		public ushort _crc16 = 0x0000;
		private ushort  _ConfigResolver   = 0x0000;
		public byte[] _image_version = new byte[2];
		uint filterResolver = 0x0000;

		private fs_code_image_header_t getterResolver = null;

		// The scrambled copy keeps these properties as their get/set method pairs only.
		public fs_code_image_header_t code_header { get { return ResetListener(); } set { MoveListener(value); } }
		public ushort format_version { get { return PushListener(); } set { InstantiateListener(value); } }
		public ushort image_signature { get { return QueryListener(); } set { ExcludeListener(value); } }
		public uint image_length { get { return StartListener(); } set { EnableListener(value); } }
		public uint total_length { get { return FlushListener(); } }
		public int HeaderLength { get { return CheckListener(); } }

		public img_header_data_t()
		{
			InvocationVisitorResolver.PopFilter();
		}

		/// <summary>
		/// New record with serverResolver 1, both specification bytes 0x01, and everything else
		/// zero.
		/// </summary>
		public  static img_header_data_t toDefault()
		{
			img_header_data_t v = new img_header_data_t();
			v._signature = BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0);
			v.serverResolver = (ushort)(1);
			v._image_version[0] = 0x01;
			v._image_version[1] = 0x01;
			
			return v;
		}

		public fs_code_image_header_t ResetListener()
		{
			return this.getterResolver;
		}

		public void MoveListener(fs_code_image_header_t reference)
		{
			this.getterResolver = reference;
		}

		/// <summary>
		/// With a watcher attached this is its getVersionOptionalData text; otherwise ToVersionString and
		/// toCrcStr on separate lines.
		/// </summary>
		public string getVersionOptionalData()
		{
			if(this.getterResolver != null)
			{
				return this.getterResolver.getVersionOptionalData();
			}else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(this.ToVersionString());
				sb.Append(Environment.NewLine);
				sb.Append(this.toCrcStr());
				return sb.ToString();
			}
		}

		public string  toCrcStr()
		{
			// The local branch formats only _crc16, while toCrcStr also adds
			// _ParameterResolver.
			if(getterResolver != null) return getterResolver.toCrcStr();
			else return (AnnotationAdvisorRule.AwakeSingleton(5078) + this._crc16.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0'));
		}

		public  ushort QueryListener()
		{
			return (getterResolver == null) ? _ConfigResolver : getterResolver._image_signature;
		}
		/// <summary>
		/// Always sets the local field. While a watcher is attached, QueryListener and
		/// checkImageHeader ignore this value.
		/// </summary>
		public void ExcludeListener(ushort task_end)
		{
			this._ConfigResolver = task_end;
		}

		public ushort PushListener()
		{
			return (this.ResetListener() == null) ?  this.serverResolver : this.ResetListener()._version;
		}

		/// <summary>
		/// Sets the local field only; PushListener returns the watcher's _version while one is
		/// attached.
		/// </summary>
		public void InstantiateListener(ushort insert_CONFIGAt)
		{
			this.serverResolver = insert_CONFIGAt;
		}

		/// <summary>
		/// Without a watcher this is filterResolver plus the 16-byte record size, e.g. 0x20 gives
		/// 0x30. uint addition wraps on overflow.
		/// </summary>
		public uint FlushListener()
		{
			return (this.ResetListener() == null) ?  this.filterResolver + 0x00000010 : this.ResetListener().total_length;
		}

		public  uint StartListener()
		{
			return (this.ResetListener() == null) ?  this.filterResolver : this.ResetListener()._image_length;
		}

		/// <summary>
		/// Unlike ExcludeListener and InstantiateListener, this writes through to an attached
		/// watcher.
		/// </summary>
		public void EnableListener(uint insert_IAt)
		{
			if(this.ResetListener() == null) this.filterResolver = insert_IAt;
			else this.ResetListener()._image_length = insert_IAt;
		}

		public  static img_header_data_t ForgotListener(byte[] data)
		{
			using(MemoryStream m = new MemoryStream(data))
			{
				BinaryReader r = new BinaryReader(m);
				return img_header_data_t.read(r);
			}
		}

		/// <summary>
		/// Reads the four-byte signature, then rewinds to 0 so the chosen branch reads it again.
		/// The record must start at offset 0 and the stream must be seekable.
		/// </summary>
		public  static img_header_data_t read(BinaryReader i)
		{
			img_header_data_t t = new img_header_data_t();
			uint name = i.ReadUInt32();
			i.BaseStream.Position = 0;
			
			// If neither signature matches, the method throws and names the value.
			if(ImageSignature.isCodeImage(name))
			{
				t.MoveListener(fs_code_image_header_t.read(i));
				
				return t;
			}else if(ImageSignature.isDataImage(name))
			{
				// Same order CloneListener writes.
				t._signature = i.ReadUInt32();
				t.serverResolver = i.ReadUInt16();
				t._crc16 = i.ReadUInt16();
				t._ConfigResolver = i.ReadUInt16();
				t._image_version[0] = i.ReadByte();
				t._image_version[1] = i.ReadByte();
				t.filterResolver = i.ReadUInt32();
				
				return t;
			}else throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31774) + name.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
		}

		
		/// <summary>
		/// Matches the 16-byte local record size.
		/// </summary>
		public  int CheckListener()
		{
			return 0x0010;
		}

		/// <summary>
		/// The cast is unchecked: filterResolver 0xFFFFFFFF becomes -1, so the result is 7.
		/// </summary>
		public int getLengthCRC()
		{
			return (int)this.filterResolver + 8;
		}

		public void checkImageHeader(FileSystemTable.ImageName res)
		{
			// Same offset QueryListener returns.
			ushort write_position = (this.ResetListener() == null) ? this._ConfigResolver : this.ResetListener()._image_signature;

			byte[] tmp  = BitConverter.GetBytes(write_position);
			byte[] body = ImageSignature.getImageSignature(res);

			if(!Utils.isSame(tmp, body)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31812) + res + AnnotationAdvisorRule.AwakeSingleton(31824));
			if(this.StartListener() == UInt32.MaxValue) new Exception(AnnotationAdvisorRule.AwakeSingleton(31840));
		}

		/// <summary>
		/// Always writes the local 16-byte layout, even with a watcher attached; toBytes
		/// defers to the watcher instead.
		/// </summary>
		public void CloneListener(BinaryWriter key)
		{
			key.Write(BitConverter.GetBytes(this._signature));
			key.Write(BitConverter.GetBytes(this.serverResolver));
			key.Write(BitConverter.GetBytes(this._crc16));
			key.Write(BitConverter.GetBytes(this._ConfigResolver));
			key.Write(this._image_version);
			key.Write(BitConverter.GetBytes(this.filterResolver));
		}

		public byte[] toBytes()
		{
			// With a watcher attached, the result is that header's 48 bytes plus trailer, not 16.
			if(ResetListener() != null) return ResetListener().toBytes();
			List<byte[]> que = new List<byte[]>();
			
			que.Add(BitConverter.GetBytes(this._signature));
			que.Add(BitConverter.GetBytes(this.serverResolver));
			que.Add(BitConverter.GetBytes(this._crc16));
			que.Add(BitConverter.GetBytes(this._ConfigResolver));
			que.Add(this._image_version);
			que.Add(BitConverter.GetBytes(this.filterResolver));
			MemoryStream m = new MemoryStream();
			for(int i = 0; i < que.Count; i++)
			{
				byte[] tmp = que[i];
				m.Write(tmp, 0, tmp.Length);
			}
			return m.ToArray();
		}

		/// <summary>
		/// Returns false for an unrecognized signature or when filterResolver is UInt32.MaxValue,
		/// and a null v only validates. The offset used is always the local _ConfigResolver.
		/// </summary>
		public bool isImageDataOK(FileSystemTable.FileElement v = null)
		{
			if (!ImageSignature.isDataImage(this._signature))
			{
				return false;
			}

			if (this.filterResolver == UInt32.MaxValue) return false;
			if ( v == null) return true;
			byte[] offset = BitConverter.GetBytes(this._ConfigResolver);
			byte[] body = ImageSignature.getImageSignature(v);

			if (!Utils.isSame(offset, body)) return false;
			return true;
		}

		/// <summary>
		/// Always prints the local fields, even when a watcher is attached.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31374) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._signature))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31862) + this.serverResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31482) + BitConverter.ToString(BitConverter.GetBytes(this._crc16))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31512) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._ConfigResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31896) + this._image_version[0].ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31908) + this._image_version[1].ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31654) + filterResolver.ToString()).Append(Environment.NewLine);
			return sb.ToString();
		}

		public string ToVersionString()
		{
			return (this.getterResolver == null) ?
				Utils.toVersionText(this._image_version)
				: this.getterResolver.ToVersionString();
		}
	}
}
