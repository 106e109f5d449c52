/*
 * Classifies 32-bit codes by two byte fields. Bits 16 to 23 pick one of three group texts, the low
 * byte picks one of three further texts, and RateProcess joins the matches. The static arrays hold
 * codes whose fields match these checks.
 */
using System.Linq;
using System.Text;
using LantaDex.Processing;
using LantaDex.Stubs;

namespace LantaDex.Models
{
    public class InfoSerializer
    {
        #region -- In MEMORY --
        //FFW
        public static uint[] exceptionSerializer;
        public static uint[] rulesSerializer;
        public static uint[] _ObjectSerializer;

        /// <summary>
        /// The first stored code has 0x17 in bits 16 to 23 and low byte 0x1C, the second 0x15 and
        /// 0xC8, and the last two 0x14 with 0x1C and 0x85.
        /// </summary>
        static InfoSerializer()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            exceptionSerializer = new uint[] { 0x0017701C, };
            rulesSerializer = new uint[] { 0x001540C8 };
            _ObjectSerializer = new uint[] {0x0014301C,0x00146085};
        }
        #endregion

        public InfoSerializer()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }

        #region --> Support Methods <--
        /// <summary>
        /// Appends at most one group text and at most one low-byte text. For example, 0x00146085
        /// gives the 0x14 group text followed by the 0x85 text, and a code matching neither gives
        /// empty text.
        /// </summary>
        public static string RateProcess(uint row_instance)
        {
            StringBuilder builder = new StringBuilder();

            if (ResetProcess(row_instance)) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155748));
            else if (MoveProcess(row_instance)) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155770));
            else if (RemoveProcess(row_instance)) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155792));

            //Branch
            if ((row_instance & 0xFF) == 0x85) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155814));
            else if ((row_instance & 0xFF) == 0xc8) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155828));
            else if ((row_instance & 0xFF) == 0x1c) builder.Append(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155838)); //appset

            return builder.ToString();
        }
        /// <summary>
        /// Shift binds tighter than the mask, so this is (x &gt;&gt; 16) &amp; 0xFF; 0x0014301C
        /// gives 0x14 and returns true.
        /// </summary>
        public static bool ResetProcess(uint first_max)
        {
            uint value = first_max >> 16 & 0xFF;
            return value == 0x14;
        }
        public static bool MoveProcess(uint param_low)
        {
            uint value = param_low >> 16 & 0xFF;
            return value == 0x15;
        }
        public static bool RemoveProcess(uint info)
        {
            uint value = info >> 16 & 0xFF;
            return value == 0x17;
        }
        #endregion
    }
}
