using System.Collections.Generic;
using WeldaRex.Resolver;
namespace WeldaRex.Consumers {
	public class ResolverResolverConsumer {
		/// <summary>
		/// Packs three bytes per word, low byte first, keeping a short last group; [1,2,3,4] gives
		/// 0x030201, 0x04.
		/// </summary>
		public static uint[] RunRules(List<byte> data) {
			List<uint> res = new List<uint>();
			uint current = 0;

			for (int i = 0; i < data.Count; i++) {
				current |= ((uint) data[i]) << (8 * (i % 3));
				if ((i + 1) % 3 == 0) {
					res.Add(current);
					current = 0;
				}
			}
			if (data.Count % 3 != 0) {
				res.Add(current);
			}

			return res.ToArray();
		}

#pragma warning disable RCS1075
		public ResolverResolverConsumer() {
			InvocationVisitorResolver.PopFilter();
		}
#pragma warning restore RCS1075
	}
}
