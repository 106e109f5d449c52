namespace VELROVIO
{
    /// <summary>
    /// One paired Bluetooth device with its serial (SPP) port.
    /// </summary>
    public class BluetoothDeviceInfo
    {
        public string DeviceName { get; set; }

        /// <summary>
        /// Whether the device's serial port is present now.
        /// </summary>
        public bool Connected { get; set; }

        public string PortName { get; set; }
    }
}
