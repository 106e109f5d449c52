/*
 * Buffers incoming bytes, cuts them into frames that start with 'P','I' and whose total length is
 * the 16-bit value at offsets 8–9 plus 10, and decodes each frame into a PrinterCustomerObject.
 * Callers append raw bytes with RegisterError and then call SetSerializer, which extracts complete
 * frames through PrepareSerializer and SortSerializer. It then removes matching entries from
 * m_CollectionField, wakes TemplateField waiters whose byte pattern a frame matches, and decodes
 * the 12-byte headers. Waiters are registered by ComputeError, ConnectError and FindError and live
 * in strategyField under lock(this). Optional text capture and profile-change counting are
 * switched on with VerifySerializer and DeleteSerializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Timers;
using LantaDex.Objects;
using LantaDex.Readers;
using LantaDex.Stubs;
using WeldaRex;
using WeldaRex.Common;
using WeldaRex.Filters;
using WeldaRex.Mappers;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace LantaDex.Listeners
{
public 	class AttributeField
	{
		List<byte>             m_GlobalField;
		/// <summary>
		/// Returns the captured text, or an empty string while capture is off.
		/// </summary>
		public  String           WriteSerializer()
			{	return _StructField != null?_StructField.ToString():"";	}
		public bool PatchSerializer()
			{return m_ValField;}
		/// <summary>
		/// Turning capture on starts a fresh empty buffer, and turning it off discards the buffer,
		/// so captured text does not survive a toggle.
		/// </summary>
		public void VerifySerializer(bool canvar1)
			{ m_ValField = canvar1; if(canvar1)_StructField = new StringBuilder();  else _StructField = null;				}
		public bool PopSerializer()
			{return mockField;}
		/// <summary>
		/// Every call, on or off, resets the profile-change counter to zero.
		/// </summary>
		public void DeleteSerializer(bool updatevalue)
			{ mockField = updatevalue; _PrinterField = 0; }
		public int LoginSerializer()
			{return _PrinterField;}
		/// <summary>
		/// Masks for header byte 3 in SetSerializer: the low 6 bits are a sequence number and the
		/// top two bits pick a category. For example, 0x85 gives sequence 5 and top bits 0x80,
		/// which selects PolicyField._ObserverField.
		/// </summary>
		byte _ServerField      = 0x3f;
		byte mappingField  = 0xc0;
		byte configField = 0xc0;
		byte _SpecificationField = 0x80;
		byte filterField   = 0x40;
		byte getterField      = 0x00;

		List<TemplateField>    strategyField;
		HelperField            _CallbackField;
		bool mockField;
		int _PrinterField;
		bool m_ValField = false;
		StringBuilder _StructField = null;
		/// <summary>
		/// Sequence number of the last kind 0 or kind 2 frame, or -1 when none has been seen since
		/// construction or PrintError.
		/// </summary>
		int setterField = -1;
		ValResolver            _ContainerField;
		internal List<byte[]>  m_CollectionField;
		byte[]                 _InterpreterField;
		/// <summary>
		/// A non-empty string creates a resolver that is handed _CallbackField as it stands at this
		/// call, so CountError should come first. A null or empty string disables message
		/// resolution in LogoutError.
		/// </summary>
		public void InvokeError(String init)
			{
			if(init != null && init.Length > 0)
				{
				_ContainerField = new ValResolver(init);
				_ContainerField.ConcatListener(_CallbackField);
				Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(41484) + init);
				}
			else
				{
				_ContainerField = null;
				}
			}
		/// <summary>
		/// Needs a 30-byte record: a 32-bit code at offset 2 and six 32-bit arguments at offsets 6,
		/// 10, … 26, with each argument re-encoded as 4 bytes. It returns null when there is no
		/// resolver, no data, a wrong length or no message; otherwise it returns a PushError result
		/// marked kind 2 and carrying the message.
		/// </summary>
		PrinterCustomerObject LogoutError(PrinterCustomerObject last)
			{
			if(_ContainerField == null)
				return null;
			byte[] raw = last.InstantiateError();
			if(raw == null)
				return null;
			if(raw.Length != 30)
				{
				_CallbackField.log(AnnotationAdvisorRule.AwakeSingleton(41526));
				return null;
				}
			uint code = BitConverter.ToUInt32(raw,2);
			List<byte[]> args = new List<byte[]>();
			for(int k=0;k<6;k++)
				{
				int pos = 6 + k*4;
				args.Add(BitConverter.GetBytes(BitConverter.ToUInt32(raw,pos)));
				}
			String msg = _ContainerField.LogoutListener(code,args.ToArray());
			if(msg == null)
				return null;
			PrinterCustomerObject res = last.PushError();
			res.fieldField = 2;
			res.m_ErrorField = msg;
			return res;
			}
		public void CountError(HelperField  key)
			{
			_CallbackField = key;
			}
		/// <summary>
		/// Shortcuts for waiters on fixed values of frame byte 10.
		/// </summary>
		public TemplateField CalcError()
			{
			return ComputeError(4);
			}

		public TemplateField OrderError()
			{
			return ComputeError(6);
			}
		public TemplateField RestartError()
			{
			return ComputeError(7);
			}
		public TemplateField ValidateError(byte reslength)
			{
			return ComputeError(reslength);
			}
		
		/// <summary>
		/// The waiter matches a frame with 'P','I',1 at offsets 0–2, idx_task at offset 10 and
		/// mapcount at offset 11.
		/// </summary>
		public TemplateField ConnectError(byte idx_task,byte mapcount)
			{
			TemplateField tcache = new TemplateField();
			tcache._WriterField = new int[]{0,1,2,10,11};
			tcache._RecordField = new byte[]{0x50,0x49,0x01,idx_task,mapcount};
			lock(this)
				{
				strategyField.Add(tcache);
				}
			return tcache;
			}


		/// <summary>
		/// Same as ConnectError, but it matches only offsets 0, 1, 2 and 10.
		/// </summary>
		public TemplateField ComputeError(byte ID_config)
			{
			TemplateField tcache = new TemplateField();
			tcache._WriterField = new int[]{0,1,2,10};
			tcache._RecordField = new byte[]{0x50,0x49,1,ID_config};
			lock(this)
				{
				strategyField.Add(tcache);
				}
			return tcache;
			}

		public void FindError(TemplateField param)
			{
			lock(this)
				{
				strategyField.Add(param);
				}
			}
		/// <summary>
		/// Partial frames stay in the buffer until later bytes complete them.
		/// </summary>
		public void RegisterError(byte[] first)
			{
			m_GlobalField.AddRange(first);
			}
		/// <summary>
		/// Drops all waiters without pulsing them, so their threads wait until their own timeout.
		/// </summary>
		public void PrintError()
			{
			m_GlobalField.Clear();
			setterField  = -1;
		    strategyField.Clear();
			}
		/// <summary>
		/// Logs the unconsumed bytes and returns how many remain.
		/// </summary>
		public int SetupError()
			{
			if(_CallbackField != null)
				_CallbackField.log(AnnotationAdvisorRule.AwakeSingleton(41602) + BitConverter.ToString(m_GlobalField.ToArray()));
			return m_GlobalField.Count;
			}
		/// <summary>
		/// Text frames are longer than 12 bytes, have 'P','I',1 and byte 10 equal to 2, and carry
		/// ASCII text from offset 12.
		/// </summary>
		bool AddError(byte[] res)
			{
			if(res == null)
				return false;
			if(res.Length <= 12)
				return false;
			if(res[0] == 'P' && res[1] == 'I' && res[2] == 0x01 && res[10] == 2)///  TW log msg
				{
				return true;
				}
			return false;
			}
		/// <summary>
		/// Profile-change acknowledgement: byte 10 is 6 and status byte 12 is 0; each one found is
		/// counted in _PrinterField.
		/// </summary>
		bool FillError(byte[] config)
		
			{
			if(config == null)
				return false;
			if(config.Length < 13)
				return false;
			if(config[0] == 'P' && config[1] == 'I' && config[2] == 0x01 && config[10] == 6 && config[12] == 0)///Chng Profile
				{
				return true;
				}
			return false;
			}
		/// <summary>
		/// Runs only while counting is on. For each valid frame, byte 11 masked to 7 bits, for
		/// example 0x85 → 0x05, removes the last m_CollectionField entry whose byte 3 equals it.
		/// The break limits this to one removal per frame.
		/// </summary>
		void RevertError(List<byte[]> screenlist)
			{
			if(!mockField)
			   return;
			lock(m_CollectionField)
				{
				foreach(byte[] v in screenlist)
					{
					if(v.Length < 13)
						continue;
					if(v[0] != 'P')
					    continue;
					if(v[1] != 'I')
					   continue;
					if(v[2] != 0x01)
					   continue;
					byte ttg =(byte)( v[11]&0x7f);
					for(int i=m_CollectionField.Count-1;i >= 0;i--)
						{
							if(m_CollectionField[i][3] == ttg)
							   {
								m_CollectionField.RemoveAt(i);
								if(Interpreter._Interceptor)
							   		_CallbackField.log(AnnotationAdvisorRule.AwakeSingleton(41624)+ttg.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2,'0'));

						    break;				
								}
						}
					}
				}
			}
		/// <summary>
		/// Returns true when at least one waiter matched a frame in this batch.
		/// </summary>
		bool CancelSerializer(List<byte[]> item)
			{
		    bool rd =false;
		    if(m_ValField)
				{
				foreach(byte[] v in item)
					{
					if(AddError(v))
						{
						String    tdt = Encoding.ASCII.GetString(v,12,v.Length-12);
						_StructField.Append(tdt);
						}
					}
				}
			// Counting state is read once here, so a toggle during this call does not change which
			// rule applies to the batch.
			bool    myset = mockField;
			if(strategyField.Count  > 0)
				{
				lock(this)
					{	//strategy
					   List<TemplateField> rbv = new List<TemplateField>();
					foreach(TemplateField v in strategyField)
						{
						if(v.ExcludeSerializer(item))
							{
							// Pulse must be called while holding the waiter's monitor. It wakes a
							// thread blocked in TemplateField's Monitor.Wait, and
							// ExcludeSerializer has already set configurationField for that thread
							// to see.
							lock(v)
								{
							Monitor.Pulse(v);
							rbv.Add(v);
								}
							rd = true;
							}
						else
							{
		            	// Waiters unmatched 20000 ms after their creation time are discarded.
		            	TimeSpan dt = DateTime.Now.Subtract(v.m_MerchantField);
				   		if(dt.TotalMilliseconds >= 20000)
							{
							rbv.Add(v);
							}

							}
						}
				// 删除等到收到数据的策略腿边
					foreach(TemplateField v in rbv)
						{
						// Removal is done after the scan because a foreach cannot modify the list
						// it enumerates.
						strategyField.Remove(v);
						}
					}
				}

			
			if(myset)
				{
				foreach(byte[] v in item)
					{
					if(FillError(v))
						{
						_PrinterField++;
						}
					}
				}
		 return rd;
		}
		/// <summary>
		/// i is assigned only when frames were extracted; with no frames it keeps the caller's
		/// value.
		/// </summary>
		public List<PrinterCustomerObject>      SetSerializer(ref bool i)
			{
			List<PrinterCustomerObject>  prl = new List<PrinterCustomerObject>();

			List<byte[]> vc = PrepareSerializer();
			if(vc.Count == 0)
				return prl;
			// Collection cleanup and waiter matching run on the raw frames before decoding.
			RevertError(vc);
			i = CancelSerializer(vc);
			foreach(byte[] v in vc)
			   {
			   PrinterCustomerObject ttg = new PrinterCustomerObject();
				// SortSerializer can yield 10- or 11-byte frames, which have no full header and
				// are reported as hex only.
				if(v.Length < 12)
					{
					ttg.m_ErrorField = BitConverter.ToString(v);
					prl.Add(ttg);
					continue;
					}
				byte[] src = new byte[12];
				byte[] drc = new byte[v.Length - 12];
				Array.Copy(v,0,src,0,12);
				Array.Copy(v,12,drc,0,drc.Length);
				ttg.publisherField      = v;
				ttg.m_PageField   = BitConverter.ToString(src);
				ttg.fieldField =  src[2];
				ttg._ListenerField   = src[10];
				ttg.m_DatabaseField   = src[11];

				byte topic = src[3];
				ttg._ObserverField = (byte)(topic&_ServerField);
				byte kocx = (byte)(topic&mappingField);
				if(kocx == configField)
				    ttg._AdvisorField = PolicyField._HandlerField;
				else if(kocx == _SpecificationField)
				    ttg._AdvisorField = PolicyField._ObserverField;
				else if(kocx == filterField)
				    ttg._AdvisorField = PolicyField._VisitorField;
				else if(kocx == getterField)
				    ttg._AdvisorField = PolicyField._SerializerField;
				// Kind 7 frames get a role decoded from the whole frame, plus extra profile or
				// state data for two roles.
				if(ttg.fieldField == 7)
					{
					ttg.roleField = GetterPublisher.PrepareException(ttg.publisherField);
					if(ttg.roleField == MapFieldWatcher.PROFILE_UPDATE)
						{
						ttg.m_CustomerField = GetterPublisher.SetException(ttg.publisherField);
						}
					else if(ttg.roleField == MapFieldWatcher.TR_ALL_STATE)
						{
						ttg._ConsumerField      = GetterPublisher.CreateException(ttg.publisherField);
						}
				
					}

				//解析
				if(ttg.fieldField == 2)
					{ //error
					ttg.m_ErrorField = Encoding.ASCII.GetString(drc).Trim();
					}
				else if(ttg.fieldField == 0)
					{ //TW_ALL_LOG_MSG
					// Kind 0 is always rewritten as kind 2, with either the resolved message or a
					// prefix plus the hex payload.
					ttg._SerializerField = BitConverter.ToString(drc);
					PrinterCustomerObject tlr = LogoutError(ttg);
					if(tlr != null)
						{
						ttg.fieldField = 2;
						ttg.m_ErrorField = tlr.m_ErrorField;
						// The header copy is patched so m_PageField shows kind 2; publisherField
						// keeps the original bytes.
						src[2] = 0x02;
					    ttg.m_PageField = BitConverter.ToString(src);
						}
					else
						{
						ttg.fieldField = 2;
						ttg.m_ErrorField = AnnotationAdvisorRule.AwakeSingleton(41654)+ttg._SerializerField;
						}

					}				
				else   //继续解析
					{
					ttg.m_ErrorField = BitConverter.ToString(drc);
					if(ttg.fieldField == 7)
					   ttg.m_ErrorField += AnnotationAdvisorRule.AwakeSingleton(41706) + GetterPublisher.ManageException(ttg)+AnnotationAdvisorRule.AwakeSingleton(15762);
					}
				//校验数据是否连续
				if(ttg.fieldField == 0 || ttg.fieldField == 2)
					{
					// The expected sequence is the previous one plus 1, wrapping from 63 to 0.
					// isvalid true marks a gap and inserts an error entry before the frame: 4→5
					// and 63→0 pass, while 4→7 and 62→0 fail.
					bool isvalid =false;
					if(setterField != -1)
						{
				   	if(ttg._ObserverField == 0)
					   	isvalid = setterField  != 63;
				   	else
						isvalid = ttg._ObserverField - setterField  != 1;
						}
					setterField = ttg._ObserverField;
					if(isvalid)
						{
						PrinterCustomerObject rde  = new PrinterCustomerObject();
						rde.fieldField = 2;
						rde.m_ErrorField = AnnotationAdvisorRule.AwakeSingleton(41732);
						rde.m_PageField = ttg.m_PageField;
						prl.Add(rde);
						}
					}
				prl.Add(ttg);
				}
			return prl;
		}
		/// <summary>
		/// Extracts complete frames until the buffer holds no full frame.
		/// </summary>
		public List<byte[]>  PrepareSerializer()
			{
			List<byte[]>  vdx = new List<byte[]>();
			while(m_GlobalField.Count > 0)
				{
				byte[] tvx = SortSerializer();
				if(tvx == null)
					{
					break;
					}
				vdx.Add(tvx);
				if(Interpreter._Interceptor)
					{
					// With the interceptor flag set, each frame is compared with the previous one
					// and logged when RatePublisher reports true.
					if(_InterpreterField != null && PrototypeObserverService.RatePublisher(tvx,_InterpreterField))
						_CallbackField.log(AnnotationAdvisorRule.AwakeSingleton(41754)+BitConverter.ToString(tvx));
				    _InterpreterField = tvx;
					}
				}
			return vdx;
			}
		/// <summary>
		/// Resynchronises on "PI" by discarding leading bytes, for example "xxPI…" drops 2. With no
		/// "PI" found, a trailing 'P' is kept as a possible start, and otherwise the whole buffer
		/// is dropped. The length is read in machine byte order: bytes 04 00 on little-endian give
		/// 4 + 10 = 14 bytes.
		/// </summary>
		byte[] SortSerializer()
		{
		  if(m_GlobalField.Count < 10)
			return null;
		  if(m_GlobalField[0] != 'P' || m_GlobalField[1] != 'I')
			{
			//数据头不匹配
			int cv = m_GlobalField.Count;
			for(int i=0;i<m_GlobalField.Count-1;i++)
				{
				if(m_GlobalField[i] == 'P' && m_GlobalField[i+1] == 'I')
					{
					cv = i;
					break;
					}
				}
			if(cv == m_GlobalField.Count)
				{
				if(m_GlobalField[m_GlobalField.Count - 1] == 'P')
					{
					cv = m_GlobalField.Count - 1;
					}
				}
			if(_CallbackField != null)
				_CallbackField.log(AnnotationAdvisorRule.AwakeSingleton(41790)+BitConverter.ToString(m_GlobalField.GetRange(0,cv).ToArray()));
			m_GlobalField.RemoveRange(0,cv);
			}
		 if(m_GlobalField.Count < 10)
			return null;
		 	ushort lenx= BitConverter.ToUInt16(m_GlobalField.GetRange(8,2).ToArray(),0);
		   lenx += 10;
		   if(m_GlobalField.Count >= lenx)
			{
			byte[] tmp = m_GlobalField.GetRange(0,lenx).ToArray();
			m_GlobalField.RemoveRange(0,lenx);
			return tmp;
			}
			else
				{
				return null;
				}
		}
	/// <summary>
	/// Reassigns the same defaults as the field initializers.
	/// </summary>
	public AttributeField()
		{
		m_GlobalField = new List<byte>();
		_ServerField = 0x3f;
		 mappingField = 0xc0;
		configField = 0xc0;
		 _SpecificationField = 0x80;
		 filterField = 0x40;
		 getterField = 0x00;

		strategyField = new List<TemplateField>();
		_CallbackField = null;
		mockField = false;
		_PrinterField = 0;
		m_ValField = false;
		_StructField     = null;
		setterField = -1;
		m_CollectionField = new List<byte[]>();
		_InterpreterField = null;
		}
	}
}
