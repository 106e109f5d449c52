/*
 * Holds device IDs and target versus actual firmware versions for an update. The constructor loads
 * IDs, product name and target versions from a resource set. Actual versions and the sameness
 * flags are left at defaults for callers to fill.
 */
using System;
using System.Resources;
using System.Threading;

namespace EvveTix
{
    public class UpdateInfo
    {
        private string strProjectNameCHS;
        private string strProductName;
        public string strVID { get; set; }
        public string strPID { get; set; }
        public string strCMROMVID { get; set; }
        public string strCMROMPID { get; set; }
        public string strTarFlashFWVer { get; set; }
        public string strActFlashFWVer { get; set; }
        public bool iSameFlashVer { get; set; }
        public ushort uTarCMFWVer { get; set; }
        public ushort uActCMFWVer { get; set; }
        public bool iSameCMVer { get; set; }
        public string strTarBTFWVer { get; set; }
        public string strActBTFWVer { get; set; }
        public int iSameBTVer { get; set; }

        /// <summary>
        /// The resource set is opened when the object is created and closed only in the finalizer.
        /// </summary>
        private ResourceSet rs = new ResourceSet(global::EvveTix.Common.resfile);
        public int iDevType = 11;

        ~UpdateInfo()
        {
            rs.Close();
        }

        public UpdateInfo()
        {
            strVID = rs.GetObject("VID").ToString();
            strPID = rs.GetObject("PID").ToString();

            strCMROMVID = rs.GetObject("ROMVID").ToString();
            strCMROMPID = rs.GetObject("ROMPID").ToString();

            strProductName = rs.GetObject("ProductName").ToString();
            // The value is parsed as hexadecimal, e.g. "1A2" gives 418; a missing key makes
            // ToString throw, a non-hex value throws FormatException, and anything above FFFF
            // throws OverflowException.
            uTarCMFWVer = Convert.ToUInt16(rs.GetObject("CMNewFWVer").ToString(), 16);
            strTarFlashFWVer = rs.GetObject("FlashNewVer").ToString();
            strTarBTFWVer = rs.GetObject("BTNewFWVer").ToString();

            strProjectNameCHS = strProductName;
        }

        public string GetProductName()
        {
            // Only the exact zh-CN UI culture gets the fixed Chinese string; every other culture,
            // zh-TW included, gets the resource product name.
            if (Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
                return "雷蛇利维坦巨兽 V2";
            else
                return strProductName;
        }
    }
}
