/*
 * Unit tests of AcqStopConditionTGModel. They check that GetParams fills a stop-criteria record
 * and a detector record from the model's text and flags, and that SetParams loads such a record
 * back into the model. They also check which unit code and value pairs VerificationInput accepts.
 */
using System.Linq;
using LanbeFen.MainParamCtrls.Models;
using NovelSPECTAcqDefine;
using Xunit;

namespace NovelSPECTScanTOMOGatedActivity.Tests
{
    public class AcqStopConditionTGModelTests
    {
        [Fact]
        public void GetParamsWritesTheStopConditionsForTheServer()
        {
            AcqStopConditionTGModel model = new AcqStopConditionTGModel { IsTimeEnable = true, IsCountEnable = true, StopDateUnit = "3" };
            model.StopTime = "0.5";
            model.StopCount = 600;
            model.Detector = "1";
            model.Energcy = "Tl201_167keV";
            // The variable is declared as the base type because a ref argument must match its
            // parameter type exactly, while the object it holds is still the gated subtype.
            NovelStaticScanStopCriteria criteria = new NovelGatedTomoScanStopCriteria();
            NovelDetectorImaging detector = new NovelDetectorImaging { strEnergySession = "Tl201" };

            model.GetParams(ref criteria, ref detector);

            // With unit code 3 the expected factor is 3,600,000 per unit, so a stop time of 0.5
            // gives 1,800,000.
            Assert.Equal(1800000, criteria.nTotalTime);
            Assert.Equal(3, criteria.ndateUnit);
            Assert.Equal(600, criteria.nTotalKCounts);
            // The detector text is the enum position, so "1" is the second member, Detector2.
            Assert.Equal(NovelStaticScanStopCriteria.CountsReachOnDetectorType.Detector2, criteria.eReachOnDetector);
            // After GetParams the detector list is expected to hold only the one value "1".
            Assert.Equal(new[] { "1" }, model.DetectorDataSource.Select(d => d.Value));
            Assert.Equal("Tl201_167keV", criteria.strReachOnEnergySet);
        }

        [Fact]
        public void SetParamsLoadsARecordBack()
        {
            AcqStopConditionTGModel model = new AcqStopConditionTGModel();
            NovelGatedTomoScanStopCriteria criteria = new NovelGatedTomoScanStopCriteria
            {
                bStopOnTime = true,
                ndateUnit = 3,
                nTotalTime = 5400000,
                nTotalKCounts = 700,
                eReachOnDetector = NovelStaticScanStopCriteria.CountsReachOnDetectorType.Both,
                strReachOnEnergySet = "Tl201_167keV"
            };

            model.SetParams(criteria, new NovelDetectorImaging { strEnergySession = "Tl201" });

            Assert.True(model.IsTimeEnable);
            // bStopByCounts is left at its default of false, so counting is expected to stay off
            // even though nTotalKCounts is 700.
            Assert.False(model.IsCountEnable);
            Assert.Equal("3", model.StopDateUnit);
            // 5,400,000 divided by the same 3,600,000 per unit for code 3 gives the text "1.5".
            Assert.Equal("1.5", model.StopTime);
            Assert.Equal(700, model.StopCount);
            // Both is the third enum member, so it reads back as "2".
            Assert.Equal("2", model.Detector);
            // After SetParams the detector list is expected to hold three entries, not the single
            // one seen after GetParams.
            Assert.Equal(3, model.DetectorDataSource.Count);
            Assert.Equal(2, model.EnergySetDataSource.Count);
            Assert.Equal("Tl201_167keV", model.Energcy);
        }

        [Theory]
        [InlineData("0", "0", null)]
        [InlineData("1", "1441", null)]
        [InlineData("1", "0.5", null)]
        [InlineData("2", "499", null)]
        [InlineData("3", "0.05", null)]
        [InlineData("3", "24", "24")]
        [InlineData("9", "5", null)]
        public void VerificationInputKeepsEachUnitsRange(string unit, string value, string expected)
        {
            // Only unit 3 with 24 is expected to pass, and it comes back as the value itself.
            // Every other row expects null: a zero unit and value, 1441 and 0.5 under unit 1, 499
            // under unit 2, 0.05 under unit 3, and the unknown unit 9. The out value is discarded.
            Assert.Equal(expected, new AcqStopConditionTGModel().VerificationInput(unit, value, out double _));
        }
    }
}
