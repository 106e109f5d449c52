using System;
using System.Collections.Generic;

using System.IO;
using System.Linq;
using static WeldaRex.Common.ObjectThread;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace LantaDex.Objects
{
    /// <summary>
    /// Settings block of 37 bytes: a flag byte, then one byte plus 17 bytes, twice. Each
    /// byte-plus-17 group is also kept wrapped in a HelperDatabasePool built by LoginReader.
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

        public HelperDatabasePool _UtilsPublisher;
        public HelperDatabasePool m_MethodPublisher;


        public ExpressionPublisher()
        {
            InvocationVisitorResolver.PopFilter();
            // Both arrays must hold 17 bytes. The packed layout and the 18-byte copies in
            // DeleteRules and LoginRules rely on it.
            _FacadePublisher = new byte[17];
            m_TokenPublisher = new byte[17];
            _UtilsPublisher = null;
            m_MethodPublisher = null;

            regPublisher = 0;
            _ModelPublisher = 0;
            _MessagePublisher = 0;
            proccesorPublisher = 0;
            for (int i = 0; i < _FacadePublisher.Length; i++) _FacadePublisher[i] = 0;
            _ManagerPublisher = 0;
            for (int i = 0; i < m_TokenPublisher.Length; i++) m_TokenPublisher[i] = 0;

            // Must run after the fields are set, because DeleteRules and LoginRules copy the
            // current field values.
            _UtilsPublisher = DeleteRules() as HelperDatabasePool;
            m_MethodPublisher = LoginRules() as HelperDatabasePool;

        }

        public static ExpressionPublisher VerifyRules(BinaryReader def)
        {
            ExpressionPublisher rules = new ExpressionPublisher();
            byte k = def.ReadByte();
            rules.regPublisher = (byte)((k) & 1);
            rules._ModelPublisher = (byte)((k >> 1) & 1);
            rules._MessagePublisher = 0;
            rules.proccesorPublisher = def.ReadByte();
            // ReadBytes returns a shorter array at the end of the stream instead of throwing. A
            // short array then makes Array.Copy in DeleteRules throw.
            rules._FacadePublisher = def.ReadBytes(17);
            rules._ManagerPublisher = def.ReadByte();
            rules.m_TokenPublisher = def.ReadBytes(17);

            // Rebuilt after reading so the wrappers hold the values just read, not the
            // constructor's zeros.
            rules._UtilsPublisher = rules.DeleteRules() as HelperDatabasePool;
            rules.m_MethodPublisher = rules.LoginRules() as HelperDatabasePool;

            return rules;
        }

        /// <summary>
        /// Both value groups are first overwritten from the wrappers, so direct edits to those
        /// fields after construction are replaced. The 37 bytes then follow VerifyRules's order.
        /// </summary>
        public byte[] CustomizeRules()
        {
            //encode phase
            PopRules(_UtilsPublisher);
            AwakeRules(m_MethodPublisher);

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
        /// DestroyBroadcaster must return at least 18 bytes. Byte 0 goes to proccesorPublisher and
        /// bytes 1–17 go to _FacadePublisher, the layout DeleteRules builds.
        /// </summary>
        public void PopRules(MappingAdapter adapter)
        {
            HelperDatabasePool raws = adapter as HelperDatabasePool;
            byte[] out3 = raws.DestroyBroadcaster();
            proccesorPublisher = out3[0];
            for (int i = 0; i < _FacadePublisher.Length; i++)
            {
                _FacadePublisher[i] = out3[i + 1];
            }
        }

        /// <summary>
        /// Packs proccesorPublisher, then the 17 _FacadePublisher bytes, into 18 bytes, the layout
        /// PopRules unpacks.
        /// </summary>
        MappingAdapter DeleteRules()
        {
            byte[] arr = new byte[18];
            arr[0] = proccesorPublisher;
            Array.Copy(_FacadePublisher, 0, arr, 1, 17);
            return LoginReader("Issuer.PoolPageException.PolicyConsumerWriter", "<ENCODING_KEY>", arr);
        }



        /// <summary>
        /// Same unpacking as PopRules for the second group. Byte 0 goes to _ManagerPublisher and
        /// bytes 1–17 go to m_TokenPublisher.
        /// </summary>
        public void AwakeRules(MappingAdapter v)
        {
            HelperDatabasePool raws = v as HelperDatabasePool;
            byte[] out3 = raws.DestroyBroadcaster();
            _ManagerPublisher = out3[0];
            for (int i = 0; i < m_TokenPublisher.Length; i++)
            {
                m_TokenPublisher[i] = out3[i + 1];
            }
        }

        /// <summary>
        /// Same packing as DeleteRules for _ManagerPublisher and m_TokenPublisher.
        /// </summary>
        MappingAdapter LoginRules()
        {
            byte[] arr = new byte[18];
            arr[0] = _ManagerPublisher;
            Array.Copy(m_TokenPublisher, 0, arr, 1, 17);
            return LoginReader("Issuer.PoolPageException.TransientConverterConsumer", "<ENCODING_KEY>", arr);
        }

    }
}
