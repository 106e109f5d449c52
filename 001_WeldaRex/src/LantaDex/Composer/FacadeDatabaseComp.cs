/*
 * Holds a table of named byte slots on top of the ObjectThread base: collectionPage slots of
 * m_SetterPage bytes each, 16 of 198 unless the constructor is given other sizes. The byte
 * constructor splits a buffer into those slots through PatchReader, naming each slot by a fixed
 * prefix plus its 1-based index. ReadBroadcaster instead builds zero-filled default slots and then
 * rebuilds the name list through StartBroadcaster. WriteBroadcaster concatenates the output of
 * marked slots, ChangeRules returns one slot's bytes, and PublishRules grows each slot's adapter
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LantaDex.Definitions;
using WeldaRex.Common;
using WeldaRex.Pools;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Composer {
    public class FacadeDatabaseComp : ObjectThread {

        public int m_SetterPage;

        HelperField domainPage;

        public int collectionPage;

        public FacadeDatabaseComp() {
            InvocationVisitorResolver.PopFilter();
            this.m_SetterPage = 198;
            this.domainPage = HelperField.CalculateError();
            this.collectionPage = 16;
            this.VerifyReader();
        }

        /// <summary>
        /// m_SetterPage and collectionPage are first set to their defaults and then overwritten
        /// with minfilter and num_second. VerifyReader runs after that, so it sees the passed
        /// sizes.
        /// </summary>
        public FacadeDatabaseComp(byte[] key, byte num_second, ushort minfilter): base(num_second, minfilter) {
            InvocationVisitorResolver.PopFilter();
            this.m_SetterPage = 198;
            this.domainPage = HelperField.CalculateError();
            this.collectionPage = 16;
            MemoryStream memoryStream = new MemoryStream(key);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            this.m_SetterPage = minfilter;      
            this.collectionPage = num_second;
            this.VerifyReader();
			// Both branches read collectionPage chunks of m_SetterPage bytes and dispose the
			// reader, which also closes the MemoryStream. Only the 198 branch calls
			// CustomizeReader afterwards.
			if (minfilter == 198) {
                this.EnableBroadcaster(binaryReader);
                this.CustomizeReader();
            } else
                this.CompareRules(binaryReader);
		}
		 
        /// <summary>
        /// referenceID counts the leading slots, which are sized no__token. The remaining slots, up
        /// to slot 16, get 198 bytes when no__token is 0 and no__token bytes otherwise. Example:
        /// referenceID 3 with no__token 0 adds three zero-length slots and then thirteen 198-byte
        /// slots. A referenceID above 16 skips the second loop entirely.
        /// </summary>
        public override void ReadBroadcaster(byte referenceID = 0, ushort no__token = 0) {
            for (int i = 0; i < referenceID; i++)
            {
                byte[] numArray = new byte[no__token];
                this.m_InstanceThread.Add(ObjectThread.MapReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (i + 1), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163884), numArray));
            }
            if (no__token == 0)
            {
                for (int j = referenceID; j < 16; j++)
                {
                    byte[] numArray1 = new byte[198];
                    this.m_InstanceThread.Add(ObjectThread.MapReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (j + 1), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163884), numArray1));
                }
            }
            else
            {
                for (int k = referenceID; k < 16; k++)
                {
                    byte[] numArray2 = new byte[no__token];
                    ObjectThread.ConfigurationCustomerObject _configModel = ObjectThread.MapReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (k + 1), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163884), numArray2) as ObjectThread.ConfigurationCustomerObject;
                    this.m_InstanceThread.Add(_configModel);
                }
            }
            // The foreach casts every entry to ConfigurationCustomerObject, including entries
            // present before this call, so an entry of another type throws InvalidCastException.
            foreach (ObjectThread.ConfigurationCustomerObject _configModel1 in this.m_InstanceThread)
            {
                _configModel1.default_value();
            }
            this.StartBroadcaster();
        }
 
        /// <summary>
        /// Near the end of the buffer ReadBytes returns a shorter array, and an empty one once the
        /// stream is exhausted. A short key therefore still yields collectionPage PatchReader
        /// calls.
        /// </summary>
        private void CompareRules(BinaryReader item) {
            using ( item ) {
                for (int i = 0; i < this.collectionPage; i++)
                {
                    byte[] numArray = item.ReadBytes(this.m_SetterPage);
                    this.PatchReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (i + 1), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163884), numArray);
                }
            }

        }
  
        public override void EnableBroadcaster(BinaryReader value)
        {
            // Unlike CompareRules, this returns early on a null reader. Otherwise it reads the
            // same collectionPage chunks in the same order.
            if (value == null) return;
            using (value) {

                for (int i = 0; i < this.collectionPage; i++)
                {
                    this.PatchReader(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (i + 1), WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163884), value.ReadBytes(this.m_SetterPage));
                }
            }
		}    
		 
        public override void StartBroadcaster()
        {
            // Clearing first keeps repeated calls from duplicating names. A collectionPage of 16
            // leaves exactly 16 names.
            this.parserThread.Clear();
            for (int i = 0; i < this.collectionPage; i++)
            {
                this.parserThread.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(8286) + (i + 1));
            }
        }
        public override void FlushBroadcaster()
        {
        }
        public override List<byte> WriteBroadcaster()
        {
            this.FlushBroadcaster();
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            domainPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163932));
            List<byte> nums = new List<byte>();
            int num = 0;
            while (num < this.m_InstanceThread.Count)
            {
                // Entries at index collectionPage or later are walked but never emitted. Among the
                // rest, only entries with m_GetterAdapter set add bytes, so the result length is
                // the sum of their DestroyBroadcaster output.
                if (num < this.collectionPage)
                {
                    ObjectThread.MappingAdapter _packagePage = this.m_InstanceThread[num];
                    if (_packagePage.m_GetterAdapter)
                    {
                        nums.AddRange(_packagePage.DestroyBroadcaster());
                        String abc= WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163698) + _packagePage.name_ + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163714) + 
						    _packagePage.CallBroadcaster() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163736) + _packagePage.SetComparator();
                        System.Console.WriteLine(abc);
                    }
                }
                num++;
            }
            domainPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(164018) + (int) this.collectionPage);
            domainPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(164074) + (int) nums.Count);
            domainPage.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163932));
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(164018) + (int) this.collectionPage);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(164074) + (int) nums.Count);
            System.Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163558));
            return nums;
        }
 
    

        public byte[] ChangeRules(int indexOf_v) {
            // indexOf_v indexes m_InstanceThread directly, with no bound to collectionPage. An
            // index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            ObjectThread.MappingAdapter _packagePage = this.m_InstanceThread[indexOf_v];
            return _packagePage.DestroyBroadcaster();
        }

      
		
        public void PublishRules()
        {
            foreach (ObjectThread.ConfigurationCustomerObject instanceThread in this.m_InstanceThread)
            {
                // Each call adds nine adapters to every entry holding at most 189. An entry at 189
                // grows to 198 and is skipped afterwards, while one at 180 reaches 189 and grows
                // once more on the next call.
                if (instanceThread.m_MerchantAdapter.Count > 189)
                {
                    continue;
                }
                // Adds eight MockAdapter entries named a fixed prefix plus 1 to 8, each given 0
                // through UpdateBroadcaster, then one StrategyAdapter given 0 through
                // ChangeBroadcaster.
                for (int i = 1; i <= 8; i++)
                {
                    ObjectThread.MappingAdapter _packagePage = new ObjectThread.MockAdapter()
                    {
                        name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163830) + i
                    };
                    _packagePage.UpdateBroadcaster(0);
                    instanceThread.m_MerchantAdapter.Add(_packagePage);
                }
                ObjectThread.MappingAdapter packagePage = new ObjectThread.StrategyAdapter()
                {
                    name_ = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(163864)
                };
                packagePage.ChangeBroadcaster(0);
                instanceThread.m_MerchantAdapter.Add(packagePage);
            }
        }
    }
}
