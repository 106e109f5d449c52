using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Consumers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace LantaDex.Connections {
	public class ClassPublisherConnector {
		public void ReflectRules() {
			byte[] inputBytes = File.ReadAllBytes(AnnotationAdvisorRule.AwakeSingleton(164104));
			InterpreterVisitorResolver resolver = new InterpreterVisitorResolver(inputBytes);
			WeldaRex.Common.ObjectThread.HelperDatabasePool pool = resolver.MapObject()._SpecificationPage._UtilsPublisher;
			foreach (WeldaRex.Common.ObjectThread.MockAdapter adapter in pool.structAdapter) {
				adapter.AddRule(0x2);
			}
			// Serialized only after every adapter got rule 0x2, so the file carries the change.
			List<byte> obj = resolver.VerifyObject();
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164134) + resolver.MapObject().InstantiateRules().Count().ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164174) + obj.Count().ToString());
			File.WriteAllBytes(AnnotationAdvisorRule.AwakeSingleton(164200), obj.ToArray());
			// The printed rules come from the saved bytes, not the in-memory objects.
			byte[] reloadedBytes = File.ReadAllBytes(AnnotationAdvisorRule.AwakeSingleton(164200));
			InterpreterVisitorResolver reloaded = new InterpreterVisitorResolver(reloadedBytes);
			WeldaRex.Common.ObjectThread.HelperDatabasePool reloadedPool = reloaded.MapObject()._SpecificationPage._UtilsPublisher;
			foreach (WeldaRex.Common.ObjectThread.MockAdapter adapter in reloadedPool.structAdapter) {
				Console.WriteLine(adapter.FillRule());
			}
		}
		internal void UpdateRules() {
			IssuerResolverConsumer consumer = new IssuerResolverConsumer();
			byte[] declaration = consumer.InstantiateRules();
			File.WriteAllBytes(AnnotationAdvisorRule.AwakeSingleton(164238), declaration);
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164262));
			byte[] reloadedBytes = File.ReadAllBytes(AnnotationAdvisorRule.AwakeSingleton(164238));
			IssuerResolverConsumer reloaded = new IssuerResolverConsumer(reloadedBytes);
			reloaded.InstantiateRules();
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164382) + reloadedBytes.Length.ToString());
		}
		/// <summary>
		/// Returns the attrZ-bit field starting at bit sum_init, moved down to bit 0;
		/// sum_init+attrZ must not exceed 8.
		/// </summary>
		public byte DestroyRules(int sum_init, int attrZ, byte c_X) {
			int size_filter = sum_init+attrZ - 0x1;
			int area_code = 0x7 - size_filter;
			// Storing back into a byte drops the bits above the field; for (2,3) this shifts left
			// 3, then right 5.
			c_X <<= area_code;
			c_X >>= sum_init+area_code;
			return c_X;
		}

		/// <summary>
		/// Clears only bit regsize; 0x7f with regsize 1 gives 0x7d.
		/// </summary>
		public static uint CallRules(uint insert_SPECAt, int regsize) {
			uint size_info = 0x1u << regsize;
			uint region_class = ~size_info;
			return insert_SPECAt & region_class;

		}

		/// <summary>
		/// Clears bits insertBAt through dic_counter inclusive; 0x7f over 1..3 gives 0x71. A start
		/// above the end leaves the value unchanged.
		/// </summary>
		public static uint VisitRules(uint info_length, int insertBAt, int dic_counter) {
			uint ptr_size = info_length;
			for (int pos_delta = insertBAt; pos_delta <= dic_counter; pos_delta++) {
				ptr_size = CallRules(ptr_size, pos_delta);
			}

			return ptr_size;
		}

		/// <summary>
		/// Clears bits sizehelper..startitem2, then ORs ivk_size in at sizehelper; any ivk_size
		/// bits wider than that field are ORed in too.
		/// </summary>
		public static uint NewRules(uint removeTASKAt, uint ivk_size, int sizehelper, int startitem2) {
			uint seq_length = VisitRules(removeTASKAt, sizehelper, startitem2);
			uint ivk_pos = ivk_size << sizehelper;
			return ivk_pos | seq_length;
		}

		/// <summary>
		/// Reads fields out of 0x7f; (2,3) gives 7, and (7,1) gives 0 because bit 7 is clear.
		/// </summary>
		public void PostRules() {
			byte str_strConsole = 0x7f;
			byte str_item = DestroyRules(0x0, 0x1, str_strConsole);
			byte str_objConsole = DestroyRules(0x1, 0x1, str_strConsole);
			byte str_consoleStr = DestroyRules(0x2, 0x3, str_strConsole);
			byte str_ciStr = DestroyRules(0x3, 0x2, str_strConsole);
			byte str_Result = DestroyRules(0x6, 0x1, str_strConsole);
			byte str_info = DestroyRules(0x7, 0x1, str_strConsole);
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164406) + str_item.ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164422) + str_objConsole.ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164438) + str_consoleStr.ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164458) + str_ciStr.ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164478) + str_Result.ToString());
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164494) + str_info.ToString());
			NewRules(str_strConsole, 0x0u, 0x1, 0x3);
			Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(164510) + str_strConsole.ToString());
		}

#pragma warning disable RCS1075
		public ClassPublisherConnector() {
			InvocationVisitorResolver.PopFilter();
		}
#pragma warning restore RCS1075
	}
}
