/*
 * Builds the acquisition parameter message for a scan from the values stored in the activity's
 * data-context singleton. GetLockScanParmWithShowParam creates a fresh NmScanEntireProtoParam and
 * fills it in order: scan type, a command ID, one entry per used detector and the image matrix
 * size. It then adds flood correction, table start, stop and speed in tenths, and patient
 * orientation and position. Last come the scan mode, a field-of-view count from the configured FOV
 * and overlap, step time, detector mode and starting angle. The nested enums give the integer
 * codes written into the message, so their member order fixes those codes, and GetDetNum counts
 * the used detectors.
 */
using NovelBaseDataContext;
using NovelConfigurationManager;
using NovelLogManagement;
using System;

namespace NovelSPECTScanTOMOGatedActivity.Utilities
{
    class NovelLockScanParamUtil
    {
     
        /// <summary>
        /// NM detector indexes
        /// </summary>
        public enum NmDetectorIndex : int
        {
            /// <summary>
            /// Codes follow declaration order: NmFirst is 0, NmSecond is 1, and NmDetectorsNumber
            /// is 2, the count of members above it.
            /// </summary>
            NmFirst = 0,
            NmSecond,
            NmDetectorsNumber
        }

        /// <summary>
        /// NM Image Format
        /// </summary>
        public enum NmImageLayoutType : int
        {
            NmILTOP = 0,
            NmILMID,
            NmILBTM
        }

        /// <summary>
        /// NM Patient Orientation Type
        /// </summary>
        public enum NmPatientOrientationType : int
        {
            /// <summary>
            /// Members are numbered from 0 in order, so NPOTNumOfOretationType equals 6, the number
            /// of orientation types before it.
            /// </summary>
            NPOTHeadFirst = 0,
            NPOTFeetFirst,  // 1
            NPOTHeadLeft,   // 2
            NPOTHeadRight, // 3
            NPOTFace2Left,  // 4
            NPOTFace2Right, // 5
            // add other orientation type above this line
            NPOTNumOfOretationType   // general number or orientation type
        };

        /// <summary>
        /// NM Patient Position type
        /// </summary>
        public enum NmPatientPositionType : int
        {
            NPPTSupine = 0,     // 0
            NPPTProne,          // 1
            NPPTLeftSide,       // 2
            NPPTRightSide,      // 3
            NPPTSeated,         // 4
            NPPTStanding,       // 5
            // add other position type above this line
            NPPTNumOfPositionType   // general number or position type
        }
        /// <summary>
        /// NM scan types
        /// </summary>
        public enum NmScanType : int
        {
            /// <summary>
            /// Each member's code is its position counted from 0; the method below writes
            /// NSTWholeBody, which is 4.
            /// </summary>
            NSTStatic = 0,
            NSTDynamic,
            NSTRenalDynamic,
            NSTGated,
            NSTWholeBody,
            NSTTOMO,
            NSTTOMOGated,
            NSTWBTOMO,
            NSTDynamicTOMO,
            NSTMPHStatic,
            NSTMPHGated,
            NSTMPHDynamic,
            NSTTotalScanType
        };

        /// <summary>
        /// enum for WholeBodyScanMode
        /// </summary>
        public enum WholeBodyScanMode : int
        {
            WBSMContinuous = 0,			/// acquisition runs continuously while table moves contiuously
            WBSMStepAndShoot,			/// acquisition stops while table moves contiuously
           
            // new type should be added above this line
        };

