namespace WeldaRex.Resolver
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
	using WeldaRex.Watchers;
	using WeldaRex.Consumers;
	using LantaDex.Commons;
	using LantaDex.Commons.Utils;
	using LantaDex.Models;
	using WeldaRex.Services;
	#endregion

	/// <summary>
	/// A 16-byte record (4+2+2+2+2+4), or a wrapper around an attached BaseFieldWatcher. While one
	/// is attached, most accessors use the watcher instead of the local fields.
	/// </summary>
	public class AttributeResolver
	{
		public uint _GlobalResolver = 0;
		private ushort serverResolver;
		public ushort m_MappingResolver = 0x0000;
		private ushort  _ConfigResolver   = 0x0000;
		public byte[] specificationResolver = new byte[2];
		uint filterResolver = 0x0000;

		private BaseFieldWatcher getterResolver = null;

		public AttributeResolver()
		{
			InvocationVisitorResolver.PopFilter();
		}

		/// <summary>
		/// New record with serverResolver 1, both specification bytes 0x01, and everything else
		/// zero.
		/// </summary>
		public  static AttributeResolver LoginListener()
		{
			AttributeResolver v = new AttributeResolver();
			v._GlobalResolver = BitConverter.ToUInt32(FactoryAnnotationModel.m_PropertyVisitor, 0);
			v.serverResolver = (ushort)(1);
			v.specificationResolver[0] = 0x01;
			v.specificationResolver[1] = 0x01;
			
			return v;
		}

		public BaseFieldWatcher ResetListener()
		{
			return this.getterResolver;
		}

		public void MoveListener(BaseFieldWatcher reference)
		{
			this.getterResolver = reference;
		}

		/// <summary>
		/// With a watcher attached this is its PopListener text; otherwise RateListener and
		/// MapListener on separate lines.
		/// </summary>
		public string ManageListener()
		{
			if(this.getterResolver != null)
			{
				return this.getterResolver.PopListener();
			}else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(this.RateListener());
				sb.Append(Environment.NewLine);
				sb.Append(this.MapListener());
				return sb.ToString();
			}
		}

		public string  MapListener()
		{
			// The local branch formats only m_MappingResolver, while SetListener also adds
			// _ParameterResolver.
			if(getterResolver != null) return getterResolver.SetListener();
			else return (AnnotationAdvisorRule.AwakeSingleton(5078) + this.m_MappingResolver.ToString (AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft (2, '0'));
		}

		public  ushort QueryListener()
		{
			return (getterResolver == null) ? _ConfigResolver : getterResolver._RefResolver;
		}
		/// <summary>
		/// Always sets the local field. While a watcher is attached, QueryListener and
		/// IncludeListener ignore this value.
		/// </summary>
		public void ExcludeListener(ushort task_end)
		{
			this._ConfigResolver = task_end;
		}

		public ushort PushListener()
		{
			return (this.ResetListener() == null) ?  this.serverResolver : this.ResetListener().rulesResolver;
		}

		/// <summary>
		/// Sets the local field only; PushListener returns the watcher's rulesResolver while one is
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
			return (this.ResetListener() == null) ?  this.filterResolver + 0x00000010 : this.ResetListener().DeleteListener();
		}

		public  uint StartListener()
		{
			return (this.ResetListener() == null) ?  this.filterResolver : this.ResetListener().watcherResolver;
		}

		/// <summary>
		/// Unlike ExcludeListener and InstantiateListener, this writes through to an attached
		/// watcher.
		/// </summary>
		public void EnableListener(uint insert_IAt)
		{
			if(this.ResetListener() == null) this.filterResolver = insert_IAt;
			else this.ResetListener().watcherResolver = insert_IAt;
		}

		public  static AttributeResolver ForgotListener(byte[] data)
		{
			using(MemoryStream m = new MemoryStream(data))
			{
				BinaryReader r = new BinaryReader(m);
				return AttributeResolver.DisableListener(r);
			}
		}

		/// <summary>
		/// Reads the four-byte signature, then rewinds to 0 so the chosen branch reads it again.
		/// The record must start at offset 0 and the stream must be seekable.
		/// </summary>
		public  static AttributeResolver DisableListener(BinaryReader i)
		{
			AttributeResolver t = new AttributeResolver();
			uint name = i.ReadUInt32();
			i.BaseStream.Position = 0;
			
			// If neither signature matches, the method throws and names the value.
			if(FactoryAnnotationModel.OrderDatabase(name))
			{
				t.MoveListener(BaseFieldWatcher.SortListener(i));
				
				return t;
			}else if(FactoryAnnotationModel.RestartDatabase(name))
			{
				// Same order CloneListener writes.
				t._GlobalResolver = i.ReadUInt32();
				t.serverResolver = i.ReadUInt16();
				t.m_MappingResolver = i.ReadUInt16();
				t._ConfigResolver = i.ReadUInt16();
				t.specificationResolver[0] = i.ReadByte();
				t.specificationResolver[1] = i.ReadByte();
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
		public int GetListener()
		{
			return (int)this.filterResolver + 8;
		}

		public void IncludeListener(AdvisorVisitor.CompositionEventState res)
		{
			// Same offset QueryListener returns.
			ushort write_position = (this.ResetListener() == null) ? this._ConfigResolver : this.ResetListener()._RefResolver;

			byte[] tmp  = BitConverter.GetBytes(write_position);
			byte[] body = FactoryAnnotationModel.ComputeDatabase(res);

			if(!PrototypeObserverService.RatePublisher(tmp, body)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(31812) + res + AnnotationAdvisorRule.AwakeSingleton(31824));
			if(this.StartListener() == UInt32.MaxValue) new Exception(AnnotationAdvisorRule.AwakeSingleton(31840));
		}

		/// <summary>
		/// Always writes the local 16-byte layout, even with a watcher attached; ResolveListener
		/// defers to the watcher instead.
		/// </summary>
		public void CloneListener(BinaryWriter key)
		{
			key.Write(BitConverter.GetBytes(this._GlobalResolver));
			key.Write(BitConverter.GetBytes(this.serverResolver));
			key.Write(BitConverter.GetBytes(this.m_MappingResolver));
			key.Write(BitConverter.GetBytes(this._ConfigResolver));
			key.Write(this.specificationResolver);
			key.Write(BitConverter.GetBytes(this.filterResolver));
		}

		public byte[] ResolveListener()
		{
			// With a watcher attached, the result is that header's 48 bytes plus trailer, not 16.
			if(ResetListener() != null) return ResetListener().WriteListener();
			List<byte[]> que = new List<byte[]>();
			
			que.Add(BitConverter.GetBytes(this._GlobalResolver));
			que.Add(BitConverter.GetBytes(this.serverResolver));
			que.Add(BitConverter.GetBytes(this.m_MappingResolver));
			que.Add(BitConverter.GetBytes(this._ConfigResolver));
			que.Add(this.specificationResolver);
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
		public bool CollectListener(AdvisorVisitor.ConnectionPageDeSerializer v = null)
		{
			if (!FactoryAnnotationModel.RestartDatabase(this._GlobalResolver))
			{
				return false;
			}

			if (this.filterResolver == UInt32.MaxValue) return false;
			if ( v == null) return true;
			byte[] offset = BitConverter.GetBytes(this._ConfigResolver);
			byte[] body = FactoryAnnotationModel.ConnectDatabase(v);

			if (!PrototypeObserverService.RatePublisher(offset, body)) return false;
			return true;
		}

		/// <summary>
		/// Always prints the local fields, even when a watcher is attached.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31374) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._GlobalResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31862) + this.serverResolver.ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31482) + BitConverter.ToString(BitConverter.GetBytes(this.m_MappingResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31512) + System.Text.Encoding.ASCII.GetString(BitConverter.GetBytes(this._ConfigResolver))).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31896) + this.specificationResolver[0].ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31908) + this.specificationResolver[1].ToString()).Append(Environment.NewLine);
			sb.Append(AnnotationAdvisorRule.AwakeSingleton(31654) + filterResolver.ToString()).Append(Environment.NewLine);
			return sb.ToString();
		}

		public string RateListener()
		{
			return (this.getterResolver == null) ?
				PrototypeObserverService.PopPublisher(this.specificationResolver)
				: this.getterResolver.CustomizeListener();
		}
	}
}
