/*
 * Values 0 to 4 match SEID's Standalone, primary GRS and Unknow members by number.
 */
namespace WeldaRex.Records
{
    public enum ProcessRuleRecord
    {
         Standalone_L =0,
         Standalone_R,
         GRS_L,
         GRS_R,
         Unknow
    }
}
