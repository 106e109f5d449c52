using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex;
using WeldaRex.enum_struct;
using Xunit;

namespace Tests.Images
{
    public class MpImageTests
    {
        private static void Record(List<byte> body, byte id, params byte[] data)
        {
            body.Add(id);
            body.AddRange(BitConverter.GetBytes((ushort)data.Length));
            body.AddRange(data);
        }

        /// <summary>An MP_DATA image in the data format: "PXDC" header, records, padded to 4 bytes.</summary>
        internal static byte[] MpImage(byte[] bdAddr, ushort xtal)
        {
            var body = new List<byte>();
            Record(body, MP_Struct.MP_IDS_BD, bdAddr);
            Record(body, MP_Struct.MP_IDS_ONETIME_PMU_INIT_TABLE, 0x40, (byte)xtal, (byte)(xtal >> 8), 0xFF, 0x00, 0x31, 0x02, 0x00, 0x0F, 0x00);
            Record(body, MP_Struct.MP_IDS_BR_PWR_TABLE, 4, 2, 0xFC, 0x1F, 0x23, 0x01, 0x04, 0x2A, 0x00, 0x02);
            Record(body, MP_Struct.MP_IDS_ONETIME_GENERAL_REG_INIT_TABLE, 0x10, 0x20, 0x00, 0x40, 5, 0, 0, 0, 0xFF, 0, 0, 0);
            Record(body, MP_Struct.MP_IDS_AUTO_CALIB_SETTINGS, Utils.fromStr("03-00-00-00-10-08-3E-03-76-02-10-10-06-00-DB-FF-34-CF-5C-1C-5C-03-00-00-00-00-00-00-00-00-00-00"));
            var img = new List<byte>(Encoding.ASCII.GetBytes("PXDC"));
            img.AddRange(new byte[] { 1, 0, 0, 0 });
            img.AddRange(ImageSignature.MP);
            img.AddRange(new byte[] { 1, 1 });
            img.AddRange(BitConverter.GetBytes((uint)body.Count));
            img.AddRange(body);
            Utils.fourBytesAlignment(img, 4, 0xFF);
            ImageStruct.computeCRC_IMG_DATA(img, true);
            return img.ToArray();
        }

        [Fact]
        public void MpImageParsesIntoRadioTablesAndWritesBackTheSameBytes()
        {
            byte[] img = MpImage(new byte[] { 0xBC, 0x9A, 0x78, 0x56, 0x34, 0x12 }, 0x0155);
            var mp = new MP_Struct(img);

            Assert.Equal("1.1", mp.getVersion());
            Assert.Equal(0x0155, mp.get_RF_XCTL_calibrate());
            Assert.Equal(0x000F, mp.getPMUInitEntry(0x31).mask);
            Assert.Equal(2, mp._TRadioPowerTable_BR.entry.Length);
            Assert.Equal(-4, mp._TRadioPowerTable_BR.entry[0].dBmValue);
            Assert.Equal(0x0123, mp._TRadioPowerTable_BR.entry[0].rawEbcValue);
            Assert.Equal(0x40002010u, mp._list_gen_reg_init_entry_t[0].address);
            Assert.True(mp._AutoCalibrationSetting.rx_sdadc_rc_calib_en && mp._AutoCalibrationSetting.xtal_temp_calib_en);
            Assert.Equal(830, mp._AutoCalibrationSetting.normal_dcxo_adc_threshold);
            Assert.Empty(mp._dicUnknowData);

            Assert.Equal(img, mp.toImageData().ToArray());

            mp.set_RF_XCTL_calibrate(0x0200);
            var again = new MP_Struct(mp.toImageData().ToArray());
            Assert.Equal(0x0200, again.get_RF_XCTL_calibrate());
            Assert.Equal(mp.getBD_ADDR(), again.getBD_ADDR());
        }

        [Fact]
        public void DspParameterImageParsesIntoParametersAndWritesAChangeBack()
        {
            // A 279C DSP_PARAM code image: 170 24-bit registers laid out by the dsp_tuning_params table.
            byte[] body = Enumerable.Range(0, 512).Select(i => i < 510 ? (byte)(i * 37) : (byte)0).ToArray();
            body[0] = 13;
            byte[] img = FirmwareImageTests.CodeImage(ImageSignature.DSP_Parameter, new byte[] { 2, 2, 0, 1, 0, 0 }, body, 0);

            var dpi = new DSP_Param_Image(img);
            Assert.Equal("13", dpi.getValue("TblVer"));
            Assert.Equal("1", dpi.getValue("A_IIREQEna"));
            Assert.True(dpi.setValue("A_IIREQEna", "0"));

            var again = new DSP_Param_Image(dpi.toImageData().ToArray());
            Assert.Equal("0", again.getValue("A_IIREQEna"));
            Assert.Equal("13", again.getValue("TblVer"));
            Assert.Equal(dpi.getParamCount(), again.getParamCount());
        }
    }
}
