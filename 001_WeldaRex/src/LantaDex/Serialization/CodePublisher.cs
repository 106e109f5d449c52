/*
 * Turns bytes or words read through an Interpreter into bit strings, and decodes named bit fields
 * from them. These strings list bits least-significant first; SetRules and CancelRules produce
 * them, and PrepareRules turns them back into bytes. AddException fills each
 * GlobalSerializerReader in the CodePublisher that Info.PatchIssuer returns with the bits at its
 * offset and width, as text, a number and hex. FillException then looks a rule up by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using WeldaRex.Resolver;
using LantaDex.Serialization;
using LantaDex.Connections;
using WeldaRex.Consumers;
using WeldaRex.Common;
using WeldaRex.Filters;

namespace LantaDex.Serialization
{
    public class CodePublisher
    {
        public int _ProxyPublisher;
        public string _InvocationPublisher;
        public int _ExporterPublisher;
        public string _ImporterPublisher;
        public List<DispatcherState> m_ClientPublisher;
        public List<GlobalSerializerReader> paramPublisher;
        public CodePublisher() => InvocationVisitorResolver.PopFilter();


        public static CodePublisher SetupException(uint startasset, byte[] vis)
        {
            return AddException(startasset, SetRules(vis));
        }

        public static CodePublisher AddException(uint previous_last, string reg)
        {
            string file = GlobalListener.CompareHelper(previous_last);
            CodePublisher rules = Info.PatchIssuer<CodePublisher>(file);
            foreach (GlobalSerializerReader rule in rules.paramPublisher)
            {
                // reg lists bits least-significant first, so this takes _RegState bits starting at
                // bit _ManagerState. The reverse below puts the most significant bit first for
                // parsing.
                string encoded_val = reg.Substring(rule._ManagerState, rule._RegState);

                char[] chars = encoded_val.ToArray();
                Array.Reverse(chars);
                encoded_val = new string(chars);
                rule.methodState = encoded_val;
                // Signed fields with a set top bit are sign-extended by padding with ones. For
                // example, 101 becomes 29 ones followed by 101, which parses to -3 and is shown as
                // 0xFFFFFFFD; on the unsigned path, 101 gives 5 and 0x5.
                if (rule._StubState && encoded_val[0] == '1')
                {
                    string reverse_conv = encoded_val.PadLeft(32, '1');
                    int wholenum = Convert.ToInt32(reverse_conv, 2);
                    rule._ReponseState = wholenum;
                    rule.m_RegistryState = $"0x{wholenum.ToString("X")}";
                }
                else
                {
                    uint wholenum = Convert.ToUInt32(encoded_val, 2);
                    rule._ReponseState = (int)wholenum;
                    rule.m_RegistryState = $"0x{wholenum.ToString("X")}";
                }
            }
            return rules;
        }

        /// <summary>
        /// Linear search on tokenizerState: the first rule with a matching name wins, and a missing
        /// name throws instead of returning null.
        /// </summary>
        public GlobalSerializerReader FillException(string ruleName)
        {
            foreach (GlobalSerializerReader rule in paramPublisher)
            {
                if (rule.tokenizerState.Equals(ruleName))
                {
                    return rule;
                }
            }
            throw new Exception("Rule not found: " + ruleName);
        }

        public static string RevertException(Interpreter task)
        {
            uint SysEnvBase = 0x40100000;
            uint pardisk = SysEnvBase + 0x78;
            // Read-modify-write of the 32-bit word at 0x40100000 + 0x78: the word is read, bit 6
            // (0x40) is set, and it is written back before CancelRules runs.
            byte[] arr = task.PublishField(pardisk, 4, 10000).ToArray();
            uint res = BitConverter.ToUInt32(arr, 0);

            string token_data = Convert.ToString(res, 2).PadLeft(32, '0');

            uint reg_latrd = 0x40;
            res |= reg_latrd;

            task.ChangeField(pardisk, res, 10000);
            return CancelRules(task);
        }
        
        /// <summary>
        /// Returns loopnum times 16 bit characters (256 or 128), in the same
        /// least-significant-first order that SetRules uses.
        /// </summary>
        private static string CancelRules(Interpreter i)
        {
            uint SysEnvBase = 0x40100000;
            uint MakeRepactSetup2 = SysEnvBase + 0x7c;
            uint MakeRepactSetup3 = SysEnvBase + 0x80;
            int loopnum = 16;
            // The count drops to 8 when ProcConsumer.ViewException returns true for
            // i.WriteField().
            if (ProcConsumer.ViewException(i.WriteField()))
            {
                loopnum = 8;
            }
            StringBuilder str = new StringBuilder();
            for (byte j = 0; j < loopnum; j++)
            {
                byte[] arr = i.PublishField(MakeRepactSetup2, 4, 10000).ToArray();
                uint res = BitConverter.ToUInt32(arr, 0);
                string sel_data = Convert.ToString(res, 2).PadLeft(32, '0');

                // Writes j into bits 1 to 4 of the word at +0x7c and keeps every other bit. After
                // reversal, index k+1 is bit k+1, so j = 5 sets bits 1 and 3, the same as (word &
                // ~0x1E) | (5 << 1).
                string k2 = Convert.ToString(j, 2).PadLeft(4, '0');

                char[] sel_data_chars = sel_data.ToArray();
                char[] k2_chars = k2.ToArray();

                Array.Reverse(sel_data_chars);
                Array.Reverse(k2_chars);
                for (int k = 0; k < 4; k++)
                {
                    sel_data_chars[k + 1] = k2_chars[k];
                }
                Array.Reverse(sel_data_chars);
                string new_data = new string(sel_data_chars);
                res = Convert.ToUInt32(new_data, 2);
                i.ChangeField(MakeRepactSetup2, res, 10000);

                arr = i.PublishField(MakeRepactSetup3, 4, 10000).ToArray();
                res = BitConverter.ToUInt32(arr, 0);
                string res_data = Convert.ToString(res, 2).PadLeft(32, '0');
                // Substring(16) of the 32-digit string keeps the low 16 bits, and reversing lists
                // them from bit 0 before they are appended.
                res_data = res_data.Substring(16);
                char[] res_data_chars = res_data.ToArray();
                Array.Reverse(res_data_chars);
                str.Append(new string(res_data_chars));
            }
            return str.ToString();
        }

        /// <summary>
        /// Each byte yields eight characters, bit 0 first: 0x06 becomes 01100000 and 0x01 becomes
        /// 10000000.
        /// </summary>
        public static string SetRules(byte[] res)
        {
            StringBuilder str = new StringBuilder();
            foreach (byte resd in res)
            {
                string sel_data = Convert.ToString(resd, 2).PadLeft(8, '0');
                char[] sel_data_chars = sel_data.ToArray();
                Array.Reverse(sel_data_chars);
                str.Append(new string(sel_data_chars));
            }
            return str.ToString();
        }

        /// <summary>
        /// Inverse of SetRules: each eight-character chunk is reversed and parsed as binary. The
        /// length must be a multiple of 8, or Substring throws ArgumentOutOfRangeException on the
        /// last chunk.
        /// </summary>
        public static byte[] PrepareRules(string value)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < value.Length; i += 8)
            {
                char[] arr = value.Substring(i, 8).ToArray();
                Array.Reverse(arr);
                bytes.Add(Convert.ToByte(new string(arr), 2));
            }
            return bytes.ToArray();
        }

        #region etc

        public class DispatcherState
        {
            public string m_DescriptorState;
            public int m_InitializerState;

            public DispatcherState() => InvocationVisitorResolver.PopFilter();

        }

        public class GlobalSerializerReader
        {
            public string tokenizerState;
            public bool authenticationState;
            public bool _InterceptorState;
            /// <summary>
            /// When true, AddException treats the field as signed and sign-extends it if its top
            /// bit is 1.
            /// </summary>
            public bool _StubState;
            public int m_RepositoryState;
            public int _ExpressionState;
            public int _RegState;
            public string _ModelState;
            public int messageState;
            public int _ProccesorState;
            public int facadeState;
            /// <summary>
            /// Bit offset of the field in the string AddException receives; _RegState is its width
            /// in bits.
            /// </summary>
            public int _ManagerState;
            public int tokenState;
            public string utilsState;
            internal string methodState;
            public int _ReponseState;
            internal string m_RegistryState;

            public GlobalSerializerReader() => InvocationVisitorResolver.PopFilter();

        }
        #endregion
    }
}
