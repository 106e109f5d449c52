/*
 * Declares the callback signatures for attribute client events: attribute values, found
 * information, and completed procedures.
 */
namespace Bluegiga.BLE.Events.ATTClient
{
    public delegate void AttributeValueEventHandler(object sender, AttributeValueEventArgs e);

    public delegate void FindInformationFoundEventHandler(object sender, FindInformationFoundEventArgs e);

    public delegate void ProcedureCompletedEventHandler(object sender, ProcedureCompletedEventArgs e);
}
