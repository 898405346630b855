// Stand-in for the host's SPECT acquisition helpers: XML files of parameter records, the copy of
// a record into the server's protocol message, the host's save/load stream, and the DICOM writer.
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NovelComplexAcqActivity;
using NovelMedicalInterface.Serialize;

namespace NovelSPECTAcqDefine
{
    public static class NovelTools
    {
        public static object ReadXml(string fileName, System.Type type)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static void CreateXml(string fileName, object value)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            }
        }
    }

    public class NovelSPECTAcqParamHelper
    {
        public static NovelSPECTAcqParamHelper Instance { get; } = new NovelSPECTAcqParamHelper();

        /// <summary>Copies a gated tomo record into the acquisition server's protocol message.</summary>
        public bool SetGatedTomoAcqParam(NovelGatedTomoScanParam param, ref NmScanEntireProtoParam acqParam)
        {
            NovelDetectorImaging det = param.detectorImageParam;
            NovelTomoScanStopCriteria stop = param.tomoStopCriteria;
            NovelScanLocationParam location = param.locationScanParam;
            NovelGatedParam gated = param.gatedParam;

            acqParam.GeneralScanParam = new NmGeneralScanParam { NScanType = (int)param.genenralScanParam.eScanType };
            acqParam.DetImageParam = new NmDetectorImaging
            {
                NDetectorNumber = det.nDetectorNumber,
                StrCollName = det.strCollName ?? "",
                NCollID = det.nCollID,
                StrEnergySession = det.strEnergySession ?? "",
                NMatrixX = det.nMatrixSize,
                NMatrixY = det.nMatrixSize,
                DPixelSize = det.dPixelSize
            };
            acqParam.EwParam = new NmIsotopeEnergyWindow { StrEnergySetName = stop.strReachOnEnergySet ?? "" };
            acqParam.StropCriteria = new NmScanStopCriteria
            {
                BStopOnTime = stop.bStopOnTime,
                BStopByCounts = stop.bStopByCounts,
                NTotalTime = stop.nTotalTime,
                NTotalKCounts = stop.nTotalKCounts,
                NNumberOfFOVWB = stop.nNumberOfFOV_WB,
                NOverlapPixels4FOVs = stop.nOverlapPixels4FOVs,
                NStartScanWB = stop.nStartScanPos,
                NStopScanWB = stop.nStopScanPos
            };
            acqParam.ScanLocationParam = new NmScanLocationParam
            {
                NPatientOrienType = (long)location.ePatientOrienType,
                NPatientPosType = (long)location.ePatientPosType,
                NDetectorMode = (long)location.eDetectorMode,
                DStartingAngle = location.dStartingAngle
            };
            NovelGatedParam.AvgBeatWindow window = gated.vecBpmWin.FirstOrDefault();
            acqParam.GatedParam = new NmGatedParam
            {
                NImagesPerCycle = gated.nImagesPerCycle,
                NMsPerImage = gated.nMsPerImage,
                NAvgBpm = window?.nAvgBpm ?? 0,
                NAcceptedWindow = window?.nAcceptedWindow ?? 0
            };
            return true;
        }
    }

    public static class NovelSPECTAcqParamSerializeHelper
    {
        /// <summary>Writes the record into the stream when saving, reads it back when loading.</summary>
        public static void Serialize<T>(ISerializeStream stream, ref T param)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            if (stream.IsSaving())
            {
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, param);
                stream.Text = writer.ToString();
            }
            else if (!string.IsNullOrEmpty(stream.Text))
            {
                param = (T)serializer.Deserialize(new StringReader(stream.Text));
            }
        }
    }

    /// <summary>The DICOM writer is not here: it takes the request when it names the images to write.</summary>
    public class NovelSPECTSaveDICOMParamHelper
    {
        public static NovelSPECTSaveDICOMParamHelper Instance { get; } = new NovelSPECTSaveDICOMParamHelper();

        public bool SetSaveDICOMParam(NovelGatedTomoScanParam param, NovelSPECTDICOMInfo info)
        {
            return param != null && !string.IsNullOrEmpty(info.strAcqImagePath);
        }
    }
}
