using System;

namespace Bluegiga.BLE.Events.ATTClient
{
    /// <summary>
    /// An attribute value from the remote side (a notification, indication or read result).
    /// </summary>
    public class AttributeValueEventArgs : EventArgs
    {
        public readonly byte connection;
        public readonly ushort atthandle;
        public readonly byte type;
        public readonly byte[] value;

        public AttributeValueEventArgs(byte connection, ushort atthandle, byte type, byte[] value)
        {
            this.connection = connection;
            this.atthandle = atthandle;
            this.type = type;
            this.value = value;
        }
    }
}

namespace Bluegiga.BLE.Events.Connection
{
    /// <summary>
    /// Status of one connection: its handle, flags, the peer address and the link parameters.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        public readonly byte connection;
        public readonly byte flags;
        public readonly byte[] address;
        public readonly byte address_type;
        public readonly ushort conn_interval;
        public readonly ushort timeout;
        public readonly ushort latency;
        public readonly byte bonding;

        public StatusEventArgs(byte connection, byte flags, byte[] address, byte address_type, ushort conn_interval, ushort timeout, ushort latency, byte bonding)
        {
            this.connection = connection;
            this.flags = flags;
            this.address = address;
            this.address_type = address_type;
            this.conn_interval = conn_interval;
            this.timeout = timeout;
            this.latency = latency;
            this.bonding = bonding;
        }
    }
}
