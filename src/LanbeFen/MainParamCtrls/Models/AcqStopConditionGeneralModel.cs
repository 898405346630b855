/*
 * Holds the stop conditions of a static acquisition as bindable properties: stop-on-time and
 * stop-on-counts flags, a time value with its unit, a count threshold, the detector counts are
 * measured on, and the energy set. SetParams loads a NovelStaticScanStopCriteria and
 * NovelDetectorImaging, converting the stored total into the chosen unit. GetParams writes the
 * values back, with times in milliseconds. StopDateUnit and StopTime both pass through
 * VerificationInput, which stores null for rejected input, so changing the unit revalidates the
 * current time. Energy sets come from NovelSPECTAcqConfig, by the energy session named in the
 * imaging parameters.
 */
using LanbeFen.MainParamCtrls.Utils.NovelRules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NovelSPECTAcqDefine;
using LanbeFen.MainParamCtrls.Data;

namespace LanbeFen.MainParamCtrls.Models
{
    public class AcqStopConditionGeneralModel : LanbeFen.MainParamCtrls.ViewModels.BaseViewModel
    {
        #region == Fields ==
        private bool isTimeEnable;
        private bool isCountEnable;
        private bool isHeartEnable;
        private string detector;
        private string energcy;
        private int heartHit;
        private ObservableCollection<NovelSPECTAcqDefine.EnergySet> energySetSource;
        private ObservableCollection<NovelValue> detectorDataSource;
        private int numberType;
        /// <summary>
        /// The DataSource Of energy sets
        /// </summary>
        public ObservableCollection<NovelSPECTAcqDefine.EnergySet> EnergySetDataSource 
        { 
            get { return energySetSource; }
            set { energySetSource = value; OnPropertyChanged("EnergySetDataSource"); }
        }
        /// <summary>
        /// The DataSource Of detector
        /// </summary>
        public ObservableCollection<NovelSPECTAcqDefine.NovelValue> DetectorDataSource 
        { 
            get { return detectorDataSource; } 
            set { detectorDataSource = value; OnPropertyChanged("DetectorDataSource"); }
        }

        /// <summary>
        /// Working collection that GetParams clears and refills on each call and then binds as
        /// EnergySetDataSource.
        /// </summary>
        private ObservableCollection<NovelSPECTAcqDefine.EnergySet> energySets = new ObservableCollection<EnergySet>();
        /// <summary>
        /// The initial time is 1 in unit "1", which VerificationInput treats as minutes; 1 minute
        /// is the lowest value that unit accepts.
        /// </summary>
        private string stopTime = "1";
        private string stopDateUnit = "1";
        private int stopCount = 500;

        private ObservableCollection<NovelSPECTAcqDefine.NovelValue> detectorCache = new ObservableCollection<NovelValue>();
        
        #endregion

        #region == Propertys ==

        public AcqStopConditionGeneralModel()
        {
			// Starts with every detector listed. UpdateDetectorDataSource later replaces the list
			// with a filtered copy.
			NovelAcqData.DetectorInfos.ForEach(detectorInfo=>
            {
                detectorCache.Add(detectorInfo);
			});

            DetectorDataSource = detectorCache;
        }

        /// <summary>
        /// The param of time or HeartEnble or countEnble
        /// </summary>
        public bool IsTimeEnable
        {
            get { return isTimeEnable; }
            set { isTimeEnable = value; OnPropertyChanged("IsTimeEnable"); } 
        }
        public bool IsCountEnable
        {
            get { return isCountEnable; }
            set { isCountEnable = value; OnPropertyChanged("IsCountEnable"); }
        }
        public bool IsHeartEnable
        {
            get { return isHeartEnable; }
            set { isHeartEnable = value; OnPropertyChanged("IsHeartEnable"); }
        }

        /// <summary>
        /// The param numbers
        /// </summary>
        public string StopTime
        {
            get { return stopTime; }
            set
            {
                // Validated against the current unit, then truncated to one decimal by
                // GetNumValue; rejected input stores null. For unit "3", "0.25" passes (900,000
                // ms) and is stored as "0.2". For unit "1", "0" is stored as null.
                double vl = 0;
                stopTime = GetNumValue(VerificationInput(StopDateUnit,value,out vl));
                OnPropertyChanged("StopTime");
            }
        }
        public string StopDateUnit
        {
            get { return stopDateUnit; }
            set {

                stopDateUnit = value;
                // Unit "3" is hours, the only unit that accepts fractions, so NumberType Decimal
                // lets the input take decimals.
                if (value == "3") 
                {
                    NumberType = (int)Utils.NumberType.Decimal;
                }
                else
                {
                    NumberType = (int)Utils.NumberType.Num;
                }
                OnPropertyChanged("StopDateUnit");
                double vl = 0;
                // Revalidates the time already held under the new unit. Switching from minutes to
                // counts turns "1" into null, because counts need at least 500.
                StopTime = VerificationInput(StopDateUnit, stopTime, out vl);
            }
        }

