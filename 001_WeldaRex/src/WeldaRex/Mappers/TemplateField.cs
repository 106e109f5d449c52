/*
 * A waiter for one reply frame: _WriterField lists frame offsets and _RecordField the bytes
 * expected there. AttributeField calls ExcludeSerializer on each batch; a match stores the frame
 * in codeField, sets configurationField and then pulses this object. Calling threads block in one
 * of the wait methods through Monitor.Wait with a timeout and then check status bytes of the
 * stored frame. m_MerchantField is the creation time that AttributeField uses to drop waiters
 * after 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WeldaRex;
using WeldaRex.Common;
using WeldaRex.Filters;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Watchers;
namespace WeldaRex.Mappers
{
	//数据包等待策略
	public  class TemplateField
	{
		/// <summary>
		/// Static timeout override shared by all instances; -1 means none. It only raises a
		/// timeout, and DisableSerializer and CollectSerializer ignore it.
		/// </summary>
		public static int _ProxyField = -1;
		/// <summary>
		/// Returns the bytes after the first 10, for example 4 bytes from a 14-byte frame, or null
		/// when there are no more than 10.
		/// </summary>
		public byte[] MapSerializer()
			{
			if(codeField == null)
				return null;
			if(codeField.Length <= 10)
			return null;
			byte[] tgt = new byte[codeField.Length - 10];
			Array.Copy(codeField,10,tgt,0,tgt.Length);
			return tgt;
			}
	public DateTime 		m_MerchantField;//消息时间
	public bool configurationField = false;//是否已经获取
	public bool            m_PrototypeField;//判断返回结果
	public int[]			_WriterField;
	public byte[]          _RecordField;
	public byte[]			codeField;//返回获得的数据包
	//可以等待某个信号
	public bool ForgotSerializer(int mindef = 3000)
		{
			if(_ProxyField > mindef)
				mindef = _ProxyField;
		if(!configurationField)
			{
		   lock(this)
		   	{
		       Monitor.Wait(this,mindef);
		    }
			}
		if(!configurationField)
			return false;
			try
				{
				if(codeField.Length >= 13)
					{
					m_PrototypeField = (codeField[12] == 0);
					}
				}
			finally
				{}
		return configurationField;
		}
	/// <summary>
	/// Tests byte 13 instead of byte 12 and does not apply _ProxyField.
	/// </summary>
	public bool DisableSerializer(int num_config = 3000)
		{
		if(!configurationField)
			{
		   lock(this)
		   	{
		       Monitor.Wait(this,num_config);
		    }
			}
		if(!configurationField)
			return false;
			try
				{
				if(codeField.Length >= 14)
					{
					m_PrototypeField = (codeField[13] == 0);
					}
				}
			finally
				{}
		return configurationField;
		}
	public bool GetSerializer(int last_offset = 3000)
		{
			if(_ProxyField > last_offset)
				last_offset = _ProxyField;
		if(!configurationField)
			{
		   lock(this)
		   	{
		       Monitor.Wait(this,last_offset);
		    }
			}
		if(!configurationField)
			return false;
			try
				{
				if(codeField.Length >= 13)
					{
					m_PrototypeField = (codeField[12] == 0);
					}
				}
			finally
				{}
		return configurationField;
		}
	public bool IncludeSerializer(int max_key = 3000)
		{
			if(_ProxyField > max_key)
				max_key = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,max_key);
		    		}
			}
		if(!configurationField)
			return false;
			try
				{
				if(codeField.Length >= 13)
					{
					m_PrototypeField = (codeField[12] == 0);
					}
				}
			finally
				{}
		return configurationField;
		}
	/// <summary>
	/// Success means byte 11 is 0; frames shorter than 12 bytes give false.
	/// </summary>
	public bool CloneSerializer(int init_length = 3000)
		{
			if(_ProxyField > init_length)
				init_length = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,init_length);
		    		}
			}
		if(!configurationField)
			return false;
		if(codeField.Length < 12)
			return false;
		return (codeField[11] == 0);
		}
	/// <summary>
	/// Needs byte 12 equal to v_offset and byte 13 equal to 0.
	/// </summary>
	public bool ResolveSerializer(byte v_offset,int offset_vis=3000)
		{
			if(_ProxyField > offset_vis)
				offset_vis = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,offset_vis);
		    		}
			}
		if(!configurationField)
			return false;
		if(codeField.Length < 14)
			return false;
		if(codeField[12] != v_offset)
			return false;
		if(codeField[13] != 0)
			return false;
		return true;
		}
	/// <summary>
	/// Also requires byte 10 to be 15 and does not apply _ProxyField.
	/// </summary>
	public bool CollectSerializer(byte spec_max,int idx_pol = 3000)
		{
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,idx_pol);
		    		}
			}
		if(!configurationField)
			return false;
		if(codeField.Length < 14)
			return false;
		if(codeField[10] != 15)
			return false;
		if(codeField[12] != spec_max)
			return false;
		if(codeField[13] != 0)
			return false;
		return true;
		}
	/// <summary>
	/// All four bytes at offsets 12–15 must be zero.
	/// </summary>
	public bool RateSerializer(int res_Y = 3000)
		{
			if(_ProxyField > res_Y)
				res_Y = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,res_Y);
		    		}
			}
		if(!configurationField)
			return false;
		if(codeField.Length < 16)
			return false;
		if(codeField[12] != 0)
			return false;
		if(codeField[13] != 0)
			return false;
		if(codeField[14] != 0)
			return false;
		if(codeField[15] != 0)
			return false;
		return true;
		}
	/// <summary>
	/// Unlike most wait methods it throws on timeout, and it tests the 32-bit value at offset 12.
	/// </summary>
	public bool ResetSerializer(int startv = 3500)
		{
		if(_ProxyField > startv)
				startv = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,startv);
		    		}
			}
		if(!configurationField)
			throw new Exception(AnnotationAdvisorRule.AwakeSingleton(1036));
		if(codeField.Length < 16)
			return false;
		uint troll = BitConverter.ToUInt32(codeField,12);
		return (troll == 0);
		}
	/// <summary>
	/// Throws on timeout or on a frame shorter than 15 bytes; success is byte 14 equal to 0.
	/// </summary>
	public bool MoveSerializer(int instance_offset = 3000)
	{
		if(_ProxyField > instance_offset)
			instance_offset = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,instance_offset);
		    		}
			}
		if(!configurationField)
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(18706));
		if(codeField.Length < 15)
				throw new Exception(AnnotationAdvisorRule.AwakeSingleton(41810));
		return codeField[14] == 0;
	}
	/// <summary>
	/// Byte 12 of 0 or 1 counts as success and sets m_PrototypeField. Other values throw when
	/// compareord is true and return false otherwise.
	/// </summary>
	public bool RemoveSerializer(int asset_size = 3000,bool compareord = false)
		{
		if(_ProxyField > asset_size)
				asset_size = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,asset_size);
		    		}
			}
		if(!configurationField)
			return false;
		if(codeField.Length < 13)
			return false;
		if(codeField[12] != 0 && codeField[12] != 1)
			{
			if(compareord)
			   	throw new Exception(AnnotationAdvisorRule.AwakeSingleton(41872)+codeField[12].ToString(AnnotationAdvisorRule.AwakeSingleton(2022))+AnnotationAdvisorRule.AwakeSingleton(3380));
			return false;
			}
		m_PrototypeField = true;
		return true;
		}
	/// <summary>
	/// Only waits and reports whether a frame arrived.
	/// </summary>
	public bool QuerySerializer(int key_count = 3000)
		{
		if(_ProxyField > key_count)
				key_count = _ProxyField;
		if(!configurationField)
			{
		   		lock(this)
		   			{
		       			Monitor.Wait(this,key_count);
		    		}
			}
		return configurationField;
		}
	/// <summary>
	/// The offset and expected-byte arrays must be non-empty and of equal length. Frames no longer
	/// than the largest offset are skipped: with offsets {0,1,2,10} a frame needs at least 11
	/// bytes. The first frame matching at every offset is stored. The result is true if a match
	/// happened now or on an earlier call.
	/// </summary>
	internal  bool		ExcludeSerializer(List<byte[]> task)
		{
		if(_WriterField == null)
			return false;
		if(_RecordField == null)
			return false;
		if(_WriterField.Length == 0)
			return false;
		if(_RecordField.Length == 0)
			return false;
		if(_WriterField.Length != _RecordField.Length)
			return false;
		int max = _WriterField.Max();
		foreach(byte[] arr in task)
			{
			if(arr == null)
				continue;
			if(arr.Length <= max)
				continue;
			bool isbingo =true;
			for(int i=0;i < _WriterField.Length;i++)
				{
				int idx = _WriterField[i];
				byte val = _RecordField[i];
				if(arr[idx] != val)
					isbingo =false;
				}
			if(isbingo)
				{
				codeField = arr;
				configurationField = true;
				break;
				}
			}
		return configurationField;
		}
	/// <summary>
	/// Empty pattern arrays make ExcludeSerializer return false until the caller fills them.
	/// </summary>
	public TemplateField()
		{
		m_MerchantField = DateTime.Now;
		configurationField = false;
		m_PrototypeField = false;
		_WriterField = new int[0];
		_RecordField = new byte[0];
		codeField = new byte[0];
		}
	}
}
