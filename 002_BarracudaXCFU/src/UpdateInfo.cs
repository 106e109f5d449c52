using System;
using System.IO;
using System.Threading;

namespace BarracudaXCFU
{
    /// <summary>
    /// Holds device ids, target and current firmware versions and update flags read from the
    /// resource set. Constructing one also sets the matching Common values and rewrites the three
    /// image files on disk.
    /// </summary>
    public class UpdateInfo
    {
        // head, cmd / adata signed to do dll 
        private string strHeadsetVID;
        private string strHeadsetPID;
        private string strHeadsetBLVID;
        private string strHeadsetBLPID;
        private string strDongleVID;
        private string strDonglePID;
        private string strDongleBLVID;
        private string strDongleBLPID;
        private string strProductName;

        // firmware
        private string targetfwver;
        private ushort cxtargetfwver;
        private string actheadsetfwver;
        private string stractdonglefwver;
        private bool bupdatecx;
        private bool bupdateav;
        private bool idonglesamever;
        private bool iheadsetsamever;

        private ushort stractcxfwver;
        private bool icxchipsamever;

        // aw signed top update 
        private string strAWDongleVID;
        private string strAWDonglePID;
        private string strAWDongleNewVer;
        private string strACTAWDongleVer;
        private int iAWdongleVerSame;

        private string strAWHeadsetNewVer;
        private string strACTAWHeadsetVer;
        private int iAWHeadsetVerSame;

        private string strAWUSBNewVer;
        private string strACTAWUSBVer;
        private int iAWUSBVerSame;

        /// <summary>
        /// set get headset vid
        /// </summary>
        public string HeadsetVID
        {
            set { strHeadsetVID = value; }
            get { return strHeadsetVID; }
        }
        /// <summary>
        /// set get headset pid
        /// </summary>
        public string HeadsetPID
        {
            set { strHeadsetPID = value; }
            get { return strHeadsetPID; }
        }
        /// <summary>
        /// set get headset bl vid
        /// </summary>
        public string HeadsetBLVID
        {
            set { strHeadsetBLVID = value; }
            get { return strHeadsetBLVID; }
        }
        /// <summary>
        /// set get headset bl pid
        /// </summary>
        public string HeadsetBLPID
        {
            set { strHeadsetBLPID = value; }
            get { return strHeadsetBLPID; }
        }
        /// <summary>
        /// set get dongle vid
        /// </summary>
        public string DongleVID
        {
            set { strDongleVID = value; }
            get { return strDongleVID; }
        }
        /// <summary>
        /// set get dongle pid
        /// </summary>
        public string DonglePID
        {
            set { strDonglePID = value; }
            get { return strDonglePID; }
        }
        /// <summary>
        /// set get dongle bl vid
        /// </summary>
        public string DongleBLVID
        {
            set { strDongleBLVID = value; }
            get { return strDongleBLVID; }
        }
        /// <summary>
        /// set get dongle bl pid
        /// </summary>
        public string DongleBLPID
        {
            set { strDongleBLPID = value; }
            get { return strDongleBLPID; }
        }
        /// <summary>
        /// set get to do dll devices name
        /// </summary>
        public string ProductName
        {
            // Only under the zh-CN UI culture does the name depend on DonglePID. The match is on
            // the exact resource text, so "536" or "0536 " falls through to the stored name. For
            // "0536", Common.DevEID picks a variant, and any value other than 0x80 or 0x81 gives
            // the base name.
            get {
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "zh-CN") {
                    if (this.strDonglePID == "0528") {
                        return "旋风黑鲨 V2 专业版";
                    } else if (this.strDonglePID == "0536") {
                        if (Common.DevEID == 0x80)
                        {
                            return "梭鱼 X 粉晶版";
                        }
                        else if (Common.DevEID == 0x81)
                        {
                            return "梭鱼 X 水银版";
                        }
                        else
                        {
                            return "梭鱼 X";
                        }
                    } else {
                        return this.strProductName;
                    }
                } else {
                    return this.strProductName;
                }

                
            }
            // The setter stores the raw name, but the getter may return a localized one, so a
            // value that is set is not always the value read back.
            set { strProductName = value; }
        }
        /// <summary>
        /// set get target fw version
        /// </summary>
        public string TargetFWVer
        {
            set { targetfwver = value; }
            get { return targetfwver; }
        }
        /// <summary>
        ///  set get cx target fw version
        /// </summary>
        public ushort CXTargetFWVer
        {
            set { cxtargetfwver = value; }
            get { return cxtargetfwver; }
        }
        /// <summary>
        /// set get fw type
        /// </summary>
        public int FWType
        {
            set { ifwtype = value; }
            get { return ifwtype; }
        }

