/*
 * Event-style delegate that pairs a sender with an Algo argument.
 */
using LantaDex.Identifiers;

namespace WeldaRex.Records
{
    public delegate void ReaderRuleRecord(object sender, Algo e);
}
