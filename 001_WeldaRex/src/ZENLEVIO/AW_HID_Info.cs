namespace ZENLEVIO
{
    /// <summary>
    /// One HID interface as getHIDInfos lists it.
    /// </summary>
    public class AW_HID_Info
    {
        public string Path { get; set; }
        public ushort VID { get; set; }
        public ushort PID { get; set; }
        public string SerialNumber { get; set; }
        public string Manufacturer { get; set; }
        public string Product { get; set; }
    }
}
