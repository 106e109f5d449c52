/*
 * Parses, rebuilds and verifies a fixed 32-byte permission record, and splits a role file into
 * 6-byte entries. AttrError maps the record field by field through EnableIterator and
 * CheckIterator, which use the same order and widths, so a record parsed and serialized again
 * keeps its layout. For verification, ManageDatabase is computed over the serialized record with
 * the check field forced to 0xFFFF. ReadIterator stores that result, and StartIterator recomputes
 * it and compares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WeldaRex.Rules;
using LantaDex.Serialization;
using LantaDex.Listeners;

namespace LantaDex.Authentication
{
	/// <summary>	// 身份验证
	/// 描述:读取或创建权限参数
	/// 数据合成中心
	/// </summary>
	public class AttrError
	{
		public byte wrapperError = 0x00;// 版本
		public byte _PoolError = 0x00;// 类型
		public byte creatorError = 0x00;// 序列
		public byte[] _DicError = new byte[5];// 密钥
		public byte m_ConnectionError = 0x00;// 级别
		public byte[] testsError = new byte[3];//要校验的校验位
		/// <summary>
		/// Bytes 12–13 of the record, read little-endian by ReadUInt16; forced to 0xFFFF while its
		/// own value is computed.
		/// </summary>
		public UInt16 _ServiceError = 0x0000;//校验和
		public UInt16 dispatcherError = 0x0000;//未用
		public byte[] m_DescriptorError = new byte[16];//保留
		
		public AttrError()
		{
			WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
			// Default record: bytes 0–7 stay zero and bytes 8–31 become 0xFF, so the level, check
			// bytes, both UInt16 fields (0xFFFF) and the reserved bytes all start as all-ones.
			byte[] binback = new byte[32];
			for(int i = 0x08; i< binback.Length; i++)
			{
				binback[i] = 0xFF;
			}
			EnableIterator(binback);
		}
		
		public AttrError(byte[] asset)
		{
			WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
			// asset must be exactly 32 bytes or EnableIterator throws; the check that follows only
			// logs on a mismatch.
			EnableIterator(asset);
			StartIterator();
		}
		
		/// <summary>
		/// 创建一个编辑后的心跳响应
		/// </summary>
		public AttrError FlushIterator()
		{
			// Copies this record by serializing it and parsing the bytes into a fresh instance;
			// ReadBytes returns new arrays, so the copy shares no arrays with this one.
			AttrError pdu = new AttrError();
			pdu.EnableIterator(this.CheckIterator());
			return pdu;
		}
		
		/// <summary>
		/// 校验权限有效性
		/// </summary>
		public void ReadIterator() // 会话增加成功校验位
		{
			// Setting 0xFFFF first matters: CheckIterator then serializes the record with this
			// field as 0xFFFF, the same form StartIterator rebuilds when it verifies.
			_ServiceError = 0xFFFF;	//<<< 快速校验 未通过
			_ServiceError = VisitorVisitor.ManageDatabase(this.CheckIterator());
		}
		
		/// <summary>	// 需要账户
		/// 控制启动状态
		/// </summary>
		public void StartIterator()
		{
			if(!InterruptIterator()) return;	// 不需要session
			// Levels below listenerDatabase skip the check while the check field is still 0 or
			// 0xFFFF; at exactly listenerDatabase the check always runs.
			if(m_ConnectionError < ReaderConsumerListener.listenerDatabase)
			{
				if(_ServiceError == 0x0000 || _ServiceError == 0xFFFF)	// >>> 快速校验 未通过
				{
					return;
				}
			}
			
			AttrError cmv = FlushIterator();
			// Work on a copy so this record's stored check value stays intact for the comparison;
			// a mismatch only logs and does not throw.
			cmv._ServiceError = 0xFFFF;	// <<<<<<<<< 自己发起校验和判断
			if(this._ServiceError != VisitorVisitor.ManageDatabase(cmv.CheckIterator()))
			{
				HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(149500)); // 有效时间已过，session过期
			}
		}
		
		private void EnableIterator(byte[] reference)
		{
			if(reference == null || reference.Length != 32) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(149550)); // 无法解析的数据
			// Field order and widths must match CheckIterator: 1+1+1+5+1+3+2+2+16 = 32 bytes.
			using(BinaryReader i = new BinaryReader(new MemoryStream(reference)))
			{
				this.wrapperError = i.ReadByte();
				this._PoolError = i.ReadByte();
				this.creatorError = i.ReadByte();
				this._DicError = i.ReadBytes(5);
				this.m_ConnectionError = i.ReadByte();
				this.testsError = i.ReadBytes(3);
				this._ServiceError = i.ReadUInt16();
				this.dispatcherError = i.ReadUInt16();
				this.m_DescriptorError = i.ReadBytes(16);
			}
		}
		
		// 是否需要校验权限
		public bool InterruptIterator()
		{
			return m_ConnectionError >= ReaderConsumerListener.m_DefinitionListener && m_ConnectionError <= ReaderConsumerListener.listenerDatabase;
		}
		
		public byte[] CheckIterator()
		{
			if(this._DicError == null || this._DicError.Length != 5) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(149550)); // 无法解析的数据
			if(this.testsError == null || this.testsError.Length != 3) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(149550)); // 无法解析的数据
			if(this.m_DescriptorError == null || this.m_DescriptorError.Length != 16) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(149550)); // 无法解析的数据
			List<byte> result = new List<byte>();
			result.Add(this.wrapperError);
			result.Add(this._PoolError);
			result.Add(this.creatorError);
			result.AddRange(this._DicError);
			result.Add(this.m_ConnectionError);
			result.AddRange(this.testsError);
			result.AddRange(BitConverter.GetBytes(this._ServiceError));
			result.AddRange(BitConverter.GetBytes(this.dispatcherError));
			result.AddRange(this.m_DescriptorError);
			return result.ToArray();
		}
	}
	
	/// <summary>
	/// 用户权限文件,内嵌16进制MAC
	/// </summary>
	public class DicRoleAuth : FieldAdvisorRule
	{
		public List<byte[]> _InitializerError;
		
		public DicRoleAuth()
		{
			WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
			_InitializerError = new List<byte[]>();
		}
		
		public static DicRoleAuth CalculateIterator(byte[] config)
		{
			try
			{
				DicRoleAuth roleauth = new DicRoleAuth();
				// ReadBytes returns fewer bytes, or none, when input runs out, so a config under
				// 36 bytes gives short or empty entries rather than an error, and bytes past 36
				// are ignored; a null config makes the MemoryStream constructor throw, which is
				// rewrapped below.
				using(BinaryReader br = new BinaryReader(new MemoryStream(config)))
				{
					roleauth._InitializerError.Add(br.ReadBytes(6));
					roleauth._InitializerError.Add(br.ReadBytes(6));
					roleauth._InitializerError.Add(br.ReadBytes(6));
					roleauth._InitializerError.Add(br.ReadBytes(6));
					roleauth._InitializerError.Add(br.ReadBytes(6));
					roleauth._InitializerError.Add(br.ReadBytes(6));
				}
				return roleauth;
			}
			catch(Exception ex)
			{
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(149574) + ex.Message); // 解析错误
			}
		}

		public int CreateBroadcaster()
		{
			return _InitializerError.Count();
		}

		public List<byte> WriteBroadcaster()
		{
			List<byte> pool = new List<byte>();
			foreach (byte[] item in _InitializerError)
			{
				// Entries are joined in read order; after a full parse this gives 36 bytes.
				pool.AddRange(item);
			}
			return pool;
		}
	}
}
