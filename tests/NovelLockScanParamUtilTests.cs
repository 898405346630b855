/*
 * Checks that NovelLockScanParamUtil builds a scan message from the shared NovelDataContext
 * instance. The message holds detector count and view IDs, matrix size mapped from a code, the
 * whole-body scan mode, FOV count, overlap, table speed and patient placement.
 * GetLockScanParmWithShowParam takes no arguments, so each test first writes the fields it relies
 * on through Context. Only then does it build the message.
 */
using NovelSPECTScanTOMOGatedActivity.Data;
using NovelSPECTScanTOMOGatedActivity.Utilities;
using Xunit;

namespace NovelSPECTScanTOMOGatedActivity.Tests
{
    public class NovelLockScanParamUtilTests
    {
        /// <summary>
        /// Only detector use, matrix code and stop position vary between tests. The second
        /// detector's image ID is always null, to show how a missing ID is sent.
        /// </summary>
        private static NovelDataContext Context(bool first, bool second, int matrix, double stop)
        {
            NovelDataContext context = NovelDataContext.Instance();
            context.DetectorFirstUsed = first;
            context.DetectorFirstImageID = "view-1";
            context.DetectorSecondUsed = second;
            context.DetectorSecondImageID = null;
            context.MatrixSize = matrix;
            context.StartScanWB = 0;
            context.StopScanWB = stop;
            context.Continuous = false;
            context.StepShoot = true;
            context.StepShootTime = 15000;
            context.PatientOrientation = 2;
            context.PatientPosition = 3;
            context.DetectorMode = 1;
            context.StartingAngle = 45.5;
            return context;
        }

        [Fact]
        public void BuildsTheScanMessageFromTheSharedValues()
        {
            // Context does not set ScanSpeed, so it is assigned on the returned instance.
            Context(true, true, 1, 100).ScanSpeed = 2.5;

            NmScanEntireProtoParam message = new NovelLockScanParamUtil().GetLockScanParmWithShowParam();

            Assert.Equal(2, message.DetImageParam.NDetectorNumber);
            // The second detector's null image ID comes out as an empty string.
            Assert.Equal(new[] { "view-1", "" }, new[] { message.DetImageParam.VecSingleDetectorInfo[0].StrDetViewID, message.DetImageParam.VecSingleDetectorInfo[1].StrDetViewID });
            // Detector indexes start at zero, so the second entry carries index 1.
            Assert.Equal(1, message.DetImageParam.VecSingleDetectorInfo[1].NDetectorIndex);
            // Matrix code 1 maps to 256 by 1024.
            Assert.Equal(256, message.DetImageParam.NMatrixX);
            Assert.Equal(1024, message.DetImageParam.NMatrixY);
            // StepShoot true with Continuous false selects the step-and-shoot mode.
            Assert.Equal((int)NovelLockScanParamUtil.WholeBodyScanMode.WBSMStepAndShoot, message.StropCriteria.NScanMode);
            // Length 1000 and overlap 50 of the settings over 400 - 50 fit in exactly three FOVs.
            Assert.Equal(3, message.StropCriteria.NNumberOfFOVWB);
            Assert.Equal(50, message.StropCriteria.NOverlapPixels4FOVs);
            // One decimal survives the scaling by ten.
            Assert.Equal(25, message.StropCriteria.NTableScanSpeedWB);
            // Orientation, position, detector mode and starting angle are copied unchanged.
            Assert.Equal(2, message.ScanLocationParam.NPatientOrienType);
            Assert.Equal(3, message.ScanLocationParam.NPatientPosType);
            Assert.Equal(1, message.ScanLocationParam.NDetectorMode);
            Assert.Equal(45.5, message.ScanLocationParam.DStartingAngle);
        }

        [Fact]
        public void RoundsTheFovCountUpAndLeavesAnUnknownMatrixEmpty()
        {
            // The first detector is off, matrix code 3 has no mapping, and the stop of 180
            // lengthens the scan range.
            Context(false, true, 3, 180);

            NmScanEntireProtoParam message = new NovelLockScanParamUtil().GetLockScanParmWithShowParam();

            // With only one detector in use, the message holds a single detector entry.
            Assert.Equal(1, message.DetImageParam.NDetectorNumber);
            Assert.Single(message.DetImageParam.VecSingleDetectorInfo);
            // An unmapped matrix code leaves the size at 0 instead of failing.
            Assert.Equal(0, message.DetImageParam.NMatrixX);
            // 1850 / 350 leaves a remainder, so a sixth FOV is added.
            Assert.Equal(6, message.StropCriteria.NNumberOfFOVWB);
        }
    }
}
