using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex;
using WeldaRex.ota_rd;

namespace VELROVIO
{
    /// <summary>
    /// AW OTA commands over an open DeviceObj (a serial port here; AW_HID_OTA hands in its HID
    /// one): GRS status, customer versions by image name, and writing an image file's images
    /// with progress.
    /// </summary>
    public class AW_SPP
    {
        public const string IMAGE_NAME_MCU_CODE = "MCU_CODE";
        public const string IMAGE_NAME_DSP_CODE = "DSP_CODE";
        public const string IMAGE_NAME_AUDIO_DATA = "AUDIO_DATA";
        public const string IMAGE_NAME_DHA_CODE = "DHA_CODE";
        public const string IMAGE_NAME_CUST_DEFAULT = "CUST_DEFAULT";
        public const string IMAGE_NAME_DSP_PARAM = "DSP_PARAM";

        /// <summary>
        /// Same values as WeldaRex.GRS_STATUS, which the device reply is read into.
        /// </summary>
        public enum GRS_STATUS
        {
            Standalone_L,
            Standalone_R,
            GRS_L,
            GRS_R,
            Unknow
        }

        private LogBinMsg _log = LogBinMsg.getLog();
        private DeviceObj _dev;
        // Bytes of the images the running (or last) write sends; getProgress relates the
        // device's loaded count to it.
        private int _updateTotal = 0;

        public AW_SPP() : this(new DeviceObj())
        {
        }

        internal AW_SPP(DeviceObj dev)
        {
            _dev = dev;
        }

        internal DeviceObj Device { get { return _dev; } }

        public void open(string com, int baudrate = 921600)
        {
            try
            {
                if (_dev.isOpen())
                {
                    _dev.close(false);
                }
                _dev.openSPP(com, baudrate, true);
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(640u, 2680).IS_OK)
                {
                    throw new AW_Exception(AW_ErrorCode.no_response);
                }
            }
            catch (Exception)
            {
                close();
                throw;
            }
        }

        public void close()
        {
            try
            {
                _dev.close(false);
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }

        public bool isOpen()
        {
            return _dev.isOpen();
        }

        public GRS_STATUS AW_SPP_GET_GRS_STATUS()
        {
            return (GRS_STATUS)_dev.send_OTA_CMD_GRS_STATUS();
        }

        /// <summary>
        /// The dotted customer version of one image (IMAGE_NAME_*), e.g. "3.1.1.14"; "" when the
        /// device holds none for it.
        /// </summary>
        public string AW_GET_CUST_VERSION(string imageName)
        {
            return _dev.readCustomer_Defined_Version(getSignature(imageName));
        }

        /// <summary>
        /// The four version bytes packed first byte highest ("3.1.1.14" gives 0x0301010E); 0 when
        /// the device holds none for the image.
        /// </summary>
        internal uint getCustVersionUint(string imageName)
        {
            byte[] raw = _dev.readCustomer_Defined_Version_bytes(getSignature(imageName));
            if (raw.Length < 4 || BitConverter.ToInt32(raw, 0) == -1)
            {
                return 0;
            }
            return ((uint)raw[0] << 24) | ((uint)raw[1] << 16) | ((uint)raw[2] << 8) | raw[3];
        }

        private static byte[] getSignature(string imageName)
        {
            FileSystemTable.ImageName name = (FileSystemTable.ImageName)Enum.Parse(typeof(FileSystemTable.ImageName), imageName);
            return ImageSignature.getImageSignature(name);
        }

        /// <summary>
        /// The images of an image file, all of them or those named; AW_Exception no_image when it
        /// holds none.
        /// </summary>
        internal static List<ReadImageFile.ImageInfo> readImages(byte[] file, AW_ImageName[] names)
        {
            List<ReadImageFile.ImageInfo> images = new ReadImageFile(file).getImageListByteName(names);
            if (images.Count == 0)
            {
                throw new AW_Exception(AW_ErrorCode.no_image);
            }
            return images;
        }

        /// <summary>
        /// Writes the images through OTA; with is_update_diff an image the device already holds
        /// (same CRC) is skipped. getProgress follows it from 0 to 100.
        /// </summary>
        internal void writeImages(List<ReadImageFile.ImageInfo> images, bool is_update_diff)
        {
            _updateTotal = images.Sum(ii => ii.data.Length);
            _dev.writeFlashOTA2(images, is_update_diff);
        }

        public int getProgress()
        {
            if (_updateTotal <= 0)
            {
                return 0;
            }
            int progress = (int)(_dev.LoadedCount * 100L / _updateTotal);
            return progress > 100 ? 100 : progress;
        }
    }
}
