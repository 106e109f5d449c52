/*
 * Numbers three flash sizes, 0 to 2, mixing megabit and megabyte units.
 */
namespace WeldaRex.enum_struct
{
    public enum FlashSize
    {
        flash_size_8Mb      = 0,
        flash_size_16Mb     = 1,
        flash_size_8MByte   = 2
    }
}
