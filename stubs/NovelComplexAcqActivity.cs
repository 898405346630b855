// Stand-in for the host's acquisition activity framework (NovelComplexAcqActivity): the base that
// the activity derives from, its CT console control and CT parameters. It holds the fields and
// hooks the activity uses and calls the activity's overrides from the entries the host uses.
using System;
using System.Collections.Generic;
using NovelBusInterface;
using NovelComplexAcqActivity.NovelCTParamCtrls.Utils;
using NovelCTGeneralControl.Protocols;
using NovelDBDefine.DTO.Scan;
using NovelImageInterface;
using NovelMedicalInterface.Serialize;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using NovelSPECTScanGeneralControl;

namespace NovelComplexAcqActivity.NovelCTParamCtrls.Utils
{
    public class NovelCTScanParam
    {
        public bool bCTLocationModel;
    }
}

namespace NovelCTGeneralControl.Protocols
{
    public class NovelCTSingleScanActivityParameter
    {
        public double dStartPosition;
        public double dEndPosition;
    }

    /// <summary>The CT console's protocol: where the CT scopes lie and what it scans.</summary>
    public class NovelCTProtocol
    {
        public double CurrentTableHeight { get; set; }
        public bool IsCTLocationModel { get; set; }
        public int EnergySetCount { get; set; }
        public NmScanEntireProtoParam CurrentNMScanParam { get; set; }
        public RegisterDTO CurrentRegistInfo { get; set; }

        public void UpdateCTScanScopePosition(NovelCTSingleScanActivityParameter protocol, double start, double end)
        {
            if (protocol != null)
            {
                protocol.dStartPosition = start;
                protocol.dEndPosition = end;
            }
        }

        public void GetTaskProcessInfo(Action<string> onTaskInfo)
        {
        }

        public void GetParams(ref NovelCTScanParam ctParam)
        {
            ctParam.bCTLocationModel = IsCTLocationModel;
        }

        /// <summary>The CT console is not here, so no CT scan starts.</summary>
        public bool RunCTScan()
        {
            return false;
        }
    }

    public class NovelCTScanCtrl
    {
        public NovelCTProtocol NovelCTProtocol { get; } = new NovelCTProtocol();
    }
}

namespace NovelComplexAcqActivity
{
    public enum eNovelAcqState
    {
        ACQ_STATE_INIT, ACQ_STATE_PAUSE, ACQ_STATE_POSITIONING_READY, ACQ_STATE_POSITIONING, ACQ_STATE_POSITIONED,
        ACQ_STATE_SCANNING, ACQ_STATE_READY_TO_COMPLETE, ACQ_STATE_COMPLETED, ACQ_STATE_SCANNING_PAUSE,
        ACQ_STATE_STOPPING, ACQ_STATE_STOPPED, ACQ_STATE_DEVICE_ERROR, ACQ_STATE_READY_TO_REC,
        ACQ_STATE_RECONSTRUCTION, ACQ_STATE_RESTART_REC, ACQ_STATE_RECONSTRUCTED, ACQ_STATE_STOP_REC,
        ACQ_STATE_RECONSTRUCTION_FAIL, ACQ_STATE_TRUN_TO_9008, ACQ_STATE_WAIT_FOR_EXTENSOR_BACK
    }

    public enum eNovelCTAcqState { Idle, Scanning, Scanned }

    public class NMLocationInfo
    {
        public int BedNumber;
        public double StartBedScale;
    }

    public class NovelSPECTAcqReplyManager
    {
        public AcquisitionCtrl CurrentScanCtrl { get; set; }
    }

    public class NovelSPECTDICOMInfo
    {
        public RegisterDTO CurrentRegist;
        public string strAcqImagePath;
        public List<string> FrameInfoList;
        public List<string> ROIInfoList;
        public string strNM2CTRegistrationMatrix;
        public List<string> ImagePositionPatientList;
        public List<string> ImageOrientationPatient;
        public List<int> HeartbeatInfoList;
        public int iAvgBpm;
    }

