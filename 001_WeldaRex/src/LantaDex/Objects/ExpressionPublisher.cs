/*
 * The constructor and VerifyRules build the two HA_Element_Group objects from the current field
 * values through DeleteRules and LoginRules. CustomizeRules first copies each group's bytes back
 * into the fields with PopRules and AwakeRules, and only then serializes. The bytes written for
 * each group are therefore the ones its GetBytes returns, and field edits made after the groups
 * were built are overwritten at encode time.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using static WeldaRex.enum_struct.ha.HA_Table;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Objects
{
    /// <summary>
    /// Settings block of 37 bytes: a flag byte, then one byte plus 17 bytes, twice. Each
    /// byte-plus-17 group is also kept wrapped in an HA_Element_Group built by AddGroupElement.
    /// </summary>
    public class ExpressionPublisher
    {
        public byte regPublisher;
        public byte _ModelPublisher;
        public byte _MessagePublisher;
        public byte proccesorPublisher;
        public byte[] _FacadePublisher;
        public byte _ManagerPublisher;
        public byte[] m_TokenPublisher;

        public HA_Element_Group _EQ_L;
        public HA_Element_Group _EQ_R;


        /// <summary>
        /// The groups are built only after the fields are zeroed, because DeleteRules and
        /// LoginRules copy the current field values into the new groups.
        /// </summary>
        public ExpressionPublisher()
        {
            InvocationVisitorResolver.PopFilter();
            _FacadePublisher = new byte[17];
            m_TokenPublisher = new byte[17];
            _EQ_L = null;
            _EQ_R = null;

            regPublisher = 0;
            _ModelPublisher = 0;
            _MessagePublisher = 0;
            proccesorPublisher = 0;
            for (int i = 0; i < _FacadePublisher.Length; i++) _FacadePublisher[i] = 0;
            _ManagerPublisher = 0;
            for (int i = 0; i < m_TokenPublisher.Length; i++) m_TokenPublisher[i] = 0;

            _EQ_L = DeleteRules() as HA_Element_Group;
            _EQ_R = LoginRules() as HA_Element_Group;

        }

        public static ExpressionPublisher VerifyRules(BinaryReader def)
        {
            ExpressionPublisher rules = new ExpressionPublisher();
            byte k = def.ReadByte();
            rules.regPublisher = (byte)((k) & 1);
            rules._ModelPublisher = (byte)((k >> 1) & 1);
            // Only bits 0 and 1 of the first byte are kept; _MessagePublisher is always 0 after a
            // read and is not written.
            rules._MessagePublisher = 0;
            rules.proccesorPublisher = def.ReadByte();
            // ReadBytes returns fewer than 17 bytes when the stream ends early, and the shorter
            // array then makes Array.Copy in DeleteRules or LoginRules throw.
            rules._FacadePublisher = def.ReadBytes(17);
            rules._ManagerPublisher = def.ReadByte();
            rules.m_TokenPublisher = def.ReadBytes(17);

            // Replaces the groups that the constructor built from zeroed fields with groups
            // holding the values just read.
            rules._EQ_L = rules.DeleteRules() as HA_Element_Group;
            rules._EQ_R = rules.LoginRules() as HA_Element_Group;

            return rules;
        }

        public byte[] CustomizeRules()
        {
            //encode phase
            PopRules(_EQ_L);
            // Both copies, this one and PopRules just above, must run before the bytes are
            // collected below, or the record would carry the stale field values.
            AwakeRules(_EQ_R);

            List<byte> arr = new List<byte>();
            byte k = (byte)(((regPublisher) & 1)
                            | ((_ModelPublisher & 1) << 1));
            arr.Add(k);
            arr.Add(proccesorPublisher);
            arr.AddRange(_FacadePublisher);
            arr.Add(_ManagerPublisher);
            arr.AddRange(m_TokenPublisher);


            Console.WriteLine($"Issuer encoded");

            Console.WriteLine("Small val as " + proccesorPublisher);

            string out1 = string.Empty;
            for (int i = 0; i < _FacadePublisher.Length; i++)
            { out1 += _FacadePublisher[i].ToString() + " "; }

            Console.WriteLine("Big val as " + out1);

            Console.WriteLine("Small val as " + _ManagerPublisher);

            string out2 = string.Empty;
            for (int i = 0; i < m_TokenPublisher.Length; i++)
            { out2 += m_TokenPublisher[i].ToString() + " "; }

            Console.WriteLine("Big val as " + out2);

            Console.WriteLine($"Issuer encoded");

            Console.WriteLine("all encoded written:" + arr.Count);
            return arr.ToArray();
        }





        /// <summary>
        /// Expects a group whose bytes hold at least 18 entries: entry 0 becomes proccesorPublisher
        /// and entries 1 to 17 fill _FacadePublisher. A non-group element gives null from the cast,
        /// and GetBytes then throws NullReferenceException.
        /// </summary>
        public void PopRules(HA_Element adapter)
        {
            HA_Element_Group raws = adapter as HA_Element_Group;
            byte[] out3 = raws.GetBytes();
            proccesorPublisher = out3[0];
            for (int i = 0; i < _FacadePublisher.Length; i++)
            {
                _FacadePublisher[i] = out3[i + 1];
            }
        }

        /// <summary>
        /// Puts proccesorPublisher at index 0 and the 17 _FacadePublisher bytes at indexes 1 to 17,
        /// the same order PopRules reads back.
        /// </summary>
        HA_Element DeleteRules()
        {
            byte[] arr = new byte[18];
            arr[0] = proccesorPublisher;
            Array.Copy(_FacadePublisher, 0, arr, 1, 17);
            return AddGroupElement("Issuer.PoolPageException.PolicyConsumerWriter", "<ENCODING_KEY>", arr);
        }



        /// <summary>
        /// Works like PopRules for the second group: entry 0 goes to _ManagerPublisher and entries
        /// 1 to 17 go to m_TokenPublisher.
        /// </summary>
        public void AwakeRules(HA_Element v)
        {
            HA_Element_Group raws = v as HA_Element_Group;
            byte[] out3 = raws.GetBytes();
            _ManagerPublisher = out3[0];
            for (int i = 0; i < m_TokenPublisher.Length; i++)
            {
                m_TokenPublisher[i] = out3[i + 1];
            }
        }

        HA_Element LoginRules()
        {
            byte[] arr = new byte[18];
            arr[0] = _ManagerPublisher;
            Array.Copy(m_TokenPublisher, 0, arr, 1, 17);
            return AddGroupElement("Issuer.PoolPageException.TransientConverterConsumer", "<ENCODING_KEY>", arr);
        }

    }
}
