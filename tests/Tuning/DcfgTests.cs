using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using Xunit;

namespace Tests.Tuning
{
    public class DcfgTests
    {
        static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

        static string[] Profile(int series)
        {
            var lines = new List<string> { "# DSP parameters", B64("A_IIREQEna,1;"), B64("NoSuchParam,5;"), B64("HTVolTbl0,7;") };
            for (int i = 0; i < 54; i++)
            {
                lines.Add(B64("EqUserDef_L" + i + "," + (i * 3) + ";"));
                lines.Add(B64("EqUserDef_R" + i + "," + (i * 5) + ";"));
            }
            lines.Add("*****************************");
            foreach (string kv in new[] { "cust_dual_mic=True", "voice_mic_channel=2", "ic_sereis_index=" + series,
                "_audio_name=Bass", "_audio_sample_rate=48000", "_audio_global_gain_db=-2", "_audio_is_linear_view=False",
                "_audio_is_same_as_lch=True", "_audio_data_item_l_0=80,6,0.7,1", "_audio_data_item_l_1=1000,-3,1.41" })
            {
                lines.Add(B64(kv));
            }
            return lines.ToArray();
        }

        [Fact]
        public void LoadsDspParametersFlagsAndEqCurves()
        {
            DCFGUtil.loadDCFG(Profile(1), 1);
            AudioParams ap = AudioParams.getAudioParams();
            Assert.Equal(1u, ap._dicTuningParams["A_IIREQEna"]);
            Assert.False(ap._dicTuningParams.ContainsKey("NoSuchParam"));
            Assert.Equal(new List<int> { 7 }, ap._listHTVolTbl);
            Assert.True(ap.dual_mic);
            Assert.Equal(2, ap.voice_mic_channel);
            Assert.Equal(ICType.PRU279, ap.ICType);

            EQ_Data l = ap._eq_data_l_audio;
            Assert.Equal("Bass", l.name);
            Assert.Equal(48000, l.sample_rate);
            Assert.Equal(new uint[] { 80, 1000 }, l.Items.Select(x => x.freq));
            Assert.Equal(1u, l.Items[0].type);
            Assert.Equal(54, l.coef.Length);
            Assert.Equal("9", l.coef[3]);
            Assert.Equal("15", ap._eq_data_r_audio.coef[3]);

            // The parameter table names the parameters the screens show, with their choices.
            AudioParamsOption.DspParamAttr attr = AudioParamsOption.getAudioParamsOption().getDspParamAttr(AudioParams.ParamName.JNRC2_Enable);
            Assert.Equal("Beamforming", attr.dicCombo["2"]);
            Assert.Equal("3", attr.MaxValue);

            var e = Assert.Throws<Exception>(() => DCFGUtil.loadDCFG(Profile(2), 1));
            Assert.Contains("PAU17xx/19xx", e.Message);
        }
    }
}
