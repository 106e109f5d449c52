using System;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.measure;
using Xunit;

namespace Tests.Tuning
{
    public class ApCsvTests
    {
        // An Audio Precision export: a title and header rows, then freq,mag,freq,phase columns.
        static readonly string[] ApExport = {
            "Frequency Response,,,",
            "Hz,dBV,Hz,deg",
            "100,-10,100,30",
            "1000,-4,1000,-60",
            "10000,2,10000,170",
            ",,,",
        };

        [Fact]
        public void ParsesApExportIntoTargetCurveAndChart()
        {
            string fn = Path.Combine(Path.GetTempPath(), "i6_ap_" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(fn, ApExport);
            try
            {
                var csv = new ParseAPCsv(fn);
                Assert.Equal(3, csv._listTargetCurve.Count);
                Assert.Equal(new double[] { 1000, -4, -60 }, csv._listTargetCurve[1]);
                Assert.Equal(new double[] { 10000, 2, 170 }, csv._listTargetCurve[2]);
            }
            finally { File.Delete(fn); }

            var curve = MagPhase.readAPcsv(ApExport);
            Assert.Equal(-60, curve[1].phase);

            var series = new Series();
            ChartUtil.draw(series, ParseAPCsv.readAPcsv(ApExport, true));
            Assert.Equal(3, series.Points.Count);
            Assert.Equal(-7, ChartUtil.findY(series, 550), 6);
        }

        [Fact]
        public void PlainThreeColumnCsvFallsBackAndEmptyThrows()
        {
            string[] plain = { "100 -10 30", "1000 -4 -60" };
            var mag = ParseAPCsv.readAPcsv(plain, true);
            var phase = ParseAPCsv.readAPcsv(plain, false);
            Assert.Equal(new double[] { 1000, -4 }, mag[1]);
            Assert.Equal(new double[] { 100, 30 }, phase[0]);
            Assert.Throws<Exception>(() => ParseAPCsv.readAPcsv(new[] { "title" }, true));
        }
    }
}
