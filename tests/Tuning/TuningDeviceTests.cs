using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.anc_prj;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using WeldaRex.enum_struct;
using WeldaRex.eq_tuning.filter;
using Tests.Transports;
using Xunit;

namespace Tests.Tuning
{
    /// <summary>
    /// DSP parameters and ANC tables to and from the headset of the device stand-in (ttyHeadset).
    /// </summary>
    public class TuningDeviceTests
    {
        /// <summary>A PAU18xx DSP parameter image of the built-in table with every value 0.</summary>
        static List<byte> ZeroImage()
        {
            var header = img_header_data_t.toDefault();
            header.format_version = 1;
            header.image_signature = BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0);
            List<byte> raw = PackImageData.packHeaderBody(header, new List<byte>(new byte[3 * 400]));
            var dpi = new DSP_Param_Image();
            dpi._img_header = header;
            dpi._listDsp = AudioParams.getAudioParams().toParamObj(raw.ToArray());
            dpi.changeCodeHeaderFormat(0, new byte[] { 2, 2, 0, 0, 13, 0 });
            return dpi.toImageData();
        }

        /// <summary>A customer-data image with an empty body (readFlash reads it beside the DSP parameters).</summary>
        static List<byte> EmptyCustImage()
        {
            var header = img_header_data_t.toDefault();
            header.format_version = 1;
            header.image_signature = BitConverter.ToUInt16(ImageSignature.CUST_DATA, 0);
            return PackImageData.packHeaderBody(header, new List<byte>(new byte[4]));
        }

        [Fact]
        public void ConnectObjReadsAndWritesDspParameters()
        {
            // The tuning screens load the parameter table (and its defaults) before they connect.
            AudioParamsOption.getAudioParamsOption();
            ConnectObj co = ConnectObj.getConnectObj();
            co.openOnePort(ConnectionType.UART, Stub.Tty("Headset"), 921600);
            try
            {
                co.Device1.writeFlashOTA2(EmptyCustImage());
                co.Device1.writeFlashOTA2(ZeroImage());
                co.readFlash();
                AudioParams ap = AudioParams.getAudioParams();
                Assert.Equal(0u, ap._dicTuningParams["A_IIREQEna"]);
                Assert.False(co.hasModified());

                ap._dicTuningParams["A_IIREQEna"] = 1;
                ap._dicTuningParams["ANCMicGain_L"] = 21;
                Assert.True(co.hasModified());
                co.writeFlash();

                ap._dicTuningParams.Clear();
                co.readFlash();
                Assert.Equal(1u, ap._dicTuningParams["A_IIREQEna"]);
                Assert.Equal(21u, ap._dicTuningParams["ANCMicGain_L"]);

                // A trial run sends the value under the parameter's command index from the table.
                co.clearDspCommandQueue();
                Assert.Equal(1u, co.queueDspCommand("A_IIREQEna"));
                co.executeDspCommand();
                Assert.Throws<Exception>(() => co.writeFlash());
            }
            finally
            {
                co.closeAllPort();
            }
        }

        [Fact]
        public void AncTableGoesIntoTheDeviceDspParameters()
        {
            AncDutUtil.CurrentICType = ICType.PRU279;
            AncProjectFile project = AncOption2020.getAncOption2020().ProjectFile;
            project.clear();
            var eq = new EQ_Data { sample_rate = project.SampleRate, global_gain_db = -4 };
            eq.addItem(400, 9, 0.9f);
            FilterCoefs ff = new EQ_ANC(eq, false, false, ANCType.FF, ICType.PRU279).FilterCoefs;
            project.setFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FFS[0], ff);

            var dev = new DeviceObj();
            Assert.True(dev.open(Stub.Tty("Headset"), 921600, false, false));
            try
            {
                dev.writeFlashOTA2(ZeroImage());
                AncDutUtil.writeOneFlashAncTable(dev, false);

                var fst = dev.send_OTA_CMD_GET_FILESYSTEM_TABLE();
                var dsp = new DSP_Param_Image(dev.readFlash(fst.DSP_PARAM, 60 * 1000).ToArray());
                EQ_Data[] anc = dsp.get_EQ_Data(AudioParams.ParamGroup.ANC_0);
                Assert.Equal(2, anc.Length);
                List<byte[]> expected = AncOption2020.getAncOption2020().getCOEF_FILTER_DESIGN(true, false);
                Assert.Equal(expected.Select(w => BitConverter.ToInt32(w, 0) & 0xFFFFFF), anc[0].getCoefInt().Select(v => v & 0xFFFFFF));
                // Without an FB design the FB half takes the FF filter.
                Assert.Equal(anc[0].coef, anc[1].coef);
            }
            finally
            {
                dev.close();
            }
        }
    }
}