    /// <summary>The host's base of a SPECT acquisition activity with an optional CT part.</summary>
    public abstract class NovelComplexAcqActivityNM<T> : INovelActivity, INovelActivityNotify, INovelSPECTScanWidgetCommandOwner
        where T : class, new()
    {
        private static ulong lastCmdUID;
        private eNovelAcqState acqState = eNovelAcqState.ACQ_STATE_INIT;

        protected T SPECTScanParam;
        protected NovelCTScanParam CTParam = new NovelCTScanParam();
        protected NmScanEntireProtoParam _CurrentScanParam;
        protected NovelSPECTScanWidget _SPECTScanWidget;
        protected object _ActivityPanel;
        protected NovelCTScanCtrl cTScanCtrl = new NovelCTScanCtrl();
        protected NovelSPECTAcqReplyManager SPECTAcqReplyMgr = new NovelSPECTAcqReplyManager();
        protected Dictionary<string, Action> _ScanCommandActions = new Dictionary<string, Action>();
        protected Dictionary<eNovelAcqState, NovelSPECTScanCommandInfo[]> _dicAcqStateCommands = new Dictionary<eNovelAcqState, NovelSPECTScanCommandInfo[]>();
        protected NovelSPECTDICOMInfo m_novelSPECTDICOMInfo = new NovelSPECTDICOMInfo();
        protected List<string> mphCalibrationImagePathList = new List<string>();
        protected List<int> m_HeartbeatInfoList = new List<int>();
        protected int m_iAvgBPM;
        protected ulong autoPositionUid;
        protected ulong imdUID;
        protected DateTime _AcqStartTime;
        protected double m_dTotalGammaCount_det1;
        protected double m_dTotalGammaCount_det2;
        protected ulong m_ulAcquisitionNumber;
        protected ulong m_ulAcqTotalTime;
        protected double m_MaxCountingRate;
        protected string m_acquisitionDate;
        protected string m_acquisitionTime;
        protected double _RealTimeImagePositionX;
        protected double _RealTimeImagePositionY;
        protected double _RealTimeImagePositionZ;
        protected bool m_bIsTomoHy;
        protected Action turnToNMScan;

        protected NovelComplexAcqActivityNM()
        {
            ActivityUID = Guid.NewGuid().ToString("N");
        }

        public abstract NovelScanType ScanActivityType { get; }
        public abstract string ActivityName { get; }
        public string ActivityUID { get; set; }
        public string ActivityDisplayName { get; set; } = "";
        public INovelActivityNotify ActivityNotify { get; set; }
        public List<INovelActivityDataInputer> Inputers { get; } = new List<INovelActivityDataInputer>();

        /// <summary>The parameter panels, in the order the activity added them, for the host to show.</summary>
        public List<INovelSPECTScanParamControl> ScanParamControls { get; } = new List<INovelSPECTScanParamControl>();

        public double CurrentTableHeight { get; set; }
        public string CurrentCollName { get; set; } = "";
        public RegisterDTO CurrentRegistInfo { get; set; }
        public NMLocationInfo NMLocation { get; set; }
        public int CurrentSPECTScanScopeCount { get; set; }
        public bool IsNeedCTScan { get; set; }
        public bool IsCTScanFirst { get; set; }
        public bool IsToNMScan { get; set; }
        public bool IsTurnToCT { get; set; }
        public bool IsAutoLock { get; set; }

        /// <summary>The host hands the activity its widget before Init.</summary>
        public void SetSPECTScanWidget(NovelSPECTScanWidget widget)
        {
            _SPECTScanWidget = widget;
        }

        public virtual int Init()
        {
            return 0;
        }

        public virtual bool ReadActivityParam(string strParamFolderPath)
        {
            return true;
        }

        public virtual bool SaveActivityParam(string strParamFolderPath)
        {
            return true;
        }

        public virtual void Serialize(ISerializeStream stream)
        {
        }

        protected void AddScanParamControl(INovelSPECTScanParamControl control)
        {
            ScanParamControls.Add(control);
        }

        protected void OnAddCTScanParamControl()
        {
            IsNeedCTScan = true;
        }

        protected void OnRemoveCTScanParamControl()
        {
            IsNeedCTScan = false;
        }

        protected void AddCTProtocolSource(bool isCTLocationModel)
        {
            cTScanCtrl.NovelCTProtocol.IsCTLocationModel = isCTLocationModel;
        }

        protected void SubscribeTurnToNMScan(Action onTurnToNMScan)
        {
            turnToNMScan = onTurnToNMScan;
        }

        protected void SubscribeImage(object listener)
        {
        }

        protected void SubscribeTaskInfo(object listener)
        {
        }

        protected void GetTaskInfo(string taskInfo)
        {
        }

        protected void SetTitle(string title)
        {
            ActivityDisplayName = title;
        }

        protected void UpdateCommandState(string commandID, eSPECTScanWidgetCommandState state)
        {
        }

        protected ulong GenerateNCmdUID()
        {
            ulong uid = (ulong)DateTime.Now.Ticks;
            lastCmdUID = uid > lastCmdUID ? uid : lastCmdUID + 1;
            return lastCmdUID;
        }

        /// <summary>
        /// The widget's buttons: a command registered in _ScanCommandActions runs its action;
        /// the lock, start, stop and complete commands and the CT page's commands run their hooks.
        /// </summary>
        public virtual void OnSPECTScanCommand(string strCommand, object data)
        {
            if (_ScanCommandActions.TryGetValue(strCommand, out Action action))
            {
                action();
                return;
            }
            switch (strCommand)
            {
                case "LockAcqParamCommand":
                    OnLockAcqParamCommand();
                    break;
                case "UnLockAcqParamCommand":
                    OnUnLockAcqParamCommand();
                    break;
                case "StartAcqCommand":
                    OnStartAcqCommand();
                    break;
                case "StopAcqCommand":
                    OnStopAcqCommand();
                    break;
                case "CompleteAcqCommand":
                    OnCompleteAcqCommand();
                    break;
                case "CTConfirmCommand":
                    OnCTConfirmCommand();
                    break;
                case "ExitCTModeCommand":
                    ExitCTMode();
                    break;
                case "CTCompletedScanCommand":
                    OnCTCompletedScanCommand();
                    break;
            }
        }

        public virtual int OnCustomPanelCommand(string strCommandID, object value)
        {
            return 0;
        }

        /// <summary>The acquisition server reports a new state.</summary>
        public void ChangeAcqState(eNovelAcqState newState)
        {
            eNovelAcqState oldState = acqState;
            acqState = newState;
            OnAcqStateChanged(oldState, newState);
        }

        protected virtual void OnAcqStateChanged(eNovelAcqState oldState, eNovelAcqState newState)
        {
        }

        protected void AftAcqStateChanged(eNovelAcqState newState)
        {
        }

        /// <summary>Builds the protocol through GenerateAcqParam and keeps it as the current scan.</summary>
        protected virtual void OnLockAcqParamCommand()
        {
            NmScanEntireProtoParam acqParam = new NmScanEntireProtoParam();
            if (GenerateAcqParam(ref acqParam))
            {
                acqParam.NCmdUID = GenerateNCmdUID();
                _CurrentScanParam = acqParam;
                ChangeAcqState(eNovelAcqState.ACQ_STATE_POSITIONING_READY);
            }
        }

        protected virtual void OnUnLockAcqParamCommand()
        {
            ChangeAcqState(eNovelAcqState.ACQ_STATE_INIT);
        }

        protected virtual bool GenerateAcqParam(ref NmScanEntireProtoParam acqParam)
        {
            return false;
        }

        protected virtual void OnStartAcqCommand()
        {
            ChangeAcqState(eNovelAcqState.ACQ_STATE_SCANNING);
        }

        protected virtual void OnStopAcqCommand()
        {
            ChangeAcqState(eNovelAcqState.ACQ_STATE_STOPPED);
        }

        protected virtual void OnCompleteAcqCommand()
        {
            ChangeAcqState(eNovelAcqState.ACQ_STATE_COMPLETED);
        }

        protected virtual void OnPositioningCommand()
        {
        }

        protected void ClearAllEnergyBands()
        {
        }

        protected bool EnterCTMode()
        {
            _SPECTScanWidget.CTMode = true;
            return true;
        }

        protected virtual bool ExitCTMode()
        {
            _SPECTScanWidget.CTMode = false;
            return true;
        }

        protected void OnNotifyRecieveBusMessage()
        {
        }

        protected void AddSPECTScope()
        {
        }

        protected void CreateCTScanScopeOnNM()
        {
        }

        protected virtual void OnCTConfirmCommand()
        {
        }

        protected virtual void OnCTScanningCommand()
        {
        }

        protected virtual void OnCTLockedCommand()
        {
        }

        protected virtual void OnCTTerminalCommand()
        {
        }

        protected virtual void OnCTEndScanCommand()
        {
        }

        protected virtual void OnCTScannedCommand()
        {
        }

        protected virtual void OnCTCompletedScanCommand()
        {
        }

        protected virtual void OnCTStateChanged(eNovelCTAcqState oldState, eNovelCTAcqState newState)
        {
        }

        public virtual void SaveDICOMFile()
        {
        }

        public virtual void OnImageViewChanged(INovelGeneralImageViewController imageViewController, INovelGeneralImageController imageController,
            eImageChangedEventType imageChangedEventType, object eventData)
        {
        }

        /// <summary>A bus message for the activity; the host's bus delivers it here.</summary>
        public virtual void OnReceiveBusMessage(string messageID, BusMessage message)
        {
            if (messageID == "TurnToNMScan")
            {
                IsToNMScan = true;
                turnToNMScan?.Invoke();
            }
        }

        protected virtual void OnAcqManagerRealTimeImageEvent(BusMessage message)
        {
        }

        public virtual void OnStateChanged(INovelActivity activity, eActivityStateType oldState, eActivityStateType newState, object outputData)
        {
        }

        public virtual void OnDataFlowTurnOn(INovelActivityDataInputer inputer)
        {
            Inputers.Add(inputer);
        }

        /// <summary>Sends a bus message through the host's notify.</summary>
        public virtual void OnSendBusMessage(string messageID, BusMessage message, INovelActivity activity)
        {
            ActivityNotify?.OnSendBusMessage(messageID, message, activity);
        }
    }
}
