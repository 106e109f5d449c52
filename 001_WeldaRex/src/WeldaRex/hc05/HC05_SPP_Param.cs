/*
 * Holds settings with defaults; copy returns a new object with the same four field values, so
 * later changes to the copy leave the source unchanged.
 */
using System;

namespace WeldaRex.hc05
{
    public class HC05_SPP_Param
    {
        public HC05_SPP_Param copy()
        {
            HC05_SPP_Param np = new HC05_SPP_Param();
            np.PSWD = this.PSWD;
            np.INQM_param_scan_number = this.INQM_param_scan_number;
            np.INQM_param_scan_time = this.INQM_param_scan_time;
            np.CLASS = this.CLASS;
            return np;
        }


        public String PSWD = "0000";
        public int INQM_param_scan_number = 3;
        public int INQM_param_scan_time = 5;
        public String CLASS = "0";
    }
}
