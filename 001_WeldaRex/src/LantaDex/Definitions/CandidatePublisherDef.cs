/*
 * Computes sampled frequency-response curves for second-order sections and turns them into point
 * lists. The single-section constructor evaluates a ratio of two quadratics in e^{-jω} at N evenly
 * spaced ω from 0 towards π, storing magnitude in dB and unwrapped phase in degrees. The list
 * constructor builds each section at the same N and sums the curves. The query methods map sample
 * j to key j·span/2/N, add an offset to the dB values and, when decimation is on, thin the points
 * by a stride chosen from the key and the span.
 */
using System;
using System.Collections.Generic;

using WeldaRex.Watchers;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Definitions
{
	/// <summary>
	/// Description of CandidatePublisherDef.
	/// </summary>
	/// 
	public class CandidatePublisherDef
	{
		/// <summary>
		/// Per-sample dB values and phases; after construction each list holds m_SchemaError
		/// entries.
		/// </summary>
		private List<double> m_ValueError;
		private List<double> m_ProducerError;
		private bool identifierError;
		private int m_SchemaError;
		
		public List<double[]> RemoveIterator(double i, double ivk)
		{
			// Key spacing: with ivk = 48000 and 4096 samples, d = 5.859375, so keys run from 0 to
			// about 23994, just under ivk/2.
			double d = ivk / 2.0 / m_SchemaError;
			List<double[]> value = new List<double[]>();
			for(int j = 0; j < m_ValueError.Count; j++)
			{
				double list_key = d * j;
				double list_value = Math.Round(m_ValueError[j] + i, 6);
				double list_angle = Math.Round(m_ProducerError[j], 6);
				// A zero magnitude ratio gives log10(0) = -infinity; after the offset is added it
				// is clamped to -120 so the curve stays finite.
				if(double.IsNegativeInfinity(list_value)) list_value = -120;
				value.Add(new double[] { list_key, list_value, list_angle });
			}
			return value;
		}
		
		public List<double[]> QueryIterator(double ident, double map)
		{
			double d = map / 2.0 / m_SchemaError;
			List<double[]> value = new List<double[]>();
			int w = 1;
			for(int j = 0; j < m_ValueError.Count; j++)
			{
				double list_key = d * j;
				double list_value = Math.Round(m_ValueError[j] + ident, 6);
				if(identifierError)
				{
					w = ExcludeIterator(list_key, map);
				}
				if(double.IsNegativeInfinity(list_value)) list_value = -120;
				// With decimation on, w is recomputed per point and only samples with j divisible
				// by w are kept; j = 0 is always kept.
				if(w == 1 || j % w == 0)
				{
					value.Add(new double[] { list_key, list_value });
				}
			}
			return value;
		}

		private int ExcludeIterator(double res, double result)	// 返回 +-w 点取一点
		{
			int w;
			// Stride from the key, raised by the span: key 150 gives 2, and a span of 48000 (at
			// most 60000) adds 6, so every 8th sample is kept there; spans above 60000 add
			// nothing, so keys under 100 then keep every sample.
			if(res < 100)
				w = 1;
			else if(res < 200)
				w = 2;
			else if(res < 300)
				w = 3;
			else if(res < 500)
				w = 4;
			else if(res < 1000)
				w = 5;
			else if(res < 10000)
				w = 5;
			else
				w = 10;
			if(result < 16000)
			{
				w += 10;
			}
			else if(result <= 32500)
			{
				w += 8;
			}
			else if(result <= 60000)
			{
				w += 6;
			}
			return w;
		}
		
		public List<string> ListIterator(double asset, double selection)
		{
			List<double[]> list = QueryIterator(asset, selection);
			List<string> list_s = new List<string>();
			foreach (double[] s in list)
			{
				// Each entry is the key truncated toward zero, a fixed separator, and the value's
				// default string form.
				list_s.Add(((int)s[0]).ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) + s[1].ToString());
			}
			return list_s;
		}
		
		public List<double[]> PushIterator(double key)
		{
			double d = key / 2.0 / m_SchemaError;
			List<double[]> value = new List<double[]>();
			int w = 1;
			for(int j = 0; j < m_ProducerError.Count; j++)
			{
				double list_key = d * j;
				// Phases get no offset and no clamping, unlike the dB values.
				double list_value = Math.Round(m_ProducerError[j], 6);
				if(identifierError)
				{
					w = ExcludeIterator(list_key, key);
				}
				if(w == 1 || j % w == 0)
				{
					value.Add(new double[] { list_key, list_value });
				}
			}
			return value;
		}
		
		public List<string> InstantiateIterator(double def)
		{
			List<double[]> list = PushIterator(def);
			List<string> list_s = new List<string>();
			foreach (double[] s in list)
			{
				list_s.Add(((int)s[0]).ToString() + AnnotationAdvisorRule.AwakeSingleton(5332) + s[1].ToString());
			}
			return list_s;
		}
		
		/// <summary>
		/// Building each section at the same sample count lets the loop add curves index by index;
		/// summing dB values matches multiplying magnitudes, and an empty list leaves every value
		/// at zero.
		/// </summary>
		public CandidatePublisherDef(List<ProductFieldWatcher> var1, bool setconnection = false)
		{
			InvocationVisitorResolver.PopFilter();
			m_ValueError = new List<double>();
			m_ProducerError = new List<double>();
			identifierError = false;
			m_SchemaError = 4096;
			this.identifierError = setconnection;
			
			// Decimation mode samples ten times as densely, 40960 points instead of 4096.
			int temp = 4096;
			if(setconnection)
			{
				temp = 40960;
			}
			m_SchemaError = temp;
			double[] value = new double[temp];
			double[] angle = new double[temp];
			foreach (ProductFieldWatcher cn in var1)
			{
				CandidatePublisherDef plz = new CandidatePublisherDef(cn, temp);
				for(int i = 0; i < temp; i++)
				{
					value[i] += plz.m_ValueError[i];
					angle[i] += plz.m_ProducerError[i];
				}
			}
			m_ValueError.AddRange(value);
			m_ProducerError.AddRange(angle);
		}
		
		public CandidatePublisherDef(ProductFieldWatcher param, int insertCUSTAt = 0)
		{
			InvocationVisitorResolver.PopFilter();
			m_ValueError = new List<double>();
			m_ProducerError = new List<double>();
			identifierError = false;
			m_SchemaError = 4096;
			int sample_second = 4096;	// 采样数
			if(insertCUSTAt>0) sample_second = insertCUSTAt;
			m_SchemaError = sample_second;
			int i;
			double angle_w = 0;
			// ω advances by π/N, so the samples cover [0, π) without reaching π.
			double angle_step = Math.PI / sample_second;
			
			VisitorAdvisorRule exp_wj = new VisitorAdvisorRule();
			VisitorAdvisorRule exp_2wj = new VisitorAdvisorRule();
			VisitorAdvisorRule denominator = new VisitorAdvisorRule();
			VisitorAdvisorRule numerator = new VisitorAdvisorRule();
			for(i=0; i<sample_second; i++, angle_w+=angle_step)	// 单位圆
			{
				// exp_wj is e^{-jω}; exp_2wj is its square e^{-2jω}, from (a+bi)² = a²−b² + 2abi.
				exp_wj.m_CustomerError = Math.Cos(angle_w);
				exp_wj.m_ConsumerError = -Math.Sin(angle_w);
				
				exp_2wj.m_CustomerError = exp_wj.m_CustomerError * exp_wj.m_CustomerError - exp_wj.m_ConsumerError * exp_wj.m_ConsumerError;
				exp_2wj.m_ConsumerError = 2 * exp_wj.m_CustomerError * exp_wj.m_ConsumerError;
				
				denominator.m_CustomerError = param.m_SingletonError + param.m_BroadcasterError * exp_wj.m_CustomerError + param.m_WatcherError * exp_2wj.m_CustomerError;
				denominator.m_ConsumerError = param.m_BroadcasterError * exp_wj.m_ConsumerError + param.m_WatcherError * exp_2wj.m_ConsumerError;

				numerator.m_CustomerError = 1 + param._WorkerError * exp_wj.m_CustomerError + param.m_ParameterError * exp_2wj.m_CustomerError;
				numerator.m_ConsumerError = param._WorkerError * exp_wj.m_ConsumerError + param.m_ParameterError * exp_2wj.m_ConsumerError;
				
				double d_magA = Math.Sqrt(denominator.m_CustomerError * denominator.m_CustomerError + denominator.m_ConsumerError * denominator.m_ConsumerError);
				double n_magA = Math.Sqrt(numerator.m_CustomerError * numerator.m_CustomerError + numerator.m_ConsumerError * numerator.m_ConsumerError);

				// Phase is arg(denominator) − arg(numerator) and the dB value is
				// 20·log10(|denominator|/|numerator|), so the curve is denominator over numerator
				// whatever the names suggest.
				m_ProducerError.Add(Math.Atan2(denominator.m_ConsumerError, denominator.m_CustomerError) - Math.Atan2(numerator.m_ConsumerError, numerator.m_CustomerError));

				double value = d_magA / n_magA;
				m_ValueError.Add(20 * Math.Log10(value));
			}
			TestIterator(m_ProducerError, m_ProducerError.Count);
		}
		
		/// <summary>
		/// Unwraps phase: each jump between neighbours larger than π shifts every later sample by
		/// 2π the other way, judged on the original values; samples from index 1 on are then
		/// written back in degrees.
		/// </summary>
		private void TestIterator(List<double> item, int size_second)
		{
			double[] tmp = new double[size_second];
			for(int i=0; i<size_second; i++) tmp[i] = item[i];
			double dif;
			for(int i=1; i<size_second; i++)
			{
				dif = item[i] - item[i-1];
				if(dif>Math.PI)
				{
					for(int j=i; j<size_second; j++) tmp[j] -= 2*Math.PI;
				}
				else if(dif<(-Math.PI))
				{
					for(int j=i; j<size_second; j++) tmp[j] += 2*Math.PI;
				}
			}
			for(int i=1; i<size_second; i++) item[i] = tmp[i] / Math.PI * 180;
		}
	}
}
