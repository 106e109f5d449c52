/*
 * Event-style delegate that pairs a sender with a Composer argument.
 */
using WeldaRex.Specifications;

namespace WeldaRex.Records
{
    public delegate void Param(object sender, Composer e);
}
