// Stand-in for the host's SPECT acquisition parameter records (NovelSPECTAcqDefine): public
// fields named as the activity uses them, XML-serializable.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NovelSPECTAcqDefine
{
    public enum NovelScanType
    {
        WHOLEBODY,
        FULLBODY_TOMO,
        eNovelTOMO,
        eNovelTOMO_WB,
        eNovelTOMO_CONTINUATION,
        eNovelTOMO_GATED
    }

    public class NovelValue
    {
        public string Name;
        public string Value;
    }

    public class NovelSPECTAcqConfigItem
    {
        public string Name;
        public string Value;
    }

    public class EnergySet
    {
        public string strEnergySetName;
    }

    public class EnergySession
    {
        public List<EnergySet> vecEnergySets = new List<EnergySet>();
    }

    public class NM_CollimatorParam
    {
        public string strCollName;
        public short shCollID;
    }

    public class NovelDetectorImaging
    {
        public int nDetectorNumber = 1;
        public string strCollName = "";
        public int nCollID;
        public string strEnergySession;
        public int nMatrixSize = 128;
        public double dZoom = 1;
        public double dPixelSize;
    }

    public class NovelGeneralScanParam
    {
        public NovelScanType eScanType;
        public string strActivityName;
        public string strSeriesName;
        public string strBodyPart;
    }

    public class NovelScanLocationParam
    {
        public enum NovelPatientOrientationType { Supine, Prone, FeetFirst, HeadFirst, HFE, HFP, HFS }

        public enum NovelPatientPositionType { Prone, Sitting, Standing, Head, Feet, HFL, HFR }

        public enum GantryDetectorMode { H, L, V }

        public double dStartingAngle;
        public NovelPatientOrientationType ePatientOrienType;
        public NovelPatientPositionType ePatientPosType;
        public GantryDetectorMode eDetectorMode;
        public bool bBodyContour;
        public bool bScanOnExtender;
        public double nTableTraverse;
        public bool bDefaultAcqTableHeight;
        public int nDefaultTableHeight;
        public int nTableHeight;
    }

    public class NovelStaticScanStopCriteria
    {
        public enum CountsReachOnDetectorType { Detector1, Detector2, Both }

        public bool bStopOnTime;
        public bool bStopByCounts;
        public int nTotalTime;
        public int ndateUnit;
        public string strReachOnEnergySet;
        public int nTotalKCounts;
        public CountsReachOnDetectorType eReachOnDetector;
    }

    [XmlInclude(typeof(NovelGatedTomoScanStopCriteria))]
    public class NovelTomoScanStopCriteria : NovelStaticScanStopCriteria
    {
        public string strScanDirection = "0";
        public int nNumberOfFOV_WB = 1;
        public int nOverlapPixels4FOVs;
        public int nStartScanPos;
        public int nStopScanPos;
    }

    public class NovelGatedTomoScanStopCriteria : NovelTomoScanStopCriteria
    {
    }

    public class NovelGatedParam
    {
        public enum GatedTimeFrameType { REST, ALL_HEART_BEAT, HEART_BEAT_INTERVAL, TIME_INTERVAL_REST, TIME_INTERVAL_HEART_BEAT }

        public enum GatedFrameType { SAME_TIME, TIME_SPLIT }

        public class AvgBeatWindow
        {
            public bool bUsed;
            public int nIndex;
            public int nAvgBpm;
            public int nAcceptedWindow;
        }

        public int nImagesPerCycle = 8;
        public GatedTimeFrameType eTimeFramtType;
        public int nMsPerImage = 80;
        public GatedFrameType eGatedFrameType;
        public List<AvgBeatWindow> vecBpmWin = new List<AvgBeatWindow>();
        public bool bBpmAutoUpdate;
        public bool bBmpAutoUpdateByPeak;
        public int nBpmUpdateInterval;
        public int nBpmUpdateIntervalByPeak;
        public bool bPVC_Rejection;
        public int nPVC_ThresholdWithBeatPerMs;
        public int nPVC_ThresholdWithMsPerBeat;
        public bool bBeatHistogramWithMsPerBeat;
    }

    public class NovelTomoScanParam
    {
        public NovelDetectorImaging detectorImageParam = new NovelDetectorImaging();
        public NovelTomoScanStopCriteria tomoStopCriteria = new NovelTomoScanStopCriteria();
        public NovelGeneralScanParam genenralScanParam = new NovelGeneralScanParam();
        public NovelScanLocationParam locationScanParam = new NovelScanLocationParam();
    }

    public class NovelGatedTomoScanParam : NovelTomoScanParam
    {
        public NovelGatedParam gatedParam = new NovelGatedParam();

        public NovelGatedTomoScanParam()
        {
            tomoStopCriteria = new NovelGatedTomoScanStopCriteria();
        }
    }
}
