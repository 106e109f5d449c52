/*
 * Classifies chips and firmware images by number and rejects mismatched pairs. An image version is
 * six dot-separated bytes whose first byte names the project and second the main variant; chip ids
 * are 32-bit values tested either for an exact value or against an inclusive family range. The
 * is...image predicates parse with getCodeVersion and answer false on a wrong part count, while
 * the check and match methods parse with toCodeVersion, which throws instead.
 * checkChipImageVersion, checkImageData and checkHWAIF report a mismatch by throwing;
 * isChipIdMCUCodeMatch and the predicates return false.
 */
using System;
using WeldaRex.mmi_db.dao;

namespace WeldaRex.enum_struct
{
    public class VersionCheckUtil
    {
        /// <summary>
        /// Values for the first version byte, the project.
        /// </summary>
        public const byte image_version_prj_267 = 1;//dongle
        public const byte image_version_prj_279 = 2;//headset
        public const byte image_version_prj_281 = 3;
        public const byte image_version_prj_327 = 4; //adapter dongle, headset

        /// <summary>
        /// Values for the second version byte; the same numbers recur across families (279C and
        /// 281C main are both 2, 281 and 327 main are both 1), so they only mean something together
        /// with the first byte.
        /// </summary>
        public const byte image_version_MAIN_279C = 2;
        public const byte image_version_MAIN_279C_dongle = 100;//0x64
        public const byte image_version_MAIN_279C_adapter = 101;//0x65
        public const byte image_version_MAIN_279C_ha = 200;//0xC8

        public  const byte image_version_MAIN_281=1;
        public const byte image_version_MAIN_281C = 2;
        public const byte image_version_MAIN_281_dongle = 100;
        public  const byte image_version_MAIN_281C_dongle=101;//0x65


        public const byte image_version_MAIN_327=1;
        public  const byte image_version_MAIN_327_dongle=100;

        /// <summary>
        /// Maps an ECO number for database lookup: for the 279c project ECO 3 becomes 2, for the
        /// 281 project ECO 1 becomes 0, and every other pair is returned unchanged.
        /// </summary>
        public static byte getDatabaseECO(byte project_id ,byte eco) {
            if (project_id == C_PROJECT.project_id_279c) {
                if (eco == 3) {
                    return 2;
                }
            }else if (project_id == C_PROJECT.project_id_281) {
                if (eco == 1) {
                    return 0;
                }
            }

            return eco;
        }

        /// <summary>
        /// True only for part ids 147 and 149.
        /// </summary>
        public static bool is281AncPartNumber(byte part_id) { return part_id == 147 || part_id==149; }

        public static readonly uint CHIP_ID_VERSION_C = 0x02671111;
        public static readonly uint CHIP_ID_VERSION_G = 0x02671222; //FM04 security boot
        /// <summary>
        /// The min and max bounds are inclusive, and each A constant equals the min of its family,
        /// so is279, is281 and is327 also accept the A chips.
        /// </summary>
        public static readonly uint CHIP_ID_VERSION_279_min = 0x02790000;
        public static readonly uint CHIP_ID_VERSION_279_max = 0x02799999;
        public static readonly uint CHIP_ID_VERSION_279_A = 0x02790000; //Mp1
        public static readonly uint CHIP_ID_VERSION_279_C = 0x02791111; //MP2
        public static readonly uint CHIP_ID_VERSION_279_D = 0x02791112; //MP3
        public static readonly uint CHIP_ID_VERSION_281_min = 0x02810000;
        public static readonly uint CHIP_ID_VERSION_281_max = 0x02819999;
        public static readonly uint CHIP_ID_VERSION_281_A = 0x02810000;
        public static readonly uint CHIP_ID_VERSION_281_C = 0x02811011;
        public static readonly uint CHIP_ID_VERSION_327_min = 0x03270000;
        public static readonly uint CHIP_ID_VERSION_327_max = 0x03279999;
        public static readonly uint CHIP_ID_VERSION_327_A = 0x03270000;
        /// <summary>
        /// Threshold 1.3.0.0.0.0 used by isImageFormatAWDC(byte[]): MCU versions at or above it
        /// count as AWDC format.
        /// </summary>
        public static readonly byte[] MCU_VERSION_IMAGE_FORMAT_AWDC = new byte[] { 1, 3, 0, 0, 0, 0 };

