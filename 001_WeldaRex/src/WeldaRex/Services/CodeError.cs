/*
 * Holds one set of section coefficients plus header values (section count, start, stop, step, a
 * PatchIterator-derived value and a flag), loaded from a 54-integer list, a MerchantCustomer or
 * XML. The integer layout is four header values then ten slots of five; the list constructors
 * divide each raw coefficient by 2^(index−1−step) to get scaled doubles on ProductFieldWatcher.
 * m_ImporterError holds sections in use and clientError all loaded sections: the list constructors
 * point both at one array, the XML constructor keeps only flagged sections in m_ImporterError.
 * CloneIterator and RateIterator write the 54-value layout back out, padding unused slots.
 */
using System.Collections.Generic;
using System.Text;

using LantaDex.Objects;
using WeldaRex.Rules;
using LantaDex.Wrappers;
using LantaDex.Stubs;
using WeldaRex.Consumers;
using WeldaRex.Resolver;
using WeldaRex.Maps;
using System.Xml;
using System.Linq;
using WeldaRex.Watchers;
using System;
namespace WeldaRex.Services
{
	/// <summary>
	/// Description of CodeError.
	/// </summary>
	public class CodeError
	{
		public int m_ProxyError = 0;
		/// <summary>
		/// Comes from PatchIterator or the XML; MoveIterator passes it on as a float.
		/// </summary>
		public double _InvocationError = 0;
		public int exporterError = 0;
		public ProductFieldWatcher[] m_ImporterError = null;
		public ProductFieldWatcher[] clientError = null;
		public int _ParamError = 0;
		public int queueError = 0;	// 频率步进
		public bool _EventError = false;
		public string m_ItemError;
		
		public CodeError()
		{
			InvocationVisitorResolver.PopFilter();
			_EventError = false;
		}
		
		public CodeError (List<int> i, ComparatorConsumer cust, EvtSeekFlags util)
		{
			InvocationVisitorResolver.PopFilter();
			_EventError = false;
			// 54 = 4 header values + 10 slots × 5 coefficients; slot j sits at indices 4+5j to
			// 8+5j, so slot 2 is at 14–18.
			if(i.Count != 7*6+12) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(148660)); // 输入不合法
			
			m_ProxyError = i[0];
			int freq_start = i[1];
			int freq_stop = i[2];
			queueError = i[3];
			if(cust == ComparatorConsumer.Music)
			{
				queueError = 1;
			}
			else if(cust == ComparatorConsumer.HT)
			{
				// For HT, a step whose value shifted right by 16 is exactly 1 has bit 16 cleared:
				// 65539 becomes 3.
				if((queueError>>16)==1) queueError -= 1 << 16;	// 点间上的步进
			}
			
			_ParamError = freq_stop;
			// _EventError is passed by ref, so PatchIterator can change the flag reset above.
			_InvocationError = SetterCustomerObject.PatchIterator(freq_start, freq_stop, ref _EventError);
			exporterError = freq_start;
			
			int ydiv_index = SetterCustomerObject.CancelIterator(util, cust);
			// Scale divisor: with ydiv_index 24 and step 1, ydiv = 2^22 = 4194304, so a raw
			// 4194304 becomes 1.0.
			double ydiv = Math.Pow(2.0, (double)(ydiv_index - 1 - queueError));
			m_ImporterError = new ProductFieldWatcher[m_ProxyError];
			for(int j = 0; j < m_ProxyError; j++)
			{
				ProductFieldWatcher a = new ProductFieldWatcher();
				// Raw integers are kept alongside the scaled doubles, so CloneIterator and
				// RateIterator can write the original values back.
				a._ComposerError = i[4 + j*5];
				a.m_PredicateError = i[4 + j*5 + 1];
				a.accountError = i[4 + j*5 + 2];
				a.m_PropertyError = i[4 + j*5 + 3];
				a.policyError = i[4 + j*5 + 4];
				
				a.m_SingletonError = a._ComposerError / ydiv;
				a.m_BroadcasterError = a.m_PredicateError / ydiv;
				a.m_WatcherError = a.accountError / ydiv;
				a._WorkerError = a.m_PropertyError / ydiv;
				a.m_ParameterError = a.policyError / ydiv;
				a.attributeError = ydiv;
				
				m_ImporterError[j] = a;
			}
			// Both arrays now refer to the same instance.
			clientError = m_ImporterError;
		}
		
