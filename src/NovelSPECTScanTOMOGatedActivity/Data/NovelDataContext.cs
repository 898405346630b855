/*
 * Keeps one shared set of scan values as plain settable properties, reached through Instance(),
 * which returns the same object on every call. Every caller shares it, so a value one part writes
 * is what the next reader gets. No property checks or limits its value.
 */
namespace NovelSPECTScanTOMOGatedActivity.Data
{
    /// <summary>
    /// The scan values shown on the panels, shared by the activity and NovelLockScanParamUtil.
    /// </summary>
    public class NovelDataContext
    {
        /// <summary>
        /// Created once by the static initializer, before the first use of the class.
        /// </summary>
        private static readonly NovelDataContext instance = new NovelDataContext();

        public static NovelDataContext Instance()
        {
            return instance;
        }

        public bool DetectorFirstUsed { get; set; }
        public string DetectorFirstImageID { get; set; }
        public bool DetectorSecondUsed { get; set; }
        public string DetectorSecondImageID { get; set; }
        public bool UniformityCorrectionUesd { get; set; }
        public int MatrixSize { get; set; }
        public double StartScanWB { get; set; }
        public double StopScanWB { get; set; }
        public double ScanSpeed { get; set; }
        public int PatientOrientation { get; set; }
        public int PatientPosition { get; set; }
        public bool Continuous { get; set; }
        public bool StepShoot { get; set; }
        public long StepShootTime { get; set; }
        public int DetectorMode { get; set; }
        public double StartingAngle { get; set; }
    }
}