        /// <summary>
        /// The crc32 sum algorithm contans zlib and stm32 crc32 primitive
        /// </summary>
        public static readonly ushort FORMAT_VERSION_CRC32 = 5;

        /// <summary>
        /// Branch order matters: is281image also accepts the 281C variants, so the 281C tests come
        /// first, and is267image accepts any two-part string, so the 267G test comes first. A 279
        /// image whose main byte is not 2, 100 or 200 reaches no branch and throws Unknown Image
        /// Version.
        /// </summary>
        public static void checkChipImageVersion(uint chip_id,string image_version) {
            if (is327image(image_version)) {
                if (!is327(chip_id)) { throw new Exception("DUT Not PAU20xx Series"); }
            }
            else if (is279Cimage(image_version)) {
                // A 279C-family image runs on either the C or the D chip.
                if ((!is279c(chip_id)) && (!is279d(chip_id))) {
                    throw new Exception("DUT Not PAU18xx Series");
                }
            }else if (is281Cimage(image_version) || is281Cimage_dongle(image_version)) {
                if (!is281c(chip_id)) { throw new Exception("DUT Not PAU17xxx/PAU19xxx Series"); }
            }else if (is281image(image_version)) {
                if (!is281(chip_id)) { throw new Exception("DUT Not PAU17xx/PAU19xx Series"); }
            }else if (is267Gimage(image_version)) {
                if (!is267g(chip_id)) { throw new Exception("DUT Not PAU16xx(G) Series"); }    
            }else if (is267image(image_version)) {
                if (!is267(chip_id)) { throw new Exception("DUT Not PAU16xx(F) Series"); }
            }else {
                throw new Exception("Unknown Image Version : " + image_version);
            }

        }

        /// <summary>
        /// Both versions must have six parts, or toCodeVersion throws; only byte index 3 is
        /// compared, so 2.2.0.5.1.0 and 2.2.0.5.3.9 pass while 2.2.0.4.1.0 against 2.2.0.5.1.0
        /// throws.
        /// </summary>
        public static void checkHWAIF(string mcu_version, string dsp_version) {
            byte[] mcu_code = toCodeVersion(mcu_version);
            byte[] dsp_code = toCodeVersion(dsp_version);
            if (mcu_code[3] != dsp_code[3]) //hwaif
            {
                throw new Exception("'MCU and DSP HWAIF Version' must be the same, MCU_version=" + mcu_version + ", DSP_version=" + dsp_version);
            }
        }

        /// <summary>
        /// Chip C must have no code header; chip G needs a code header and any format except 5
        /// (FORMAT_VERSION_CRC32); every other chip needs a code header and format 5.
        /// </summary>
        public static void checkImageData(img_header_data_t t, uint chip_id) {
            if (chip_id == CHIP_ID_VERSION_C) {
                if (t.code_header != null) {
                    throw new Exception( "image_header_format_not_match");
                }
            }else if (chip_id == CHIP_ID_VERSION_G) {
                if (t.code_header == null) {
                    throw new Exception("image_header_format_not_match");
                }
                if (t.format_version == FORMAT_VERSION_CRC32) {
                    throw new Exception("image_format_not_match");
                }
            }
            else
            {
                if (t.code_header == null)
                {
                    throw new Exception("image_header_format_not_match");
                }
                if (t.format_version != FORMAT_VERSION_CRC32)
                {
                    throw new Exception("image_format_not_match");
                }
            }
        }

