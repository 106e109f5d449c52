using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LantaDex.Adapter;
using LantaDex.Composer;
using LantaDex.Definitions;
using LantaDex.Objects;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Pools;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Pools {
    /// <summary>
    /// structPage slots of _ValPage bytes each, 8 of 27 by default. Slot names are a fixed prefix
    /// plus a 1-based index.
    /// </summary>
    public class MockPage : ObjectThread {

        HelperField utilsPage;

        public int _ValPage;

        public int structPage;

        public MockPage() {
            InvocationVisitorResolver.PopFilter();
            this.utilsPage = HelperField.CalculateError();
            this._ValPage = 27;
            this.structPage = 8;
            this.VerifyReader();
		}	
		
	    /// <summary>
	    /// comp becomes the slot size and attr the slot count. Size 27 takes EnableBroadcaster
	    /// followed by CustomizeReader. Any other size reads through InsertRules. Both paths read
	    /// structPage slots of comp bytes.
	    /// </summary>
	    public MockPage(byte[] setup, byte attr, ushort comp):base(attr, comp)
        {
            InvocationVisitorResolver.PopFilter();
            this.utilsPage = HelperField.CalculateError();
            this._ValPage = 27;
            this.structPage = 8;
            MemoryStream memoryStream = new MemoryStream(setup);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            this._ValPage = comp;
            this.structPage = attr;
            this.VerifyReader();
            if (comp == 27)
            {
                this.EnableBroadcaster(binaryReader); 
                this.CustomizeReader();
            }
            else
            {
                this.InsertRules(binaryReader);
            }
		
        }
        /// <summary>
        /// The first res slots are reg_max bytes. The remaining slots up to 8 get 27 bytes when
        /// reg_max is 0, and reg_max bytes otherwise. Example: res 2 and reg_max 0 give two empty
        /// slots and six of 27. With res 8 or more, only the first loop adds.
        /// </summary>
        public override void ReadBroadcaster(byte res = 0, ushort reg_max = 0)
        {
            for (int i = 0; i < res; i++)
            {
                byte[] numArray = new byte[reg_max];
                this.m_InstanceThread.Add(ObjectThread.ManageReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray));
            }
            if (reg_max == 0)
            {
                for (int j = res; j < 8; j++)
                {
                    byte[] numArray1 = new byte[27];
                    this.m_InstanceThread.Add(ObjectThread.ManageReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (j + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray1));
                }
            }
            else
            {
                for (int k = res; k < 8; k++)
                {
                    byte[] numArray2 = new byte[reg_max];
                    this.m_InstanceThread.Add(ObjectThread.ManageReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (k + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray2));
                }
            }
            // parserThread is rebuilt from structPage, not from the number of slots added above.
            this.StartBroadcaster();
        }
        public override void StartBroadcaster()
        {
            this.parserThread.Clear();
            for (int i = 0; i < this.structPage; i++)
            {
                this.parserThread.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString());
            }
        }
        public override void FlushBroadcaster()
        {
        }
        /// <summary>
        /// Disposes the reader and its stream when done. ReadBytes returns a shorter array at the
        /// end of the buffer instead of throwing, so short input gives short slots.
        /// </summary>
        public void InsertRules(BinaryReader init)
        {
            using ( init ) 
            {
                for (int i = 0; i < this.structPage; i++)
                {
                    byte[] numArray = init.ReadBytes(this._ValPage);
                    this.PatchReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray);
                }
            }
        }
 
   	public override void EnableBroadcaster(BinaryReader i)
        {
            // A null reader patches no slots.
            if (i == null) return;
            using ( i ) 
            {
                for (int j = 0; j < this.structPage; j++)
                {
                  byte[] numArray =  i == null ? new byte[this._ValPage] :  i.ReadBytes(this._ValPage);
					 
                    this.PatchReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (j + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray);
                }
            }
           

        }
 

        /// <summary>
        /// Only the first structPage entries whose m_GetterAdapter is set add bytes. The result
        /// length is the sum of their DestroyBroadcaster results.
        /// </summary>
        public override List<byte> WriteBroadcaster()
        {
            this.FlushBroadcaster();
           System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163614));
            List<byte> nums = new List<byte>();
            int num = 0;
            while (num < this.m_InstanceThread.Count)
            {
                if (num < this.structPage)
                {
                    MappingAdapter _packagePage = this.m_InstanceThread[num];
                    if (_packagePage.m_GetterAdapter)
                    {
                        nums.AddRange(_packagePage.DestroyBroadcaster());
                        string str = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163698) + _packagePage.name_ + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163714) + _packagePage.CallBroadcaster() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163736) + _packagePage.SetComparator();
                        utilsPage.log(str);
					    System.Console.WriteLine(str);
                    }
                }
                num++;
            }
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163756) + (int) this.structPage);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163806) + (int) nums.Count);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163756) + (int) this.structPage);
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163806) + (int) nums.Count);
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163614));
            return nums;
        }
  
        /// <summary>
        /// spec_Z indexes m_InstanceThread directly, including entries past structPage.
        /// </summary>
        public byte[] ViewRules(int spec_Z)
        {
            MappingAdapter _packagePage = this.m_InstanceThread[spec_Z];
            return _packagePage.DestroyBroadcaster();
        }
      

        /// <summary>
        /// The count check runs once per entry, before nine adapters are added. An entry at 18
        /// grows to 27 and one at 10 grows to 19, and later calls skip both. Every entry is cast to
        /// ManagerAdvisorMapper, and one of another type throws InvalidCastException.
        /// </summary>
        public void SearchRules()
        {
            foreach (ManagerAdvisorMapper interpreterThread in this.m_InstanceThread)
            {
                if (interpreterThread._InterpreterAdapter.Count > 18)
                {
                    continue;
                }

                for (int i = 1; i <= 8; i++)
                {
                    MappingAdapter mockAdapter = new MockAdapter()
                    {
                        name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163830) + i
                    };
                    mockAdapter.UpdateBroadcaster(0);
                    interpreterThread._InterpreterAdapter.Add(mockAdapter);
                }
                MappingAdapter strategyAdapter = new StrategyAdapter()
                {
                    name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163864)
                };
                strategyAdapter.ChangeBroadcaster(0);
                interpreterThread._InterpreterAdapter.Add(strategyAdapter);

            }
        }
    }
}
