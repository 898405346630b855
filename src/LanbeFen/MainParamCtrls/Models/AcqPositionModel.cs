/*
 * Holds the patient-position part of a SPECT acquisition protocol as bindable properties: position
 * and orientation codes, detector mode, contour tracing, table height, scan range, extender use
 * and start angle. SetParams loads a NovelScanLocationParam and stop criteria into these
 * properties, and GetParams writes the edited values back into a NovelScanLocationParam. Position
 * and orientation are held as string codes "0" to "6", which both methods translate to and from
 * the enums. Changing the position code or the detector mode rebuilds the orientation list from
 * NovelSPECTAcqConfig. Toggling the extender recomputes the allowed scan-position range and then
 * calls a registered callback.
 */
using NovelSPECTAcqDefine;
using LanbeFen.MainParamCtrls.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using NovelMedicalPlatformConfigNS;

namespace LanbeFen.MainParamCtrls.Models
{
    /// <summary>
    /// Every public setter raises PropertyChanged through BaseViewModel, so each assignment below,
    /// including those made inside SetParams, notifies bound views.
    /// </summary>
    public class AcqPositionModel : BaseViewModel
    {
        #region == Fields ==

        private string patientPositionType;
        private ObservableCollection<NovelSPECTAcqConfigItem> positionType;
        private ObservableCollection<NovelSPECTAcqConfigItem> patientPositionsDataSource;
        private string patientOrientationType;
        private int detectorMode;
        private bool isContourTracing;
        private double tablePosition;
        private string startTablePosition;
        private string endTablePosition;
        private Visibility btnShowMore;
        private int scanDirection;
        private int overlappingRange;
        private int bedNumber;
        private bool bIsScanOnExtenderEnable;
        private string scanPart;
        private double r1;
        private double x1;
        private double x2;
        private double r2;
        private double y2;
        private double y1;
        private double a1;
        private double a2;
        private double scanPositionMin;
        private double scanPositionMax;
        private double tableHeight;
        private Visibility contourTracingVisibility;
        private Visibility scanlocationVisibility;
        /// <summary>
        /// Detector width, read once per instance from the Height attribute of the
        /// FieldOfViewDimensions config entry and divided by 10. DetectorWith exposes it, and
        /// ScanOnExtenderChanged uses it to lower the scan range.
        /// </summary>
        private double fieldOfViewDimensions = Convert.ToDouble(NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\ScanConfig\FieldOfViewDimensions", "Height")) / 10.0;

        /// <summary>
        /// UpdateOrientationsDataSource fills this collection and then assigns it to
        /// PatientOrientationsDataSource, which is backed by positionType. After the first refill
        /// that adds an item, both refer to this same collection.
        /// </summary>
        private ObservableCollection<NovelSPECTAcqConfigItem> patientOrientationsDataSource { get; set; } = new ObservableCollection<NovelSPECTAcqConfigItem>();

        /// <summary>
        /// Shared by all instances and read from config once, when the type is first used. It is
        /// added to the detector width when the extender lowers the scan range.
        /// </summary>
        public static double SPECTBedMoveOffset = NovelMedicalPlatformConfig.Instance().GetConfigValueDouble(@"SystemConfig\ScanConfig\SPECTBedMoveOffset")/10;
        public Action<AcqPositionModel> PositionAction;

        private List<NovelValue> acqStartAngleSource;
        private double acqStartAngle { get; set; }

        // On Scan Extner view model source
        private Action ScanOnExtender;

        #endregion

        #region == Propertys ==

        public double AcqStartAngle 
        { 
            get { return acqStartAngle; }

            set { acqStartAngle = value; OnPropertyChanged("AcqStartAngle"); } 
        }

        /// <summary>
        /// Read-only view of fieldOfViewDimensions, which does not change after construction.
        /// </summary>
        public double DetectorWith => fieldOfViewDimensions;

        /// <summary>
        /// The DataSource Of Patient Positions 
        /// </summary>
        public ObservableCollection<NovelSPECTAcqConfigItem> PatientPositionsDataSource 
        { 
            get { return patientPositionsDataSource; }

            set { patientPositionsDataSource = value; OnPropertyChanged("PatientPositionsDataSource"); }
        }
        /// <summary>
        /// The DataSource Of Patient Orientations
        /// </summary>
        public ObservableCollection<NovelSPECTAcqConfigItem> PatientOrientationsDataSource 
        { 
            // Reads and writes the positionType field, not patientOrientationsDataSource.
            // UpdateOrientationsDataSource clears whatever this returns and then points it at its
            // own collection.
            get { return positionType; }
            set { positionType = value; OnPropertyChanged("PatientOrientationsDataSource"); }
        }

        /// <summary>
        /// The param of Patient Position 
        /// </summary>
        public string PatientPositionType
        {
            get { return patientPositionType; }
            // Stores the code, notifies, then rebuilds the orientation list for the new position
            // and the current detector mode. Convert.ToInt32 gives 0 for null and throws
            // FormatException for text that is not a whole number, so only numeric codes can be
            // assigned.
            set
            {
                patientPositionType = value;
                OnPropertyChanged("PatientPositionType");
                UpdateOrientationsDataSource(Convert.ToInt32(patientPositionType), (NovelScanLocationParam.GantryDetectorMode)DetectorMode);
            }
        }

        /// <summary>
        /// The DetectMode Of Cardiac
        /// </summary>
        public int DetectorMode
        {
            get { return detectorMode; }
            // A detector-mode change rebuilds the orientation list for the current position code.
            // With no position code yet, Convert.ToInt32(null) yields 0, so the list for position
            // value 0 is loaded.
            set
            {
                detectorMode = value;
                OnPropertyChanged("DetectorMode");
                UpdateOrientationsDataSource(Convert.ToInt32(patientPositionType), (NovelScanLocationParam.GantryDetectorMode)DetectorMode);
            }
        }

        /// <summary>
        /// The Param Of Patient Orientation
        /// </summary>
        public string PatientOrientationType
        {
            get { return patientOrientationType; }
            set { patientOrientationType = value; OnPropertyChanged("PatientOrientationType"); }
        }

        /// <summary>
        /// The param of contour tracing
        /// </summary>
        public bool IsContourTracing
        {
            get {return isContourTracing; }
            set { isContourTracing = value; OnPropertyChanged("IsContourTracing"); }
        }

        /// <summary>
        /// The param of TablePosition
        /// </summary>
        public double TablePosition
        {
            get { return tablePosition; }
            set { tablePosition = value; OnPropertyChanged("TablePosition"); }
        }

        /// <summary>
        /// The param of TableHeight
        /// </summary>
        public double TableHeight
        {
            get { return tableHeight; }
            set { tableHeight = value; OnPropertyChanged("TableHeight"); }
        }

        public Visibility ContourTracingVisibility 
        { 
            get { return contourTracingVisibility; }
            set{ contourTracingVisibility = value;OnPropertyChanged("ContourTracingVisibility"); }
        }

        /// <summary>
        /// The param of StartTablePosition
        /// </summary>
        public string StartTablePosition
        {
            get { return startTablePosition; }
            // Stored through GetNumValue, so at most one digit after the point is kept: "12.37"
            // becomes "12.3", and null or empty becomes null.
            set { startTablePosition = GetNumValue(value); OnPropertyChanged("StartTablePosition"); }
        }

        /// <summary>
        /// The param of EndTablePosition
        /// </summary>
        public string EndTablePosition 
        { 
            get { return endTablePosition; }
            // Gets the same truncation as StartTablePosition, but value.ToString() throws
            // NullReferenceException on null, so a null cannot be assigned here.
            set { endTablePosition = GetNumValue(value.ToString()); OnPropertyChanged("EndTablePosition"); }
        }

        /// <summary>
        /// The DataSource Of Acq StartAngle
        /// </summary>
        public List<NovelValue> AcqStartAngleSource 
        { 
            get { return acqStartAngleSource; } 
            set { acqStartAngleSource = value; OnPropertyChanged("AcqStartAngleSource"); }
        }

        /// <summary>
        /// The Method Of Num Convert
        /// </summary>
        private string GetNumValue(string value, int num = 1)
        {
            // Cuts off, without rounding, everything past num digits after the last '.': with num
            // 1, "3.456" gives "3.4". Text with no point, or ending in '.' such as "3.", comes
            // back unchanged. The length guard covers text with fewer digits than num, as with
            // "3.4" and num 2.
            string str = null;
            if (string.IsNullOrEmpty(value)) { return null; }

            str = value;
            if (str.Contains(".") && !str.EndsWith("."))
            {
                int i = str.LastIndexOf('.') + 1 + num;
                if (i > str.Length)
                {
                    i = str.Length;
                }
                str = value.Substring(0, i);
            }

            return str;
        }

        /// <summary>
        /// The param of full view when rotate
        /// </summary>
        public int ScanDirection
        {
            get { return scanDirection; }
            set { scanDirection = value; OnPropertyChanged("ScanDirection"); }
        }

        /// <summary>
        /// The param of Overlapping Range
        /// </summary>
        public int OverlappingRange
        {
            get { return overlappingRange; }
            set { overlappingRange = value; OnPropertyChanged("OverlappingRange"); }
        }

        /// <summary>
        /// The param of Bed Number
        /// </summary>
        public int BedNumber
        {
            get { return bedNumber; }
            set
            {
                bedNumber = value;
                // Values below 1 are raised to 1, so 0 or -3 both store 1.
                bedNumber = Math.Max(bedNumber, 1);
                OnPropertyChanged("BedNumber");
            }
        }

        /// <summary>
        /// The param of Scan On Extender
        /// </summary>
        public bool IsScanOnExtenderEnable
        {
            get { return bIsScanOnExtenderEnable; }
            // Every assignment, even of the same value, recomputes ScanPositionMin and
            // ScanPositionMax and fires the extender callback, after PropertyChanged for the flag
            // itself.
            set {   bIsScanOnExtenderEnable = value;
                    OnPropertyChanged("IsScanOnExtenderEnable");
                    ScanOnExtenderChanged();
                }
        }

        /// <summary>
        /// The Visibility of Scan Location
        /// </summary>
        public Visibility ScanlocationVisibility 
        { 
            get { return scanlocationVisibility; }
            set { scanlocationVisibility = value; OnPropertyChanged("ScanlocationVisibility"); }
        }

        /// <summary>
        /// The param of Radius1
        /// </summary>
        public double Radius1
        {
            get { return r1; }
            set { r1 = value; OnPropertyChanged("Radius1"); }
        }

        /// <summary>
        /// The param of StartX
        /// </summary>
        public double StartX
        {
            get { return x1; }
            set { x1 = value; OnPropertyChanged("StartX"); }
        }

        /// <summary>
        /// The param of StartY
        /// </summary>
        public double StartY
        {
            get { return y1; }
            set { y1 = value; OnPropertyChanged("StartY"); }
        }

        /// <summary>
        /// The param of EndX
        /// </summary>
        public double EndX
        {
            get { return x2; }
            set { x2 = value; OnPropertyChanged("EndX"); }
        }

        /// <summary>
        /// The param of Radius2
        /// </summary>
        public double Radius2
        {
            get { return r2; }
            set { r2 = value; OnPropertyChanged("Radius2"); }
        }

        /// <summary>
        /// The param of EndY
        /// </summary>
        public double EndY
        {
            get { return y2; }
            set { y2 = value; OnPropertyChanged("EndY"); }
        }

        /// <summary>
        /// The param of Angle1
        /// </summary>
        public double Angle1
        {
            get { return a1; }
            set { a1 = value; OnPropertyChanged("Angle1"); }
        }

        /// <summary>
        /// The param of Angle2
        /// </summary>
        public double Angle2
        {
            get { return a2; }
            set { a2 = value; OnPropertyChanged("Angle2"); }
        }

        /// <summary>
        /// The range of Scan Position
        /// </summary>
        public double ScanPositionMin
        {
            get { return scanPositionMin; }
            set { scanPositionMin = value; OnPropertyChanged("ScanPositionMin"); }
        }

        /// <summary>
        /// The range of Scan Position
        /// </summary>
        public double ScanPositionMax
        {
            get { return scanPositionMax; }
            set { scanPositionMax = value; OnPropertyChanged("ScanPositionMax"); }
        }

        /// <summary>
        /// The param of BtnShowMore
        /// </summary>
        public Visibility BtnShowMore
        {
            get { return btnShowMore; }
            set { btnShowMore = value; OnPropertyChanged("BtnShowMore"); }
        }

        /// <summary>
        /// The param of Scan Part
        /// </summary>
        public string ScanPart 
        { 
            get { return scanPart; }
            set { scanPart = value; OnPropertyChanged("ScanPart"); }
        }

        #endregion

        /// <summary>
        /// All codes start null and the orientation list starts empty until SetParams or the
        /// setters fill them.
        /// </summary>
        public AcqPositionModel()
        {

        }

        /// <summary>
        /// Get Acq Position params
        /// </summary>
        public bool GetParams(ref NovelScanLocationParam scanLocationParam)
        {
            // Writes the start angle, orientation, position, detector mode, contour flag and
            // extender flag into the caller's object, and always returns true. A null or unmatched
            // code leaves that enum field as it was.
            scanLocationParam.dStartingAngle = AcqStartAngle;

            if (PatientOrientationType != null)
            {
                // The codes 0 to 6 are indexes into the UI list, not enum values. They must stay
                // in step with the mapping in SetParams.
                switch (Convert.ToInt32(PatientOrientationType))
                {
                    case 0:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.Supine;
                        break;
                    case 1:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.Prone;
                        break;
                    case 2:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.FeetFirst;
                        break;
                    case 3:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.HeadFirst;
                        break;
                    case 4:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.HFE;
                        break;
                    case 5:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.HFP;
                        break;
                    case 6:
                        scanLocationParam.ePatientOrienType = NovelScanLocationParam.NovelPatientOrientationType.HFS;
                        break;
                    default:
                        break;
                }
            }

            if(PatientPositionType != null)
            {
                // Position codes follow their own table, separate from the orientation codes: code
                // 0 is Prone here but Supine in the orientation switch above.
                switch (Convert.ToInt32(PatientPositionType))
                {
                    case 0:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.Prone;
                        break;
                    case 1:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.Sitting;
                        break;
                    case 2:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.Standing;
                        break;
                    case 3:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.Head;
                        break;
                    case 4:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.Feet;
                        break;
                    case 5:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.HFL;
                        break;
                    case 6:
                        scanLocationParam.ePatientPosType = NovelScanLocationParam.NovelPatientPositionType.HFR;
                        break;
                    default:
                        break;
                }
            }

            // DetectorMode holds the enum's integer value, as SetParams stores it, so a direct
            // cast restores the enum.
            scanLocationParam.eDetectorMode = (NovelScanLocationParam.GantryDetectorMode)(DetectorMode);
            // Contour tracing is sent only while its control is Visible. When the control is
            // Hidden or Collapsed, false is sent whatever IsContourTracing holds.
            scanLocationParam.bBodyContour = ContourTracingVisibility == Visibility.Visible ? IsContourTracing : false;
            scanLocationParam.bScanOnExtender = IsScanOnExtenderEnable;

            return true;
        }

        /// <summary>
        /// Set Acq Position params
        /// </summary>
        public bool SetParams(NovelTomoScanStopCriteria tomoStopCriteria, NovelScanLocationParam scanLocationParam)
        {
            // Load order matters. DetectorMode is set before PatientPositionType, so the position
            // setter rebuilds the orientations for the loaded mode. The orientation code is set
            // only after the explicit rebuild below, because that rebuild puts back the previous
            // code when it ends.
            TablePosition = scanLocationParam.nTableTraverse;
            ScanDirection = Convert.ToInt32(tomoStopCriteria.strScanDirection);
            // Chained assignment: the criteria object's nNumberOfFOV_WB is also written with 1,
            // and BedNumber becomes 1 whatever the record held.
            BedNumber = tomoStopCriteria.nNumberOfFOV_WB = 1;
            OverlappingRange = tomoStopCriteria.nOverlapPixels4FOVs;
            
            // A stored start of 0 stays "0", while a stored stop of 0 is shown as "40". Other
            // values pass through the truncating setters.
            StartTablePosition = tomoStopCriteria.nStartScanPos.ToString() == "0" ? "0" : tomoStopCriteria.nStartScanPos.ToString();
            EndTablePosition = tomoStopCriteria.nStopScanPos.ToString() == "0" ? "40" : tomoStopCriteria.nStopScanPos.ToString();
            DetectorMode = (int)scanLocationParam.eDetectorMode;
            AcqStartAngle = scanLocationParam.dStartingAngle;

            // Reverse of the GetParams table. An unlisted enum value leaves PatientPositionType
            // unchanged, so its setter and rebuild do not run.
            switch (scanLocationParam.ePatientPosType)
            {
                case NovelScanLocationParam.NovelPatientPositionType.Prone:
                    PatientPositionType = "0";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.Sitting:
                    PatientPositionType = "1";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.Standing:
                    PatientPositionType = "2";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.Head:
                    PatientPositionType = "3";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.Feet:
                    PatientPositionType = "4";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.HFL:
                    PatientPositionType = "5";
                    break;
                case NovelScanLocationParam.NovelPatientPositionType.HFR:
                    PatientPositionType = "6";
                    break;
                default:
                    break;
            }
            // Rebuilds from the loaded enum value itself, so the list matches the stored position
            // even when the switch above matched nothing.
            UpdateOrientationsDataSource(Convert.ToInt32(scanLocationParam.ePatientPosType), (NovelScanLocationParam.GantryDetectorMode)DetectorMode);
            switch (scanLocationParam.ePatientOrienType)
            {
                case NovelScanLocationParam.NovelPatientOrientationType.Supine:
                    PatientOrientationType = "0";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.Prone:
                    PatientOrientationType = "1";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.FeetFirst:
                    PatientOrientationType = "2";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.HeadFirst:
                    PatientOrientationType = "3";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.HFE:
                    PatientOrientationType = "4";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.HFP:
                    PatientOrientationType = "5";
                    break;
                case NovelScanLocationParam.NovelPatientOrientationType.HFS:
                    PatientOrientationType = "6";
                    break;
                default:
                    break;
            }

            IsContourTracing = scanLocationParam.bBodyContour;
            IsScanOnExtenderEnable = scanLocationParam.bScanOnExtender;
            // The default flag picks the height source. The ternary sets a first value, and the
            // branch below replaces it: in the default case with the DefaultTableAcqHeight config
            // value divided by 100, otherwise with nTableHeight. TableHeight therefore raises
            // PropertyChanged twice.
            TableHeight = scanLocationParam.bDefaultAcqTableHeight ? scanLocationParam.nDefaultTableHeight : scanLocationParam.nTableHeight;
            if (scanLocationParam.bDefaultAcqTableHeight)
            {
                TableHeight = Convert.ToDouble(NovelMedicalPlatformConfig.Instance().GetAttributeValue(@"SystemConfig\ScanConfig\DefaultTableAcqHeight", "Value"))/100;
            }
            else
            {
                TableHeight = scanLocationParam.nTableHeight;
            }

            return true;
        }

        /// <summary>
        /// Update PatientPosition
        /// </summary>
        /// <param name="positonID"></param>
        /// <param name="detectorMode"></param>
        private void UpdateOrientationsDataSource(int positonID, NovelScanLocationParam.GantryDetectorMode detectorMode)
        {
            // Keeps the chosen orientation code so it can be put back after the list is rebuilt.
            // The code is restored even if the new list has no such entry.
            var tmp = PatientOrientationType;
            NovelSPECTAcqConfigItem[] configItems = NovelSPECTAcqConfig.Instance.GetPatientOrientations((NovelScanLocationParam.NovelPatientPositionType)(positonID), detectorMode);
            // A null result from the config leaves the current list as it is. An empty array
            // clears the list and adds nothing.
            if (configItems != null)
            {
                if (PatientOrientationsDataSource != null)
                {
                    PatientOrientationsDataSource.Clear();
                }

                foreach (var configItem in configItems)
                {
                    patientOrientationsDataSource.Add(configItem);
                    // Reassigning inside the loop raises PropertyChanged once per item and makes
                    // PatientOrientationsDataSource refer to patientOrientationsDataSource from
                    // then on.
                    PatientOrientationsDataSource = patientOrientationsDataSource;
                }
            }

            PatientOrientationType = tmp;
        }

        #region == Scan Location Method ==

        /// <summary>
        /// Registers the single callback run after each extender change; a new call replaces the
        /// earlier one.
        /// </summary>
        public void OnScanExtenderChanged(Action action)
        {
            ScanOnExtender = action;
        }

        private void ScanOnExtenderChanged()
        {
            // With the extender on, the range starts below zero by the bed offset plus the
            // detector width. For example, offset 5 and width 40 give -45 to 200. With it off, the
            // range is 0 to 200.
            if (IsScanOnExtenderEnable)
            {
                ScanPositionMin = -(SPECTBedMoveOffset + DetectorWith);
                ScanPositionMax = 200;
            }
            else
            {
                ScanPositionMin = 0;
                ScanPositionMax = 200;
            }

            // Runs after both limits are set, so the callback sees the new range. Nothing runs if
            // no callback is registered.
            ScanOnExtender?.Invoke();
        }
        #endregion
    }
}