        /// <summary>
        /// Branches are tried in order: the exact 267 ids need project 1 with main 2 or 3; 279C/D
        /// chips need project 2 with main 2, 100, 101 or 200; the 279 A chip needs main 1; any
        /// other 279 chip only needs project 2; the 281C chip checks the main byte alone (2 or
        /// 101); other 281 chips need project 3 with main 1 or 100; 327 chips need project 4 only.
        /// Unknown chips give false.
        /// </summary>
        public static bool isChipIdMCUCodeMatch(uint chip_id,string muc_version)
        {
            byte[] code_v = toCodeVersion(muc_version);

            if (chip_id == CHIP_ID_VERSION_C)
            {
                return code_v[0] == image_version_prj_267 && code_v[1] == 2;
            }
            else if (chip_id == CHIP_ID_VERSION_G)
            {
                return code_v[0] == image_version_prj_267 && code_v[1] == 3;
            }
            else if (is279c(chip_id) || is279d(chip_id))
            {
                return code_v[0] == image_version_prj_279 && (code_v[1] == image_version_MAIN_279C || code_v[1] == image_version_MAIN_279C_dongle || code_v[1] == image_version_MAIN_279C_adapter||code_v[1]==image_version_MAIN_279C_ha);
            }
            else if (chip_id == CHIP_ID_VERSION_279_A)
            {
                return code_v[0] == image_version_prj_279 && code_v[1] == 1;
            }
            else if (is279(chip_id))
            {
                return code_v[0] == image_version_prj_279;
            }
            else if (is281c(chip_id))
            {
                return code_v[1] == image_version_MAIN_281C || code_v[1] == image_version_MAIN_281C_dongle;
            }
            else if (is281(chip_id))
            {
                return code_v[0] == image_version_prj_281 && (code_v[1] == image_version_MAIN_281 || code_v[1] == image_version_MAIN_281_dongle);
            }
            else if (is327(chip_id))
            {
                return code_v[0] == image_version_prj_327;
            }

            return false;
        }

        /// <summary>
        /// Range tests cover every id in the family, so is327, is281 and is279 are also true for
        /// the revisions tested exactly below.
        /// </summary>
        public static bool is327(uint chip_id)
        {
            return chip_id >= CHIP_ID_VERSION_327_min && chip_id <= CHIP_ID_VERSION_327_max;
        }

        public static bool is281(uint chip_id) {
            return chip_id >= CHIP_ID_VERSION_281_min && chip_id <= CHIP_ID_VERSION_281_max;
        }

        /// <summary>
        /// Tests equality with CHIP_ID_VERSION_281_A, the lowest id of the 281 range.
        /// </summary>
        public static bool is281b(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_281_A;
        }

        public static bool is281c(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_281_C;
        }

        public static bool is279(uint chip_id)
        {
            return chip_id >= CHIP_ID_VERSION_279_min && chip_id <= CHIP_ID_VERSION_279_max;
        }

        public static bool is279c(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_279_C;
        }

        public static bool is279d(uint chip_id)
        {
            return chip_id == CHIP_ID_VERSION_279_D;
        }

        public static bool is279a(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_279_A;
        }

        public static bool is267g(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_G;
        }

        public static bool is267(uint chip_id) {
            return chip_id == CHIP_ID_VERSION_C;
        }

        public static  bool is267image(string image_version)
        {
            // Any string with exactly two dot-separated parts counts as a 267 image without
            // further parsing; this test must come before getCodeVersion, which returns null for
            // two parts.
            if (image_version.Split('.').Length == 2) { return true; } //support srec image

            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_267 && v[1] == 2;
        }

        public static bool is267Gimage(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_267 && v[1] == 3; //headset security boot
        }

        public static bool is279image(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_279;
        }

        /// <summary>
        /// headset // dongle // ha
        /// </summary>
        public static bool is279Cimage(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            // Accepts main 2, 100 and 200 but not the adapter value 101, which
            // isChipIdMCUCodeMatch does accept for 279C/D chips.
            return v[0] == image_version_prj_279 && (v[1] == image_version_MAIN_279C || v[1] == image_version_MAIN_279C_dongle||v[1]== image_version_MAIN_279C_ha);
        }

        public static bool is327Aimage_headset(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_327 && v[1] == image_version_MAIN_327;
        }

        public static bool is327Aimage_dongle(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_327 && v[1] == image_version_MAIN_327_dongle;
        }

