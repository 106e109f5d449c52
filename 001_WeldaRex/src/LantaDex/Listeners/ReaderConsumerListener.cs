/*
 * Holds nine byte constants from 0x01 through 0x09, and both constructors only call
 * InvocationVisitorResolver.PopFilter, the static one once before the type is first used.
 */
using WeldaRex.Resolver;

namespace LantaDex.Listeners
{
  public class ReaderConsumerListener
  {
    public static readonly byte m_DefinitionListener = 0x01;
    public static readonly byte procListener = 0x02;
    public static readonly byte _IssuerDatabase = 0x03;
    public static readonly byte m_ResolverDatabase = 0x04;
    public static readonly byte _VisitorDatabase = 0x05;
    public static readonly byte fieldDatabase = 0x06;
    public static readonly byte _AdvisorDatabase = 0x07;
    public static readonly byte _ObserverDatabase = 0x08;
    public static readonly byte listenerDatabase = 0x09;

    public ReaderConsumerListener()
    {
      InvocationVisitorResolver.PopFilter();
    }

    static ReaderConsumerListener()
    {
      InvocationVisitorResolver.PopFilter();
    }
  }
}
