/*
 * Contract with one parameterless void ViewAlgo method for implementers to supply.
 */
namespace LantaDex.Visitors
{
    public interface PolicyIndexer
    {
        void ViewAlgo();
    }
}
