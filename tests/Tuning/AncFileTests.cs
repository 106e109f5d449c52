using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WeldaRex;
using WeldaRex.anc_tuning_2020.ab_param;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using WeldaRex.enum_struct.anc;
using WeldaRex.eq_tuning.filter;
using Xunit;

namespace Tests.Tuning
{
    public class AncFileTests
    {
        static FilterCoefs Design(ANCType type, uint freq, float gain)
        {
            var eq = new EQ_Data { sample_rate = 203125, global_gain_db = -3 };
            eq.addItem(freq, gain, 1.2f);
            eq.addItem(freq * 4, -gain, 2f).FilterType = EQ_ANC.FilterType.HIGHSH;
            new EQ_ANC(eq, false, false, type, ICType.PRU279);
            // The designed coefficient list, read the way an image's EQ data is read.
            return new FilterCoefs(eq, type, ICType.PRU279);
        }

        static string AncText(FilterCoefs ff, FilterCoefs fb, string ic = "PRU279")
        {
            var dic = new Dictionary<string, int>();
            ff.toDic(dic, "ANC_L");
            fb.toDic(dic, "ANC_R");
            return "ICType," + ic + ";\n" + string.Join("\n", dic.Select(kv => kv.Key + "," + (uint)kv.Value + ";"));
        }

        [Fact]
        public void AncFilesPlainAndPackagedReadBackTheFilters()
        {
            FilterCoefs ff = Design(ANCType.FF, 300, 8), fb = Design(ANCType.FB, 150, -5);
            byte[] expected = ff.toImageData().Concat(fb.toImageData()).ToArray();
            string dir = Path.Combine(Path.GetTempPath(), "i6_anc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string plain = Path.Combine(dir, "plain.anc"), packed = Path.Combine(dir, "packed.anc");
                // A plain file is tried as a package first, then read as plain lines.
                File.WriteAllText(plain, AncText(ff, fb) + "\n");
                Utils.zipEntrypt(packed, AncText(ff, fb));

                var fromPlain = new ANC_File(plain, ICType.PRU279, true);
                var fromPacked = new ANC_File(packed, ICType.PRU279);
                Assert.Equal(expected, fromPlain.toImageData().ToArray());
                Assert.Equal(expected, fromPacked.toImageData().ToArray());
                Assert.Equal(-3, fromPacked.FF.GlobalGain, 1);
                Assert.Equal(new List<int> { 0 }, fromPacked.getAvailableIndex());

                // The image bytes of one profile parse back into the same filters.
                Assert.Equal(expected, new ANC_File(ICType.PRU279, "p0", expected).toImageData().ToArray());

                Utils.zipEntrypt(packed, AncText(ff, fb, "PRU281"));
                var e = Assert.Throws<Exception>(() => new ANC_File(packed, ICType.PRU279));
                Assert.Contains("IC Series not match", e.Message);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
