/*
 * Event-style delegate that pairs a sender with an Order argument.
 */
using LantaDex.Serialization;

namespace WeldaRex.Common
{
    public delegate void Getter(object sender, Order e);
}
