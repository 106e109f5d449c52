/*
 * Maps a 32-bit identifier or a type byte to a type byte, a name string, or a part description
 * looked up in text resources. Each mapping tests ProcConsumer predicates or
 * ReaderConsumerListener constants in a fixed order and takes the first match, so that order
 * settles overlapping cases. The part lookups choose one resource text and pass it to
 * RateException, which scans it line by line. Errors there are logged and replaced by a fallback
 * string built from the code.
 */
using System;
using System.Data;

namespace WeldaRex.Rules
{
	public class DatabaseAdvisorRule
	{
		public DatabaseAdvisorRule()
		{
			global::WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
		}
		
		/// <summary>
		/// Compare and Change both map to m_ResolverDatabase. An identifier matching no predicate
		/// throws, and StrategyPublisher.DisableException lets that exception pass to its caller.
		/// </summary>
		public static byte IncludeException(uint spec_counter)
		{
			if(global::WeldaRex.Consumers.ProcConsumer.UpdateException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener.m_DefinitionListener;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.ReflectException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener.procListener;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.CompareException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.ChangeException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.SearchException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener._IssuerDatabase;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.ViewException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener._VisitorDatabase;
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.InsertException(spec_counter))
			{
				return global::LantaDex.Listeners.ReaderConsumerListener.listenerDatabase;
			}
            throw new Exception(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161014) + spec_counter.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));			
		}
		
		/// <summary>
		/// Tests a different set of predicates than IncludeException: Publish instead of Change,
		/// and no Insert. It never throws; an unmatched value gives the prefix string followed by
		/// the formatted value.
		/// </summary>
		public static string CloneException(uint asset)
		{
			if(global::WeldaRex.Consumers.ProcConsumer.UpdateException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161076);
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.ReflectException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161092);
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.CompareException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161110);
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.PublishException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161128);
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.SearchException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161146);
			}
			else if(global::WeldaRex.Consumers.ProcConsumer.ViewException(asset))
			{
				return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(161162);
			}
			return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + asset.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022));
		}
		
		/// <summary>
		/// Starts from the default part_no text and swaps in a variant for only four type bytes.
		/// Other bytes, including m_DefinitionListener and listenerDatabase, use the default text.
		/// </summary>
		public static string ResolveException(byte spec_offset, byte reg_end)
		{
			string databaseCreating;
			try
			{
				databaseCreating = global::WeldaRex.Properties.Resources.part_no;
				
				if(spec_offset == LantaDex.Listeners.ReaderConsumerListener.procListener)
					databaseCreating = global::WeldaRex.Properties.Resources.part_no_267g;
				else if(spec_offset == LantaDex.Listeners.ReaderConsumerListener._IssuerDatabase)
					databaseCreating = global::WeldaRex.Properties.Resources.part_no_279;
				else if(spec_offset == LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase)
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_279c;
				else if(spec_offset == LantaDex.Listeners.ReaderConsumerListener._VisitorDatabase)
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_281;
				
				return global::WeldaRex.Rules.DatabaseAdvisorRule.RateException(reg_end, databaseCreating);
			}
			catch(Exception ex)
			{
				// The error is logged and not rethrown. So a missing resource or a malformed line
				// yields the same prefix-plus-code fallback as a code that the text does not list.
				global::WeldaRex.Rules.HelperField.CalculateError().CompareError(ex);
			}
			return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + reg_end.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
		}
		
		public static string CollectException(uint flags_instance, byte num_reg)
		{
			string databaseCreating;
			try
			{
				databaseCreating = global::WeldaRex.Properties.Resources.part_no;
				// Compare and Change share the 279c text, just as IncludeException maps both to
				// m_ResolverDatabase.
				if(global::WeldaRex.Consumers.ProcConsumer.CompareException(flags_instance) || global::WeldaRex.Consumers.ProcConsumer.ChangeException(flags_instance))
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_279c;
				else if(global::WeldaRex.Consumers.ProcConsumer.SearchException(flags_instance))
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_279;
				else if(global::WeldaRex.Consumers.ProcConsumer.ReflectException(flags_instance))
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_267g;
				else if(global::WeldaRex.Consumers.ProcConsumer.ViewException(flags_instance))
				    databaseCreating = global::WeldaRex.Properties.Resources.part_no_281;
				
				return global::WeldaRex.Rules.DatabaseAdvisorRule.RateException(num_reg, databaseCreating);
			}
			catch(Exception ex)
			{
				global::WeldaRex.Rules.HelperField.CalculateError().CompareError(ex);
			}
			return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + num_reg.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
		}
		
		/// <summary>
		/// Only lines that begin with the prefix count. After the prefix is removed, the first
		/// comma field is parsed as base 16, so a field reading 1A matches sizeasset 26 and the
		/// second field is returned. Trim also drops a carriage return left by splitting CRLF text
		/// on '\n'.
		/// </summary>
		private static string RateException(byte sizeasset, string b)
		{
			string[] array = b.Split(new char[] {'\n'});
			foreach(string str in array)
			{
				if(!str.StartsWith(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078)))
				{
					continue;
				}
				string[] infoCache = str.Split(new char[] {','});
				// A field that is not hex or exceeds 0xFF throws here, and a line with no comma
				// throws on infoCache[1]. Both errors reach the catch in ResolveException or
				// CollectException.
				byte size = System.Convert.ToByte(infoCache[0].Replace(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078), ""), 16);
				if(size == sizeasset) 
					return infoCache[1].Trim();
			}
			
			// If no line matches, the result is the prefix plus the code, left-padded to two
			// characters, which is the same form the callers use after an error.
			return global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5078) + sizeasset.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
		}
	}
}
