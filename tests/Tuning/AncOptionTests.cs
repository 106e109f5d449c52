using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.anc_prj;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using WeldaRex.eq_tuning.filter;
using Xunit;

namespace Tests.Tuning
{
    public class AncOptionTests
    {
        [Fact]
        public void FilterDesignInTheProjectGivesTheChipCoefficients()
        {
            AncDutUtil.CurrentICType = ICType.PRU279;
            AncOption2020 option = AncOption2020.getAncOption2020();
            AncProjectFile project = option.ProjectFile;
            project.clear();
            project.CurrentScenarioIndex = 1;

            var eq = new EQ_Data { sample_rate = project.SampleRate, global_gain_db = -6 };
            eq.addItem(500, 10, 0.8f);
            project.setFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FF, new EQ_ANC(eq, false, false, ANCType.FF, ICType.PRU279).FilterCoefs);
            Assert.Equal("FILTER_MANUAL_TUNING_FF1", AncProjectFile.KEY_FILTER_MANUAL_TUNING_FF);

            List<byte[]> words = option.getCOEF_FILTER_DESIGN(true, false);
            Assert.Equal(54, words.Count);
            Assert.Equal(1, BitConverter.ToInt32(words[0], 0));
            // The words are the filter's own fixed-point coefficients, 24 bits each.
            FilterCoefs fc = project.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FF);
            Assert.Equal(fc.FilterData[0].a_0_int & 0xFFFFFF, BitConverter.ToInt32(words[4], 0));

            Assert.Throws<Exception>(() => option.getCOEF_FILTER_DESIGN(false, true));
        }
    }
}
