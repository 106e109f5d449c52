using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using WeldaRex.eq_tuning.filter;
using WeldaRex.eq_tuning.peak_filter;
using Xunit;

namespace Tests.Tuning
{
    public class EqFilterTests
    {
        static double GainAt(t_FilterData fd, double freq, double fs)
        {
            var tbl = new FilterResponse(new List<t_FilterData> { fd }).getGainTblValue(0, fs);
            return tbl.OrderBy(p => Math.Abs(p[0] - freq)).First()[1];
        }

        static t_FilterData Biquad(EQ_ANC.FilterType type, double gain, double fc)
        {
            return new BiQuad_CreatFilter(type, gain, fc, 1.41, 48000).FilterData;
        }

        [Fact]
        public void BiquadsShapeTheResponse()
        {
            Assert.Equal(6, GainAt(Biquad(EQ_ANC.FilterType.PEAK, 6, 1000), 1000, 48000), 1);
            Assert.InRange(GainAt(Biquad(EQ_ANC.FilterType.PEAK, 6, 1000), 100, 48000), -0.1, 0.5);
            Assert.Equal(6, GainAt(Biquad(EQ_ANC.FilterType.LOWSH, 6, 1000), 30, 48000), 0);
            Assert.Equal(6, GainAt(Biquad(EQ_ANC.FilterType.HIGHSH, 6, 1000), 20000, 48000), 0);
            Assert.True(GainAt(Biquad(EQ_ANC.FilterType.HPF, 0, 1000), 50, 48000) < -40);
            Assert.True(GainAt(Biquad(EQ_ANC.FilterType.LPF2, 0, 1000), 10000, 48000) < -30);
            Assert.True(GainAt(Biquad(EQ_ANC.FilterType.NOTCH, 0, 1000), 1000, 48000) < -30);
            Assert.Equal(0, GainAt(Biquad(EQ_ANC.FilterType.BPF, 0, 1000), 1000, 48000), 0);
            Assert.Throws<Exception>(() => new BiQuad_CreatFilter(EQ_ANC.FilterType.PEAK, 6, 30000, 1, 48000));
        }

        [Fact]
        public void LowFrequencySampledResponseStopsBelowNyquist()
        {
            var rp = new FilterResponse(new List<t_FilterData> { Biquad(EQ_ANC.FilterType.PEAK, 6, 1000) }, true);
            List<double[]> mp = rp.getMagnitudePhase(0, 48000);
            Assert.InRange(mp.Last()[0], 23990, 24000);
            Assert.Equal(6, mp.OrderBy(p => Math.Abs(p[0] - 1000)).First()[1], 1);
        }

        [Fact]
        public void AncFilterToFixedPointXmlAndImageBytes()
        {
            var eq = new EQ_Data { sample_rate = 203125 };
            eq.addItem(1000, 6, 1.41f);
            eq.addItem(200, -3, 0.7f).FilterType = EQ_ANC.FilterType.LOWSH;
            FilterCoefs fc = new EQ_ANC(eq, false, false, ANCType.FF, ICType.PRU279).FilterCoefs;

            Assert.Equal(2, fc.NumberOfFilter);
            t_FilterData fd = fc.FilterData[0];
            Assert.Equal((int)Math.Round(fd.a_0 * fd.ONE_Q), fd.a_0_int);
            List<byte> img = fc.toImageData();
            Assert.Equal(162, img.Count);
            Assert.Equal(new byte[] { 2, 0, 0 }, img.Take(3).ToArray());
            Assert.Equal(BitConverter.GetBytes(fd.a_1_int).Take(3), img.Skip(5 * 3).Take(3));

            var doc = new XmlDocument();
            doc.LoadXml(fc.toXML("FF"));
            var back = new FilterCoefs(doc.DocumentElement);
            Assert.Equal(img, back.toImageData());
            Assert.Equal(EQ_ANC.FilterType.LOWSH, back.FilterDataAll[1].type_str);
        }

        [Fact]
        public void PeakTablesCentreAndPresets()
        {
            var pf = new PeakFilter(PeakFilter.getDefault());
            Assert.Equal(10, pf.Count);
            Assert.Equal(Math.Cos(2 * Math.PI * 1000 / 44100), pf.CosTable[5], 9);

            var centre = new ComputeFreqResponseCenter(new List<double[]> {
                new double[] { 100, 2 }, new double[] { 1000, 4 }, new double[] { 10000, 0 } });
            Assert.Equal(3, centre.AreaCenter, 9);

            // The built-in processor: +2 dB at 5 kHz and -2 dB at 15 kHz.
            var ap = new AcousticProcessor2();
            int i5k = ap.listX.Select((x, i) => new { x, i }).OrderBy(p => Math.Abs(p.x - 5000)).First().i;
            Assert.Equal(2, ap.listY[i5k], 0);

            EQ_Data rock = EQ_Data.getEQ_Data("EQ_ROCK");
            rock.is_same_as_lch = true;
            var info = new DSP_EQ_info(new DSP_EQ_info(rock, null).toBytes());
            EQ_Data l = info.get_EQ_Data_L();
            Assert.Equal(rock.Items.Select(x => x.freq), l.Items.Select(x => x.freq));
            Assert.Equal(5.9, l.Items[0].gain, 3);
            Assert.Equal(l.Items.Count, info.get_EQ_Data_R().Items.Count);
        }
    }
}
