using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using WeldaRex.ota_rd;

namespace VELROVIO
{
    /// <summary>
    /// AW_SPP reached through a paired Bluetooth device's serial port, with one staged headset
    /// image file.
    /// </summary>
    public class AW_WIN_SPP : AW_SPP
    {
        /// <summary>
        /// The paired-device list: one "name=port" line per device (port a COM name or a device
        /// path such as /dev/rfcomm0). Taken from the environment variable AW_PAIRED_DEVICES, else
        /// paired_devices.txt beside the program.
        /// </summary>
        public static string PairedDevicesFile = Environment.GetEnvironmentVariable("AW_PAIRED_DEVICES")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "paired_devices.txt");

        private string _headsetImagePath;
        private List<ReadImageFile.ImageInfo> _images;

        public static List<BluetoothDeviceInfo> GetPairedDevices()
        {
            List<BluetoothDeviceInfo> list = new List<BluetoothDeviceInfo>();
            if (!File.Exists(PairedDevicesFile))
            {
                return list;
            }
            string[] ports = SerialPort.GetPortNames();
            foreach (string line in File.ReadAllLines(PairedDevicesFile))
            {
                int i = line.LastIndexOf('=');
                if (i <= 0)
                {
                    continue;
                }
                string port = line.Substring(i + 1).Trim();
                list.Add(new BluetoothDeviceInfo
                {
                    DeviceName = line.Substring(0, i).Trim(),
                    PortName = port,
                    Connected = ports.Contains(port) || File.Exists(port)
                });
            }
            return list;
        }

        public void open(BluetoothDeviceInfo device)
        {
            open(device.PortName);
        }

        /// <summary>
        /// Stages the headset image file that checkImage and update use; null clears it.
        /// </summary>
        public void setAWHeadsetImage1(string path)
        {
            _headsetImagePath = path;
            _images = null;
        }

        /// <summary>
        /// Reads the staged file's images; AW_Exception no_image when none is staged or it holds
        /// none.
        /// </summary>
        public void checkImage()
        {
            if (_headsetImagePath == null)
            {
                throw new AW_Exception(AW_ErrorCode.no_image);
            }
            _images = readImages(File.ReadAllBytes(_headsetImagePath), null);
        }

        public void update()
        {
            if (_images == null)
            {
                checkImage();
            }
            writeImages(_images, false);
        }
    }
}