        //////////////////////// act fw
        ///
        /// <summary>
        /// set get headset fw
        /// </summary>
        public string ActHeadsetVer
        {
            set { actheadsetfwver = value; }
            get { return actheadsetfwver; }
        }
        /// <summary>
        /// set get dongle fw
        /// </summary>
        public string ActDongleVer
        {
            set { stractdonglefwver = value; }
            get { return stractdonglefwver; }
        }
        /// <summary>
        /// set get update cx
        /// </summary>
        public bool UpdateCX
        {
            set { bupdatecx = value; }
            get { return bupdatecx; }
        }
        /// <summary>
        /// set get update av
        /// </summary>
        public bool UpdateAV
        {
            set { bupdateav = value; }
            get { return bupdateav; }
        }
        /// <summary>
        /// set get dongle version same
        /// </summary>
        public bool DongleVerSame
        {
            set { idonglesamever = value; }
            get { return idonglesamever; }
        }
        /// <summary>
        /// set get headset version same
        /// </summary>
        public bool HeadsetVerSame
        {
            set { iheadsetsamever = value; }
            get { return iheadsetsamever; }
        }

        /// <summary>
        /// set get cx fw version
        /// </summary>
        public ushort ActCXVer
        {
            set { stractcxfwver = value; }
            get { return stractcxfwver; }
        }
        /// <summary>
        /// set get cx ver same
        /// </summary>
        public bool DongleCXVerSame
        {
            set { icxchipsamever = value; }
            get { return icxchipsamever; }
        }

        ///// aw USB info signed to aw to do dll 
        /// <summary>
        /// set get aw dongle vid
        /// </summary>
        public string AWDongleVID
        {
            set { strAWDongleVID = value; }
            get { return strAWDongleVID; }
        }
        /// <summary>
        /// set get aw dongle pid
        /// </summary>
        public string AWDonglePID
        {
            set { strAWDonglePID = value; }
            get { return strAWDonglePID; 
            }
        }
        /// <summary>
        /// set get aw dongle file name
        /// </summary>
        public string AWDongleNewVer
        {
            set { strAWDongleNewVer = value; }
            get { return strAWDongleNewVer; }
        }
        /// <summary>
        /// set get aw dongle act fw name
        /// </summary>
        public string ActAWDongleVer
        {
            set { strACTAWDongleVer = value; }
            get { return strACTAWDongleVer; }
        }
        /// <summary>
        /// set get aw dongle ver same
        /// </summary>
        public int AWDongleVerSame
        {
            set { iAWdongleVerSame = value; }
            get { return iAWdongleVerSame; }
        }

        //////////////////aw Headset info signed to aw to do dll

        /// <summary>
        /// get get aw headset file name
        /// </summary>
        public string AWHeadsetNewVer
        {
            set { strAWHeadsetNewVer = value; }
            get { return strAWHeadsetNewVer; }
        }
        /// <summary>
        /// set get aw headset act name
        /// </summary>
        public string ActAWHeadsetVer
        {
            set { strACTAWHeadsetVer = value; }
            get { return strACTAWHeadsetVer; }
        }
        /// <summary>
        /// set get aw headset ver same
        /// </summary>
        public int AWHeadsetVerSame
        {
            set { iAWHeadsetVerSame = value; }
            get { return iAWHeadsetVerSame; }
        }

