/*
 * Maps between chip IDs, project IDs, IC names and image-version prefixes using one static table
 * built once in the private constructor. Every lookup walks the list in insertion order and
 * returns the first hit, so the order of the Add calls decides which project answers a chip ID
 * that appears in more than one row. Version lookups go through ProjectItem.isImageVersionMatch,
 * which compares the leading numeric fields of a version string with the row's prefix. An unknown
 * chip ID gives a hex name from getICName but an exception from getProjectId.
 */
using System;
using System.Collections.Generic;

using WeldaRex.mmi_db.dao;
using WeldaRex.enum_struct;

namespace WeldaRex
{
    public class ProjectTable
    {
        private static readonly ProjectTable _projectTable = new ProjectTable();

        private readonly List<ProjectItem> _items = new List<ProjectItem>();

        /// <summary>
        /// One row of the table; _chip_id holds every chip ID accepted for the project, one or more
        /// values passed through params.
        /// </summary>
        private class ProjectItem
        {
            internal byte _project_id;
            internal string _name;
            internal string _image_version;
            internal uint[] _chip_id;

            public ProjectItem(byte project_id, string name, string image_version, params uint[] chip_id)
            {
                _project_id = project_id;
                _name = name;
                _image_version = image_version;
                _chip_id = chip_id;
            }

            /// <summary>
            /// Parses the given string with VersionCheckUtil.getCodeVersion and checks, byte by
            /// byte, that its first fields equal the dot-separated numbers of _image_version. For
            /// example, prefix "2.100" becomes {2, 100} and does not match a version whose second
            /// field is 1, so "2.1" and "2.100" stay distinct. A parsed array shorter than the
            /// prefix throws IndexOutOfRangeException; the catch turns that, like any other parse
            /// error, into false.
            /// </summary>
            public bool isImageVersionMatch(string image_version)
            {
                try
                {
                    byte[] image_versions = VersionCheckUtil.getCodeVersion(image_version);
                    if (image_versions == null) return false;

                    string[] ss = _image_version.Split('.');
                    byte[] versions = new byte[ss.Length];
                    for (int i = 0; i < ss.Length; i++) versions[i] = Convert.ToByte(ss[i]);

                    for (int i = 0; i < versions.Length; i++)
                    {
                        if (image_versions[i] != versions[i]) return false;
                    }

                    return true;
                }
                catch (Exception) { }

                return false;
            }
        }

        private ProjectTable()
        {
            // Chip IDs 279_C and 279_D are shared by PRU279C and its Dongle, Adapter and HA rows,
            // and 281_A, 281_C and 327_A are shared with their dongle rows. Chip lookups therefore
            // always resolve to the first row listed, so keep each base project ahead of its
            // variants.
            _items.Add(new ProjectItem(C_PROJECT.project_id_267c           , "PRU267C"             , "1.2"     , VersionCheckUtil.CHIP_ID_VERSION_C));
            _items.Add(new ProjectItem(C_PROJECT.project_id_267g           , "PRU267G"             , "1.3"     , VersionCheckUtil.CHIP_ID_VERSION_G));
            _items.Add(new ProjectItem(C_PROJECT.project_id_279            , "PRU279A"             , "2.1"     , VersionCheckUtil.CHIP_ID_VERSION_279_A));
            _items.Add(new ProjectItem(C_PROJECT.project_id_279c           , "PRU279C"             , "2.2"     , VersionCheckUtil.CHIP_ID_VERSION_279_C,VersionCheckUtil.CHIP_ID_VERSION_279_D));
            _items.Add(new ProjectItem(C_PROJECT.project_id_281            , "PRU281A"             , "3.1"     , VersionCheckUtil.CHIP_ID_VERSION_281_A));
            _items.Add(new ProjectItem(C_PROJECT.project_id_279c_dongle    , "PRU279C_Dongle"      , "2.100"   , VersionCheckUtil.CHIP_ID_VERSION_279_C,VersionCheckUtil.CHIP_ID_VERSION_279_D));
            _items.Add(new ProjectItem(C_PROJECT.project_id_279c_adapter   , "PRU279C_Adapter"     , "2.101"   , VersionCheckUtil.CHIP_ID_VERSION_279_C,VersionCheckUtil.CHIP_ID_VERSION_279_D));
            _items.Add(new ProjectItem(C_PROJECT.project_id_279c_ha        , "PRU279C_HA"          , "2.200"   , VersionCheckUtil.CHIP_ID_VERSION_279_C,VersionCheckUtil.CHIP_ID_VERSION_279_D));
            _items.Add(new ProjectItem(C_PROJECT.project_id_281_dongle     , "PRU281A_Dongle"      , "3.100"   , VersionCheckUtil.CHIP_ID_VERSION_281_A));
            _items.Add(new ProjectItem(C_PROJECT.project_id_327            , "PRU327A"             , "4.1"     , VersionCheckUtil.CHIP_ID_VERSION_327_A));

            _items.Add(new ProjectItem(C_PROJECT.project_id_281c           , "PRU281C"             , "3.2"     , VersionCheckUtil.CHIP_ID_VERSION_281_C));
            _items.Add(new ProjectItem(C_PROJECT.project_id_281c_dongle    , "PRU281C_Dongle"      , "3.101"   , VersionCheckUtil.CHIP_ID_VERSION_281_C));
            _items.Add(new ProjectItem(C_PROJECT.project_id_327_dongle     , "PRU327A_Dongle"      , "4.100"   , VersionCheckUtil.CHIP_ID_VERSION_327_A));
        }

        public static string getICName(uint chip_id)
        {
            foreach (ProjectItem pi in _projectTable._items)
            {
                foreach (uint cid in pi._chip_id)
                {
                    if (cid == chip_id) return pi._name;
                }
            }
            // Falls back to the chip ID in uppercase hex instead of failing, e.g. 0x1A2B gives
            // "0x1A2B".
            return "0x" + chip_id.ToString("X");
        }

        public static byte getProjectId(uint chip_id)
        {
            foreach (ProjectItem pi in _projectTable._items)
            {
                foreach (uint cid in pi._chip_id)
                {
                    if (cid == chip_id) return pi._project_id;
                }
            }
            throw new Exception("unknown_project_id, chip_id=0x" + chip_id.ToString("X"));
        }

        
        /// <summary>
        /// Keeps scanning after a version match whose chip list lacks chip_id, so true means some
        /// row accepts both the version and the chip.
        /// </summary>
        public static bool isChipIdMCUCodeMatch(uint chip_id, string mcu_version)
        {
            foreach (ProjectItem pi in _projectTable._items)
            {
                if (pi.isImageVersionMatch(mcu_version))
                {
                    foreach (uint cid in pi._chip_id)
                    {
                        if (cid == chip_id) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the row's prefix plus a mask, e.g. project_id_279c_adapter gives
        /// "2.101.x.x.x.x".
        /// </summary>
        public static string getImageVersionFormat(byte project_id)
        {
            foreach (ProjectItem pi in _projectTable._items)
            {
                if (project_id ==  pi._project_id) return pi._image_version + ".x.x.x.x";
            }
            throw new Exception("unknown_project_id, project_id=" + project_id);
        }

        /// <summary>
        /// Unlike the chip lookups, the result here does not depend on row order, since no two rows
        /// share a version prefix.
        /// </summary>
        public static byte toProjectId(string image_verison)
        {
            foreach (ProjectItem pi in _projectTable._items)
            {
                if (pi.isImageVersionMatch(image_verison)) return pi._project_id;
            }
            throw new Exception("unknown_project_id, image_version=" + image_verison);
        }
    }
}
