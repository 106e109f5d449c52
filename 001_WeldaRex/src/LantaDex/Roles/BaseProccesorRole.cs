/*
 * Single-method contract: AddAlgo takes no arguments and returns nothing.
 */
namespace LantaDex.Roles
{
    public interface BaseProccesorRole
    {
        void AddAlgo();
    }
}
