/*
 * Holds one parameter record made of a dozen section objects, including a list of eight
 * ComparatorPage entries, and converts it to and from bytes. The default constructor builds fresh
 * sections and presets the first two comparator entries. The byte constructor parses every section
 * from one BinaryReader, which each section's static reader advances in turn. toBinaryData writes
 * the record back by concatenating each section's byte output. The remaining methods build byte
 * images of single sections or fields, and CalculateRules packs a byte list into 24-bit words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LantaDex.Adapter;
using LantaDex.Authentication;
using LantaDex.Definitions;
using LantaDex.Models;
using LantaDex.Objects;
using LantaDex.Serialization;
using WeldaRex.Common;
using WeldaRex.Pools;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.enum_struct.ha {
    /// <summary>
    /// The whole record is written and parsed section by section in one fixed order. The byte
    /// constructor and toBinaryData must keep the same order, or every later section is
    /// misread.
    /// </summary>
    public class HA_APParameter {

        LogBinMsg protocolPage;

        public ParamErrorAdapter m_PolicyPage;

        public PoolPageDeSerializer _AttributePage;

        public List<ComparatorPage> _GlobalPage;

        public ParamsPublisherDef serverPage;

        public IssuerRoleModel _MappingPage;

        public ThreadDatabasePool m_ConfigPage;

        public ExpressionPublisher MCU_Param_User_EQ;

        public ReponsePublisher m_FilterPage;

        public DefinitionPublisher getterPage;

        public DatabasePage m_StrategyPage;

        public ConsumerPage m_CallbackPage;

        public HA_APParameter() {
            InvocationVisitorResolver.PopFilter();
            this.protocolPage = LogBinMsg.getLog();
            this.m_PolicyPage = new ParamErrorAdapter();
            this._AttributePage = new PoolPageDeSerializer();
            this._GlobalPage = new List<ComparatorPage>();
            // With eight entries, a default instance always contributes 24 comparator bytes to
            // toBinaryData.
            for (int i = 0; i < 8; i++) {
                this._GlobalPage.Add(new ComparatorPage());
            }
            // With these presets, entry 0 writes a first byte of 0x30 (bit 4, plus 1 in bits 5 to
            // 7) and entry 1 writes 0x9F (bits 0 to 4, plus 4 in bits 5 to 7).
            this._GlobalPage[0].parameterPage = 1;
            this._GlobalPage[0]._ComposerPage = 1;
            this._GlobalPage[1]._SingletonPage = 1;
            this._GlobalPage[1]._BroadcasterPage = 1;
            this._GlobalPage[1]._WatcherPage = 1;
            this._GlobalPage[1].m_WorkerPage = 1;
            this._GlobalPage[1].parameterPage = 1;
            this._GlobalPage[1]._ComposerPage = 4;
            this.serverPage = new ParamsPublisherDef();
            this._MappingPage = new IssuerRoleModel();
            this.m_ConfigPage = new ThreadDatabasePool();
            this.MCU_Param_User_EQ = new ExpressionPublisher();
            this.m_FilterPage = new ReponsePublisher();
            this.getterPage = new DefinitionPublisher();
            this.m_StrategyPage = new DatabasePage();
            this.m_CallbackPage = new ConsumerPage();
         
		  }

        public HA_APParameter(byte[] param) {
            InvocationVisitorResolver.PopFilter();
            this.protocolPage = LogBinMsg.getLog();
            // PushRules runs before any section is parsed, and every field it clears is reassigned
            // below from the reader.
            this.PushRules();
            MemoryStream memoryStream = new MemoryStream(param);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            this.m_PolicyPage = ParamErrorAdapter.SortRules(binaryReader);
            this._AttributePage = PoolPageDeSerializer.CreateRules(binaryReader);
            this._GlobalPage = new List<ComparatorPage>();
            // Each ComparatorPage.ExcludeRules call takes three bytes, so this loop consumes 24
            // bytes from the shared reader.
            for (int i = 0; i < 8; i++) {
                ComparatorPage comparatorPage = ComparatorPage.ExcludeRules(binaryReader);
                this._GlobalPage.Add(comparatorPage);
            }
            this.serverPage = ParamsPublisherDef.CollectRules(binaryReader);
            this._MappingPage = IssuerRoleModel.RemoveRules(binaryReader);
            this.m_ConfigPage = ThreadDatabasePool.ResetRules(binaryReader);
            this.MCU_Param_User_EQ = ExpressionPublisher.VerifyRules(binaryReader);
            this.m_FilterPage = ReponsePublisher.ManageRules(binaryReader);
            this.getterPage = DefinitionPublisher.ForgotRules(binaryReader);
            this.m_StrategyPage = DatabasePage.GetRules(binaryReader);
            this.m_CallbackPage = ConsumerPage.CloneRules(binaryReader);
        }

        private void PushRules() {
            this.m_PolicyPage = null;
            this._AttributePage = null;
            if (this._GlobalPage != null) {
                this._GlobalPage.Clear();
                this._GlobalPage = null;
            }
            this.serverPage = null;
            this._MappingPage = null;
            this.MCU_Param_User_EQ = null;
            this.m_FilterPage = null;
            this.getterPage = null;
            this.m_StrategyPage = null;
        }

        /// <summary>
        /// The comparator list is written entry by entry at three bytes each, so its share of the
        /// output follows the list length. The total length is both printed and logged.
        /// </summary>
        public byte[] toBinaryData() {
            List<byte> nums = new List<byte>();
            nums.AddRange(this.m_PolicyPage.WriteRules());
            nums.AddRange(this._AttributePage.PatchRules());
            foreach (ComparatorPage _generationPage in this._GlobalPage) {
                nums.AddRange(_generationPage.ListRules());
            }
            nums.AddRange(this.serverPage.RateRules());
            nums.AddRange(this._MappingPage.QueryRules());
            nums.AddRange(this.m_ConfigPage.MoveRules());
            nums.AddRange(this.MCU_Param_User_EQ.CustomizeRules());
            nums.AddRange(this.m_FilterPage.MapRules());
            nums.AddRange(this.getterPage.DisableRules());
            nums.AddRange(this.m_StrategyPage.IncludeRules());
			nums.AddRange(this.m_CallbackPage.ResolveRules());
			
			Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163412) + (int) nums.Count);
            protocolPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163412) + (int) nums.Count);
            return nums.ToArray();
        }

     
        /// <summary>
        /// Builds the same first byte as ComparatorPage.ListRules for the entry at version_ident,
        /// but the second and third bytes are always 0 rather than predicatePage and m_AccountPage.
        /// ElementAt throws ArgumentOutOfRangeException for an index outside 0 to Count-1. On a
        /// default instance, index 1 yields {0x9F, 0, 0}.
        /// </summary>
        public byte[] GetCommandModetable(int version_ident)
        {
            List<byte> nums = new List<byte>();
            byte num = 0;
            byte num1 = 0;
            byte num2 = 0;
            num =  (byte)  ((num |  (byte)  ((this._GlobalPage.ElementAt<ComparatorPage>(version_ident)._SingletonPage & 1))));
            num =  (byte)  ((num |  (byte)  (((this._GlobalPage.ElementAt<ComparatorPage>(version_ident)._BroadcasterPage & 1) << 1))));
            num =  (byte)  ((num |  (byte)  (((this._GlobalPage.ElementAt<ComparatorPage>(version_ident)._WatcherPage & 1) << 2))));
            num =  (byte)  ((num |  (byte)  (((this._GlobalPage.ElementAt<ComparatorPage>(version_ident).m_WorkerPage & 1) << 3))));
            num =  (byte)  ((num |  (byte)  (((this._GlobalPage.ElementAt<ComparatorPage>(version_ident).parameterPage & 1) << 4))));
            num =  (byte)  ((num |  (byte)  (((this._GlobalPage.ElementAt<ComparatorPage>(version_ident)._ComposerPage & 7) << 5))));
            nums.Add(num);
            nums.Add(num1);
            nums.Add(num2);
            return nums.ToArray();
        }



        public byte[] FlushRules()
        {
            // Returns one byte with four serverPage flags in bits 0 to 3, each masked to one bit.
            // Bits 4 to 7 stay 0, so all four flags set gives 0x0F.
            List<byte> nums = new List<byte>();
            byte num = 0;
            num = (byte)((num | (byte)((this.serverPage._StatePage & 1))));
            num = (byte)((num | (byte)(((this.serverPage._AdapterPage & 1) << 1))));
            num = (byte)((num | (byte)(((this.serverPage._ParamsPage & 1) << 2))));
            num = (byte)((num | (byte)(((this.serverPage.m_DecoratorPage & 1) << 3))));
            nums.Add(num);
            return nums.ToArray();
        }


        /// <summary>
        /// Returns four bytes from _MappingPage. Bytes 0 and 2 share a layout: a one-bit flag in
        /// bit 0, a four-bit value in bits 1 to 4 and a three-bit value in bits 5 to 7. Bytes 1 and
        /// 3 carry a two-bit value each. Example: exceptionPage 1, m_RulesPage 5 and _ObjectPage 2
        /// give 1 + 10 + 64 = 75 for byte 0.
        /// </summary>
        public byte[] ReadRules()
        {
            List<byte> nums = new List<byte>();
            byte num = 0;
            byte num1 = 0;
            byte num2 = 0;
            byte num3 = 0;
            // & binds tighter than |, so only the masked bit is merged into num.
            num =  (byte)  ((num |  this._MappingPage.exceptionPage & 1));
            num =  (byte)  ((num |  (byte)  (((this._MappingPage.m_RulesPage & 15) << 1))));
            num =  (byte)  ((num |  (byte)  (((this._MappingPage._ObjectPage & 7) << 5))));
            nums.Add(num);
            num1 =  (byte)  ((num1 |  this._MappingPage.m_ReaderPage & 3));
            nums.Add(num1);
            num2 =  (byte)  ((num2 |  this._MappingPage.m_ParserPage & 1));
            num2 =  (byte)  ((num2 |  (byte)  (((this._MappingPage.basePage & 15) << 1))));
            num2 =  (byte)  ((num2 |  (byte)  (((this._MappingPage.refPage & 7) << 5))));
            nums.Add(num2);
            num3 =  (byte)  ((num3 |  this._MappingPage._SystemPage & 3));
            nums.Add(num3);
            return nums.ToArray();
        }

     

        public byte[] StartRules()
        {
            // Returns one byte: regPublisher in bit 0 and _ModelPublisher in bit 1, with the other
            // bits 0.
            List<byte> nums = new List<byte>();
            byte num = 0;
            num =  (byte)  ((num |  (byte)  ((this.MCU_Param_User_EQ.regPublisher & 1))));
            num =  (byte)  ((num |  (byte)  (((this.MCU_Param_User_EQ._ModelPublisher & 1) << 1))));
            nums.Add(num);
            return nums.ToArray();
        }

       
        public byte[] EnableRules()
        {
            // PopRules and AwakeRules run first with the left and right values held by
            // MCU_Param_User_EQ. The bytes read below therefore reflect whatever those calls leave
            // in its fields.
            this.MCU_Param_User_EQ.PopRules(this.MCU_Param_User_EQ._EQ_L);
            this.MCU_Param_User_EQ.AwakeRules(this.MCU_Param_User_EQ._EQ_R);
            // Layout: one byte, the _FacadePublisher bytes, one byte, then the m_TokenPublisher
            // bytes. The length is 2 plus the lengths of the two sequences.
            List<byte> nums = new List<byte>();
            nums.Add(this.MCU_Param_User_EQ.proccesorPublisher);
            nums.AddRange(this.MCU_Param_User_EQ._FacadePublisher);
            nums.Add(this.MCU_Param_User_EQ._ManagerPublisher);
            nums.AddRange(this.MCU_Param_User_EQ.m_TokenPublisher);
            return nums.ToArray();
        }

  

        public byte[] InterruptRules()
        {
            // Returns four single bytes: two from m_ConfigPage, then two from m_CallbackPage, in
            // that order.
            List<byte> nums = new List<byte>();
            nums.Add(this.m_ConfigPage._ProcessPage);
            nums.Add(this.m_ConfigPage.m_InfoPage);
            nums.Add(this.m_CallbackPage.m_HelperPage);
            nums.Add(this.m_CallbackPage.candidatePage);
            return nums.ToArray();
        }

     
        /// <summary>
        /// The same three sections, in the same order, as their stretch inside toBinaryData.
        /// </summary>
        public byte[] CheckRules()
        {
            List<byte> nums = new List<byte>();
            nums.AddRange(this.m_FilterPage.MapRules().ToList<byte>());
            nums.AddRange(this.getterPage.DisableRules().ToList<byte>());
            nums.AddRange(this.m_StrategyPage.IncludeRules().ToList<byte>());
            return nums.ToArray();
        }

 

        /// <summary>
        /// Packs bytes little-endian in groups of three into one uint each, so the top byte of
        /// every word is 0. A trailing group of one or two bytes is still emitted, and an empty
        /// list gives an empty result. Example: {0x01, 0x02, 0x03, 0x04} gives {0x030201, 0x04}.
        /// </summary>
        public static List<uint> CalculateRules(List<byte> spec)
        {
            List<uint> nums = new List<uint>();
            uint num = 0;
            for (int i = 0; i < spec.Count; i++)
            {
                // The shift is only 0, 8 or 16, so the int value never overflows before the uint
                // cast.
                num = num |  (uint)  (spec[i] <<   8 * (i % 3));
                if ((i + 1) % 3 == 0)
                {
                    nums.Add(num);
                    num = 0;
                }
            }
            if (spec.Count % 3 != 0)
            {
                nums.Add(num);
            }
            return nums;
        }
    }
}