        public NmScanEntireProtoParam GetLockScanParmWithShowParam()
        {
            NmScanEntireProtoParam lockParam = new NmScanEntireProtoParam();
            // Every value below is read from this one shared instance at call time, so the result
            // reflects whatever the screen last stored there. The command ID is the time of day in
            // milliseconds, so 01:00:00.500 gives 3600500 and the count restarts from 0 each
            // midnight.
            var dataContext = NovelSPECTScanTOMOGatedActivity.Data.NovelDataContext.Instance();
            //mGeneral Scan Param
            if (lockParam.GeneralScanParam == null)
            {
                lockParam.GeneralScanParam = new NmGeneralScanParam();
            }
            lockParam.GeneralScanParam.NScanType = Convert.ToInt32(NmScanType.NSTWholeBody);

            //Command ID
            lockParam.NCmdUID = Convert.ToUInt64(DateTime.Now.TimeOfDay.TotalMilliseconds);

            // Sub-messages are created only if the new message does not already have them.
            if (lockParam.DetImageParam == null)
            {
                lockParam.DetImageParam = new NmDetectorImaging();
            }

            // NDetectorNumber is 2, 1 or 0 and matches the number of entries added to
            // VecSingleDetectorInfo below, because both follow the same two used flags.
            lockParam.DetImageParam.NDetectorNumber = GetDetNum(dataContext);


            if (dataContext.DetectorFirstUsed)
            {
                NmDetectorImaging.Types.NmSingleDetectorInfo detectorInfo1 = new NmDetectorImaging.Types.NmSingleDetectorInfo();
                detectorInfo1.BDetectorUsed = true;
                detectorInfo1.NDetectorIndex = Convert.ToInt32(NmDetectorIndex.NmFirst);
                // A null image ID becomes an empty string, so StrDetViewID is never assigned null.
                if (dataContext.DetectorFirstImageID == null)
                {
                    detectorInfo1.StrDetViewID = "";
                }
                else
                {
                    detectorInfo1.StrDetViewID = dataContext.DetectorFirstImageID;
                }
                lockParam.DetImageParam.VecSingleDetectorInfo.Add(detectorInfo1);
            }

            if (dataContext.DetectorSecondUsed)
            {
                NmDetectorImaging.Types.NmSingleDetectorInfo detectorInfo2 = new NmDetectorImaging.Types.NmSingleDetectorInfo();
                detectorInfo2.BDetectorUsed = true;
                detectorInfo2.NDetectorIndex = Convert.ToInt32(NmDetectorIndex.NmSecond);
                if (dataContext.DetectorSecondImageID == null)
                {
                    detectorInfo2.StrDetViewID = "";
                }
                else
                {
                    detectorInfo2.StrDetViewID = dataContext.DetectorSecondImageID;
                }
                lockParam.DetImageParam.VecSingleDetectorInfo.Add(detectorInfo2);
            }

            //UniformityCorrectionUesd
            lockParam.DetImageParam.BUseFloodCorr = dataContext.UniformityCorrectionUesd;

            long matrixSize = Convert.ToInt64(dataContext.MatrixSize);
            // MatrixSize 0, 1 and 2 map to 256 by 512, 256 by 1024 and 512 by 1024; any other
            // value leaves NMatrixX and NMatrixY at the message defaults.
            if (matrixSize == 0)
            {
                lockParam.DetImageParam.NMatrixX = 256;
                lockParam.DetImageParam.NMatrixY = 512;
            }
            else if (matrixSize == 1)
            {
                lockParam.DetImageParam.NMatrixX = 256;
                lockParam.DetImageParam.NMatrixY = 1024;
            }
            else if (matrixSize == 2)
            {
                lockParam.DetImageParam.NMatrixX = 512;
                lockParam.DetImageParam.NMatrixY = 1024;
            }
            if (lockParam.EwParam == null)
            {
                lockParam.EwParam = new NmIsotopeEnergyWindow();
            }

            if (lockParam.StropCriteria == null)
            {
                lockParam.StropCriteria = new NmScanStopCriteria();
            }
            //NStartScanWB,NScanSpeedWB(Table Speed) NStopScanWB(Scan Range) 保存小数点1位，统一*10.
            lockParam.StropCriteria.NStartScanWB = Convert.ToInt32(dataContext.StartScanWB * 10);
            lockParam.StropCriteria.NStopScanWB = Convert.ToInt32(dataContext.StopScanWB * 10);
            //NScanSpeedWB(Table Speed)
            lockParam.StropCriteria.NTableScanSpeedWB = Convert.ToInt32(dataContext.ScanSpeed * 10);

            if (lockParam.ScanLocationParam == null)
            {
                lockParam.ScanLocationParam = new NmScanLocationParam();
            }
            // Orientation and position are passed as numbers as they stand, with no check against
            // the enums above.
            lockParam.ScanLocationParam.NPatientOrienType = Convert.ToInt64(dataContext.PatientOrientation);
            lockParam.ScanLocationParam.NPatientPosType = Convert.ToInt64(dataContext.PatientPosition);

            lockParam.DetImageParam.NImageLayout = Convert.ToInt32(NmImageLayoutType.NmILMID);

            // Continuous wins if both flags are set; if neither is set, NScanMode keeps its
            // default.
            if (dataContext.Continuous)
            {
                lockParam.StropCriteria.NScanMode = Convert.ToInt32(WholeBodyScanMode.WBSMContinuous);
            }
            else if (dataContext.StepShoot)
            {
                lockParam.StropCriteria.NScanMode = Convert.ToInt32(WholeBodyScanMode.WBSMStepAndShoot);
            }

            lockParam.StropCriteria.NStartScanWB = Convert.ToInt32(dataContext.StartScanWB * 10);
            lockParam.StropCriteria.NStopScanWB = Convert.ToInt32(dataContext.StopScanWB * 10);
            // Scan length is the distance between start and stop in the tenths written above, the
            // same whichever end is larger.
            long Scanlength = Math.Abs(lockParam.StropCriteria.NStartScanWB - lockParam.StropCriteria.NStopScanWB);
            NovelConfigurationManager.NovelConfigurationManager sysConfig = NovelConfigurationManager.NovelConfigurationManager.instance();
            long detectorFOV = sysConfig.getDetFOV();
            long overlapWidth = sysConfig.getOverlapBetween2FOV();
            long FOVWithoutOverlap = detectorFOV - overlapWidth;
            // This counts fields of view by rounding up (Scanlength + overlap) / (FOV - overlap).
            // For example, FOV 400, overlap 40 and length 1000 give 1040 / 360 = 2 remainder 320,
            // so 3. The configured FOV must differ from the overlap, since a zero divisor makes
            // the long division throw DivideByZeroException.
            long FovCount = (Scanlength + overlapWidth) / FOVWithoutOverlap;
            if ((Scanlength + overlapWidth) % FOVWithoutOverlap > 0)
                FovCount++;
            lockParam.StropCriteria.NNumberOfFOVWB = Convert.ToInt32(FovCount);
            lockParam.StropCriteria.NOverlapPixels4FOVs = Convert.ToInt32(overlapWidth);
            lockParam.DetImageParam.NVerticalMarginPixel = 100;
     
            // Step time is converted to a whole long and is written whichever scan mode was
            // chosen.
            lockParam.StropCriteria.NScanTimeStepWB = Convert.ToInt64(dataContext.StepShootTime);

            lockParam.ScanLocationParam.NDetectorMode = Convert.ToInt64(dataContext.DetectorMode);
            lockParam.ScanLocationParam.DStartingAngle = Convert.ToDouble(dataContext.StartingAngle);
            return lockParam;
        }

        private static int GetDetNum(NovelSPECTScanTOMOGatedActivity.Data.NovelDataContext showParam)
        {
            // Returns 2 when both detectors are used, 1 when exactly one is, and 0 when neither
            // is.
            int detNum = 0;

            if (showParam.DetectorFirstUsed && showParam.DetectorSecondUsed)
            {
                detNum = 2;
            }
            else if (showParam.DetectorFirstUsed || showParam.DetectorSecondUsed)
            {
                detNum = 1;
            }
            return detNum;
        }
    }
}
