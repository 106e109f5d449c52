/*
 * Maps a byte code back to the name of a public field of AccountListenerMap that holds that value,
 * found by reflection. If no field matches, a fallback string is returned.
 */
using System.IO.Ports;
using System.Reflection;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Maps
{
    public class AccountListenerMap
    {
        public static string ConnectBase(byte insert_INITAt)
        {
            MemberInfo[] members = typeof(AccountListenerMap).GetMembers();
            foreach (MemberInfo member in members)
            {
                if (member.MemberType != MemberTypes.Field)
                {
                    continue;
                }

                // Each public field is read as a static and unboxed to byte, so only static byte
                // fields fit.
                object fieldValue = typeof(AccountListenerMap).GetField(member.Name).GetValue(null);
                byte code = (byte)fieldValue;
                // When values repeat, the first match in reflection order wins.
                if (code == insert_INITAt)
                    return member.Name;
            }
            return AnnotationAdvisorRule.AwakeSingleton(41468);
        }

        public AccountListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
        }
    }
}