        /// <summary>
        /// headset
        /// </summary>
        public static bool is279Cimage_headset(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_279 && v[1] == image_version_MAIN_279C;
        }

        public static bool is279Cimage_dongle(string image_version){
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_279 && v[1] == image_version_MAIN_279C_dongle;
        }

        public static bool is279Cimage_adapter(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_279 && v[1] == image_version_MAIN_279C_adapter;
        }

        public static bool is279Cimage_ha(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_279 && v[1] == image_version_MAIN_279C_ha;
        }

        public static bool is281image_dongle(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_281 && v[1] == image_version_MAIN_281_dongle;
        }

        /// <summary>
        /// headset // dongle
        /// </summary>
        public static bool is281image(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            // Accepts all four 281 main values, including the 281C ones, so it is true wherever
            // is281Cimage or is281Cimage_dongle is.
            return v[0] == image_version_prj_281 && (v[1] == image_version_MAIN_281 || v[1]== image_version_MAIN_281C || v[1]== image_version_MAIN_281_dongle|| v[1] == image_version_MAIN_281C_dongle);
        }

        public static bool is281Cimage(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_281 && (v[1] == image_version_MAIN_281C);
        }
        public static bool is281Cimage_dongle(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_281 && (v[1] == image_version_MAIN_281C_dongle);
        }

        /// <summary>
        /// Same test as is281Cimage.
        /// </summary>
        public static bool is281Cimage_headset(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_281 && (v[1] == image_version_MAIN_281C);
        }

        /// <summary>
        /// adapter // dongle // headset
        /// </summary>
        public static bool is327image(string image_version) {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_327 && (v[1] == image_version_MAIN_327|| v[1]== image_version_MAIN_327_dongle);
        }

        /// <summary>
        /// Checked in the order 327, 281, 279, 267G; a 267 image without the G variant and any
        /// unknown version throw.
        /// </summary>
        public static WeldaRex.anc_tuning_2020.manual.ICType getICType(string image_version) {
            if (is327image(image_version)) {
                return anc_tuning_2020.manual.ICType.PRU327;
            }else if (is281image(image_version)) {
                return anc_tuning_2020.manual.ICType.PRU281;
            }else if(is279image(image_version)){
                return anc_tuning_2020.manual.ICType.PRU279;
            }else if (is267Gimage(image_version)) {
                return anc_tuning_2020.manual.ICType.PRU267;
            }
            throw new Exception("unknown_type : image_version="+ image_version);
        }

        public static bool is281image_headset(string image_version)
        {
            byte[] v = getCodeVersion(image_version);
            if (v == null) { return false; }
            return v[0] == image_version_prj_281 && (v[1] == image_version_MAIN_281);
        }

        /// <summary>
        /// The project predicates compare against ids from C_PROJECT, grouping each family's
        /// variant ids.
        /// </summary>
        public static bool is327project(byte project_id) {
            return project_id == C_PROJECT.project_id_327 || project_id == C_PROJECT.project_id_327_dongle;
        }

        public static bool is281project(byte project_id) {
            return project_id == C_PROJECT.project_id_281 || project_id == C_PROJECT.project_id_281_dongle || project_id == C_PROJECT.project_id_281c || project_id == C_PROJECT.project_id_281c_dongle;
        }

        public static bool is281cproject(byte project_id) {
            return project_id == C_PROJECT.project_id_281c || project_id == C_PROJECT.project_id_281c_dongle;
        }

        public static bool is279cproject(byte project_id) {
            return project_id == C_PROJECT.project_id_279c || project_id == C_PROJECT.project_id_279c_dongle || project_id == C_PROJECT.project_id_279c_adapter || project_id == C_PROJECT.project_id_279c_ha;
        }

        /// <summary>
        /// Both lookups are delegated to ProjectTable.
        /// </summary>
        public static string getImageVersionFormat(byte project_id)
        {
            return ProjectTable.getImageVersionFormat(project_id);
        }
        public static byte toProjectId(string image_verison)
        {
            return ProjectTable.toProjectId(image_verison);
        }

