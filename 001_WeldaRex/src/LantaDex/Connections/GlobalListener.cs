/*
 * Resolves data-file paths under a base directory held in mappingListener and returns the loaded
 * contents, usually through PrototypeObserverService.RevertSerializer. Fixed subfolders are built
 * by appending looked-up strings to that base, and InterruptHelper checks the base and creates
 * most of them. Lookups by resolver fields (CheckHelper), byte pairs (ViewHelper) and byte codes
 * (SearchHelper) keep their results in two static dictionaries until EnableHelper clears them.
 * CheckHelper uses CalculateHelper and InsertHelper to pick the closest candidate file by name.
 * PublishHelper, ChangeHelper and ReflectHelper fill a WorkerFieldWatcher and pass it through
 * UpdateHelper, which needs one specific file in the NewHelper folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LantaDex.Listeners;
using LantaDex.Serialization;
using LantaDex.Wrappers;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Serialization;
using WeldaRex.Services;
using WeldaRex.Watchers;
using WeldaRex;

namespace LantaDex.Connections
{
	public class GlobalListener
	{
		public static string m_ServerListener;
		/// <summary>
		/// Base directory for every path here. It is joined to suffixes by plain concatenation, and
		/// this code adds no separator.
		/// </summary>
		public static string mappingListener;
		public static bool m_ConfigListener;
		/// <summary>
		/// Shared cache for CheckHelper, keyed by full file path, and for ViewHelper, keyed by
		/// "column&lt;separator&gt;length". Entries stay until EnableHelper runs.
		/// </summary>
		private static Dictionary<string, string> specificationListener = new Dictionary<string, string>();
		/// <summary>
		/// Cache for SearchHelper keyed by the byte code. Only successful results are stored,
		/// because a throw leaves before the store.
		/// </summary>
		private static Dictionary<byte, string> filterListener = new Dictionary<byte, string>();
		/// <summary>
		/// Each of these path helpers recomputes base plus fixed suffix on every call. Reassigning
		/// mappingListener redirects later paths, but entries already cached keep their old
		/// contents.
		/// </summary>
		public static string NewHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82558);
		}

		public static string RunHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82570);
		}

		public static string StopHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82596);
		}

		public static string InitHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82632);
		}

		public static string DefineHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82666);
		}

		public static string LogoutHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82710);
		}

		public static string CalcHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82754);
		}

		public static string RestartHelper()
		{
			return mappingListener + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82788);
		}

		/// <summary>
		/// Clear both caches after changing mappingListener or the files on disk. Otherwise earlier
		/// results keep being returned.
		/// </summary>
		public static void EnableHelper()
		{
			specificationListener.Clear();
			filterListener.Clear();
		}

		public static void InterruptHelper()
		{
			// The base must already exist or this throws. Six subfolders are then created; the
			// LogoutHelper and CalcHelper folders are not created here.
			if (!Directory.Exists(mappingListener)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82814) + mappingListener);
			if (!Directory.Exists(NewHelper())) Directory.CreateDirectory(NewHelper());
			if (!Directory.Exists(RunHelper())) Directory.CreateDirectory(RunHelper());
			if (!Directory.Exists(StopHelper())) Directory.CreateDirectory(StopHelper());
			if (!Directory.Exists(InitHelper())) Directory.CreateDirectory(InitHelper());
			if (!Directory.Exists(DefineHelper())) Directory.CreateDirectory(DefineHelper());
			if (!Directory.Exists(RestartHelper())) Directory.CreateDirectory(RestartHelper());
		}

		/// <summary>
		/// The name is prefix, then the six resolver fields joined by the 40502 separator, then a
		/// suffix, placed in the StopHelper folder. For example, fields 1,3,0,2,5,7 give
		/// prefix+"1&lt;sep&gt;3&lt;sep&gt;0&lt;sep&gt;2&lt;sep&gt;5&lt;sep&gt;7"+suffix. A full
		/// path is then checked against the cache.
		/// </summary>
		public static string CheckHelper(BaseFieldWatcher init)
		{
			string text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82852) + init.systemResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + init.m_StatusResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + init._TagResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + init.m_ProductResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + init._RuleResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + init.comparatorResolver.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82866);
			text = StopHelper() + text;
			if (specificationListener.ContainsKey(text))
			{
				return specificationListener[text];
			}
			if (!File.Exists(text))
			{
				// Only the field pair (1, 3) takes the sorted-name fallback. Because text is
				// overwritten, the final result is cached under the chosen file's path, not under
				// the path built above.
				if (init.systemResolver == 1 && init.m_StatusResolver == 3)
				{
					text = InsertHelper(init.systemResolver, init.m_StatusResolver);
					if (text == null)
					{
						// No candidate in StopHelper, so a fixed file in the NewHelper folder is
						// used instead.
						text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82886);
						text = NewHelper() + text;
					}
				}
				else
				{
					try
					{
						// Constructed only for its effects and then discarded. If it throws, the
						// error is reported and CollectionListener is tried. A failure there is
						// reported too and never propagates.
						new SpecificationThreadWrapper(false);
					}
					catch (Exception ex)
					{
						WeldaRex.Rules.HelperField.CalculateError().CompareError(ex);
						try
						{
							new CollectionListener();
						}
						catch (Exception ex2)
						{
							WeldaRex.Rules.HelperField.CalculateError().CompareError(ex2);
						}
					}
					// Checked again after the constructors have run. If the file is still missing,
					// the nearest file by CalculateHelper is used.
					if (!File.Exists(text))
					{
						string text2 = CalculateHelper(init.CustomizeListener());
						if (text2 != null)
						{
							// Cached under the originally built path, so the next call with the
							// same fields skips the search.
							specificationListener[text] = PrototypeObserverService.RevertSerializer(text2);
							return specificationListener[text];
						}
					}
				}
			}
			// Also reached when no candidate was found; RevertSerializer then receives a path that
			// does not exist.
			string text3 = PrototypeObserverService.RevertSerializer(text);
			specificationListener[text] = text3;
			return text3;
		}

		/// <summary>
		/// The first two bytes of ValidateException(reference) narrow the candidate names, so fewer
		/// than two bytes throws IndexOutOfRangeException. Each name that splits into exactly six
		/// '_' parts is turned into a number and compared with the reference's number. An exact
		/// match wins at once; otherwise the smallest absolute difference wins.
		/// </summary>
		public static string CalculateHelper(string reference)
		{
			byte[] array = ProcConsumer.ValidateException(reference);
			string[] files = Directory.GetFiles(StopHelper(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82852) + array[0].ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + array[1].ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82938));
			if (files == null || files.Length == 0) return null;
			ulong num = PrototypeObserverService.InstantiateSerializer(reference);
			long num2 = long.MaxValue;
			string result = null;
			foreach (string text in files)
			{
				FileInfo fileInfo = new FileInfo(text);
				string text2 = fileInfo.Name;
				text2 = text2.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82852), "");
				text2 = text2.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82866), "");
				string[] array2 = text2.Split('_');
				if (array2.Length != 6)
				{
					continue;
				}
				// Worked example: reference 1000 against files giving 990 and 1012 yields
				// differences 10 and -12, so the 990 file is kept. Ties keep the earlier file
				// because the test is strict. A difference of exactly long.MinValue makes Math.Abs
				// throw OverflowException.
				long num3 = (long)(num - PrototypeObserverService.InstantiateSerializer(text2.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(210))));
				if (num3 == 0L)
				{
					result = text;
					break;
				}
				if (Math.Abs(num3) < num2)
				{
					result = text;
					num2 = Math.Abs(num3);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the candidate with the greatest normalized name among files matching v and
		/// cust_X, or null when none has six parts.
		/// </summary>
		private static string InsertHelper(int v, int cust_X)
		{
			string[] files = Directory.GetFiles(StopHelper(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82852) + v.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + cust_X.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82938));
			if (files == null || files.Length == 0) return null;
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			foreach (string fileName in files)
			{
				FileInfo fileInfo = new FileInfo(fileName);
				string text = fileInfo.Name;
				text = text.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82852), "");
				text = text.Replace(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82866), "");
				string[] array = text.Split('_');
				if (array.Length != 6)
				{
					continue;
				}
				text = "";
				foreach (string text2 in array)
				{
					if (text.Length > 0) text += WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502);
					// Padding to three digits lets string order follow numeric order for values up
					// to 999: "9" and "12" become "009" and "012", so 12 ranks higher. Longer
					// parts are left as they are.
					text += text2.PadLeft(3, '0');
				}
				KeyValuePair<string, string> item = new KeyValuePair<string, string>(text, fileName);
				list.Add(item);
			}
			// The sort is descending, and string.CompareTo is culture-sensitive.
			list.Sort((KeyValuePair<string, string> x, KeyValuePair<string, string> y) => y.Key.CompareTo(x.Key));
			if (list.Count > 0) return list[0].Value;
			return null;
		}

		public static string ViewHelper(byte column_ident, byte length_connection)
		{
			// Shares the specificationListener cache, using a key made of the two bytes and a
			// separator.
			string key = column_ident.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(5332) + length_connection.ToString();
			if (specificationListener.ContainsKey(key)) return specificationListener[key];
			string text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82960);
			// Column 3 uses thresholds 20 and 12 and the exact values 0 and 1. Lengths 2 to 11
			// keep the column-3 default. Other columns use 23, 14, 12 and above 6, and otherwise
			// keep the general default. For example, column 5 with length 13 takes the >= 12
			// branch.
			if (column_ident == 3)
			{
				text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83008);
				if (length_connection >= 20) text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83058); else if (length_connection >= 12) text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(82886); else if (length_connection == 0) text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83008); else if (length_connection == 1) text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83110);
			}
			else
			{
				if (length_connection >= 23)
				{
					text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83160);
				}
				else if (length_connection >= 14)
				{
					text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83210);
				}
				else if (length_connection >= 12)
				{
					text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83260);
				}
				else if (length_connection > 6)
				{
					text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83310);
				}
			}
			string text2 = PrototypeObserverService.RevertSerializer(NewHelper() + text);
			specificationListener[key] = text2;
			return text2;
		}

		public static string SearchHelper(byte configlow)
		{
			// Codes of 32 and above may have their file produced by SchemaPageDeSerializer or, if
			// that throws, by TemplateListener before the existence check.
			if (filterListener.ContainsKey(configlow)) return filterListener[configlow];
			string text = ContainerListener.CloneCandidate(configlow);
			if (!File.Exists(text) && configlow >= 32)
			{
				try
				{
					new SchemaPageDeSerializer(false);
				}
				catch (Exception ex)
				{
					WeldaRex.Rules.HelperField.CalculateError().CompareError(ex);
					try
					{
						new TemplateListener();
					}
					catch (Exception ex2)
					{
						WeldaRex.Rules.HelperField.CalculateError().CompareError(ex2);
					}
				}
			}
			string result;
			// An existing file is parsed by MockAdvisor and the page text from its printerAdvisor
			// is returned, not the raw file.
			if (File.Exists(text))
			{
				string serialized = PrototypeObserverService.RevertSerializer(text);
				result = new MockAdvisor(serialized).printerAdvisor.SetupPage();
			}
			else
			{
				// Fallback files in the RunHelper folder: codes 0 to 5 share one file, and 6, 7, 8
				// and 9 each have their own. Any other code whose file is missing throws, and the
				// exception is not cached.
				if (configlow <= 5) text = RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83358); else if (configlow == 6) text = RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83416); else if (configlow == 7) text = RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83474); else if (configlow == 8) text = RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83532); else if (configlow == 9) text = RunHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83590); else throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83648) + configlow);
				result = PrototypeObserverService.RevertSerializer(text);
			}
			filterListener[configlow] = result;
			return result;
		}

		/// <summary>
		/// Chooses an embedded resource table by chip id. The checks run in order, so the first
		/// match wins. Results are not cached, and an unknown id throws with the id formatted into
		/// the message.
		/// </summary>
		public static string CompareHelper(uint ident_size)
		{
			if (ident_size == ProcConsumer.m_MockPublisher)
			{
				return PrototypeObserverService.FillSerializer(WeldaRex.Properties.Resources.efuse_table_pir843b_json);
			}
			else if (ident_size == ProcConsumer._PrinterPublisher)
			{
				return PrototypeObserverService.FillSerializer(WeldaRex.Properties.Resources.efuse_table_pru267g01_json);
			}
			else if (ProcConsumer.SearchException(ident_size))
			{
				return PrototypeObserverService.FillSerializer(WeldaRex.Properties.Resources.efuse_table_pru279c01_json);
			}
			else if (ProcConsumer.ViewException(ident_size))
			{
				return PrototypeObserverService.FillSerializer(WeldaRex.Properties.Resources.efuse_table_pru281a01_json);
			}
			else
			{
				throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83706) + ident_size.ToString(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
			}
		}

		/// <summary>
		/// Builds the request from the arguments plus the current
		/// ReaderConsumerListener.procListener and returns only the predicate text.
		/// </summary>
		public static string ChangeHelper(byte instance, byte insertCUSTAt, string pool, string instance2, string vis3)
		{
			GetterListener.WorkerFieldWatcher first = new GetterListener.WorkerFieldWatcher();
			first.m_RefCandidate = ReaderConsumerListener.procListener.ToString();
			first.m_SystemCandidate = instance;
			first.tagCandidate = insertCUSTAt;
			first._RuleCandidate = pool;
			first.m_ComparatorCandidate = instance2;
			first.m_SingletonCandidate = vis3;
			return UpdateHelper(first).m_PredicateCandidate;
		}

		/// <summary>
		/// The first attempt uses the CUST_DEFAULT and DSP_PARAM pages. If either is missing or
		/// UpdateHelper throws, the catch retries with version text from the MCU, DSP and optional
		/// DHA code pages.
		/// </summary>
		public static GetterListener.WorkerFieldWatcher PublishHelper(RepositoryField param)
		{
			GetterListener.WorkerFieldWatcher first = new GetterListener.WorkerFieldWatcher();
			first.m_RefCandidate = param.StartPage().ToString();
			first.m_SystemCandidate = param.InterruptPage();
			first.tagCandidate = param.CalculatePage();
			first.parameterCandidate = param.ViewPage();
			try
			{
				RepositoryField.DatabaseHelper procObserver = param.MovePage(AdvisorVisitor.CompositionEventState.CUST_DEFAULT);
				RepositoryField.DatabaseHelper procObserver2 = param.MovePage(AdvisorVisitor.CompositionEventState.DSP_PARAM);
				if (procObserver == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83744));
				if (procObserver2 == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83792));
				first.broadcasterCandidate = procObserver.pageHelper;
				first.watcherCandidate = procObserver2.pageHelper;
				return UpdateHelper(first);
			}
			catch (Exception ex)
			{
				Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83834) + ex.Message);
				Console.WriteLine(ex.StackTrace);
				RepositoryField.DatabaseHelper procObserver3 = param.MovePage(AdvisorVisitor.CompositionEventState.MCU_CODE);
				RepositoryField.DatabaseHelper procObserver4 = param.MovePage(AdvisorVisitor.CompositionEventState.DSP_CODE);
				RepositoryField.DatabaseHelper procObserver5 = param.MovePage(AdvisorVisitor.CompositionEventState.DHA_CODE);
				if (procObserver3 == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83900));
				if (procObserver4 == null) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83940));
				// Each value is the page's pageHelper plus the separator plus the lines
				// VisitHelper extracts from its threadHelper. A missing DHA page leaves
				// m_SingletonCandidate empty.
				first._RuleCandidate = procObserver3.pageHelper + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + VisitHelper(procObserver3.threadHelper);
				first.m_ComparatorCandidate = procObserver4.pageHelper + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + VisitHelper(procObserver4.threadHelper);
				first.m_SingletonCandidate = procObserver5 == null ? "" : procObserver5.pageHelper + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502) + VisitHelper(procObserver5.threadHelper);
				try
				{
					return UpdateHelper(first);
				}
				catch (Exception)
				{
					// If the retry fails, the first attempt's exception is rethrown instead. A
					// missing MCU or DSP page, however, throws its own exception before this
					// point.
					throw ex;
				}
			}
		}

		public static string ReflectHelper(string item)
		{
			// Reads the whole file into memory. A file whose InterruptPage and CalculatePage are
			// both 0 is rejected.
			RepositoryField repositoryField = new RepositoryField(File.ReadAllBytes(item), false);
			if (repositoryField.InterruptPage() == 0 && repositoryField.CalculatePage() == 0) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(83980));
			return PublishHelper(repositoryField).m_PredicateCandidate;
		}

		/// <summary>
		/// Needs file 84020 in the NewHelper folder and builds a new GetterListener from it on
		/// every call. An empty predicate is replaced by the contents of the NewHelper file named
		/// in _ComposerCandidate.
		/// </summary>
		private static GetterListener.WorkerFieldWatcher UpdateHelper(GetterListener.WorkerFieldWatcher first)
		{
			string text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84020);
			text = NewHelper() + text;
			if (!File.Exists(text))
			{
				throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84064));
			}
			GetterListener getterListener = new GetterListener(text);
			GetterListener.WorkerFieldWatcher result = getterListener.SortCandidate(first);
			if (result.m_PredicateCandidate.Length == 0)
			{
				result.m_PredicateCandidate = PrototypeObserverService.RevertSerializer(NewHelper() + result._ComposerCandidate);
			}
			return result;
		}

		/// <summary>
		/// Deletes the whole RunHelper folder recursively, along with the 84020 file. The caches
		/// are left untouched, so SearchHelper can still return results loaded from the deleted
		/// folder.
		/// </summary>
		public static void DestroyHelper()
		{
			if (Directory.Exists(RunHelper())) Directory.Delete(RunHelper(), true);
			if (File.Exists(NewHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84020))) File.Delete(NewHelper() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84020));
		}

		public static string CallHelper()
		{
			string text = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84020);
			text = NewHelper() + text;
			// A missing file yields an empty string rather than an exception.
			if (!File.Exists(text)) return "";
			GetterListener getterListener = new GetterListener(text);
			return getterListener.ComputeHelper();
		}

		/// <summary>
		/// Splits on '\n' and trims each line, which also drops '\r'. Only lines starting with
		/// either prefix are kept, minus that prefix, joined by the 40502 separator. For example,
		/// two matching lines among three give "a&lt;sep&gt;b", and no matches give "".
		/// </summary>
		public static string VisitHelper(string first)
		{
			string[] array = first.Split('\n');
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string text in array)
			{
				string text2 = text.Trim();
				if (text2.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(31928)))
				{
					if (stringBuilder.Length > 0) stringBuilder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502));
					stringBuilder.Append(text2.Substring(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(31928).Length));
				}
				else if (text2.StartsWith(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(31956)))
				{
					if (stringBuilder.Length > 0) stringBuilder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(40502));
					stringBuilder.Append(text2.Substring(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(31956).Length));
				}
			}
			return stringBuilder.ToString();
		}

		public GlobalListener()
		{
			WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
		}

		/// <summary>
		/// Runs once before first use and fixes the base to the working directory of that moment. A
		/// later change of working directory does not move it unless mappingListener is reassigned.
		/// </summary>
		static GlobalListener()
		{
			WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
			m_ServerListener = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(84128);
			mappingListener = Environment.CurrentDirectory;
			m_ConfigListener = false;
		}
	}
}