        /// <summary>
        /// Declares the range 0 to 100,000,000 for the rule attribute; the setter itself stores any
        /// value.
        /// </summary>
        [NumberRule(0, 100000000, "")]
        public int StopCount
        {
            get { return stopCount; }
            set { stopCount = value; OnPropertyChanged("StopCount"); }
        }

        public string Detector 
        { 
            get { return detector;}
            set { detector = value; OnPropertyChanged("Detector"); }
        }

        public string Energcy 
        { 
            get { return energcy;}
            set 
            { 
                energcy = value;

                OnPropertyChanged("Energcy"); 
            } 
        }

        /// <summary>
        /// Declares the range 1 to 100,000 for the rule attribute; the setter does not clamp.
        /// </summary>
        [NumberRule(1, 100000, "")]
        public int HeartHit 
        { 
            get { return heartHit; }
            set { heartHit = value;  OnPropertyChanged("HeartHit"); }
        }

        public int NumberType 
        { 
            get { return numberType; }
            set { numberType = value; OnPropertyChanged("NumberType"); } 
        }

        /// <summary>
        /// The Method of Num Convert
        /// </summary>
        private string GetNumValue(string value, int num = 1)
        {
            // Keeps at most num digits after the last '.', with no rounding, so "0.99" becomes
            // "0.9". Null or empty gives null.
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
        /// Returns val if it falls in range for the unit, otherwise null. It also stores that
        /// result in stopTime and returns the converted value through vl. Every unit is capped at
        /// 86,400,000 ms, which is 24 hours. Seconds must be at least 1, minutes at least 1, counts
        /// at least 500, and hours at least 0.1. For example "0.5" hours is 1,800,000 ms and is
        /// accepted. Units 0 to 2 take whole numbers only, so decimal or non-numeric text returns
        /// null. An empty val or an unknown unit returns null.
        /// </summary>
        public string VerificationInput(string stopDateUnit,string val,out double vl)
        {
            // vl reports 1.0 when val is empty or the unit is unknown, and ret stays null in those
            // cases.
            var value = 1.0;
            string ret = null;
            if (!string.IsNullOrEmpty(val))
            {
                switch (stopDateUnit)
                {             
                    case "0":
                        //short_time
                        value = int.TryParse(val, out int number) ? number * 1000 : 0;
                        ret = 1000 <= value && value <= (3600 * 1000 * 24) ? val : null;
                        break;
                    case "1":
                        //min_time
                        value = int.TryParse(val, out number) ? number * 1000 * 60 : 0;
                        ret = 1000 * 60 <= value && value <= (3600 * 1000 * 24) ? val : null;
                        break;
                    case "2":
                        //per_count
                        value = int.TryParse(val, out number) ? number : 0;
                        ret = 500 <= value && value <= (3600 * 1000 * 24) ? val : null;
                        break;
                   
                    case "3":
                        //hour_time
                        value = Convert.ToDouble(val) * 60 * 60 * 1000;
                        ret = (1000 * 60 * 60 / 10) <= (value) && value <= (3600 * 1000 * 24) ? val : null;

                        stopTime = ret;
                        break;
                    default:
                        break;
                }
            }
            vl = value;
            // Because stopTime is written here, a direct call changes StopTime without raising
            // PropertyChanged.
            return stopTime = ret;
        }

        /// <summary>
        /// Writes the stop conditions into the caller's object and always returns true. The time
        /// and count blocks run only when their flag is on, so with both off the flags and totals
        /// keep their old values. The energy block reads the session named by the imaging parameter
        /// and chooses the energy set.
        /// </summary>
        public bool GetParams(ref NovelStaticScanStopCriteria staticScanStopCriterianParam,ref NovelDetectorImaging detectorImageParam)
        {
            if (staticScanStopCriterianParam != null)
            {
                if (IsTimeEnable)
                {
                    // Both flags are written here and again in the count block, so either block
                    // alone records the full on/off state.
                    staticScanStopCriterianParam.bStopOnTime = IsTimeEnable;
                    staticScanStopCriterianParam.bStopByCounts = IsCountEnable;

                    // change the value to server
                    if (!string.IsNullOrEmpty(StopDateUnit) && !string.IsNullOrEmpty(StopTime))
                    {
                        // Sent in milliseconds, except unit "2", which is a count: "2" minutes
                        // becomes 120,000.
                        staticScanStopCriterianParam.nTotalTime = TimeConvertToServer(StopDateUnit, StopTime);
                        staticScanStopCriterianParam.ndateUnit = Convert.ToInt32(StopDateUnit);
                    }
                }
                if (detectorImageParam != null && !string.IsNullOrEmpty(detectorImageParam.strEnergySession))
                {
                    EnergySession energySetSession = NovelSPECTAcqConfig.Instance.GetEnergySession(detectorImageParam.strEnergySession);
                    // Cleared before the null check, so if EnergySetDataSource already refers to
                    // energySets, an unknown session leaves that bound list empty.
                    energySets.Clear();
                    if (energySetSession != null)
                    {                     
                        if (energySetSession != null)
                        {
                            foreach (var item in energySetSession.vecEnergySets)
                            {
                                energySets.Add(item);
                            }
                        }

                        EnergySetDataSource = energySets;

                        if (energySets.Count() > 0)
                        {
                            // The user's energy set is kept while the session holds it; otherwise
                            // the first set of the session is taken.
                            Energcy = staticScanStopCriterianParam.strReachOnEnergySet = energySets.Any(set => set.strEnergySetName == Energcy) ? Energcy : energySets[0].strEnergySetName;
                        }
                        else
                        {
                            Energcy = staticScanStopCriterianParam.strReachOnEnergySet = "";
                        }
                    }
                }

                if (IsCountEnable)
                {
                    staticScanStopCriterianParam.bStopOnTime = IsTimeEnable;
                    staticScanStopCriterianParam.bStopByCounts = IsCountEnable;

                    // StopCount goes to nTotalKCounts unscaled.
                    staticScanStopCriterianParam.nTotalKCounts = StopCount;
                    if (!string.IsNullOrEmpty(Detector))
                    {
                        // Detector must hold a whole number. After it is written, the detector
                        // list is narrowed to that detector for values 0 and 1.
                        staticScanStopCriterianParam.eReachOnDetector = (NovelStaticScanStopCriteria.CountsReachOnDetectorType)Convert.ToInt32(Detector);
                        UpdateDetectorDataSource(Convert.ToInt32(Detector));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Loads a record back: the flags, the unit and then the time in that unit, the count, the
        /// detector, the energy sets of the detector's energy session and the chosen set.
        /// </summary>
        public bool SetParams(NovelStaticScanStopCriteria staticScanStopCriterianParam, NovelDetectorImaging detectorImageParam)
        {
            if (staticScanStopCriterianParam != null)
            {
                IsTimeEnable = staticScanStopCriterianParam.bStopOnTime;
                IsCountEnable = staticScanStopCriterianParam.bStopByCounts;
                // The unit goes first. Its setter revalidates the old time under the new unit, and
                // the converted time set next replaces that result.
                StopDateUnit = staticScanStopCriterianParam.ndateUnit.ToString();
                // TimeConvertToView uses integer division for seconds and minutes, so 90,000 ms in
                // minutes shows as 1. The text then passes StopTime validation, which turns
                // out-of-range values into null.
                StopTime = TimeConvertToView(StopDateUnit, staticScanStopCriterianParam.nTotalTime.ToString()).ToString();
                StopCount = staticScanStopCriterianParam.nTotalKCounts;
                // Fills the detector list and Detector from the stored enum value even when
                // counting is off.
                UpdateDetectorDataSource((int)staticScanStopCriterianParam.eReachOnDetector);

                if (detectorImageParam != null && !string.IsNullOrEmpty(detectorImageParam.strEnergySession))
                {
                    EnergySession energySetSession = NovelSPECTAcqConfig.Instance.GetEnergySession(detectorImageParam.strEnergySession);
                    if (energySetSession != null)
                    {
                        // UpDateSource selects the session's first set. The stored name below
                        // replaces it when present, without a check that the list contains it.
                        UpDateSource(new ObservableCollection<EnergySet>(energySetSession.vecEnergySets));
                    }
                }
                if (!string.IsNullOrEmpty(staticScanStopCriterianParam.strReachOnEnergySet))
                {
                    Energcy = staticScanStopCriterianParam.strReachOnEnergySet;
                }
            }

            return true;
        }

        /// <summary>
        /// Binds the given sets and selects the first set's name, or an empty name when the
        /// collection is null or empty. SetParams calls it before applying any stored name.
        /// </summary>
        public void UpDateSource(ObservableCollection<EnergySet> energySets)
        {
            EnergySetDataSource = energySets;
            if (energySets != null && energySets.Count() > 0)
                Energcy = energySets[0].strEnergySetName;
            else
                Energcy = "";
        }

        /// <summary>
        /// if dector is MultiDet ,will call this update detector source
        /// </summary> 
        public void UpdateDetectorDataSource(int detectorValue)
        {
            // A fresh collection on every call, so a view bound to the previous list gets a new
            // source rather than changed items.
            ObservableCollection<NovelValue> oc = new ObservableCollection<NovelValue>();
            oc.Clear();

            // A negative value clears the source here, but the full list assigned below replaces
            // it in the same call.
            if (detectorValue < 0)
            { DetectorDataSource = null; }

            IEnumerable<NovelValue> list;

            // Values 0 and 1 keep only the detector whose Value matches. Every other value,
            // negative or 2 and up, lists all detectors.
            if (detectorValue >= 0 && detectorValue < 2)
            {
                list = NovelAcqData.DetectorInfos.Where(dataSource => dataSource.Value == detectorValue.ToString());
            }
            else
            {
                list = NovelAcqData.DetectorInfos.Select(dataSource => dataSource);
            }

            foreach (var item in list)
            {
                oc.Add(item);
            }

            DetectorDataSource = oc;

            NovelValue nv = null;

            if (DetectorDataSource != null)
            {
                nv = DetectorDataSource.Where(d => d.Value == detectorValue.ToString()).FirstOrDefault();
            }
            // Detector is kept only if the value is in the list: 1 gives "1" when such an entry
            // exists, and -1 gives "" unless an entry has Value "-1".
            if (nv != null)
            {
                Detector = detectorValue.ToString();
            }
            else
            {
                Detector = "";
            }
        }

        /// <summary>
        /// The Method to convert the param of stop condition time
        /// </summary>
        /// <param name="dateUnit">Page param</param>
        /// <param name="timeValue">Page view value</param>
        private double TimeConvertToView(string dateUnit, string timeValue)
        {
            // Returns 0 for empty text or an unknown unit. Units 0 and 1 divide as integers before
            // the result becomes a double, so 59,999 ms in minutes gives 0. Unit 3 divides as
            // double, so 5,400,000 gives 1.5.
            double value = 0;

            if (!string.IsNullOrEmpty(timeValue))
            {
                switch (dateUnit)
                {
                    case "0":
                        value = Convert.ToInt32(timeValue) / 1000;
                        break;
                    case "1":
                        value = Convert.ToInt32(timeValue) / 60000;
                        break;
                    case "2":
                        {
                            value = Convert.ToInt32(timeValue);
                        }
                        break;

                    case "3":
                        // Hours keep their fraction, as TimeConvertToServer writes it.
                        value = Convert.ToDouble(timeValue) / 3600000;
                        break;
                    default:
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// The Method to convert the param of stop condition time
        /// </summary>
        /// <param name="dateUnit">Page param</param>
        /// <param name="timeValue">Page view value</param>
        private int TimeConvertToServer(string dateUnit, string timeValue)
        {
            // Inverse of TimeConvertToView, returning 0 for empty text or an unknown unit. Units 0
            // to 2 need whole-number text, or Convert.ToInt32 throws. Hours are multiplied as
            // double and cut toward zero, so "0.2" gives 720,000.
            int value = 0;

            if (!string.IsNullOrEmpty(timeValue))
            {
                switch (dateUnit)
                {
                    case "0":
                        value = Convert.ToInt32(timeValue) * 1000;
                        break;
                    case "1":
                        value = Convert.ToInt32(timeValue) * 60000;
                        break;
                    case "2":
                        {
                            value = Convert.ToInt32(timeValue);
                        }
                        break;

                    case "3":
                        value = (int)(Convert.ToDouble(timeValue) * 3600000);
                        break;
                    default:
                        break;
                }
            }

            return value;
        }

        #endregion
    }
}
