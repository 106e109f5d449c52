/*
 * Holds three 32-bit fields per record and converts lists of records to and from a flat byte
 * stream. Each record takes 12 bytes, with the fields in declaration order. RevertInfo writes with
 * BitConverter and CancelException reads back with BinaryReader, so the layout used by one must
 * match the other. ToString renders the three fields, each behind its own label, with one shared
 * number format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WeldaRex.Resolver
{
    public class ContainerVisitorResolver
    {
        public uint configPublisher;  
        public uint m_SpecificationPublisher;      
        public uint _FilterPublisher;
        
        public ContainerVisitorResolver()
        {
            InvocationVisitorResolver.PopFilter();
        }
        
        public override string ToString()
        {
            
            StringBuilder sbTemp = new StringBuilder();
			sbTemp.Append(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(160878) + this.configPublisher.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            sbTemp.Append(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(160836) + this.m_SpecificationPublisher.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));
            sbTemp.Append(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(160858) + this._FilterPublisher.ToString(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(2022)));

            return sbTemp.ToString();
        }
		
		/// <summary>
		/// Returns null, not an empty array, for a null or empty list. Otherwise it writes 12 bytes
		/// per record, so two records give 24 bytes.
		/// </summary>
		public static byte[] RevertInfo(List<global::WeldaRex.Resolver.ContainerVisitorResolver> first)
		{
			if(first == null || first.Count == 0) return null;
			byte[] data = null;
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(stream);
                foreach (global::WeldaRex.Resolver.ContainerVisitorResolver c in first)
                {
                    bw.Write(BitConverter.GetBytes(c.configPublisher));
                    bw.Write(BitConverter.GetBytes(c.m_SpecificationPublisher));             
                    bw.Write(BitConverter.GetBytes(c._FilterPublisher));
                }
                data = stream.ToArray();

            }
            return data;
		}
		
		
		public static List<global::WeldaRex.Resolver.ContainerVisitorResolver> CancelException(BinaryReader reference)
		{
			List<global::WeldaRex.Resolver.ContainerVisitorResolver> _Record = new List<global::WeldaRex.Resolver.ContainerVisitorResolver>();		
			// Reads whole records until the stream ends. With 30 bytes left, two records are read
			// and the last 6 bytes raise an end-of-stream error.
			while (reference.BaseStream.Position < reference.BaseStream.Length)
            {
                try
                {
                    global::WeldaRex.Resolver.ContainerVisitorResolver cycle = new global::WeldaRex.Resolver.ContainerVisitorResolver();
                    cycle.configPublisher = reference.ReadUInt32();
                    cycle.m_SpecificationPublisher = reference.ReadUInt32();                
                    cycle._FilterPublisher = reference.ReadUInt32();
                 
                    _Record.Add(cycle);
                }
                catch (Exception e2)
                {
                    // A failed read is logged, and the partial record is never added to the list.
                    // Only when IS_RD_VERSION is set does the failure escape as a new exception.
                    global::WeldaRex.LogBinMsg.getLog().writeError(e2);
					if(global::WeldaRex.ota_rd.ConnectManager.IS_RD_VERSION) throw new Exception(global::WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(160902));
                }
                
            }
			return _Record;
		}
    }
}
