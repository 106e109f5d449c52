namespace WeldaRex.Watchers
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
	using LantaDex.Commons;
	using LantaDex.Models;
	using WeldaRex.Pools;
	using WeldaRex.Rules;
	using WeldaRex.Resolver;
	using WeldaRex.Consumers;
	using WeldaRex.Services;
	#endregion

	/// <summary>
	/// Fixed 48-byte header (0x30), optionally followed by a trailer of broadcasterResolver bytes.
	/// SortListener and WriteListener must keep the same field order.
	/// </summary>
	public class BaseFieldWatcher
	{
		public uint m_InfoResolver;

		public uint m_ExceptionResolver;

		public ushort rulesResolver;

		public ushort _ObjectResolver;

		public byte m_ReaderResolver;

		public byte _InstanceResolver;

		public ushort _ParserResolver = 0x0000;

		/// <summary>
		/// 일반적으로 데이터베이스를 넣음
		/// ex) IMGDATA
		/// </summary>
		public byte[] baseResolver = new byte[8];

		public ushort _RefResolver = 0x0;

		public byte systemResolver;

		public byte m_StatusResolver;

		public byte _TagResolver = 0x0;

		public byte m_ProductResolver = 0x0;

		public byte _RuleResolver = 0x0;

		public byte comparatorResolver = 0x0;

		public   uint singletonResolver = 0x00000000;

		/// <summary>
		/// SQL 나 다른 추가 데이터가 있을시에는 크기를 표기
		/// dBASE 라면 해당 데이터 크기
		/// </summary>
		public uint broadcasterResolver;

		public uint watcherResolver = 0x00000000;

		public ushort  workerResolver = 0x0000;

		public ushort _ParameterResolver = 0x0000;

		public byte[] _ComposerResolver = null;

		public string m_PredicateResolver = VisitorAnalyzer.MODEL_CACHE_RESPONSE;

		public uint   accountResolver = 0;

		/// <summary>
		/// This is the fixed header size: 4+4+2+2+1+1+2+8+2+6+4+4+4+2+2 = 48 bytes.
		/// </summary>
		public static readonly uint _PropertyResolver = 0x00000030;

		public byte[] _PolicyResolver = null;

		static BaseFieldWatcher()
		{
			InvocationVisitorResolver.PopFilter();
		}

		public BaseFieldWatcher()
		{
			InvocationVisitorResolver.PopFilter();
		}

		/// <summary>
		/// Sum of three header fields. With PrepareListener defaults this is 0x30 + 0x10 + 0 =
		/// 0x40, and uint addition wraps silently on overflow.
		/// </summary>
		public uint DeleteListener()
		{
			return this.m_ExceptionResolver + this.broadcasterResolver + this.watcherResolver;
		}

		/// <summary>
		/// True only for 0xEC. A header from PrepareListener holds 0xFF, so it returns false.
		/// </summary>
		public bool RevertObserver()
		{
			return _InstanceResolver == 0xEC;
		}

		/// <summary>
		/// Takes the first six bytes in header order. Fewer than six throws
		/// IndexOutOfRangeException, and any extra bytes are ignored.
		/// </summary>
		public void CancelListener(byte[] value)
		{
			this.systemResolver = value[0];
			this.m_StatusResolver = value[1];
			this._TagResolver = value[2];
			this.m_ProductResolver = value[3];
			this._RuleResolver = value[4];
			this.comparatorResolver = value[5];
		}

		/// <summary>
		/// PadLeft only guarantees at least two characters; a longer result is kept whole.
		/// </summary>
		public  string SetListener()
		{
			return (AnnotationAdvisorRule.AwakeSingleton(5078) + this._ParserResolver.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0')+
				AnnotationAdvisorRule.AwakeSingleton(31286) + this._ParameterResolver.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0'));
		}

		/// <summary>
		/// Builds a default header. m_ExceptionResolver starts at 0x30, the fixed header size.
		/// </summary>
		public static BaseFieldWatcher PrepareListener(string def = "IMGDATA")
		{
			BaseFieldWatcher ret = new BaseFieldWatcher();

			ret.m_InfoResolver = BitConverter.ToUInt32(FactoryAnnotationModel.m_AccountVisitor, 0);
			ret.m_ExceptionResolver = 0x00000030;
			ret.rulesResolver = 0x0004;
			ret._ObjectResolver = 0xffff;
			ret.m_ReaderResolver = 0x7f;
			ret._InstanceResolver = 0xFF;
			ret._ParserResolver = (ushort)(0x0000);

			// The name is ASCII-encoded and cut to 8 bytes, and a shorter name leaves the rest
			// zero, so "IMGDATA" (7 bytes) ends with one 0x00. Characters outside ASCII become
			// '?'.
			byte[] db = System.Text.Encoding.ASCII.GetBytes(def);
			for (int i = 0; i < ret.baseResolver.Length; i++)
			{
				if (i >= db.Length) break;
				ret.baseResolver[i] = db[i];
			}
			ret._RefResolver = (UInt16)(BitConverter.ToUInt16(FactoryAnnotationModel.mappingVisitor,0));
			ret.systemResolver = 0x01;
			ret.m_StatusResolver = 0x03;
			ret._TagResolver = 0x00;
			ret.m_ProductResolver = 0x00;
			ret._RuleResolver = 0x00;
			ret.comparatorResolver = 0x00;
			ret.singletonResolver = 0;
			// WriteListener recomputes this from _ComposerResolver, which stays null here, so 0x10
			// is written as 0 unless a trailer is assigned first.
			ret.broadcasterResolver = 0x10;
			ret.watcherResolver = 0x00000000;
			ret.workerResolver = 0x0000;
			ret._ParameterResolver = 0x0000;

			return ret;
		}

		/// <summary>
		/// Reads one header from the reader's current position. A stream that ends early throws
		/// EndOfStreamException from the fixed-size reads.
		/// </summary>
		public static BaseFieldWatcher SortListener(BinaryReader info, bool issecond = true)
		{
			BaseFieldWatcher ret = new BaseFieldWatcher();

			ret.m_InfoResolver = info.ReadUInt32();
			// The signature is checked before any other field is consumed, so a bad record uses up
			// only four bytes.
			if (!FactoryAnnotationModel.OrderDatabase(ret.m_InfoResolver)) 
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31296));
			ret.m_ExceptionResolver = info.ReadUInt32();
			ret.rulesResolver = info.ReadUInt16();
			ret._ObjectResolver = info.ReadUInt16();
			ret.m_ReaderResolver = info.ReadByte();
			ret._InstanceResolver = info.ReadByte();
			ret._ParserResolver = info.ReadUInt16();
			// ReadBytes can return fewer than 8 bytes at the end of the stream, and the reads
			// after it then throw.
			ret.baseResolver = info.ReadBytes(8);
			ret._RefResolver = info.ReadUInt16();
			ret.systemResolver = info.ReadByte();
			ret.m_StatusResolver = info.ReadByte();
			ret._TagResolver = info.ReadByte();
			ret.m_ProductResolver = info.ReadByte();
			ret._RuleResolver = info.ReadByte();
			ret.comparatorResolver = info.ReadByte();
			ret.singletonResolver = info.ReadUInt32();
			ret.broadcasterResolver = info.ReadUInt32();
			ret.watcherResolver = info.ReadUInt32();
			ret.workerResolver = info.ReadUInt16();
			ret._ParameterResolver = info.ReadUInt16();

			// If issecond is false or the length is zero, the trailer is skipped and the stream is
			// left just after the 48 bytes.
			if( (issecond) && (ret.broadcasterResolver != 0) )
			{
				// The 4096 limit keeps the (int) cast in range and bounds the allocation for a
				// corrupt length.
				if((ret.broadcasterResolver > 4096))
					throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31328) + ret.broadcasterResolver.ToString() );
				ret._ComposerResolver = info.ReadBytes((int)ret.broadcasterResolver);

				StrategyResolver dec = new StrategyResolver(ret._ComposerResolver, false);
				ret.m_PredicateResolver = dec._PrinterResolver;
				ret.accountResolver = dec.SearchListener();
			}else
			{
				// Empty rather than null, so ToString still decodes a trailer for every header
				// read here.
				ret._ComposerResolver = new byte[0];
			}
			return ret;
		}

		/// <summary>
		/// Output is 48 bytes plus the trailer, in SortListener's order; BinaryWriter writes
		/// multi-byte values little-endian.
		/// </summary>
		public byte[] WriteListener()
		{
			using (MemoryStream m = new MemoryStream())
			{
				// The length field is taken from the real trailer, so the written header always
				// matches what follows it.
				if(_ComposerResolver != null)
				{
					broadcasterResolver = (uint)_ComposerResolver.Length;
				}else
				{
					broadcasterResolver = 0;
				}
				BinaryWriter wr = new BinaryWriter(m);
				wr.Write(m_InfoResolver);
				wr.Write(m_ExceptionResolver);
				wr.Write(rulesResolver);
				wr.Write(_ObjectResolver);
				wr.Write(m_ReaderResolver);
				wr.Write(_InstanceResolver);
				wr.Write(_ParserResolver);
				// Must be exactly 8 bytes, otherwise every later field shifts.
				wr.Write(baseResolver);
				wr.Write(_RefResolver);
				wr.Write(systemResolver);
				wr.Write(m_StatusResolver);
				wr.Write(_TagResolver);
				wr.Write(m_ProductResolver);
				wr.Write(_RuleResolver);
				wr.Write(comparatorResolver);
				wr.Write(singletonResolver);
				wr.Write(broadcasterResolver);
				wr.Write(watcherResolver);
				wr.Write(workerResolver);
				wr.Write(_ParameterResolver);
				if( (_ComposerResolver != null) && ( _ComposerResolver.Length != 0) )
				{
					wr.Write(_ComposerResolver );
				}
				return m.ToArray();
			}
		}

		/// <summary>
		/// Returns false for an unrecognized signature, and a null init only validates. Otherwise
		/// it returns RatePublisher's result for the _RefResolver bytes and the encoded body.
		/// </summary>
		public bool CreateListener(AdvisorVisitor.ConnectionPageDeSerializer init)
		{
			if (!FactoryAnnotationModel.OrderDatabase(this.m_InfoResolver))
			{
				return false;
			}

			if (init == null) return true;
			byte[] offset     = BitConverter.GetBytes(this._RefResolver);
			byte[] body = FactoryAnnotationModel.ConnectDatabase(init);

			if(!PrototypeObserverService.RatePublisher(offset, body)) return false;
			return true;
		}

		public string PatchListener()
		{
			return PrototypeObserverService.CreatePublisher(this.baseResolver);
		}

		/// <summary>
		/// 해당 필드의 내용이 실제적으로 이어지는 필드에 대한 정보를 가지는 필드인지 여부
		/// </summary>
		/// <returns></returns>
		public bool VerifyListener()
		{
			// Holds only when _RefResolver equals one of the two values and the name reads as
			// TABL.
			if (this._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_ValVisitor,0)
				|| this._RefResolver == BitConverter.ToUInt16(FactoryAnnotationModel.m_StructVisitor,0))
			{
				return ( this.PatchListener().Equals(StubThread.RequestType.TABL.ToString()));
			}
			return false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31374) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this.m_InfoResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31398) + m_ExceptionResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31412) + this.rulesResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31432) + this._ObjectResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31444) + this.m_ReaderResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31466) + this._InstanceResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31482) + BitConverter.ToString(BitConverter.GetBytes(this._ParserResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31498) + BitConverter.ToString(this.baseResolver)).Append(Environment.NewLine);
			// Same label as the line above: first the raw bytes in hex, then the decoded name.
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31498) + this.PatchListener()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31512) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._RefResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31548) + this.systemResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this.m_StatusResolver.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + this._TagResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this.m_ProductResolver.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + this._RuleResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + this.comparatorResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31580) + this.singletonResolver.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31620) + this.broadcasterResolver.ToString(AnnotationAdvisorRule.AwakeSingleton(2022))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31654) + watcherResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31684) + this.workerResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31730) + BitConverter.ToString(BitConverter.GetBytes(this._ParameterResolver))).Append(Environment.NewLine);
			// Null only for headers built by the constructor or PrepareListener without a trailer.
			if (this._ComposerResolver != null)
			{
				StrategyResolver dec = new StrategyResolver(this._ComposerResolver, true);
				sb.Append(dec._PrinterResolver);
			}
			return sb.ToString();
		}

		public  string CustomizeListener()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(systemResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + m_StatusResolver.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + _TagResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + m_ProductResolver.ToString()
				+ AnnotationAdvisorRule.AwakeSingleton(210) + _RuleResolver.ToString() + AnnotationAdvisorRule.AwakeSingleton(210) + comparatorResolver.ToString());
			
			return sb.ToString();
		}

		/// <summary>
		/// The six summary bytes, then the trimmed m_PredicateResolver if it is not blank, then
		/// SetListener on its own line.
		/// </summary>
		public string PopListener()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( CustomizeListener() );
			
			if(this.m_PredicateResolver != null)
			{
				if(this.m_PredicateResolver.Trim().Length > 0)
				{
					sb.Append(Environment.NewLine);
					sb.Append(this.m_PredicateResolver.Trim());
				}
			}
			
			sb.Append(Environment.NewLine);
			sb.Append(this.SetListener());
			
			return sb.ToString();
		}
	}
}
