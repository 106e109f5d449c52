using System;
using System.Net;
using System.Net.Sockets;

namespace WeldaRex.util.bth
{
    /// <summary>
    /// An RFCOMM client over a Windows Bluetooth socket (address family AF_BTH = 32): connects to a
    /// device's serial port profile by address and hands out the stream.
    /// </summary>
    public class BluetoothClient : IDisposable
    {
        public const AddressFamily AF_BTH = (AddressFamily)32;

        /// <summary>
        /// The serial port profile service class.
        /// </summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");

        private Socket _socket;
        private NetworkStream _stream;

        public BluetoothClient()
        {
            _socket = new Socket(AF_BTH, SocketType.Stream, BluetoothProtocolType.RFComm);
        }

        public bool Connected
        {
            get { return _socket != null && _socket.Connected; }
        }

        /// <summary>
        /// address: 12 hex digits, with or without ':' or '-' separators.
        /// </summary>
        public void Connect(string address, Guid service)
        {
            _socket.Connect(new BluetoothEndPoint(ulong.Parse(address.Replace(":", "").Replace("-", ""), System.Globalization.NumberStyles.HexNumber), service));
        }

        public NetworkStream GetStream()
        {
            if (_stream == null)
            {
                _stream = new NetworkStream(_socket, true);
            }
            return _stream;
        }

        public void Close()
        {
            if (_stream != null) _stream.Close();
            else if (_socket != null) _socket.Close();
            _stream = null;
            _socket = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// SOCKADDR_BTH (packed): family (2 bytes), BTH_ADDR (8), service class id (16), port (4).
        /// </summary>
        private class BluetoothEndPoint : EndPoint
        {
            private readonly ulong _addr;
            private readonly Guid _service;

            public BluetoothEndPoint(ulong addr, Guid service)
            {
                _addr = addr;
                _service = service;
            }

            public override AddressFamily AddressFamily
            {
                get { return AF_BTH; }
            }

            public override SocketAddress Serialize()
            {
                SocketAddress sa = new SocketAddress(AF_BTH, 30);
                byte[] a = BitConverter.GetBytes(_addr);
                for (int i = 0; i < 8; i++) sa[2 + i] = a[i];
                byte[] g = _service.ToByteArray();
                for (int i = 0; i < 16; i++) sa[10 + i] = g[i];
                return sa;
            }

            public override EndPoint Create(SocketAddress socketAddress)
            {
                return this;
            }
        }
    }
}
