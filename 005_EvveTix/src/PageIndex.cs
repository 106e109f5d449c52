/*
 * Page positions, valued from zero in declaration order, ending with Close.
 */
namespace EvveTix
{
    public enum PageIndex
    {
        WelcomePage,
        PowerOn,
        ConnectBT,
        BTUpdate,
        USBUpdate,
        Congratulation,
        FormSummary,
        Close
    }
}
