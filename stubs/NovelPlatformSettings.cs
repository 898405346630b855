// Stand-in for the host's settings readers. Each reads the one plain settings file that ships
// with the plug-in (NovelPlatformConfig.xml beside the program); no value is written in here.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NovelMedicalPlatformConfigNS;
using NovelSPECTAcqDefine;

namespace NovelMedicalPlatformConfigNS
{
    public class NovelMedicalPlatformConfig
    {
        private static NovelMedicalPlatformConfig instance;

        internal XElement Root { get; }

        private NovelMedicalPlatformConfig()
        {
            Root = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NovelPlatformConfig.xml")).Root;
        }

        public static NovelMedicalPlatformConfig Instance()
        {
            return instance ?? (instance = new NovelMedicalPlatformConfig());
        }

        /// <summary>The element at a path such as SystemConfig\ScanConfig\DetectorFOV, or null.</summary>
        internal XElement Find(string path)
        {
            string[] names = path.Split('\\');
            XElement node = Root.Name.LocalName == names[0] ? Root : null;
            for (int i = 1; node != null && i < names.Length; i++)
            {
                node = node.Element(names[i]);
            }
            return node;
        }

        public string GetAttributeValue(string path, string attribute)
        {
            return (string)Find(path)?.Attribute(attribute);
        }

        public double GetConfigValueDouble(string path)
        {
            return (double)Find(path);
        }
    }

    public class Novel_REG_CalibrationHelper
    {
        public class REGMatrixParam
        {
            public double X1, Y1, Z1, TX, X2, Y2, Z2, TY, X3, Y3, Z3, TZ, Default1, Default2, Default3, Default4;
        }

        /// <summary>The NM-to-CT registration matrix of a detector type, mode and collimator, or null.</summary>
        public REGMatrixParam Get_REGMatrixParam(int detType, string detMode, string detId)
        {
            XElement found = NovelMedicalPlatformConfig.Instance().Find(@"SystemConfig\REGCalibration").Elements("REGMatrix")
                .FirstOrDefault(e => (int)e.Attribute("DetType") == detType && (string)e.Attribute("DetMode") == detMode && (string)e.Attribute("DetId") == detId);
            if (found == null)
            {
                return null;
            }
            REGMatrixParam param = new REGMatrixParam();
            foreach (var field in typeof(REGMatrixParam).GetFields())
            {
                field.SetValue(param, (double)found.Attribute(field.Name));
            }
            return param;
        }
    }
}

namespace NovelConfigurationManager
{
    public class NovelConfigurationManager
    {
        private static readonly NovelConfigurationManager config = new NovelConfigurationManager();

        public static NovelConfigurationManager instance()
        {
            return config;
        }

        public long getDetFOV()
        {
            return (long)NovelMedicalPlatformConfig.Instance().Find(@"SystemConfig\ScanConfig\DetectorFOV");
        }

        public long getOverlapBetween2FOV()
        {
            return (long)NovelMedicalPlatformConfig.Instance().Find(@"SystemConfig\ScanConfig\OverlapBetween2FOV");
        }
    }
}

namespace NovelSPECTAcqDefine
{
    public class NovelSPECTAcqConfig
    {
        public static NovelSPECTAcqConfig Instance { get; } = new NovelSPECTAcqConfig();

        private static XElement AcqConfig => NovelMedicalPlatformConfig.Instance().Find(@"SystemConfig\AcqConfig");

        private static NovelSPECTAcqConfigItem[] Items(string list, string key, string value)
        {
            return AcqConfig.Elements(list).Where(e => (string)e.Attribute(key) == value)
                .SelectMany(e => e.Elements("Item"))
                .Select(e => new NovelSPECTAcqConfigItem { Name = (string)e.Attribute("Name"), Value = (string)e.Attribute("Value") })
                .ToArray();
        }

        public NovelSPECTAcqConfigItem[] GetPatientPositions(NovelScanType scanType, NovelScanLocationParam.GantryDetectorMode detectorMode)
        {
            return Items("PatientPositions", "ScanType", scanType.ToString());
        }

        public NovelSPECTAcqConfigItem[] GetPatientOrientations(NovelScanLocationParam.NovelPatientPositionType positionType, NovelScanLocationParam.GantryDetectorMode detectorMode)
        {
            NovelSPECTAcqConfigItem[] items = Items("PatientOrientations", "Position", positionType.ToString());
            return items.Length > 0 ? items : null;
        }

        public EnergySession GetEnergySession(string sessionName)
        {
            XElement found = AcqConfig.Elements("EnergySession").FirstOrDefault(e => (string)e.Attribute("Name") == sessionName);
            if (found == null)
            {
                return null;
            }
            EnergySession session = new EnergySession();
            session.vecEnergySets.AddRange(found.Elements("EnergySet").Select(e => new EnergySet { strEnergySetName = (string)e.Attribute("Name") }));
            return session;
        }

        public NM_CollimatorParam[] GetAllCollimators()
        {
            return AcqConfig.Elements("Collimator")
                .Select(e => new NM_CollimatorParam { strCollName = (string)e.Attribute("Name"), shCollID = (short)(int)e.Attribute("ID") })
                .ToArray();
        }
    }

    public static class SPECTAcqParamFun
    {
        /// <summary>
        /// Pixel size in mm: the detector's field-of-view width over the matrix size and zoom.
        /// False where the settings or the record give nothing to divide by.
        /// </summary>
        public static bool CalcPixelSize(ref NovelDetectorImaging detectorImaging)
        {
            double width = Convert.ToDouble(NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\ScanConfig\FieldOfViewDimensions", "Width"));
            if (detectorImaging == null || width <= 0 || detectorImaging.nMatrixSize <= 0 || detectorImaging.dZoom <= 0)
            {
                return false;
            }
            detectorImaging.dPixelSize = width / (detectorImaging.nMatrixSize * detectorImaging.dZoom);
            return true;
        }
    }
}
