/*
 * Maps one DataRow onto a ClassListener: two integer columns and five text columns, selected by
 * looked-up names.
 */
using System;
using System.Data;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Mappers
{
	public class ClassListener
	{
    public int indexerListener;
    public int _AlgoListener;
    public string m_RequestListener;
    public string _BridgeListener;
    public string _MapperListener;
    public string _FactoryListener;
    public string _TaskListener;
      
    public ClassListener()
    {
      InvocationVisitorResolver.PopFilter();
    }
		
    /// <summary>
    /// Convert.ToInt32 throws on DBNull or non-numeric cells. Text columns go through ToString, so
    /// DBNull there becomes an empty string. A missing column throws from the DataRow indexer.
    /// </summary>
    public static ClassListener PrepareAdapter(DataRow reference)
    {
      ClassListener cmd = new ClassListener();
      cmd.indexerListener = Convert.ToInt32(reference[AnnotationAdvisorRule.AwakeSingleton(68824)]);
      cmd._AlgoListener = Convert.ToInt32(reference[AnnotationAdvisorRule.AwakeSingleton(68800)]);
      cmd.m_RequestListener = reference[AnnotationAdvisorRule.AwakeSingleton(48366)].ToString();
      cmd.m_RequestListener = reference[AnnotationAdvisorRule.AwakeSingleton(48366)].ToString();
      cmd._BridgeListener = reference[AnnotationAdvisorRule.AwakeSingleton(48374)].ToString();
      cmd._MapperListener = reference[AnnotationAdvisorRule.AwakeSingleton(68674)].ToString();
      cmd._FactoryListener = reference[AnnotationAdvisorRule.AwakeSingleton(68696)].ToString();
      cmd._TaskListener = reference[AnnotationAdvisorRule.AwakeSingleton(68716)].ToString();
      return cmd;
    }
	}
}
