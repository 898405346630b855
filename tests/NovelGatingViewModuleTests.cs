/*
 * Checks the gating view model's defaults and rules. The constructor fills the frame-count and
 * time-frame-type lists in a fixed order and starts with 8 images per cycle. The
 * milliseconds-per-image setter drops out-of-range values. The enum description helper prefers a
 * Description attribute over the member name.
 */
using System.ComponentModel;
using System.Linq;
using LanbeFen.GatingParamCtrls.ViewModel;
using NovelSPECTAcqDefine;
using Xunit;

namespace NovelSPECTScanTOMOGatedActivity.Tests
{
    public class NovelGatingViewModuleTests
    {
        /// <summary>
        /// Gives GetEnumDesc one member with a Description attribute and one without, so that both
        /// outcomes are checked.
        /// </summary>
        private enum Described
        {
            [Description("静息")]
            Rest,
            Plain
        }

        [Fact]
        public void ListsTheFrameCountsAndTimeFrameTypesInTheControlsOrder()
        {
            NovelGatingViewModule model = new NovelGatingViewModule();

            // Values are compared as object sequences, so both the order and each element must
            // match.
            Assert.Equal(new object[] { 8, 16 }, model.ScanNumbers.Select(n => n.Value));
            Assert.Equal(8, model.nImagesPerCycle);
            Assert.Equal(new object[]
            {
                NovelGatedParam.GatedTimeFrameType.REST,
                NovelGatedParam.GatedTimeFrameType.ALL_HEART_BEAT,
                NovelGatedParam.GatedTimeFrameType.HEART_BEAT_INTERVAL,
                NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_REST,
                NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_HEART_BEAT
            }, model.TimeFrameTypes.Select(n => n.Value));
            // The first entry's display name is the enum member name text.
            Assert.Equal("REST", model.TimeFrameTypes[0].Name);
        }

        [Fact]
        public void MsPerImageKeepsItsLastValueOutsideItsRule()
        {
            NovelGatingViewModule model = new NovelGatingViewModule { nMsPerImage = 120 };

            // Both 0 and 1001 are rejected rather than clamped to a bound, so the earlier 120
            // remains.
            model.nMsPerImage = 0;
            model.nMsPerImage = 1001;

            Assert.Equal(120, model.nMsPerImage);
        }

        [Fact]
        public void EnumDescriptionFallsBackToTheName()
        {
            // An attribute's text wins, and a member without one yields its own name.
            Assert.Equal("静息", NovelGatingViewModule.GetEnumDesc(Described.Rest));
            Assert.Equal("Plain", NovelGatingViewModule.GetEnumDesc(Described.Plain));
        }
    }
}
