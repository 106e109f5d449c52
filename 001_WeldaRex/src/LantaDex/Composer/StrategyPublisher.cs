/*
 * Builds byte packets in two ways: DisableException edits a page inside an existing byte image,
 * and GetException puts a header from an AttributeResolver in front of a payload. DisableException
 * first turns helper_max into a type byte through DatabaseAdvisorRule.IncludeException, which
 * throws when no rule matches. For two type bytes, a value read from the image itself can replace
 * that byte. GetException runs CalcSerializer on the payload, joins header and payload, may
 * transform them, and finishes with CalcSerializer on the whole packet, so the last step always
 * sees the complete packet.
 */
using System;
using System.Collections.Generic;

namespace LantaDex.Composer
{
	public class StrategyPublisher
	{
		public StrategyPublisher()
		{
			global::WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
		}
		
		/// <summary>
		/// The image is parsed with the flag true. The returned list is a fresh copy of the bytes
		/// from DeletePage, so callers can change it without touching upDate.
		/// </summary>
		public static List<byte> DisableException(byte spec_Low, byte pred_min, uint helper_max, List<byte> v2)
		{
			byte instance = global::WeldaRex.Rules.DatabaseAdvisorRule.IncludeException(helper_max);
			global::WeldaRex.Resolver.RepositoryField upDate = new global::WeldaRex.Resolver.RepositoryField(v2.ToArray(), true);
			// For these two type bytes the image's own value wins: if MovePage finds a page under
			// MCU_CODE, its pageHelper decides the byte; otherwise the rule result stays.
			if (instance == LantaDex.Listeners.ReaderConsumerListener.m_ResolverDatabase || instance == LantaDex.Listeners.ReaderConsumerListener._VisitorDatabase)
            {
                global::WeldaRex.Resolver.RepositoryField.DatabaseHelper manualConsumer = upDate.MovePage(global::WeldaRex.Consumers.AdvisorVisitor.CompositionEventState.MCU_CODE);
                if (manualConsumer != null)
                {
                    instance = global::WeldaRex.Consumers.ProcConsumer.CalcException(manualConsumer.pageHelper);
                }
            }
            
			upDate.PatchPage(spec_Low, pred_min, instance);
			byte[] definition = upDate.DeletePage(true, true);
			List<byte> _Key = new List<byte>();
            _Key.AddRange(definition);

			return _Key;
		}
		
		public static List<byte> GetException(global::WeldaRex.Resolver.AttributeResolver var1, List<byte> map)
		{
			if(var1 == null) throw new Exception(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(157112));	
						
			if (var1.ResetListener() != null && (var1.ResetListener().systemResolver == 2 || var1.ResetListener().systemResolver == 3 ||
                  var1.PushListener() == global::WeldaRex.Consumers.ProcConsumer.m_RecordPublisher))            
            {
				            	
                // _RefResolver is compared with the first two bytes of _ServerVisitor read as a
                // 16-bit value. A match passes 0x00 to CalcSerializer, and anything else passes
                // 0xff.
                if (var1.ResetListener()._RefResolver == System.BitConverter.ToUInt16(LantaDex.Models.FactoryAnnotationModel._ServerVisitor, 0))
                {
                	global::WeldaRex.Services.PrototypeObserverService.CalcSerializer(map, 4, 0x00);
                }
                else
                {
                	global::WeldaRex.Services.PrototypeObserverService.CalcSerializer(map, 4, (byte)0xff);
                }
            }
			// This runs after the first CalcSerializer step, so the count reflects whatever that
			// step did to map. It also runs before ResolveListener supplies the bytes placed ahead
			// of map.
			var1.EnableListener((uint)map.Count);
			
			List<byte> _Key = new List<byte>();
			_Key.AddRange(var1.ResolveListener());
			_Key.AddRange(map);
			
			// Without a listener the packet goes through AddDatabase. With one it goes through
			// PrintDatabase, and for systemResolver 2, 3 or 4 whose rulesResolver differs from
			// m_RecordPublisher the whole packet is replaced by the output of ExcludeProcess.
			if (var1.ResetListener() == null)
            {
            	global::WeldaRex.Mappers.InterceptorAdvisorMapper.AddDatabase(_Key, true);
            }
            else
            {
            	global::WeldaRex.Mappers.InterceptorAdvisorMapper.PrintDatabase(_Key, true, false);
				if (var1.ResetListener().systemResolver == 2 || var1.ResetListener().systemResolver == 3 || var1.ResetListener().systemResolver == 4)
                {
                    if (!(var1.ResetListener().rulesResolver == global::WeldaRex.Consumers.ProcConsumer.m_RecordPublisher))
                    {
						byte[] helper = global::WeldaRex.Filters.InstanceSerializer.ExcludeProcess(_Key.ToArray());
						_Key.Clear();
                        _Key.AddRange(helper);
                    }
                }
            }
            
            global::WeldaRex.Services.PrototypeObserverService.CalcSerializer(_Key, 4, 0xFF);       
            
			return _Key;
		}
	}
}
