/*
 * Packs max_config into bits 10–15 of a 16-bit value ORed with end_map, so max_config 3 with
 * end_map 5 gives 3077; construction calls PopFilter.
 */
using System;

namespace WeldaRex.Resolver
{
    public class AdvisorObserver
    {
        public static UInt16 SetRole(byte max_config, UInt16 end_map)
        {
            // The cast keeps only six bits of max_config, so 64 shifts to 65536 and becomes 0.
            UInt16 x = (UInt16)(max_config << 10);
            UInt16 w = (UInt16)(x | end_map);
            return w;
        }
        public AdvisorObserver()
        {
            InvocationVisitorResolver.PopFilter();
        }
    }
}
