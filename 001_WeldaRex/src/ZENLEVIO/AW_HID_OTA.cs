using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VELROVIO;
using WeldaRex;
using WeldaRex.hid;
using WeldaRex.ota_rd;

namespace ZENLEVIO
{
    /// <summary>
    /// The AW receiver (dongle) over USB HID. Local mode talks to the dongle itself, remote mode
    /// to the headset through it. Images are staged per side, then update writes the headset's
    /// first and the dongle's second.
    /// </summary>
    public partial class AW_HID_OTA
    {
        public delegate void HIDUpdateMessageEventHandler(string msg);
        public event HIDUpdateMessageEventHandler onHIDUpdateMessageEvent;

        private LogBinMsg _log = LogBinMsg.getLog();
        private HID _hid = new HID();
        private DeviceObj _dev = new DeviceObj();
        private AW_SPP _ota;
        private byte[] _dongleImage;
        private byte[] _headsetImage1;
        private byte[] _headsetImage2;
        private string _updateStepInfo = "";

        // The version images whose smallest customer version AW_GET_CUST_VERSION_SMALLEST_UINT gives.
        private static readonly string[] VersionImages = {
            AW_SPP.IMAGE_NAME_MCU_CODE, AW_SPP.IMAGE_NAME_DSP_CODE, AW_SPP.IMAGE_NAME_AUDIO_DATA,
            AW_SPP.IMAGE_NAME_DHA_CODE, AW_SPP.IMAGE_NAME_CUST_DEFAULT, AW_SPP.IMAGE_NAME_DSP_PARAM };

        public AW_HID_OTA()
        {
            _ota = new AW_SPP(_dev);
        }

        public ushort VID
        {
            get { return _hid.VID; }
        }

        public ushort PID
        {
            get { return _hid.PID; }
        }

        public bool IsUpdateFailHeadset { get; private set; }
        public bool IsUpdateFailDongle { get; private set; }

        public bool IS_HID_Connected
        {
            get { return _hid.IsConnected; }
        }

        /// <summary>
        /// The receiver's USB chip: Holtek and MXIC bridges answer as the AWTXh and AWTXm kinds.
        /// </summary>
        public bool IS_Holtek
        {
            get { return _hid.getVendorType() == HID.VendorType.AWTXh; }
        }

        public bool IS_MXIC
        {
            get { return _hid.getVendorType() == HID.VendorType.AWTXm; }
        }

        public static List<AW_HID_Info> getHIDInfos()
        {
            return HID_LIST.GetHidDeviceAllListInfo().Select(i => i.to_AW_HID_Info()).ToList();
        }

