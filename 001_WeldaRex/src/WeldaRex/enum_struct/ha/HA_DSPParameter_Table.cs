/*
 * Holds a binary DSP parameter table as a list of named, typed elements. ReadBody reads a 3-byte
 * little-endian version, then ReadHA_V1 reads the base fields and, depending on the version, goes
 * on into ReadHA_V2 and ReadHA_V3; each call consumes exactly one element's bytes, in wire order.
 * default_val builds the same elements in the same order with default contents, and
 * set_enable_element_list sorts their names into three lists that match those read stages. Element
 * names are the shared key: each reader call, default entry, list entry and FindElement lookup
 * must spell a name identically. The elementsupgrade methods overwrite chosen elements with fixed
 * values, and GetCommandDSPParameter returns toImageData's bytes.
 */
using System;
using System.Linq;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    public class HA_DSPParameter_Table : HA_Table
    {
        /// <summary>
        /// Set only by ReadBody, from the first three bytes of the stream, so it stays 0 on an
        /// object that was never read; the version tests in the constructor and in ReadHA_V1 read
        /// element 0 instead of this field.
        /// </summary>
        public int version = 0;
        /// <summary>
        /// Passes the raw table bytes straight to the HA_Table constructor; this class adds no step
        /// of its own on this path.
        /// </summary>
        public HA_DSPParameter_Table(byte[] data) : base(data) { }
        /// <summary>
        /// Enables element stages from the version held in element 0, so _hA_Elements must already
        /// contain at least one element when this body runs, or the index throws.
        /// </summary>
        public HA_DSPParameter_Table()
        {
            // Compares the version as text against each entry of HA_Image._releaseVer, so a
            // version of 13 matches only an entry spelled exactly "13"; a match enables both the
            // v1 and v2 stages.
            if (HA_Image._releaseVer.Where(x => x == _hA_Elements[0].GetValue().ToString()).Any())
            {
                enable_element_v1();
                enable_element_v2();
            }
            // Independent of the release-list test above. If element 0 holds the default bytes
            // 0x0d,0x00,0x00 assembled the way ReadBody assembles them, the value is 13, which
            // passes this test and enables v3.
            if (_hA_Elements[0].GetValue() >= 7)
            {
                enable_element_v3();
            }

        }

        /// <summary>
        /// Entry point for parsing: reads the version, then hands the same reader to ReadHA_V1,
        /// which decides how many later stages to read.
        /// </summary>
        public override void ReadBody(BinaryReader br)
        {
            // The using block disposes the reader when parsing ends, so the caller cannot read
            // from it after ReadBody returns.
            using (br)
            {
                // Fewer than three bytes left in the stream gives a shorter array, and the index
                // access on the next lines throws.
                var _version = br.ReadBytes(3);
                UpdateElementValue("Version", "U24", _version);
                // Little-endian assembly: bytes 0x0D, 0x00, 0x00 give 0x00 << 16 | 0x00 << 8 |
                // 0x0D = 13.
                version = _version[2] << 16 | _version[1] << 8 | _version[0];
                // Must come after the Version element is updated, because ReadHA_V1 picks the
                // later stages from element 0's value.
                ReadHA_V1(br);
                // Runs only after ReadHA_V1 returns, so the v2 and v3 stages, when present, are
                // enabled before v1.
                enable_element_v1();
            }
        }

        /// <summary>
        /// Reads the base fields, 48 bytes after the version, then reads and enables the v2 and v3
        /// stages according to the version.
        /// </summary>
        private void ReadHA_V1(BinaryReader br)
        {
            // A null reader leaves every element as it was and enables nothing further.
            if (br == null) return;
            // The stream carries no field tags; the position alone decides which element a byte
            // belongs to. Adding, dropping or resizing one read shifts every field after it, so
            // this order and these sizes must stay in step with default_val.
            UpdateElementValue("gcFdThresholdBase", "U24", br.ReadBytes(3));

            UpdateElementValue("gcFdThresholdSlope", "U24", br.ReadBytes(3));

            UpdateElementValue("Speaker Current", "S8", br.ReadBytes(1));

#pragma warning disable CS0612
            UpdateElementValue("AFC Cutoff Frequency", "U8", br.ReadBytes(1));
#pragma warning restore CS0612

            UpdateElementValue("Feedback gain shift", "U8", br.ReadBytes(1));

            UpdateElementValue("NLMS Epsilon", "U24", br.ReadBytes(3));

            UpdateElementValue("A2DP WDRC Gain", "U8", br.ReadBytes(1));
            UpdateElementValue("SCO WDRC Gain", "U8", br.ReadBytes(1));
            UpdateElementValue("VP WDRC Gain", "U8", br.ReadBytes(1));
            UpdateElementValue("Ges Smoothing Factor", "U24", br.ReadBytes(3));
            UpdateElementValue("gcIndMinThreshold", "U24", br.ReadBytes(3));
            UpdateElementValue("Vendor EQ Switch", "U8", br.ReadBytes(1));
            // Read as one 18-byte block and handed over whole; its internal layout is left to the
            // group element.
            UpdateElementValue("DSP Param Vendor EQ", "Group", br.ReadBytes(18));

            // With these eight one-byte fields, V1 ends at 48 bytes: 40 bytes up to the vendor EQ
            // group, plus 8.
            UpdateElementValue("LowCut Off Gain", "S8", br.ReadBytes(1));
            UpdateElementValue("LowCut On Gain", "S8", br.ReadBytes(1));
            UpdateElementValue("NRBG Switch", "U8", br.ReadBytes(1));
            UpdateElementValue("NRBG Level", "U8", br.ReadBytes(1));
            UpdateElementValue("Band Count", "U8", br.ReadBytes(1));
            UpdateElementValue("Knee Point Count", "U8", br.ReadBytes(1));
            UpdateElementValue("MEQ Switch", "U8", br.ReadBytes(1));
            UpdateElementValue("HA Debug Print Switch", "U8", br.ReadBytes(1));

            // Same release-list test as the constructor, on element 0, which ReadBody has just
            // updated from the stream.
            if (HA_Image._releaseVer.Where(x => x == _hA_Elements[0].GetValue().ToString()).Any())
            {
                ReadHA_V2(br);
                enable_element_v2();
            }
            // Not an else branch: a version of 7 or more that is missing from the release list
            // skips V2 entirely, so the V3 fields are read directly after the V1 bytes.
            if (_hA_Elements[0].GetValue() >= 7)
            {
                ReadHA_V3(br);
                enable_element_v3();
            }
        }

        /// <summary>
        /// Reads nine one-byte fields: eight signed vendor PEQ bands and the master mic channel.
        /// </summary>
        private void ReadHA_V2(BinaryReader br)
        {
            if (br == null) return;
            // One buffer variable is reused; each ReadBytes call returns a new array, so earlier
            // elements are not affected by the reassignment.
            byte[] data = null;

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_1", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_2", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_3", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_4", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_5", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_6", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_7", "SB", data);

            data = br.ReadBytes(1);
            UpdateElementValue("Vendor PEQ Band_8", "SB", data);

            data = br.ReadBytes(1);
            // Last field of this stage, bringing V2 to 9 bytes in total.
            UpdateElementValue("Beamforming master mic channel", "U8", data);

        }

        /// <summary>
        /// Reads the largest stage: 60 bytes of single fields, groups and a U16, then 68 three-byte
        /// table entries, 264 bytes in all.
        /// </summary>
        private void ReadHA_V3(BinaryReader br)
        {
            if (br == null) return;
            UpdateElementValue("AEA Table_1", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_2", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_3", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_4", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_5", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_6", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_7", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_8", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA Table_9", "U8", br.ReadBytes(1));
            UpdateElementValue("AEA EQ Switch", "U8", br.ReadBytes(1));
            // Second 18-byte group, handled the same way as the vendor EQ group in V1.
            UpdateElementValue("DSP Param AEA EQ", "Group", br.ReadBytes(18));
            UpdateElementValue("Howling Suppression Threshold", "U8", br.ReadBytes(1));
            UpdateElementValue("AFC-ACS switch", "U8", br.ReadBytes(1));
            UpdateElementValue("Auto Calculate AFC", "U8", br.ReadBytes(1));
            UpdateElementValue("NR Level Definition", "U8", br.ReadBytes(1));
            UpdateElementValue("Headset_type", "U8", br.ReadBytes(1));
            // Sixteen signed one-byte volume steps, read in index order 1 to 16.
            UpdateElementValue("Volume 1", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 2", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 3", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 4", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 5", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 6", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 7", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 8", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 9", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 10", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 11", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 12", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 13", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 14", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 15", "SB", br.ReadBytes(1));
            UpdateElementValue("Volume 16", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_1", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_2", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_3", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_4", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_5", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_6", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_7", "SB", br.ReadBytes(1));
            UpdateElementValue("AEA PEQ Band_8", "SB", br.ReadBytes(1));
            UpdateElementValue("Reserved_10", "U8", br.ReadBytes(1));
            // The only two-byte field in the table, which matches the 2-byte element default_val
            // creates for it.
            UpdateElementValue("Beamforming dual mic distance", "U16", br.ReadBytes(2));
            // Produces names "Beamforming Table_1" to "Beamforming Table_68", which must match the
            // names generated by the loops in default_val and set_enable_element_list; 68 × 3 =
            // 204 bytes.
            for (int i = 1; i <= 68; i++)
            {
                UpdateElementValue("Beamforming Table_" + i.ToString(), "U24", br.ReadBytes(3));
            }

        }

        /// <summary>
        /// Rebuilds the full element list in wire order with every stage present, then overwrites
        /// selected elements with default values through FindElement.
        /// </summary>
        public override void default_val(byte number_of_element = 0, ushort size_of_element = 0)
        {
            // Element 0 must stay the Version element, because the constructor and ReadHA_V1 read
            // the version by index 0 and not by name.
            _hA_Elements.Add(Add3BytesElement("Version", "U24", new byte[] { 0x0d, 0x00, 0x00 }));
            _hA_Elements.Add(Add3BytesElement("gcFdThresholdBase", "U24", new byte[3]));
            _hA_Elements.Add(Add3BytesElement("gcFdThresholdSlope", "U24", new byte[3]));
            _hA_Elements.Add(AddS8ByteElement("Speaker Current", "S8", new byte[1]));

#pragma warning disable CS0612
            _hA_Elements.Add(AddU8ByteElement("AFC Cutoff Frequency", "U8", new byte[1]));
#pragma warning restore CS0612

            _hA_Elements.Add(AddU8ByteElement("Feedback gain shift", "U8", new byte[1]));
            _hA_Elements.Add(Add3BytesElement("NLMS Epsilon", "U24", new byte[3]));
            _hA_Elements.Add(AddU8ByteElement("A2DP WDRC Gain", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("SCO WDRC Gain", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("VP WDRC Gain", "U8", new byte[1]));
            _hA_Elements.Add(Add3BytesElement("Ges Smoothing Factor", "U24", new byte[3]));
            _hA_Elements.Add(Add3BytesElement("gcIndMinThreshold", "U24", new byte[3]));
            _hA_Elements.Add(AddU8ByteElement("Vendor EQ Switch", "U8", new byte[1]));
            // Zero-filled group of the same 18 bytes that ReadHA_V1 reads for it.
            _hA_Elements.Add(AddGroupElement("DSP Param Vendor EQ", "Group", new byte[18]));

            _hA_Elements.Add(AddS8ByteElement("LowCut Off Gain", "S8", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("LowCut On Gain", "S8", new byte[1]));
            // These four start with non-zero bytes, and the setter calls further down store the
            // same values again.
            _hA_Elements.Add(AddU8ByteElement("NRBG Switch", "U8", new byte[] { 0x01 }));
            _hA_Elements.Add(AddU8ByteElement("NRBG Level", "U8", new byte[] { 0x01 }));
            _hA_Elements.Add(AddU8ByteElement("Band Count", "U8", new byte[] { 0x10 }));
            _hA_Elements.Add(AddU8ByteElement("Knee Point Count", "U8", new byte[] { 0x04 }));
            _hA_Elements.Add(AddU8ByteElement("MEQ Switch", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("HA Debug Print Switch", "U8", new byte[1]));
            // V2 elements follow V1 directly in the list, so the list order is always V1, V2, V3,
            // even when a read skips the V2 bytes.
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_1", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_2", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_3", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_4", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_5", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_6", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_7", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Vendor PEQ Band_8", "SB", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("Beamforming master mic channel", "U8", new byte[1]));
            // First element of the V3 stage; from here the order must match ReadHA_V3 field for
            // field.
            _hA_Elements.Add(AddU8ByteElement("AEA Table_1", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_2", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_3", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_4", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_5", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_6", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_7", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_8", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA Table_9", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AEA EQ Switch", "U8", new byte[1]));
            _hA_Elements.Add(AddGroupElement("DSP Param AEA EQ", "Group", new byte[18]));
            _hA_Elements.Add(AddU8ByteElement("Howling Suppression Threshold", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("AFC-ACS switch", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("Auto Calculate AFC", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("NR Level Definition", "U8", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("Headset_type", "U8", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 1", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 2", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 3", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 4", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 5", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 6", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 7", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 8", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 9", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 10", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 11", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 12", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 13", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 14", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 15", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("Volume 16", "SB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_1", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_2", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_3", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_4", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_5", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_6", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_7", "UB", new byte[1]));
            _hA_Elements.Add(AddS8ByteElement("AEA PEQ Band_8", "UB", new byte[1]));
            _hA_Elements.Add(AddU8ByteElement("Reserved_10", "U8", new byte[1]));
            // Created with 2 bytes; its default of 215 is set further down through the
            // HA_Element_U16 cast.
            _hA_Elements.Add(Add2BytesElement("Beamforming dual mic distance", "U16", new byte[2]));
            // Same 68-entry naming loop as ReadHA_V3, each entry starting as three zero bytes.
            for (int i = 1; i <= 68; i++)
            {
                _hA_Elements.Add(Add3BytesElement("Beamforming Table_" + i.ToString(), "U24", new byte[3]));
            }

            (FindElement("gcFdThresholdBase") as HA_Element_U24).SetValue(0x0708CD);    //461373(dec)

            (FindElement("gcFdThresholdSlope") as HA_Element_U24).SetValue(0x200000);   //2097152(dec)

            (FindElement("Speaker Current") as HA_Element_SB).SetValueS(0);    //0(dec)

#pragma warning disable CS0612
            (FindElement("AFC Cutoff Frequency") as HA_Element_UB).SetValue(0); //0(dec)
#pragma warning restore CS0612

            (FindElement("Feedback gain shift") as HA_Element_UB).SetValue(0);  //0(dec)

            (FindElement("NLMS Epsilon") as HA_Element_U24).SetValue(0x000008); //8(dec)

            (FindElement("A2DP WDRC Gain") as HA_Element_UB).SetValue(0);   //0(dec)

            (FindElement("SCO WDRC Gain") as HA_Element_UB).SetValue(0);    //0(dec)

            (FindElement("VP WDRC Gain") as HA_Element_UB).SetValue(0); //0(dec)

            (FindElement("Ges Smoothing Factor") as HA_Element_U24).SetValue(0x0CCCCD); //838861(dec)

            (FindElement("gcIndMinThreshold") as HA_Element_U24).SetValue(0x00147B);    //5243(dec)

            (FindElement("LowCut On Gain") as HA_Element_SB).SetValueS(-40);            //0xD8(dec)
            (FindElement("LowCut Off Gain") as HA_Element_SB).SetValueS(0);             //0x00(dec)

            (FindElement("NRBG Switch") as HA_Element_UB).SetValue(1);  //0x01(dec)

            (FindElement("NRBG Level") as HA_Element_UB).SetValue(1);   //0x01(dec)

            (FindElement("Band Count") as HA_Element_UB).SetValue(16);  //0x10(dec)

            (FindElement("Knee Point Count") as HA_Element_UB).SetValue(4); //0x04(dec)

            (FindElement("Headset_type") as HA_Element_UB).SetValue(1); //0x01(dec)

            (FindElement("Volume 1") as HA_Element_SB).SetValueS(-128); //0x80(dec)

            (FindElement("Volume 2") as HA_Element_SB).SetValueS(-42);  //0xD6(dec)

            (FindElement("Volume 3") as HA_Element_SB).SetValueS(-39);  //0xD9(dec)

            (FindElement("Volume 4") as HA_Element_SB).SetValueS(-36);  //0xDC(dec)

            (FindElement("Volume 5") as HA_Element_SB).SetValueS(-33);  //0xDF(dec)

            (FindElement("Volume 6") as HA_Element_SB).SetValueS(-30);  //0xE2(dec)

            (FindElement("Volume 7") as HA_Element_SB).SetValueS(-27);  //0xE5(dec)

            (FindElement("Volume 8") as HA_Element_SB).SetValueS(-24);  //0xE8(dec)

            (FindElement("Volume 9") as HA_Element_SB).SetValueS(-21);  //0xEB(dec)

            (FindElement("Volume 10") as HA_Element_SB).SetValueS(-18); //0xEE(dec)

            (FindElement("Volume 11") as HA_Element_SB).SetValueS(-15); //0xF1(dec)

            (FindElement("Volume 12") as HA_Element_SB).SetValueS(-12); //0xF4(dec)

            (FindElement("Volume 13") as HA_Element_SB).SetValueS(-9);  //0xF7(dec)

            (FindElement("Volume 14") as HA_Element_SB).SetValueS(-6);  //0xFA(dec)

            (FindElement("Volume 15") as HA_Element_SB).SetValueS(-3);  //0xFD(dec)

            (FindElement("Beamforming dual mic distance") as HA_Element_U16).SetValue(215); //0x00D7(dec)

            (FindElement("Beamforming master mic channel") as HA_Element_UB).SetValue(1);   //0x01(dec)
            (FindElement("Auto Calculate AFC") as HA_Element_UB).SetValue(1);   //0x01(dec)
            (FindElement("NR Level Definition") as HA_Element_UB).SetValue(1);  //0x01(dec)
            (FindElement("AFC-ACS switch") as HA_Element_UB).SetValue(1);//0x01(dec)
            // Each setter above uses "as" followed by a call, so a name that FindElement cannot
            // match, or an element of another class, gives null and throws. Volume 16 gets no
            // setter and keeps the zeroed byte it was created with.
            set_enable_element_list();
        }
        /// <summary>
        /// Sorts element names into three lists by the read stage that fills them: v1 for ReadBody
        /// plus ReadHA_V1, v2 for ReadHA_V2, v3 for ReadHA_V3.
        /// </summary>
        public override void set_enable_element_list()
        {
            // Clearing first keeps repeated calls from duplicating names.
            _ele_v1s.Clear();
            _ele_v2s.Clear();
            _ele_v3s.Clear();

            // Version is listed with v1, although ReadBody reads it before ReadHA_V1 starts.
            _ele_v1s.Add("Version");
            _ele_v1s.Add("gcFdThresholdBase");
            _ele_v1s.Add("gcFdThresholdSlope");
            _ele_v1s.Add("Speaker Current");
            _ele_v1s.Add("AFC Cutoff Frequency");
            _ele_v1s.Add("Feedback gain shift");
            _ele_v1s.Add("NLMS Epsilon");
            _ele_v1s.Add("A2DP WDRC Gain");
            _ele_v1s.Add("SCO WDRC Gain");
            _ele_v1s.Add("VP WDRC Gain");
            _ele_v1s.Add("Ges Smoothing Factor");
            _ele_v1s.Add("gcIndMinThreshold");
            _ele_v1s.Add("Vendor EQ Switch");
            _ele_v1s.Add("DSP Param Vendor EQ");

            _ele_v1s.Add("LowCut Off Gain");
            _ele_v1s.Add("LowCut On Gain");
            _ele_v1s.Add("NRBG Switch");
            _ele_v1s.Add("NRBG Level");
            _ele_v1s.Add("Band Count");
            _ele_v1s.Add("Knee Point Count");
            _ele_v1s.Add("MEQ Switch");
            _ele_v1s.Add("HA Debug Print Switch");
            // Nine v2 names, one for each ReadBytes call in ReadHA_V2.
            _ele_v2s.Add("Vendor PEQ Band_1");
            _ele_v2s.Add("Vendor PEQ Band_2");
            _ele_v2s.Add("Vendor PEQ Band_3");
            _ele_v2s.Add("Vendor PEQ Band_4");
            _ele_v2s.Add("Vendor PEQ Band_5");
            _ele_v2s.Add("Vendor PEQ Band_6");
            _ele_v2s.Add("Vendor PEQ Band_7");
            _ele_v2s.Add("Vendor PEQ Band_8");
            _ele_v2s.Add("Beamforming master mic channel");
            // The v3 list ends with 110 names: 42 single fields and groups, then the 68
            // beamforming entries.
            _ele_v3s.Add("AEA Table_1");
            _ele_v3s.Add("AEA Table_2");
            _ele_v3s.Add("AEA Table_3");
            _ele_v3s.Add("AEA Table_4");
            _ele_v3s.Add("AEA Table_5");
            _ele_v3s.Add("AEA Table_6");
            _ele_v3s.Add("AEA Table_7");
            _ele_v3s.Add("AEA Table_8");
            _ele_v3s.Add("AEA Table_9");
            _ele_v3s.Add("AEA EQ Switch");
            _ele_v3s.Add("DSP Param AEA EQ");
            _ele_v3s.Add("Howling Suppression Threshold");
            _ele_v3s.Add("AFC-ACS switch");
            _ele_v3s.Add("Auto Calculate AFC");
            _ele_v3s.Add("NR Level Definition");
            _ele_v3s.Add("Headset_type");
            _ele_v3s.Add("Volume 1");
            _ele_v3s.Add("Volume 2");
            _ele_v3s.Add("Volume 3");
            _ele_v3s.Add("Volume 4");
            _ele_v3s.Add("Volume 5");
            _ele_v3s.Add("Volume 6");
            _ele_v3s.Add("Volume 7");
            _ele_v3s.Add("Volume 8");
            _ele_v3s.Add("Volume 9");
            _ele_v3s.Add("Volume 10");
            _ele_v3s.Add("Volume 11");
            _ele_v3s.Add("Volume 12");
            _ele_v3s.Add("Volume 13");
            _ele_v3s.Add("Volume 14");
            _ele_v3s.Add("Volume 15");
            _ele_v3s.Add("Volume 16");
            _ele_v3s.Add("AEA PEQ Band_1");
            _ele_v3s.Add("AEA PEQ Band_2");
            _ele_v3s.Add("AEA PEQ Band_3");
            _ele_v3s.Add("AEA PEQ Band_4");
            _ele_v3s.Add("AEA PEQ Band_5");
            _ele_v3s.Add("AEA PEQ Band_6");
            _ele_v3s.Add("AEA PEQ Band_7");
            _ele_v3s.Add("AEA PEQ Band_8");
            _ele_v3s.Add("Reserved_10");
            _ele_v3s.Add("Beamforming dual mic distance");
            // Must use the same name format as the loops in ReadHA_V3 and default_val, or these
            // names find no element.
            for (int i = 1; i <= 68; i++)
            {
                _ele_v3s.Add("Beamforming Table_" + i.ToString());
            }
        }
        public override void CheckSize()
        {
        }
        /// <summary>
        /// Returns the serialized table as a byte array, produced from the current element values
        /// by the base toImageData.
        /// </summary>
        public byte[] GetCommandDSPParameter()
        {
            return toImageData().ToArray();
        }
        /// <summary>
        /// Overwrites the three WDRC gain elements with 0, discarding whatever was read or set
        /// before.
        /// </summary>
        internal void elementsupgrade()
        {
            (FindElement("A2DP WDRC Gain") as HA_Element_UB).SetValue(0);   //0(dec)

            (FindElement("SCO WDRC Gain") as HA_Element_UB).SetValue(0);    //0(dec)

            (FindElement("VP WDRC Gain") as HA_Element_UB).SetValue(0); //0(dec)
        }
        /// <summary>
        /// Sets the NRBG switch and level to 0, unlike default_val, which gives both 1; speaker
        /// current and mic distance get the same values as in default_val.
        /// </summary>
        internal void elementsupgradeV7()
        {

            (FindElement("Speaker Current") as HA_Element_SB).SetValueS(0);    //0(dec)

            (FindElement("NRBG Switch") as HA_Element_UB).SetValue(0);  //0x00(dec)

            (FindElement("NRBG Level") as HA_Element_UB).SetValue(0);   //0x00(dec)

            (FindElement("Beamforming dual mic distance") as HA_Element_U16).SetValue(215); //0x00D7(dec)
        }
        /// <summary>
        /// Resets Headset_type to 1, its default_val value; throws if the element is missing, as on
        /// any FindElement path here.
        /// </summary>
        internal void elementsupgradeV11()
        {
            (FindElement("Headset_type") as HA_Element_UB).SetValue(1); //0x01(dec)
        }
        /// <summary>
        /// Sets the two fields to 1, the same values default_val assigns.
        /// </summary>
        internal void elementsupgradeV12()
        {
            (FindElement("NR Level Definition") as HA_Element_UB).SetValue(1);   //0x01(dec)
            (FindElement("Auto Calculate AFC") as HA_Element_UB).SetValue(1);   //0x01(dec)
        }
        /// <summary>
        /// Sets the AFC-ACS switch to 1, matching its default_val value.
        /// </summary>
        internal void elementsupgradeV13()
        {
            (FindElement("AFC-ACS switch") as HA_Element_UB).SetValue(1);//0x01(dec)
        }
    }


}
