/*
 * Loads a table of fixed-size byte slots from a buffer into named HA_Table elements and writes the
 * marked ones back out. The byte constructor sets the slot size and count and calls
 * enable_element_v1. It then fills each slot by looking it up by name through FindElement and
 * handing it its bytes through SetValue. default_val instead builds zero-filled slots and rebuilds
 * the name list _ele_v1s. toImageData concatenates the slots in index order, and SearchRules grows
 * every element group by nine child elements.
 */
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

namespace WeldaRex.enum_struct.ha {
    /// <summary>
    /// number_of_element slots of size_of_element bytes each, 8 of 27 by default. Slot names are a
    /// fixed prefix plus a 1-based index.
    /// </summary>
    public class HA_DSPParameter_MEQTable : HA_Table {

        LogBinMsg utilsPage;

        public int size_of_element = 27;

        public int number_of_element = 8;

        /// <summary>
        /// Only sets the defaults and calls enable_element_v1; no slot bytes are read.
        /// </summary>
        public HA_DSPParameter_MEQTable() {
            InvocationVisitorResolver.PopFilter();
            this.utilsPage = LogBinMsg.getLog();
            this.size_of_element = 27;
            this.number_of_element = 8;
            this.enable_element_v1();
		}	
		
	    /// <summary>
	    /// comp becomes the slot size and attr the slot count. Size 27 takes ReadBody
	    /// followed by enable_element_v2. Any other size reads through InsertRules. Both paths read
	    /// number_of_element slots of comp bytes.
	    /// </summary>
	    public HA_DSPParameter_MEQTable(byte[] setup, byte attr, ushort comp):base(attr, comp)
        {
            InvocationVisitorResolver.PopFilter();
            this.utilsPage = LogBinMsg.getLog();
            this.size_of_element = 27;
            this.number_of_element = 8;
            MemoryStream memoryStream = new MemoryStream(setup);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            // The defaults set just above are replaced at once, so the caller's comp and attr
            // always take effect.
            this.size_of_element = comp;
            this.number_of_element = attr;
            // enable_element_v1 runs after both sizes hold the passed values and before any byte
            // is read.
            this.enable_element_v1();
            if (comp == 27)
            {
                this.ReadBody(binaryReader); 
                this.enable_element_v2();
            }
            else
            {
                this.InsertRules(binaryReader);
            }
		
        }
        public override void default_val(byte res = 0, ushort reg_max = 0)
        {
            // res counts the leading slots, which are sized reg_max. The remaining slots, up to
            // slot 8, get 27 bytes when reg_max is 0 and reg_max bytes otherwise. Example: res 2
            // with reg_max 0 adds two zero-length slots and then six 27-byte slots. A res above 8
            // adds only res slots.
            for (int i = 0; i < res; i++)
            {
                byte[] numArray = new byte[reg_max];
                this._hA_Elements.Add(HA_Table.AddMEQTElement(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray));
            }
            if (reg_max == 0)
            {
                for (int j = res; j < 8; j++)
                {
                    byte[] numArray1 = new byte[27];
                    this._hA_Elements.Add(HA_Table.AddMEQTElement(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (j + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray1));
                }
            }
            else
            {
                for (int k = res; k < 8; k++)
                {
                    byte[] numArray2 = new byte[reg_max];
                    this._hA_Elements.Add(HA_Table.AddMEQTElement(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (k + 1).ToString(), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163512), numArray2));
                }
            }
            // _ele_v1s is rebuilt from number_of_element, not from the number of slots added above.
            this.set_enable_element_list();
        }
        public override void set_enable_element_list()
        {
            // Clearing first keeps repeated calls from duplicating names. A number_of_element of 8
            // leaves the names for slots 1 to 8.
            this._ele_v1s.Clear();
            for (int i = 0; i < this.number_of_element; i++)
            {
                // These names use the same prefix and 1-based index as default_val, InsertRules
                // and ReadBody, so FindElement can locate each slot by them.
                this._ele_v1s.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString());
            }
        }
        public override void CheckSize()
        {
        }
        public void InsertRules(BinaryReader init)
        {
            using ( init ) 
            {
                // Slots are filled in index order, each taking the next size_of_element bytes.
                // Near the end of the buffer ReadBytes returns shorter or empty arrays rather than
                // throwing. Disposing the reader also closes the MemoryStream.
                for (int i = 0; i < this.number_of_element; i++)
                {
                    byte[] numArray = init.ReadBytes(this.size_of_element);
                    this.FindElement(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (i + 1).ToString()).SetValue(numArray);
                }
            }
        }
 