        public void open(ushort vid, ushort pid)
        {
            close();
            try
            {
                _hid.connect_auto_select(vid, pid);
                _dev.enableHIDMode(_hid);
                // The first command after opening may go unanswered, so it is sent twice.
                if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240u, 1000).IS_OK
                    && !_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240u, 1000).IS_OK)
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
                _hid.close();
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }

        public HID_Mode AW_GET_REMOTE_MODE()
        {
            return _dev.send_REMOTE_GET_MODE(1500);
        }

        public HID_Connection_Status AW_GET_REMOTE_CONNECT_STATUS()
        {
            return _dev.send_REMOTE_GET_CONNECT_STATUS(1500);
        }

        public void AW_SET_REMOTE_MODE(bool is_remote)
        {
            _dev.send_REMOTE_SET_MODE(is_remote, 1200);
            if (!_dev.send_OTA_CMD_IOCTL_READ_MAX_LEN(240u, 2680).IS_OK)
                throw new AW_Exception(AW_ErrorCode.no_response);
            _dev.clearCacheData();
        }

        /// <summary>
        /// Switches only when the device is in the other mode, and reads the mode back.
        /// </summary>
        private void setRemoteMode(bool is_remote)
        {
            if ((AW_GET_REMOTE_MODE() == HID_Mode.Remote) == is_remote)
                return;
            AW_SET_REMOTE_MODE(is_remote);
            if ((AW_GET_REMOTE_MODE() == HID_Mode.Remote) != is_remote)
                throw new Exception("Change to " + (is_remote ? "Remote" : "Local") + " fail");
        }

        public string AW_GET_CUST_VERSION(bool is_headset, string image_name)
        {
            setRemoteMode(is_headset);
            return _ota.AW_GET_CUST_VERSION(image_name);
        }

        /// <summary>
        /// The smallest customer version over the version images the side holds, packed first
        /// byte highest ("3.1.1.14" gives 0x0301010E); 0 when it holds none.
        /// </summary>
        public uint AW_GET_CUST_VERSION_SMALLEST_UINT(bool is_headset)
        {
            setRemoteMode(is_headset);
            uint smallest = 0;
            foreach (string name in VersionImages)
            {
                uint v = _ota.getCustVersionUint(name);
                if (v != 0 && (smallest == 0 || v < smallest))
                {
                    smallest = v;
                }
            }
            return smallest;
        }

        /// <summary>
        /// The edition ID record of the side's MP data, as its text (hex digits, e.g. "1A").
        /// </summary>
        public string AW_READ_EDITION_ID(bool is_headset)
        {
            setRemoteMode(is_headset);
            byte[] data = _dev.send_OTA_CMD_READ_MP_DATA(WeldaRex.enum_struct.MP_Struct.MP_IDS_EDITION_ID);
            return Encoding.UTF8.GetString(data).TrimEnd('\0').Trim();
        }

        public void AW_MMI_DELETE_PAIRED_INFO(bool is_headset)
        {
            setRemoteMode(is_headset);
            if (!_dev.send_MMI_command(MMI_Commands.USR_DEL_PAIRED_INFO, null, 3000))
                throw new AW_Exception(AW_ErrorCode.no_response);
        }

        public void clearAWDongleImage()
        {
            _dongleImage = null;
        }

        public void clearAWHeadsetImage1()
        {
            _headsetImage1 = null;
        }

        public void clearAWHeadsetImage2()
        {
            _headsetImage2 = null;
        }

        public void setAWDongleImage(byte[] image)
        {
            _dongleImage = image;
        }

        public void setAWHeadsetImage1(byte[] image)
        {
            _headsetImage1 = image;
        }

        public bool hasAWImage()
        {
            return _dongleImage != null || _headsetImage1 != null || _headsetImage2 != null;
        }

        public void update()
        {
            update(new AW_ImageName[0]);
        }

        /// <summary>
        /// Writes the named images (all when none are named) of each staged image file.
        /// </summary>
        public void update(AW_ImageName[] names)
        {
            updateImages(names, false);
        }

        /// <summary>
        /// As update, skipping the images the device already holds.
        /// </summary>
        public void update_diff_only()
        {
            updateImages(new AW_ImageName[0], true);
        }

        /// <summary>
        /// The headset goes first, in remote mode, then the dongle in local mode; each step's
        /// progress runs from 0 to 100. A failed step sets its flag and ends the update.
        /// </summary>
        private void updateImages(AW_ImageName[] names, bool is_update_diff)
        {
            IsUpdateFailHeadset = false;
            IsUpdateFailDongle = false;
            foreach (byte[] image in new byte[][] { _headsetImage1, _headsetImage2 })
            {
                if (image == null) continue;
                try
                {
                    updateStep("Heaset", true, image, names, is_update_diff);
                }
                catch (Exception)
                {
                    IsUpdateFailHeadset = true;
                    throw;
                }
            }
            if (_dongleImage != null)
            {
                try
                {
                    updateStep("Dongle", false, _dongleImage, names, is_update_diff);
                }
                catch (Exception)
                {
                    IsUpdateFailDongle = true;
                    throw;
                }
            }
        }

        private void updateStep(string side, bool is_remote, byte[] image, AW_ImageName[] names, bool is_update_diff)
        {
            _updateStepInfo = side + " updating";
            message(_updateStepInfo);
            try
            {
                List<ReadImageFile.ImageInfo> images = AW_SPP.readImages(image, names);
                setRemoteMode(is_remote);
                _ota.writeImages(images, is_update_diff);
                message(side + " update done");
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                message(side + " update fail: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes the USB chip's image (AW_MXIC_Image.ImageData): out of APP mode for the write,
        /// back to APP mode after it. 002 calls it after close, so a closed receiver is opened again.
        /// </summary>
        public void update_usb_mxic(byte[] image)
        {
            if (!_hid.IsConnected) _hid.reconnect();
            setMxicApp(false);
            _hid.MXIC_WriteImage(image);
            setMxicApp(true);
        }

        private void setMxicApp(bool is_app)
        {
            if (_hid.MXIC_GetMode_IsAPP() == is_app)
                return;
            _hid.MXIC_SetMode_APP(is_app);
            if (_hid.MXIC_GetMode_IsAPP() != is_app)
                throw new AW_Exception(AW_ErrorCode.update_usb_fail);
        }

        private void message(string msg)
        {
            if (onHIDUpdateMessageEvent != null)
            {
                onHIDUpdateMessageEvent(msg);
            }
        }

        public int getProgress()
        {
            return _ota.getProgress();
        }

        /// <summary>
        /// The running step: "Heaset updating" or "Dongle updating"; "" before any update.
        /// </summary>
        public string getUpdateStepInfo()
        {
            return _updateStepInfo;
        }
    }
}