		public CodeError(MerchantCustomer v, ComparatorConsumer ivk, EvtSeekFlags control)	// 主要客户端处理模块
		{
			InvocationVisitorResolver.PopFilter();
			_EventError = false;
			
			List<int> xmlist = v.SearchSystem();

			if(xmlist.Count != 7*6+12) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(148660));
			
			m_ProxyError = xmlist[0];	// 当前使用的点数
			int visitor = xmlist[1];	// 起始频率
			int receiver = xmlist[2];	//	结束频率
			int writer = xmlist[3];	//	点	间隔
			// _ParamError keeps the stop value from the list even when the Music branch below sets
			// receiver to 0.
			_ParamError = receiver;	//	结束频率（这是否有必要）
			exporterError = visitor;	//	保存在自己的attribute里面
			if(ivk == ComparatorConsumer.Music)	// 矢量的话
			{
				writer = 1;
				// For Music with equal start and stop, stop becomes 0 before PatchIterator sees
				// it, and the step is forced to 1.
				if(visitor == receiver)
				{
					receiver = 0;
				}
			}
			else if(ivk == ComparatorConsumer.HT)
			{
				if((writer >> 16) == 1)
				{
					writer -= 1 << 16;	// 点间上的步进
				}
			}
			queueError = writer;
			_InvocationError = SetterCustomerObject.PatchIterator(visitor, receiver, ref _EventError);	// 步进
			int ydiv_index = SetterCustomerObject.CancelIterator(control, ivk);	// 纵坐标分度索引
			double ydiv = Math.Pow(2.0, ydiv_index-1-writer);	// 纵坐标每度
			m_ImporterError = new ProductFieldWatcher[m_ProxyError];
			for(int i=0; i<m_ProxyError; i++)
			{
				int[] valuearr = new int[5];	// rei,imi,adr,cii,cqi
				valuearr[0] = xmlist[4 + i*5];
				valuearr[1] = xmlist[4 + i*5 + 1];
				valuearr[2] = xmlist[4 + i*5 + 2];
				valuearr[3] = xmlist[4 + i*5 + 3];
				valuearr[4] = xmlist[4 + i*5 + 4];
				// When SetterCustomerObject.m_StatusError is set, each of the five raw values is
				// logged twice, first with a format string and then with default formatting.
				if(SetterCustomerObject.m_StatusError)
				{
					
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148718) + valuearr[0].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148736) + valuearr[1].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148754) + valuearr[2].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148772) + valuearr[3].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148790) + valuearr[4].ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148808) + valuearr[0].ToString());
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148822) + valuearr[1].ToString());
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148836) + valuearr[2].ToString());
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148850) + valuearr[3].ToString());
					HelperField.CalculateError().log(AnnotationAdvisorRule.AwakeSingleton(148864) + valuearr[4].ToString());
				}
				// Only the scaled values are set here, not the raw integer fields, and
				// ManageIterator runs on the result.
				ProductFieldWatcher plzz = new ProductFieldWatcher();
				plzz.m_SingletonError = valuearr[0]/ydiv;
				plzz.m_BroadcasterError = valuearr[1]/ydiv;
				plzz.m_WatcherError = valuearr[2]/ydiv;
				plzz._WorkerError = valuearr[3]/ydiv;
				plzz.m_ParameterError = valuearr[4]/ydiv;
				plzz.attributeError = ydiv;
				plzz.ManageIterator();
				m_ImporterError[i] = plzz;
				if(SetterCustomerObject.m_StatusError)
				{
					HelperField.CalculateError().log(plzz.MapIterator());
					HelperField.CalculateError().log(plzz.ForgotIterator());
				}
			}
			clientError = m_ImporterError;
		}
		
		public CodeError(XmlElement setup)
		{
			InvocationVisitorResolver.PopFilter();
			_EventError = false;
			// Each header value is an attribute of a named child element; Convert throws when the
			// attribute is empty or not a number.
			XmlElement xisinlisten = PrototypeObserverService.PushPublisher(setup, AnnotationAdvisorRule.AwakeSingleton(148878));
			m_ProxyError = Convert.ToInt32(xisinlisten.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360)));
			_InvocationError = Convert.ToDouble(
				PrototypeObserverService.PushPublisher(setup, AnnotationAdvisorRule.AwakeSingleton(148910)).GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360)));	// custdiv
			_ParamError = Convert.ToInt32(
				PrototypeObserverService.PushPublisher(setup, AnnotationAdvisorRule.AwakeSingleton(148934)).GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360)));
			queueError = Convert.ToInt32(
				PrototypeObserverService.PushPublisher(setup, AnnotationAdvisorRule.AwakeSingleton(148968)).GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360))); //step
			
			// The flag is true only when the attribute equals one specific string; any other value
			// gives false.
			_EventError = PrototypeObserverService.PushPublisher(setup, AnnotationAdvisorRule.AwakeSingleton(148990)).GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360)).Equals(AnnotationAdvisorRule.AwakeSingleton(19730));
			
			List<XmlElement> plz = PrototypeObserverService.ExcludePublisher(setup, AnnotationAdvisorRule.AwakeSingleton(149010));
			List<ProductFieldWatcher> watchers = new List<ProductFieldWatcher>();
			foreach (XmlElement tempelm in plz)
			{
				try
				{
					watchers.Add(new ProductFieldWatcher(tempelm));
				}
				catch(Exception ex){
					throw ex;
				}
			}
			
			clientError = watchers.ToArray();
			
			// clientError keeps every loaded section while m_ImporterError keeps only those with
			// _FilterError set, so here the two arrays differ.
			List<ProductFieldWatcher> tracks = new List<ProductFieldWatcher>();
			foreach(ProductFieldWatcher i in clientError)
			{
				if(i._FilterError)
				{
					tracks.Add(i);
				}
			}
			m_ImporterError = tracks.ToArray();
		}
		
		public void CloneIterator(Dictionary<string, int> var1, string cust) // 序列化
		{
			// Keys are cust plus a suffix; existing entries are overwritten rather than
			// duplicated.
			var1[cust + AnnotationAdvisorRule.AwakeSingleton(28658)] = m_ProxyError;
			var1[cust + AnnotationAdvisorRule.AwakeSingleton(19016)] = exporterError;
			var1[cust + AnnotationAdvisorRule.AwakeSingleton(82388)] = _ParamError;
			var1[cust + AnnotationAdvisorRule.AwakeSingleton(78792)] = queueError;
			// 最大处理10个
			for(int i = 0; i < 10; i++)
			{
				// Slots past the sections in use come from a new ProductFieldWatcher, so all 50
				// coefficient keys, cust+"4" through cust+"53", are always written.
				ProductFieldWatcher mbbcd;
				if(i < m_ImporterError.Length)
				{
					mbbcd = m_ImporterError[i];
				}
				else
				{
					mbbcd = new ProductFieldWatcher();
				}
				var1[cust + (4 + i * 5).ToString()] = mbbcd._ComposerError;
				var1[cust + (4+i*5+1).ToString()] = mbbcd.m_PredicateError;
				var1[cust + (4+i*5+2).ToString()] = mbbcd.accountError;
				var1[cust + (4+i*5+3).ToString()] = mbbcd.m_PropertyError;
				var1[cust + (4+i*5+4).ToString()] = mbbcd.policyError;
			}
		}
		
		public static CodeError ResolveIterator()
		{
			// Builds coefficients from a default MerchantCustomer in FF mode through
			// SetterCustomerObject and returns its FilterCoefs.
			MerchantCustomer customer = new MerchantCustomer();
			SetterCustomerObject c1 = new SetterCustomerObject(customer, false, false, ComparatorConsumer.FF, RulesAnnotationStub.MapStatus());
			CodeError c = c1.FilterCoefs;
			return c;
		}
		
		public CodeError CollectIterator()
		{
			CodeError c = new CodeError();
			c.m_ProxyError = this.m_ProxyError;
			c._InvocationError = this._InvocationError;
			c.exporterError = this.exporterError;
			// Each array is copied element by element through DeleteIterator; when both fields
			// share one array, the copy ends up with two separate arrays.
			if(this.m_ImporterError != null)
			{
				c.m_ImporterError = new ProductFieldWatcher[this.m_ImporterError.Length];
				for(int i = 0; i < this.m_ImporterError.Length; i++)
				{
					c.m_ImporterError[i] = this.m_ImporterError[i].DeleteIterator();
				}
			}
			if(this.clientError != null)
			{
				c.clientError = new ProductFieldWatcher[this.clientError.Length];
				for(int i = 0; i < this.clientError.Length; i++)
				{
					c.clientError[i] = this.clientError[i].DeleteIterator();
				}
			}
			c._ParamError = this._ParamError;
			c.queueError = this.queueError;
			c._EventError = this._EventError;
			c.m_ItemError = this.m_ItemError;
			return c;
		}
		
		// 序列化为报文
		public List<byte> RateIterator()
		{
			// Same 54-value layout as the list constructors: count, start, stop, step, then ten
			// slots of five, zero-filled past the sections in use.
			List<int> datarr =new List<int>();
			datarr.Add(m_ProxyError);
			datarr.Add(exporterError);
			datarr.Add(_ParamError);
			datarr.Add(queueError);
			for(int i=0; i<10; i++) // 最大处理10个
			{
				if(i < m_ImporterError.Length)
				{
					datarr.Add(m_ImporterError[i]._ComposerError);
					datarr.Add(m_ImporterError[i].m_PredicateError);
					datarr.Add(m_ImporterError[i].accountError);
					datarr.Add(m_ImporterError[i].m_PropertyError);
					datarr.Add(m_ImporterError[i].policyError);
				}
				else 	// 规定的10个
				{
					datarr.Add( 0);
					datarr.Add( 0);
					datarr.Add( 0);
					datarr.Add( 0);
					datarr.Add( 0);
				}
			}
			List<byte> vspdata =new List<byte>();
			foreach (int i in datarr)
			{
			    // Only the first three bytes of each int are kept, 162 bytes in all; on a
			    // little-endian machine 0x01020304 gives 04 03 02, so values beyond 24 bits lose
			    // their top byte.
			    byte[] bytes = BitConverter.GetBytes(i);
			    vspdata.Add(bytes[0]);
			    vspdata.Add(bytes[1]);
			    vspdata.Add(bytes[2]);
			}
			return vspdata;
		}

		
		public string ResetIterator(string v)
		{
			StringBuilder jbjavajb=new StringBuilder();
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149026) + v + AnnotationAdvisorRule.AwakeSingleton(71056)).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149076) + m_ProxyError.ToString() + AnnotationAdvisorRule.AwakeSingleton(71808) ).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149126) + _InvocationError.ToString() + AnnotationAdvisorRule.AwakeSingleton(71808) ).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149168) + _ParamError.ToString() + AnnotationAdvisorRule.AwakeSingleton(71808) ).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149220) + queueError.ToString() + AnnotationAdvisorRule.AwakeSingleton(71808) ).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149260) + (_EventError ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890))
			                + AnnotationAdvisorRule.AwakeSingleton(71808) ).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149298)).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149352)).Append(Environment.NewLine);
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149412)).Append(Environment.NewLine);
			// Sections are appended through ForgotIterator after the fixed header lines; a null
			// clientError leaves only the header and the closing line.
			if(this.clientError != null)
			{
				foreach (ProductFieldWatcher i in clientError)
				{
					jbjavajb.Append(i.ForgotIterator());
				}
			}
			jbjavajb.Append(AnnotationAdvisorRule.AwakeSingleton(149468)).Append(Environment.NewLine);
			return jbjavajb.ToString();
		}
		
		// customdiv = offset, 全局偏移
		public MerchantCustomer MoveIterator(double key)
		{
			MerchantCustomer _PoolErrorCODE= new MerchantCustomer();
			_PoolErrorCODE.m_WriterCustomer = key;
			_PoolErrorCODE._RecordCustomer = (float)_InvocationError;
			_PoolErrorCODE._ExporterCustomer.Clear();
			// With no sections, the customer carries only the offset and the scale value.
			if(clientError == null) return _PoolErrorCODE;
			foreach (ProductFieldWatcher track in clientError)
			{
				// Sections for which DisableIterator returns null are skipped.
				PolicyListenerMap mcode = track.DisableIterator();
				if(mcode == null)
				{
					continue; // 非iscustomed类型 返回空值
				}
				_PoolErrorCODE._ExporterCustomer.Add(mcode);
			}
			return _PoolErrorCODE;
		}
	}
}
