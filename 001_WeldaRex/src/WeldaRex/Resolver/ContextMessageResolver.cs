/*
 * Contract of three operations; RemoveDatabase takes a string, a ConsumerConnectionDic and one of
 * its nested DefinitionFacadeStatus values.
 */
using LantaDex.Dictionaries;
using LantaDex.Identifiers;

using WeldaRex.Specifications;

namespace WeldaRex.Resolver
{
    public interface ContextMessageResolver
    {
        void RemoveDatabase(string def, ConsumerConnectionDic b, ConsumerConnectionDic.DefinitionFacadeStatus proc);
        void CountDatabase(StatusWrapperSpec item0);
        void SelectDatabase();
    }
}