        /// <summary>
        /// True only when both versions are project 2 and each has main 2 or 200, e.g. 2.2.x and
        /// 2.200.x match while 2.100.x does not; both strings must have six parts or toCodeVersion
        /// throws.
        /// </summary>
        public static bool isCodeVersionMatchFirst2_HA(string version1, string version2) {
            byte[] ver1 = toCodeVersion(version1);
            byte[] ver2 = toCodeVersion(version2);

            if (ver1[0] != image_version_prj_279) { return false; }
            if (ver2[0] != image_version_prj_279) { return false; }

            return (ver1[1]== image_version_MAIN_279C || ver1[1]== image_version_MAIN_279C_ha) && 
                (ver2[1]== image_version_MAIN_279C || ver2[1]== image_version_MAIN_279C_ha);
        }

        /// <param name="version1">system setting</param>
        /// <param name="version2">image file</param>
        public static bool isCodeVersionMatchFirst2(string version1 , string version2) {
            // version1 must have six parts; if version2 does not (such as a two-part srec
            // version), the result is true only when version1 is project 1 with main 2, otherwise
            // the first two bytes must be equal.
            byte[] ver1 = toCodeVersion(version1);
            byte[] ver2 = getCodeVersion(version2);
            if (ver2 == null) {
                return (ver1[0] == image_version_prj_267) && (ver1[1] == 2);
            }

            return (ver1[0] == ver2[0] && ver1[1] == ver2[1]);
        }

        /// <summary>
        /// Splits on dots and returns null when there are not exactly six parts; each part goes
        /// through Convert.ToByte, so a non-numeric part or one over 255 still throws. For example
        /// 2.100.0.1.3.7 gives {2,100,0,1,3,7}.
        /// </summary>
        public static byte[] getCodeVersion(string version_str)
        {
            string[] v = version_str.Split('.');
            byte[] b = new byte[v.Length];

            if (v.Length != 6)
            {
                return null;
            }

            for (int i = 0; i < v.Length; i++)
            {
                b[i] = Convert.ToByte(v[i]);
            }

            return b;
        }

        /// <summary>
        /// Same parse as getCodeVersion, but a wrong part count throws image version length error
        /// instead of returning null.
        /// </summary>
        public static byte[] toCodeVersion(string version_str)
        {
            string[] v = version_str.Split('.');
            byte[] b = new byte[v.Length];

            if (v.Length != 6)
            {
                throw new Exception("image version length error");
            }

            for (int i = 0; i < v.Length; i++)
            {
                b[i] = Convert.ToByte(v[i]);
            }

            return b;
        }
   
        /// <summary>
        /// By chip id, every chip except CHIP_ID_VERSION_C is treated as AWDC format.
        /// </summary>
        public static bool isImageFormatAWDC(uint chip_id) {
            if (chip_id == CHIP_ID_VERSION_C) { return false; }
            return true;
        }

        public static bool isImageFormatAWDC(string muc_version)
        {
            // Parse and length errors are rethrown with the offending version text added.
            try { return isImageFormatAWDC(toCodeVersion(muc_version)); } catch (Exception e) {
                throw new Exception("MCU Version format error : "+ muc_version+"\n\r"+e.Message);
            }
        }

        /// <summary>
        /// both byte[] must be length 6
        /// </summary>
        public static bool isGreaterEqaulThan(byte[] version, byte[] test_version) {
            if (version == null || test_version == null) {
                throw new Exception("version can not be empty");
            }

            if (version.Length != 6) {
                throw new Exception("version length error");
            }

            if (test_version.Length != 6) {
                throw new Exception("version length error");
            }

            for (int i = 0; i < test_version.Length; i++) {
                //big
                var bbb = version[i];

                //small
                var ccc = test_version[i];
                if(bbb!=ccc) {
                    if (ccc > bbb) {
                        return true;
                    }else if (ccc < bbb) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True when the MCU version is at or above 1.3.0.0.0.0.
        /// </summary>
        public static bool isImageFormatAWDC(byte[] mcu_version) {
            return isGreaterEqaulThan(MCU_VERSION_IMAGE_FORMAT_AWDC, mcu_version);
        }
    }
}
