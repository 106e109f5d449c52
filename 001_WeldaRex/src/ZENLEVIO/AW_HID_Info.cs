namespace ZENLEVIO
{
    /// <summary>
    /// One HID receiver as the enumeration lists it.
    /// </summary>
    public class AW_HID_Info
    {
        public string Path;
        public ushort VID;
        public ushort PID;
        public string SerialNumber;
        public string Manufacturer;
        public string Product;
    }
}
