using System.Net.Sockets;

namespace WeldaRex.util.bth
{
    /// <remarks>
    /// Its principal purpose is to provide a convenient way to access some constants exposed as part of the
    /// Bluetooth API as members of the System.Net.Sockets.ProtocolType enumeration.
    /// Please consult this enumeration documentation for a description of the members and their purpose.
    ///
    /// The following symbols are defined:
    /// BluetoothProtocolType.RFComm     Bluetooth communication protocol suitable for serial communications.
    /// BluetoothProtocolType.L2Cap      Bluetooth communication protocol generally used for data transfer.
    /// BluetoothProtocolType.Sdp        Bluetooth communication protocol used to read descriptions of
    ///                                  available services and the API requirements.
    ///
    /// </remarks>
    public static class BluetoothProtocolType
    {
        /// <summary>
        /// On Windows the Bluetooth protocol numbers coincide with ProtocolType members. Icmp is 1,
        /// which is the SDP protocol number.
        /// </summary>
        public const System.Net.Sockets.ProtocolType
            Sdp = System.Net.Sockets.ProtocolType.Icmp;

        /// <summary>
        /// Ggp is 3, which Windows uses as the RFCOMM protocol number.
        /// </summary>
        public const System.Net.Sockets.ProtocolType
            RFComm = System.Net.Sockets.ProtocolType.Ggp;

        /// <summary>
        /// ProtocolType has no member with the L2CAP value 0x100, so the number is cast directly.
        /// </summary>
        public const System.Net.Sockets.ProtocolType
            L2Cap = (System.Net.Sockets.ProtocolType)256;
    }
}
