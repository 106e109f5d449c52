/*
 * Carries two integers and five strings, and can produce an independent copy of itself.
 */
using WeldaRex.Resolver;

namespace WeldaRex.Consumers
{
	public class DefinitionConsumer
	{
    public int m_PolicyDatabase;
    public int _AttributeDatabase;
    public string globalDatabase;
    public string serverDatabase;
    public string m_MappingDatabase;
    public string _ConfigDatabase;
    public string _SpecificationDatabase;
		
		public DefinitionConsumer()
		{
      InvocationVisitorResolver.PopFilter();
		}
		
    /// <summary>
    /// Returns a new instance with every field copied. Strings are immutable, so changing the
    /// copy's fields never alters the original. PageDatabasePool.PatchAdapter copies its list
    /// entries this way.
    /// </summary>
    public  DefinitionConsumer VerifyAdapter()
    {
      DefinitionConsumer desc = new DefinitionConsumer();
      desc.m_PolicyDatabase = m_PolicyDatabase;
      desc._AttributeDatabase = _AttributeDatabase;
      desc.globalDatabase = globalDatabase;
      desc.serverDatabase = serverDatabase;
      desc.m_MappingDatabase = m_MappingDatabase;
      desc._ConfigDatabase = _ConfigDatabase;
      desc._SpecificationDatabase = _SpecificationDatabase;

      return desc;
    }
	}
}