        /// <summary>
        /// set get aw usb name
        /// </summary>
        public string AWUSBNewVer
        {
            set { strAWUSBNewVer = value; }
            get { return strAWUSBNewVer; }
        }
        /// <summary>
        /// set get aw usb act name
        /// </summary>
        public string ActAWUSBVer
        {
            set { strACTAWUSBVer = value; }
            get { return strACTAWUSBVer; }
        }
        /// <summary>
        /// set get aw usb ver same
        /// </summary>
        public int AWUSBVerSame
        {
            set { iAWUSBVerSame = value; }
            get { return iAWUSBVerSame; }
        }

        private ushort uDataPacketSize = 8;     // 8 dwords = 32 bytes  
        private ushort uPageSize = 512;        // byte
        /// <summary>
        /// Overwritten in the constructor from the FWType resource. A missing key yields 0 because
        /// Convert.ToInt32(null) returns 0.
        /// </summary>
        private int ifwtype = 0;             // 0 targetfw , 1 boot, 2 bootload, 3 mocule , 4 dualbank, 5 dualbo dualmo, 6 dualbo sigmo
        public bool bparingtool = false;

        public UpdateInfo()
        {

            // Every key read below with GetObject(...).ToString() is required: a missing key
            // returns null and the ToString call throws.
            System.Resources.ResourceSet resSet = new System.Resources.ResourceSet(Common.resfile);

            // Convert.ToBoolean(null) is false, so a missing DummyUpdater key turns dummy mode
            // off. A string value must read "True" or "False".
            Common.fordummy = Convert.ToBoolean(resSet.GetObject("DummyUpdater"));

            // Each id is kept twice: the string as written in the resource, used for text
            // comparison as in ProductName, and a hex parse in Common. For example, "0536" becomes
            // 0x536 = 1334.
            this.strHeadsetVID = resSet.GetObject("HeadsetVID").ToString();
            Common.headsetvid = Convert.ToUInt32(this.strHeadsetVID, 16);
            this.strHeadsetPID = resSet.GetObject("HeadsetPID").ToString();
            Common.headsetpid = Convert.ToUInt32(this.strHeadsetPID, 16);
            this.strHeadsetBLVID = resSet.GetObject("HeadsetBLVID").ToString();
            Common.headsetblvid = Convert.ToUInt32(this.strHeadsetBLVID, 16);
            this.strHeadsetBLPID = resSet.GetObject("HeadsetBLPID").ToString();
            Common.headsetblpid = Convert.ToUInt32(this.strHeadsetBLPID, 16);

            this.strDongleVID = resSet.GetObject("DongleVID").ToString();
            Common.donglevid = Convert.ToUInt32(this.strDongleVID, 16);
            this.strDonglePID = resSet.GetObject("DonglePID").ToString();
            Common.donglepid = Convert.ToUInt32(this.strDonglePID, 16);
            this.strDongleBLVID = resSet.GetObject("DongleBLVID").ToString();
            Common.dongleblvid = Convert.ToUInt32(this.strDongleBLVID, 16);
            this.strDongleBLPID = resSet.GetObject("DongleBLPID").ToString();
            Common.dongleblpid = Convert.ToUInt32(this.strDongleBLPID, 16);

            this.strProductName = resSet.GetObject("ProductName").ToString();
            this.ifwtype = Convert.ToInt32(resSet.GetObject("FWType"));

            this.targetfwver = resSet.GetObject("NewFWVer").ToString();
            // Only the exact value 1 enables an update; 0, 2 or a missing key all give false.
            if (Convert.ToInt32(resSet.GetObject("UpdateAV")) == 1)
                this.bupdateav = true;
            else
                this.bupdateav = false;

            if (Convert.ToInt32(resSet.GetObject("UpdateCX")) == 1)
                this.bupdatecx = true;
            else
                this.bupdatecx = false;

            // CXNewFWVer is the only optional version. It is parsed as decimal text, so "1234"
            // gives 1234, and values above 65535 throw OverflowException. When it is absent the
            // target is 0.
            if (resSet.GetObject("CXNewFWVer") != null)
                this.cxtargetfwver = Convert.ToUInt16(resSet.GetObject("CXNewFWVer").ToString());
            else
                this.cxtargetfwver = 0x00;

            ///// aw USB info signed in do dll 
            this.strAWDongleVID = resSet.GetObject("AWDongleVID").ToString();
            this.strAWDonglePID = resSet.GetObject("AWDonglePID").ToString();
            this.strAWDongleNewVer = resSet.GetObject("AWDongleNewVer").ToString();

            this.strAWHeadsetNewVer = resSet.GetObject("AWHeadsetNewVer").ToString();

            this.strAWUSBNewVer = resSet.GetObject("AWUSBNewVer").ToString();

            // All three old images are deleted before any new one is written, so if unpacking
            // throws partway, the later files are missing rather than stale.
            if (File.Exists(Common.AWDongleFWFile))
            {
                File.Delete(Common.AWDongleFWFile);
            }
            if (File.Exists(Common.AWHeadsetFWFile))
            {
                File.Delete(Common.AWHeadsetFWFile);
            }
            if (File.Exists(Common.AWUSBFWFile))
            {
                File.Delete(Common.AWUSBFWFile);
            }

            // The image is rebuilt from numbered sectors AWDongleFWSector0, 1, 2 and so on, until
            // the byte count reaches the declared file size. Each sector is written whole, so a
            // size of 1000 with 512-byte sectors reads two sectors and writes 1024 bytes.
            FileStream fs = new FileStream(Common.AWDongleFWFile, System.IO.FileMode.Create);
            BinaryWriter w = new BinaryWriter(fs);
            long lawdonglefilesize = 0;
            // A missing size key gives 0, so no sector is read and the file is left empty. A
            // sector missing before the size is reached casts to a null byte[], and .Length
            // throws.
            lawdonglefilesize = Convert.ToInt64(resSet.GetObject("AWDongleFileSize"));
            long lcount = 0;
            int ildescid = 0;
            for (int icid = 0; lcount < lawdonglefilesize; icid++)
            {
                var dewqbytes = (byte[])resSet.GetObject("AWDongleFWSector" + ildescid.ToString()); ildescid++;
                lcount = lcount + dewqbytes.Length;
               
                w.Write(dewqbytes);
            }
            w.Close();
            fs.Close();


            // Same sector scheme with the AWHeadset keys. The size and counters are reset first so
            // the dongle image's count does not carry over.
            FileStream fsheadset = new FileStream(Common.AWHeadsetFWFile, System.IO.FileMode.Create);
            BinaryWriter wheadset = new BinaryWriter(fsheadset);

            lawdonglefilesize = 0;
            lawdonglefilesize = Convert.ToInt64(resSet.GetObject("AWHeadsetFileSize"));
            lcount = 0;
            ildescid = 0;
            for (int icid = 0; lcount < lawdonglefilesize; icid++)
            {
                var dewqbytes = (byte[])resSet.GetObject("AWHeadsetFWSector" + ildescid.ToString()); ildescid++;
                lcount = lcount + dewqbytes.Length;

                wheadset.Write(dewqbytes);
            }
            wheadset.Close();
            fsheadset.Close();


            // Same again for the USB image with the AWUSB keys.
            FileStream fsusb = new FileStream(Common.AWUSBFWFile, System.IO.FileMode.Create);
            BinaryWriter wusb = new BinaryWriter(fsusb);
     
            lawdonglefilesize = 0;
            lawdonglefilesize = Convert.ToInt64(resSet.GetObject("AWUSBFileSize"));
            lcount = 0;
            ildescid = 0;
            for (int icid = 0; lcount < lawdonglefilesize; icid++)
            {
                var dewqbytes = (byte[])resSet.GetObject("AWUSBFWSector" + ildescid.ToString()); ildescid++;
                lcount = lcount + dewqbytes.Length;

                wusb.Write(dewqbytes);
            }
            wusb.Close();
            fsusb.Close();
            // The resource set stays open until all three images are written, since every sector
            // is read from it.
            resSet.Close();

        }
    }
}
