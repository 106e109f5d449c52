using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace WeldaRex.util
{
    /// <summary>
    /// The serial ports of the machine, listed for a port chooser.
    /// </summary>
    public class SetupApiObj
    {
        /// <summary>
        /// Port name to description of each serial port whose name contains key (every port for an
        /// empty key).
        /// </summary>
        public Dictionary<string, string> getPortALL(string key)
        {
            Dictionary<string, string> ports = new Dictionary<string, string>();
            foreach (string p in SerialPort.GetPortNames())
            {
                if (string.IsNullOrEmpty(key) || p.IndexOf(key, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    ports[p] = p;
                }
            }
            return ports;
        }
    }
}
