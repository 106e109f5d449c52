/*
 * Declares a two-state status type with ON and OFF values.
 */
namespace JalriRix
{
    public enum AW_STATUS
    {
        ON,
        OFF
    }
}
