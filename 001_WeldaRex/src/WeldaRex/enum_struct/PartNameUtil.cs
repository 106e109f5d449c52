/*
 * Maps chip ids to project ids and IC names, and looks up part names in line-based resource text.
 * Each chip check runs in a fixed order and the first match wins, so reordering the checks can
 * change the result for a chip that matches more than one. getProjectId throws on an unknown chip,
 * while getICName and the part-name lookups fall back to hex text. Both getPartName overloads
 * choose a resource list and pass it to the private parser, and both log any exception instead of
 * throwing it.
 */
using System;
using WeldaRex.mmi_db.dao;

namespace WeldaRex.enum_struct
{
    public class PartNameUtil
    {
        /// <summary>
        /// Both 279c and 279d give project_id_279c. These checks come before is279, so is279
        /// decides only for chips that neither of them matches. An unknown chip such as 0x1234
        /// throws with the message "unknow_project_id, chip_id=0x1234".
        /// </summary>
        public static byte getProjectId(uint chip_id)
        {
            if (VersionCheckUtil.is267(chip_id))
            {
                return C_PROJECT.project_id_267c;
            }
            else if (VersionCheckUtil.is267g(chip_id))
            {
                return C_PROJECT.project_id_267g;
            }
            else if (VersionCheckUtil.is279c(chip_id))
            {
                return C_PROJECT.project_id_279c;
            }
            else if (VersionCheckUtil.is279d(chip_id))
            {
                return C_PROJECT.project_id_279c;
            }
            else if (VersionCheckUtil.is279(chip_id))
            {
                return C_PROJECT.project_id_279;
            }
            else if (VersionCheckUtil.is281(chip_id))
            {
                return C_PROJECT.project_id_281;
            }
            else if (VersionCheckUtil.is327(chip_id))
            {
                return C_PROJECT.project_id_327;
            }
            throw new Exception("unknow_project_id, chip_id=0x" + chip_id.ToString("X"));
        }

        /// <summary>
        /// The fallback is unpadded uppercase hex, for example 0xABC gives "0xABC". This chain
        /// checks is279a where getProjectId checks is279d.
        /// </summary>
        public static string getICName(uint chip_id)
        {
            if (VersionCheckUtil.is267(chip_id))
            {
                return "PRU267";
            }
            else if (VersionCheckUtil.is267g(chip_id))
            {
                return "PRU267G";
            }
            else if (VersionCheckUtil.is279c(chip_id))
            {
                return "PRU279C";
            }
            else if (VersionCheckUtil.is279a(chip_id))
            {
                return "PRU279A";
            }
            else if (VersionCheckUtil.is279(chip_id))
            {
                return "PRU279";
            }
            else if (VersionCheckUtil.is281(chip_id))
            {
                return "PRU281";
            }
            else if (VersionCheckUtil.is327(chip_id))
            {
                return "PRU327";
            }
            return "0x" + chip_id.ToString("X");
        }

        /// <summary>
        /// Project ids without their own branch, such as 267c or 327, use the default part_no list.
        /// On any exception this overload logs it and returns an empty string, while the chip
        /// overload returns hex.
        /// </summary>
        public static String getPartName(byte project_id, byte pa_no)
        {
            try
            {
                String part_no_list = Properties.Resources.part_no;

                if (project_id == C_PROJECT.project_id_267g)
                {
                    part_no_list = Properties.Resources.part_no_267g;
                }
                else if (project_id == C_PROJECT.project_id_279)
                {
                    part_no_list = Properties.Resources.part_no_279;
                }
                else if (project_id == C_PROJECT.project_id_279c || project_id == C_PROJECT.project_id_279c_ha || project_id == C_PROJECT.project_id_279c_dongle)
                {
                    part_no_list = Properties.Resources.part_no_279c;
                }
                else if (project_id == C_PROJECT.project_id_281 || project_id == C_PROJECT.project_id_281_dongle)
                {
                    part_no_list = Properties.Resources.part_no_281;
                }
                else if (project_id == C_PROJECT.project_id_281c || project_id == C_PROJECT.project_id_281c_dongle)
                {
                    part_no_list = Properties.Resources.part_no_281c;
                }
                return getPartName(pa_no, part_no_list);
            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
            }
            return "";
        }

        public static String getPartName(uint chip_id, byte pa_no)
        {
            try
            {
                String part_no_list = Properties.Resources.part_no;

                // is281c is tested before is281, so a chip matching both gets the 281c list.
                if (VersionCheckUtil.is279c(chip_id) || VersionCheckUtil.is279d(chip_id))
                {
                    part_no_list = Properties.Resources.part_no_279c;
                }
                else if (VersionCheckUtil.is279(chip_id))
                {
                    part_no_list = Properties.Resources.part_no_279;
                }
                else if (VersionCheckUtil.is267g(chip_id))
                {
                    part_no_list = Properties.Resources.part_no_267g;
                }
                else if (VersionCheckUtil.is281c(chip_id))
                {
                    part_no_list = Properties.Resources.part_no_281c;
                }
                else if (VersionCheckUtil.is281(chip_id))
                {
                    part_no_list = Properties.Resources.part_no_281;
                }
                return getPartName(pa_no, part_no_list);
            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
            }
            return "0x" + pa_no.ToString("X").PadLeft(2, '0');
        }

        /// <summary>
        /// Splits on '\n' and looks only at lines starting with "0x". It parses the first comma
        /// field as hex and returns the trimmed second field, so a line ending in "\r" still
        /// matches cleanly. For example, the line "0x1A,NAME" with pa_no 0x1A gives "NAME".
        /// </summary>
        private static String getPartName(byte pa_no, String part_no_list)
        {
            String[] array = part_no_list.Split('\n');
            foreach (String item in array)
            {
                if (item.StartsWith("0x"))
                {
                    String[] s = item.Split(',');
                    // A line with bad hex, a value above 0xFF or no comma throws here. The public
                    // overloads catch and log that exception.
                    if (Convert.ToByte(s[0].Replace("0x", ""), 16) == pa_no)
                    {
                        return s[1].Trim();
                    }
                }
            }
            // No match gives two-digit uppercase hex, for example pa_no 5 gives "0x05".
            return "0x" + pa_no.ToString("X").PadLeft(2, '0');
        }
    }
}
