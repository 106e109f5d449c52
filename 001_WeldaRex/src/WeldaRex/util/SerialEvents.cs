using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace WeldaRex.util
{
    /// <summary>
    /// Mono on Linux never raises SerialPort.DataReceived: received bytes wait in BytesToRead.
    /// watch polls an open port there and raises the event through the port's own OnDataReceived,
    /// so the handlers the library attaches run as they do on Windows. Elsewhere it does nothing.
    /// </summary>
    public static class SerialEvents
    {
        private static readonly MethodInfo _raise =
            Type.GetType("Mono.Runtime") == null || Environment.OSVersion.Platform != PlatformID.Unix ? null :
            typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);

        public static void watch(SerialPort port)
        {
            if (_raise == null) return;
            var args = (SerialDataReceivedEventArgs)Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
            var t = new Thread(() =>
            {
                // Ends when the port is closed.
                while (port.IsOpen)
                {
                    try
                    {
                        if (port.BytesToRead > 0) _raise.Invoke(port, new object[] { args });
                    }
                    catch (Exception)
                    {
                    }
                    Thread.Sleep(5);
                }
            });
            t.IsBackground = true;
            t.Name = port.PortName;
            t.Start();
        }
    }
}
