/*
 * Holds the sub-models behind the main acquisition panel and ties them together. The constructor
 * builds each sub-model once and makes recalculating the table plan a callback of the position
 * model. Recalculating copies bed count, overlap and direction into the FOV set and then runs the
 * listeners added through OnPositionAction. The two CT hooks attach handlers straight to the CT
 * set's delegates. GetParams fills the caller's records and skips any that is null, SetParams
 * loads them back, and both hand detector imaging and the static stop fields to the stop-condition
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using LanbeFen.GatingParamCtrls.ViewModel;
using LanbeFen.MainParamCtrls.Models;
using NovelSPECTAcqDefine;
using NovelSPECTScanGeneralControl;

namespace LanbeFen.MainParamCtrls.ViewModels
{
    /// <summary>
    /// The model behind AcqMainCtrl, AcqPosition and OtherControl: position, FOV set, CT set, stop
    /// conditions and gating. GetParams writes them into the scan records and SetParams loads
    /// them back.
    /// </summary>
    public class AcqMainCtrlViewModel : BaseViewModel
    {
        #region == Fields ==

        private NovelScanType scanType;
        private NovelSPECTScanWidget scanWidget;

        /// <summary>
        /// Every registered listener runs after the table plan changes.
        /// </summary>
        private Action positionAction;

        #endregion

        #region == Propertys ==

        public AcqPositionModel AcqPositionModel { get; }

        public AcqFOVSetModel AcqFOVSet { get; }

        public AcqCTSetModel AcqCTSet { get; }

        public AcqStopConditionTGModel StopConditionTGModel { get; }

        public NovelGatingViewModule GatingViewModule { get; }

        public ICommand CalcTablePositionCommand { get; }

        #endregion

        public AcqMainCtrlViewModel()
        {
            AcqPositionModel = new AcqPositionModel();
            AcqFOVSet = new AcqFOVSetModel();
            AcqCTSet = new AcqCTSetModel();
            StopConditionTGModel = new AcqStopConditionTGModel();
            GatingViewModule = new NovelGatingViewModule();
            CalcTablePositionCommand = new Command.RelayCommand(o => OnCalcTablePositionCommand());
            // Passes the recalculation to the position model as a callback; when it runs is
            // decided there, not here.
            AcqPositionModel.OnScanExtenderChanged(OnCalcTablePositionCommand);
        }

        /// <summary>
        /// Keeps the scan type and loads the patient positions it allows in the current detector mode.
        /// </summary>
        public void SetScanType(NovelScanType scanType)
        {
            this.scanType = scanType;
            // The positions depend on the detector mode read at this moment, cast to the gantry
            // enum. A new collection replaces the old one, so bound views get a new source rather
            // than item changes.
            AcqPositionModel.PatientPositionsDataSource = new ObservableCollection<NovelSPECTAcqConfigItem>(
                NovelSPECTAcqConfig.Instance.GetPatientPositions(scanType, (NovelScanLocationParam.GantryDetectorMode)AcqPositionModel.DetectorMode));
        }

        public void SetNovelSPECTScanWidget(NovelSPECTScanWidget novelScanWidget)
        {
            scanWidget = novelScanWidget;
        }

        public void OnPositionAction(Action action)
        {
            // Delegates combine, so listeners stack; adding the same one twice makes it run twice
            // for each recalculation.
            positionAction += action;
        }

        public void OnCTControlChanged(Action action)
        {
            // The CTEnable setter invokes this delegate on every set, even when the value is
            // unchanged.
            AcqCTSet.CTControlChanged += action;
        }

        public void OnProtocolChangedAction(Action action)
        {
            AcqCTSet.ProtocolChanged += action;
        }

        /// <summary>
        /// Carries the position model's table plan into the FOV set, then redraws the side views.
        /// </summary>
        public void OnCalcTablePositionCommand()
        {
            // Each setter raises PropertyChanged. The listeners run only after all three values
            // are copied, so they see the whole plan.
            AcqFOVSet.FovNum = AcqPositionModel.BedNumber;
            AcqFOVSet.FovOverLap = AcqPositionModel.OverlappingRange;
            AcqFOVSet.AcqScanDirection = AcqPositionModel.ScanDirection;
            positionAction?.Invoke();
        }

        public bool GetParams(ref NovelScanLocationParam scanLocationParam, ref NovelDetectorImaging detectorImageParam, ref NovelGatedTomoScanStopCriteria stopCriteria)
        {
            if (scanLocationParam != null)
            {
                AcqPositionModel.GetParams(ref scanLocationParam);
                // Set after the position model's GetParams, so this value replaces any
                // nTableTraverse that call wrote.
                scanLocationParam.nTableTraverse = AcqPositionModel.TablePosition;
            }
            if (stopCriteria != null)
            {
                // Converted to double and then truncated toward zero: 120.7 becomes 120, and -3.5
                // becomes -3.
                stopCriteria.nStartScanPos = (int)Convert.ToDouble(AcqPositionModel.StartTablePosition);
                stopCriteria.nStopScanPos = (int)Convert.ToDouble(AcqPositionModel.EndTablePosition);
                // ScanDirection is an int, so the record holds its digits, such as "0".
                stopCriteria.strScanDirection = AcqPositionModel.ScanDirection.ToString();
                stopCriteria.nNumberOfFOV_WB = AcqPositionModel.BedNumber;
                stopCriteria.nOverlapPixels4FOVs = AcqPositionModel.OverlappingRange;
            }
            // The gated record goes on as its static base, and a null one stays null. Because ref
            // binds to this local, a new object assigned by the model would not reach the caller's
            // stopCriteria; only changes to the existing object do.
            NovelStaticScanStopCriteria staticStopCriteria = stopCriteria;
            // The result comes only from the stop-condition model; the position steps above report
            // nothing.
            return StopConditionTGModel.GetParams(ref staticStopCriteria, ref detectorImageParam);
        }

        public bool SetParams(NovelGatedTomoScanStopCriteria stopCriteria, NovelScanLocationParam scanLocationParam, NovelDetectorImaging detectorImageParam)
        {
            // Position is loaded only when both records exist, but the stop conditions below are
            // always loaded, and a null record is passed on.
            if (stopCriteria != null && scanLocationParam != null)
            {
                AcqPositionModel.SetParams(stopCriteria, scanLocationParam);
            }
            return StopConditionTGModel.SetParams(stopCriteria, detectorImageParam);
        }
    }
}
