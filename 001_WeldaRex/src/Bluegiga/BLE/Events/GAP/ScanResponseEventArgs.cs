/*
 * Defines event payloads for BLE events: scan responses, completion of an attribute-client
 * procedure, information found on a characteristic handle, and disconnects. Each constructor
 * stores its arguments in public readonly fields, so the payload is fixed once raised, apart from
 * the two scan fields that stay writable.
 */
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.Connection;
using System;

namespace Bluegiga.BLE.Events.GAP {
    public class ScanResponseEventArgs : EventArgs {

        public readonly sbyte rssi;
        public readonly byte packet_type;
        /// <summary>
        /// The sender and data arrays are kept by reference, not copied, so any later change to the
        /// caller's arrays shows through here.
        /// </summary>
        public readonly byte[] sender;
        public readonly byte address_type;
        public readonly byte bond;
        public readonly byte[] data;
        /// <summary>
        /// Starts equal to this packet's rssi, but is writable so a running maximum can be stored
        /// later.
        /// </summary>
        public sbyte max_rssi;
        /// <summary>
        /// Defaults to an empty string rather than null, so readers can use it before a name is
        /// set.
        /// </summary>
        public string name="";
        public ScanResponseEventArgs(sbyte rssi, byte packet_type, byte[] sender, byte address_type, byte bond, byte[] data) {
            this.rssi = rssi;
            this.packet_type = packet_type;
            this.sender = sender;
            this.address_type = address_type;
            this.bond = bond;
            this.data = data;
            this.max_rssi = rssi;

        }

    }
}

namespace Bluegiga.BLE.Events.ATTClient {
    public class ProcedureCompletedEventArgs : EventArgs {
        public readonly byte connection;
        public readonly ushort result;
        public readonly ushort chrhandle;

        public ProcedureCompletedEventArgs(byte connection, ushort result, ushort chrhandle) {
            this.connection = connection;
            this.result = result;
            this.chrhandle = chrhandle;
        }
    }
    public class FindInformationFoundEventArgs : EventArgs {
        public readonly byte connection;
        public readonly ushort chrhandle;
        public readonly byte[] uuid;

        public FindInformationFoundEventArgs(byte connection, ushort chrhandle, byte[] uuid) {
            this.connection = connection;
            this.chrhandle = chrhandle;
            this.uuid = uuid;
        }
    }
}

namespace Bluegiga.BLE.Responses.Connection {
    public class DisconnectEventArgs : EventArgs {
        public readonly byte connection;
        public readonly ushort result;

        public DisconnectEventArgs(byte connection, ushort result) {
            this.connection = connection;
            this.result = result;
        }
    }

}