   	public override void ReadBody(BinaryReader i)
        {
            // Differs from InsertRules only by returning early on a null reader; the read order
            // and slot sizes are the same.
            if (i == null) return;
            using ( i ) 
            {
                for (int j = 0; j < this.number_of_element; j++)
                {
                  byte[] numArray =  i == null ? new byte[this.size_of_element] :  i.ReadBytes(this.size_of_element);
					 
                    this.FindElement(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163472) + (j + 1).ToString()).SetValue(numArray);
                }
            }
           

        }
 

        /// <summary>
        /// Only the first number_of_element entries whose CanOutput is set add bytes. The result
        /// length is the sum of their DestroyBroadcaster results.
        /// </summary>
        public override List<byte> toImageData()
        {
            this.CheckSize();
           System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            // The opening console and log lines use the same strings as the closing ones, so they
            // bracket the slot listing.
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163614));
            List<byte> nums = new List<byte>();
            int num = 0;
            while (num < this._hA_Elements.Count)
            {
                if (num < this.number_of_element)
                {
                    HA_Element _packagePage = this._hA_Elements[num];
                    if (_packagePage.CanOutput)
                    {
                        nums.AddRange(_packagePage.GetBytes());
                        // Each emitted slot is described once, with its name, value text and type,
                        // and the line goes to both the log and the console.
                        string str = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163698) + _packagePage.name_ + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163714) + _packagePage.GetValueString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163736) + _packagePage.type_;
                        utilsPage.log(str);
					    System.Console.WriteLine(str);
                    }
                }
                num++;
            }
            // The closing lines report number_of_element and the output length, first to the
            // console and then to the log.
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163756) + (int) this.number_of_element);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163806) + (int) nums.Count);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163756) + (int) this.number_of_element);
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163806) + (int) nums.Count);
            utilsPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163614));
            return nums;
        }
  
        /// <summary>
        /// spec_Z indexes _hA_Elements directly, including entries past number_of_element.
        /// </summary>
        public byte[] ViewRules(int spec_Z)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            HA_Element _packagePage = this._hA_Elements[spec_Z];
            return _packagePage.GetBytes();
        }
      

        /// <summary>
        /// The count check runs once per entry, before nine adapters are added. An entry at 18
        /// grows to 27 and one at 10 grows to 19, and later calls skip both. Every entry is cast to
        /// HA_Element_Group_MEQT, and one of another type throws InvalidCastException.
        /// </summary>
        public void SearchRules()
        {
            foreach (HA_Element_Group_MEQT interpreterThread in this._hA_Elements)
            {
                if (interpreterThread._vs.Count > 18)
                {
                    continue;
                }

                // Adds eight HA_Element_SB children named a fixed prefix plus 1 to 8, each set
                // through SetValueS(0), followed by one HA_Element_UB set through SetValue(0).
                for (int i = 1; i <= 8; i++)
                {
                    HA_Element mockAdapter = new HA_Element_SB()
                    {
                        name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163830) + i
                    };
                    mockAdapter.SetValueS(0);
                    interpreterThread._vs.Add(mockAdapter);
                }
                HA_Element strategyAdapter = new HA_Element_UB()
                {
                    name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163864)
                };
                strategyAdapter.SetValue(0);
                interpreterThread._vs.Add(strategyAdapter);

            }
        }
    }
}
