/*
 * Runs a SPECT tomographic gated acquisition activity. It builds four parameter controls and moves
 * scan parameters between those controls, an XML file, a serialized stream and the bus acquisition
 * message. It also reacts to bus messages and to acquisition state changes. The constructor
 * creates the controls and registers the TOMO start command; Init must then run to wire the
 * controls into the base activity. Before a scan, ConfigAcqParam copies the controls' values into
 * SPECTScanParam, and GenerateAcqParam validates them and hands them to the gated TOMO helper.
 * When CT is enabled, the lock, state-change, CT-confirm and completion handlers decide whether CT
 * runs before or after the NM scan, using the base flags IsCTScanFirst and IsTurnToCT and the
 * shared NMLocation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Google.Protobuf;
using NovelBusInterface;
using NovelComplexAcqActivity;
using NovelComplexAcqActivity.NovelCTParamCtrls.Utils;
using NovelCTGeneralControl.Protocols;
using NovelDBDefine.DTO.Scan;
using NovelDBDefine.ScanDB;
using NovelImageControllerNS;
using NovelImageObjectNS;
using NovelLogManagement;
using NovelMedicalInterface.Serialize;
using NovelMedicalPlatformConfigNS;
using NovelProtocolInterface;
using NovelSPECTAcqDefine;
using NovelSPECTScanGeneralControl;
using NovelSPECTScanImageControllerNS;
using NovelImageInterface;
using LanbeFen;
using LanbeFen.GatingParamCtrls;
using LanbeFen.GatingParamCtrls.BarCharCtrl;
using LanbeFen.MainParamCtrls;
using LanbeFen.MainParamCtrls.Models;
using LanbeFen.MainParamCtrls.Utils;
using LanbeFen.Other;
using NovelSPECTScanTOMOGatedActivity.Utilities.NovelNetConnector;

namespace NovelSPECTScanTOMOGatedActivity.Activity
{
    /// <summary>
    /// SPECT断层门控采集的控制活动类
    /// </summary>
    public class SelteTia : NovelComplexAcqActivityNM<NovelGatedTomoScanParam>, INovelSPECTScanWidgetCommandOwner
    {
        #region 变量定义

        /// <summary>
        /// 显示门控采集的主控件
        /// </summary>
        protected AcqMainCtrl mainScanParamGateCtrl;
        /// <summary>
        /// 其他基本参数配置控件
        /// </summary>
        protected OtherControl otherControl;
        /// <summary>
        /// 高级参数配置控件
        /// </summary>
        protected ScanAdvanceSettingControl advanceSettingControl;
        /// <summary>
        /// 心率控设置控件件
        /// </summary>
        protected GatingParamControl gatingParamControl;

        private bool? result;

        /// <summary>
        /// 预扫描图像
        /// </summary>
        private NovelInstance NMPrewInstance;

        /// <summary>
        /// 扫描类型
        /// </summary>
        private NovelScanType ScanType = NovelScanType.eNovelTOMO_GATED;
        /// <summary>
        /// 是否是预扫描初始化定位框
        /// </summary>
        protected bool IsInitCTScanScopeOnPrescanImage = false;
        
        /// <summary>
        /// 预留设备参数
        /// </summary>
        private NmScanEntireProtoParam plockScanParm = null;
        /// <summary>
        /// 总采集时间 s
        /// </summary>
        private long totalScanTime = 540;
        /// <summary>
        /// 设备已完成工作百分比
        /// </summary>
        private float scanCompletedPercent = 0;
        /// <summary>
        /// 采集活动类型
        /// </summary>
        public override NovelScanType ScanActivityType
        {
            // Returns the ScanType field rather than a constant. The field starts as TOMO gated,
            // and GetCurrentScanType can reassign it. The constructor reads this property when it
            // builds the controls, so the controls are always created for the gated type, because
            // the field initializer has already run.
            get { return ScanType; }
        }

        /// <summary>
        /// 活动名称
        /// </summary>
        public override string ActivityName
        {
            // Returns a fixed name. It differs from the name SaveDICOMFile compares against, so
            // for this class SaveDICOMFile goes past its early return and writes the DICOM info.
            get { return "NovelSPECTScanTOMOGatedActivity" ; }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelteTia()
            : base()
        {
            // The controls are created here, before Init runs, because Init, the event handlers
            // and InitTOMOGatedModule all dereference them without checking for null.
            InitCtrls(this.ScanActivityType);

            // Maps the TOMO start command id to OnTOMOStartAcqCommand. The "应用" button registered
            // below for the scanning state sends this same id, so pressing it takes a scout
            // snapshot and starts the TOMO scan.
            this._ScanCommandActions.Add(NovelTOMOAcqCommandDefine.TOMOStartAcqCommand, OnTOMOStartAcqCommand);

            // Buttons offered while the acquisition state is SCANNING: the TOMO start command at
            // position 2, a refresh at 5 and an auto-refresh check command at 6.
            this._dicAcqStateCommands.Add(eNovelAcqState.ACQ_STATE_SCANNING, new NovelSPECTScanCommandInfo[]
            {
                new NovelSPECTScanCommandInfo()
                {
                    CommandID =SelteTia.NovelTOMOAcqCommandDefine.TOMOStartAcqCommand,
                    ButtonPos = 2,
                    DisplayText = "应用"
                },
                new NovelSPECTScanCommandInfo()
                {
                    CommandID = "RefreshImageCommand",
                    ButtonPos = 5,
                     DisplayText = "刷新"
                },
                new NovelSPECTScanCommandInfo()
                {
                    CommandID = "AutoRefreshImageCommand",
                    ButtonPos = 6,
                     DisplayText = "自动刷新",
                    CommandType = NovelSPECTScanCommandInfo.eCommandType.CheckCommand
                }

            }
            );

            // 订阅转入BUS扫描的通知
            base.SubscribeTurnToNMScan(OnAutoLockAcqParamCommand);
        }
        #endregion

        #region 方法

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns>0表示成功，其他为错误码</returns>
        public override int Init()
        {
            // Wiring only happens when the base Init returns 0. Any other code is passed straight
            // back to the caller, and the controls are then never added to the activity.
            int iRet = base.Init();
            if (iRet.Equals(0))
            {
                // Supplies an empty gated parameter set when nothing has been read or deserialized
                // yet, so the later code that fills parameters always has a target.
                if (SPECTScanParam == null)
                {
                    SPECTScanParam = new NovelGatedTomoScanParam();
                }

                if (this._SPECTScanWidget != null)
                {
                    this.mainScanParamGateCtrl.SetNovelSPECTScanWidget(this._SPECTScanWidget);
                }
                _ActivityPanel = null;


                // Registers two callbacks with the gated model. CTControlChanged runs when the CT
                // option is toggled, and OnProtoSourceChanged runs when the protocol changes.
                this.mainScanParamGateCtrl.GatedAcqMain.OnCTControlChanged(CTControlChanged);
                this.mainScanParamGateCtrl.GatedAcqMain.OnProtocolChangedAction(OnProtoSourceChanged);
                // 订阅图像
                this.SubscribeImage(this);

                this.SubscribeTaskInfo(this);
                // Hands GetTaskInfo to the CT protocol as a callback for task progress, after this
                // activity has subscribed to task info.
                this.cTScanCtrl.NovelCTProtocol.GetTaskProcessInfo(GetTaskInfo);

                // The chained assignment makes otherControl's DataContext and its AcqMain the same
                // gated model that the main control uses. Edits made in either control therefore
                // land in one model, which ConfigAcqParam later reads.
                otherControl.DataContext = otherControl.AcqMain = this.mainScanParamGateCtrl.GatedAcqMain;
                otherControl.AcqMain.OnPositionAction(otherControl.OnPositionAction);

                // The controls are added in a fixed order: main, other, gating, then advanced
                // settings.
                base.AddScanParamControl(this.mainScanParamGateCtrl);
                base.AddScanParamControl(otherControl);
                base.AddScanParamControl(this.gatingParamControl);
                base.AddScanParamControl(this.advanceSettingControl);

                // When the loaded settings already have CT enabled, the CT parameter control and
                // the protocol source are added here, so they appear without waiting for a CT
                // toggle callback.
                if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                {
                    base.OnAddCTScanParamControl();
                    OnProtoSourceChanged();
                }

                base.SetTitle("门控断层采集");
                // The ScanFinish command starts disabled, and the auto-refresh image command is
                // enabled.
                base.UpdateCommandState("ScanFinish", eSPECTScanWidgetCommandState.Disabled);
                base.UpdateCommandState("AutoRefeshImage", eSPECTScanWidgetCommandState.Enabled);
            }


            return iRet;

        }
        /// <summary>
        /// CTconnect发生变化
        /// </summary>
        private void CTControlChanged()
        {
            // Keeps the CT parameter control in step with the CT option: it is added when CT is
            // switched on and removed when CT is switched off.
            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                base.OnAddCTScanParamControl();
            }
            else
            {
                base.OnRemoveCTScanParamControl();
            }
        }

        /// <summary>
        /// Does nothing while CT is disabled. Otherwise it passes the CTLocationModel flag to the
        /// base as the CT protocol source.
        /// </summary>
        private void OnProtoSourceChanged()
        {
            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                base.AddCTProtocolSource(mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTLocationModel);
            }
        }

        /// <summary>
        /// 初始化采集主参数控件
        /// </summary>
        /// <param name="scanType"></param>
        private void InitCtrls(NovelScanType scanType)
        {
            otherControl = new OtherControl(scanType);
            mainScanParamGateCtrl = new AcqMainCtrl(scanType);
            gatingParamControl = new GatingParamControl(scanType);
            advanceSettingControl = new ScanAdvanceSettingControl(scanType);
            gatingParamControl.SetGatingModel(this.mainScanParamGateCtrl.GatedAcqMain.GatingViewModule);
            // Each visibility change of the gating control resizes or restores the lock-parameter
            // mask on the scan widget.
            gatingParamControl.IsVisibleChanged += new DependencyPropertyChangedEventHandler(GatingParamControl_IsVisibleChanged);
        }

        /// <summary>
        /// NovelSPECT扫描通用活动的命令处理
        /// </summary>
        /// <param name="strCommand">命令</param>
        /// <param name="data">命令的数据</param>
        public override void OnSPECTScanCommand(string strCommand, object data)
        {
            // Adds no handling of its own; every command goes to the base implementation.
            base.OnSPECTScanCommand(strCommand, data);
        }

        /// <summary>
        /// Ignores the command and its value and always reports 0.
        /// </summary>
        public override int OnCustomPanelCommand(string strCommandID, object value)
        {
            return 0;
        }

        /// <summary>
        /// 心率门控参数控件适配
        /// </summary>
        private void GatingParamControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the gating control is visible, the mask gets a zero margin, a height of 430 and
            // the control's current ActualWidth. In every other case, including a sender that is
            // not a GatingParamControl, the mask is reverted.
            GatingParamControl gatingParamControl = sender as GatingParamControl;
            if (gatingParamControl != null && gatingParamControl.IsVisible)
            {
                this._SPECTScanWidget.SetLockParamMaskSize(new Thickness(0, 0, 0, 0), 430, gatingParamControl.ActualWidth);
            }
            else
            {
                this._SPECTScanWidget.RevertLockParamMaskSize();
            }
        }

        /// <summary>
        /// 显示图像控制器修改后的响应方法
        /// </summary>
        /// <param name="imageViewController"></param>
        /// <param name="imageController"></param>
        /// <param name="imageChangedEventType"></param>
        /// <param name="eventData"></param>
        public override void OnImageViewChanged(NovelImageInterface.INovelGeneralImageViewController imageViewController,
            NovelImageInterface.INovelGeneralImageController imageController,
            NovelImageInterface.eImageChangedEventType imageChangedEventType, object eventData)
        {
            // The base handler runs first. After that, only scope-changed events from SPECT scan
            // image controllers trigger position syncing here.
            base.OnImageViewChanged(imageViewController, imageController, imageChangedEventType, eventData);

            switch (imageChangedEventType)
            {
                case NovelImageInterface.eImageChangedEventType.eSPECTScanScopeAdded:
                    {
                        if (imageController is NovelSPECTScanImageController)
                        {
                            double sx = 0, sy = 0;

                            NovelSPECTScanImageController scanImageController = imageController as NovelSPECTScanImageController;
                            scanImageController.GetSPECTScanScopeInBedScale(ref sx, ref sy);
                        }
                    }
                    break;
                // Keeps every copy of a CT scan scope at the same bed position after the user
                // moves it on one image.
                case eImageChangedEventType.eScanScopeChanged:
                    {
                        if (imageController is NovelSPECTScanImageController)
                        {
                            double ptx = 0, pty = 0;

                            NovelSPECTScanImageController scanImageController = imageController as NovelSPECTScanImageController;
                            // Outside CT mode, each CT scope on the controller that raised the
                            // event is read. Its position is copied to scout controllers 0 and 1
                            // of every energy-window panel, then pushed to the CT protocol.
                            // Example: with 2 energy windows and 1 scope moved on panel 0's scout
                            // 0, three other scouts are updated. The source controller is skipped.
                            if (!this._SPECTScanWidget.CTMode)
                            {
                                for (int i = 0; i < scanImageController.CTScanScopeCount; i++)
                                {
                                    // The scope tag is cast with as. A tag of another type becomes
                                    // null and is passed on as null.
                                    NovelCTSingleScanActivityParameter ctScanScope = scanImageController.GetCTScanScopeTag(i) as NovelCTSingleScanActivityParameter;

                                    scanImageController.GetCTScanScopeInBedScaleByTag(ctScanScope, ref ptx, ref pty);

                                    // One image panel is assumed per entry in EnergySetDataSource,
                                    // because the panel index comes from the energy-window count.
                                    for (int kk = 0; kk < mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.EnergySetDataSource.Count; kk++)
                                    {
                                        if (imageController != _SPECTScanWidget.GetSPECTScanImagePanelAt(kk).GetScoutImageController(0))
                                        {
                                            // The null-conditional call skips a panel that has no
                                            // scout controller at that index.
                                            _SPECTScanWidget.GetSPECTScanImagePanelAt(kk).GetScoutImageController(0)?.SetCTScanScopeInBedScaleByTag(ctScanScope, ptx, pty);

                                        }
                                        if (imageController != _SPECTScanWidget.GetSPECTScanImagePanelAt(kk).GetScoutImageController(1))
                                        {
                                            _SPECTScanWidget.GetSPECTScanImagePanelAt(kk).GetScoutImageController(1)?.SetCTScanScopeInBedScaleByTag(ctScanScope, ptx, pty);

                                        }
                                    }

                                    cTScanCtrl.NovelCTProtocol.UpdateCTScanScopePosition(ctScanScope, ptx, pty);
                                }
                            }
                            else
                            {
                                // In CT mode the CT protocol that is currently selected serves as
                                // the scope tag. Its position is mirrored to the CT panel's scout
                                // and to the CT protocol list.
                                if (imageController != null)
                                {
                                    NovelCTSingleScanActivityParameter ctScanScope = _SPECTScanWidget.CTPage.CTModel.CTProtocolList.SelectedProtocol as NovelCTSingleScanActivityParameter;

                                    scanImageController.GetCTScanScopeInBedScaleByTag(ctScanScope, ref ptx, ref pty);

                                    _SPECTScanWidget.GetCTImagePanel().GetScoutImageController()?.SetCTScanScopeInBedScaleByTag(ctScanScope, ptx, pty);
                                    _SPECTScanWidget.CTPage.CTModel.CTProtocolList.UpdateCTScanScopePosition(ctScanScope, ptx, pty);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 接收总线的消息
        /// </summary>
        /// <param name="messageID">消息ID</param>
        /// <param name="message">消息体</param>
        public override void OnReceiveBusMessage(string messageID, NovelBusInterface.BusMessage message)
        {
            // The base handler sees every message first. The cases below then add table,
            // detector-position and heart-rate updates.
            base.OnReceiveBusMessage(messageID, message);

            switch (messageID)
            {
                case "MotionManager_RealTimeMoitonInfo_Event":
                    {
                        // The payload is a protobuf MotionRealTimeInfo. Each axis entry is handled
                        // on its own.
                        MotionRealTimeInfo temp = MotionRealTimeInfo.Parser.ParseFrom(message.pData);
                        foreach (AxisRealTimeInfo info in temp.VecMotionRealtimeInfo)
                        {
                            if (info.EAxis == MotionAxis.Table)
                            {
                                // The table height is stored both on the activity and on the CT
                                // protocol, so CT scope calculations use the same value.
                                double dPos = this.CurrentTableHeight = info.FPosition;
                                this.cTScanCtrl.NovelCTProtocol.CurrentTableHeight = dPos;
                                NovelLog.WriteLog(Log4NetLevel.Debug,
                                        "NovelMedicalStation", "NovelComplexAcqActivity", "OnReceiveBusMessage--->CurrentTableHeight : {0}", this.CurrentTableHeight);
                            }
                            else if (info.EAxis == MotionAxis.t1MovingX)
                            {
                                // Converting through the float's round-trip string keeps the short
                                // decimal form. For example, 12.3f becomes 12.3 instead of the
                                // 12.300000190734863 that direct widening would give.
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.StartX = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            else if (info.EAxis == MotionAxis.t1MovingY)
                            {
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.StartY = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            else if (info.EAxis == MotionAxis.t2MovingX)
                            {
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.EndX = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            else if (info.EAxis == MotionAxis.t2MovingY)
                            {
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.EndY = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            else if (info.EAxis == MotionAxis.t1RotateA)
                            {
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.Angle1 = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            else if (info.EAxis == MotionAxis.t2RotateA)
                            {
                                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.Angle2 = Convert.ToDouble(info.FPosition.ToString("r"));
                            }
                            // A UI push is queued for every axis entry, not once per message. Each
                            // push sends the whole position model to both position controls, and
                            // it reads the model's values at the moment it runs.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() => {
                                mainScanParamGateCtrl.PositionControl.PushDetImageValue(this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel);
                                otherControl.positionSetOther.PushDetImageValue(this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel);
                            }));
                        }
                    }
                    break;
                case "ACQServer_MotionCtrl_ReplyMsg":
                    {
                        CommonCommandReply replyMessage = CommonCommandReply.Parser.ParseFrom(message.pData);
                        // Matches a motion reply against the UID that OnPositioningCommand stored
                        // in autoPositionUid, together with a result code of 1.
                        if (this.autoPositionUid.Equals(replyMessage.NCmdUID) && replyMessage.NResult.Equals((ulong)0x0001))
                        {

                        }

                    }
                    break;
                case "Detector_RealTimeImage_Event":
                    // The payload is parsed on the receiving thread. All gating UI updates are
                    // queued on the gating control's dispatcher.
                    CommonRealTimeImage commonRealTime = CommonRealTimeImage.Parser.ParseFrom(message.pData);
                    gatingParamControl.Dispatcher.BeginInvoke((Action)(() => {
                        
                        gatingParamControl.AverageHeartRate = commonRealTime.FHeartbeatRate;
                        // The "0 bpm" format rounds to a whole number and appends " bpm". For
                        // example, 72.6 becomes "73 bpm".
                        gatingParamControl.TimeHeartNum.Text = commonRealTime.FHeartbeatRate.ToString("0 bpm");
                        gatingParamControl.AcpectHeartNum.Text = commonRealTime.NValidHeartbeat.ToString("0 beats");
                        // Rejected beats are total beats minus valid beats. For example, 120 total
                        // and 112 valid gives "8 beats".
                        gatingParamControl.DeleteHeartNum.Text = (commonRealTime.NTotalHeartbeat - commonRealTime.NValidHeartbeat).ToString("0 beats");
                        // The chart is cleared on every message and redrawn from the latest
                        // vectors, so it always shows the current distribution.
                        gatingParamControl.barHeartChar.ClearPoints();
                        if (gatingParamControl.heartrate_rb.IsChecked.Value)
                        {
                            // Heart-rate mode: the X range equals the number of bins, and bin i is
                            // plotted at index i with its count.
                            gatingParamControl.barHeartChar.MaxValue_X = commonRealTime.VecCursOfHearBeatsPerMin.Count;
                            for (int i = 0; i < commonRealTime.VecCursOfHearBeatsPerMin.Count; i++)
                            {
                                ulong count = commonRealTime.VecCursOfHearBeatsPerMin[i];
                                PointData point = new PointData();
                                point.Index = i;
                                point.Value = count;
                                gatingParamControl.barHeartChar.UpdateChart(point);
                            }
                        }
                        // This is a separate check, not an else branch. If both radio buttons were
                        // checked, both series would be drawn into the same chart after a single
                        // clear.
                        if (gatingParamControl.heartbeat_rb.IsChecked.Value)
                        {
                            // Interval mode plots the per-heartbeat duration bins in the same way,
                            // with index i and the bin's value.
                            gatingParamControl.barHeartChar.MaxValue_X = commonRealTime.VecCursOfmsPerHeartBeat.Count;
                            for (int i = 0; i < commonRealTime.VecCursOfmsPerHeartBeat.Count; i++)
                            {
                                ulong link = commonRealTime.VecCursOfmsPerHeartBeat[i];
                                PointData point = new PointData();
                                point.Index = i;
                                point.Value = link;
                                gatingParamControl.barHeartChar.UpdateChart(point);
                            }
                        }
                    }));

                    break;
                default:
                    break;
            }
        }

        protected override void OnAcqManagerRealTimeImageEvent(BusMessage message)
        {
            // Adds nothing; only the base handler runs.
            base.OnAcqManagerRealTimeImageEvent(message);

        }
        /// <summary>
        /// 检查参数
        /// </summary>
        /// <param name="novelParam">采集参数</param>
        /// <returns></returns>
        public bool CheckParam(NovelSPECTAcqDefine.NovelTomoScanParam novelParam)
        {
            // At least one detector must be set to acquire. If none is, the warning is shown
            // synchronously on the widget's dispatcher and the check fails.
            string strErr = "";
            bool bCheckRet = false;

            if (novelParam.detectorImageParam.nDetectorNumber > 0)
            {
                bCheckRet = true;
            }

            if (!bCheckRet)
            {
                strErr += "必须有一个探头采集；";
            }

            if (!bCheckRet)
            {
                _SPECTScanWidget.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(strErr, "锁定参数", MessageBoxButton.OK, MessageBoxImage.Warning);
                });
                return false;
            }
            else
            {
                // The collimator check only runs when an installed collimator name is known, that
                // is, when it is not the empty string.
                if (this.CurrentCollName != "")
                {
                    if (this.CurrentCollName != novelParam.detectorImageParam.strCollName)
                    {
                        // Dispatcher.Invoke blocks until the user answers and returns the lambda's
                        // result, so the question can be asked from a non-UI thread.
                        bool bContinue = _SPECTScanWidget.Dispatcher.Invoke(() =>
                        {
                            string strContent = "选择的准直器 " + novelParam.detectorImageParam.strCollName +
                                                " 与安装的准直器 " + this.CurrentCollName + " 不一致,是否继续？";
                            if (
                                MessageBox.Show(strContent, "提示", MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning) ==
                                MessageBoxResult.Yes)
                            {
                                // Answering Yes makes the parameters follow the installed
                                // collimator: the name is overwritten, then the ID is looked up.
                                novelParam.detectorImageParam.strCollName = this.CurrentCollName;

                                // Takes the ID of the first configured collimator whose name
                                // matches and whose ID text is non-empty. If nothing matches,
                                // nCollID keeps its old value while the name has still been
                                // changed.
                                NM_CollimatorParam[] arrParams = NovelSPECTAcqConfig.Instance.GetAllCollimators();
                                if (arrParams != null && arrParams.Length != 0)
                                {
                                    foreach (NM_CollimatorParam item in arrParams)
                                    {
                                        if (item.strCollName == this.CurrentCollName)
                                        {
                                            if (!string.IsNullOrEmpty(item.shCollID.ToString()))
                                            {
                                                novelParam.detectorImageParam.nCollID = item.shCollID;
                                                break;
                                            }
                                        }
                                    }
                                }
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        });
                        if (!bContinue)
                        {
                            // Answering No aborts parameter generation.
                            return false;
                        }
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// 读取参数
        /// </summary>
        /// <returns></returns>
        public override bool ReadActivityParam(string strParamFolderPath)
        {
            // Reads the parameter file named after ActivityUID with an .xml extension. A missing
            // file leaves the current parameters and controls untouched. The method always returns
            // true.
            string fileParam = Path.Combine(strParamFolderPath, ActivityUID + ".xml");
            if (System.IO.File.Exists(fileParam))
            {
                SPECTScanParam = NovelTools.ReadXml(fileParam, typeof(NovelGatedTomoScanParam)) as NovelGatedTomoScanParam;
                // Parameters loaded from the file are pushed into all controls, so the UI shows
                // them before the base class reads its own parameters.
                this.InitTOMOGatedModule(SPECTScanParam);
            }
            if (this._SPECTScanWidget != null)
            {
                this.mainScanParamGateCtrl.SetNovelSPECTScanWidget(this._SPECTScanWidget);
            }
            base.ReadActivityParam(strParamFolderPath);
            return true;
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        /// <returns></returns>
        public override bool SaveActivityParam(string strParamFolderPath)
        {
            // The base class saves first. The controls' current values are then copied into
            // SPECTScanParam and written to the ActivityUID .xml file. The method always returns
            // true.
            base.SaveActivityParam(strParamFolderPath);
            string strFile = Path.Combine(strParamFolderPath, ActivityUID + ".xml");

            NovelGatedTomoScanStopCriteria gatedStopCriteria = SPECTScanParam.tomoStopCriteria as NovelGatedTomoScanStopCriteria;
            // Only the local gatedStopCriteria is passed by ref. Edits to the existing criteria
            // object reach SPECTScanParam through it, but a new object assigned by GetParams would
            // stay in the local.
            mainScanParamGateCtrl.GatedAcqMain.GetParams(ref SPECTScanParam.locationScanParam,
                                            ref SPECTScanParam.detectorImageParam, ref gatedStopCriteria);
            this.advanceSettingControl.GetParams(ref this.SPECTScanParam.genenralScanParam);
            // The saved scan type is forced to the activity's type, whatever the advanced settings
            // returned.
            this.SPECTScanParam.genenralScanParam.eScanType = ScanActivityType;
            this.gatingParamControl.GetParams(ref this.SPECTScanParam.gatedParam);

            NovelTools.CreateXml(strFile, SPECTScanParam);
            return true;
        }

        /// <summary>
        /// 获得当前扫描类型
        /// </summary>
        private NovelScanType GetCurrentScanType()
        {
            // Derives the scan type from the stop criteria and writes it to both the ScanType
            // field and the parameters. Examples: 3 wide-body FOVs gives TOMO_WB. One FOV in
            // continuation mode gives TOMO_CONTINUATION with 2 rotations and TOMO with 1 rotation.
            // Zero FOVs also gives TOMO. With null criteria the type is unchanged.
            if (SPECTScanParam.tomoStopCriteria != null)
            {
                if (SPECTScanParam.tomoStopCriteria.nNumberOfFOV_WB > 1)
                {
                    ScanType = SPECTScanParam.genenralScanParam.eScanType = NovelScanType.eNovelTOMO_WB;

                }
                else
                {
                    // 保留连续采集模式
                    if (this.mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.StopMode ==
                        AcqStopConditionTGModel.TOMOStopMode.IsContinuation
                        && SPECTScanParam.tomoStopCriteria.nNumberOfFOV_WB.Equals(1))
                    {
                        ScanType = SPECTScanParam.genenralScanParam.eScanType =
                          this.mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.Rotations > 1 ? NovelScanType.eNovelTOMO_CONTINUATION : NovelScanType.eNovelTOMO;
                    }
                    else
                    {
                        ScanType = SPECTScanParam.genenralScanParam.eScanType = NovelScanType.eNovelTOMO;
                    }
                }
            }

            return ScanType;
        }

        /// <summary>
        /// The parameter hides the field of the same name. The stop criteria, location and detector
        /// settings are set before the table image values are pushed, because those pushes read
        /// from GatedAcqMain.
        /// </summary>
        protected void InitTOMOGatedModule(NovelGatedTomoScanParam SPECTScanParam)
        {
            this.mainScanParamGateCtrl.GatedAcqMain.SetParams(SPECTScanParam.tomoStopCriteria as NovelGatedTomoScanStopCriteria,
                SPECTScanParam.locationScanParam, SPECTScanParam.detectorImageParam);
            this.mainScanParamGateCtrl.PositionControl.PushTableImageValue(this.mainScanParamGateCtrl.GatedAcqMain);
            this.otherControl.positionSetOther.PushTableImageValue(this.mainScanParamGateCtrl.GatedAcqMain);

            this.advanceSettingControl.SetParams(SPECTScanParam.genenralScanParam);
            this.gatingParamControl.SetParams(SPECTScanParam.gatedParam);
            // The body part stored in the general parameters becomes the position model's scan
            // part.
            this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.ScanPart = SPECTScanParam.genenralScanParam.strBodyPart;

        }

        public override void OnStateChanged(INovelActivity activity, eActivityStateType oldState, eActivityStateType newState, object outputData)
        {
            // Adds nothing; every state change goes to the base implementation.
            base.OnStateChanged(activity, oldState, newState, outputData);
        }

        /// <summary>
        /// 生成采集参数
        /// </summary>
        /// <param name="acqParam"></param>
        /// <returns></returns>
        protected override bool GenerateAcqParam(ref NmScanEntireProtoParam acqParam)
        {
            // The order of these steps matters. Fresh values are taken from the controls, then the
            // pixel size is computed into detectorImageParam. CheckParam may then swap the
            // collimator, and only after that does the helper fill acqParam. Any failing step
            // returns false, and acqParam is left as the helper has not yet touched it.
            ConfigAcqParam();

            if (!SPECTAcqParamFun.CalcPixelSize(ref SPECTScanParam.detectorImageParam))
            {
                MessageBox.Show("计算像素尺寸失败", "锁定参数", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // SPECTScanParam is passed where a NovelTomoScanParam is expected. Only its detector
            // settings are checked and possibly changed.
            if (!CheckParam(SPECTScanParam))
                return false;

            return NovelSPECTAcqParamHelper.Instance.SetGatedTomoAcqParam(SPECTScanParam, ref acqParam);                    
        }

        /// <summary>
        /// 构建扫描参数
        /// </summary>
        protected void ConfigAcqParam()
        {
            // Any missing parameter sections are created first, so each GetParams call below has
            // an object to fill.
            if (SPECTScanParam.detectorImageParam == null) SPECTScanParam.detectorImageParam = new NovelDetectorImaging();
            if (SPECTScanParam.tomoStopCriteria == null) SPECTScanParam.tomoStopCriteria = new NovelGatedTomoScanStopCriteria();
            if (SPECTScanParam.genenralScanParam == null) SPECTScanParam.genenralScanParam = new NovelGeneralScanParam();
            if (SPECTScanParam.locationScanParam == null) SPECTScanParam.locationScanParam = new NovelScanLocationParam();

            // The activity name and the series name are both set to the activity's display name.
            SPECTScanParam.genenralScanParam.strActivityName = this.ActivityDisplayName;
            SPECTScanParam.genenralScanParam.strSeriesName = this.ActivityDisplayName;
            SPECTScanParam.genenralScanParam.eScanType = ScanActivityType;
            if (_SPECTScanWidget != null)
            {
                this.mainScanParamGateCtrl.SetNovelSPECTScanWidget(this._SPECTScanWidget);
            }
            NovelGatedTomoScanStopCriteria gatedStopCriteria = SPECTScanParam.tomoStopCriteria as NovelGatedTomoScanStopCriteria;
            mainScanParamGateCtrl.GatedAcqMain.GetParams(ref SPECTScanParam.locationScanParam,
                                            ref SPECTScanParam.detectorImageParam, ref gatedStopCriteria);
            this.advanceSettingControl.GetParams(ref this.SPECTScanParam.genenralScanParam);
            //门控主线程修改值同时同步更新
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Invoke waits for the UI-thread read to finish, so gatedParam is complete before
                // the CT parameters are read and before the method returns.
                this.gatingParamControl.GetParams(ref this.SPECTScanParam.gatedParam);
            });
            // The CT protocol fills the CTParam field.
            cTScanCtrl.NovelCTProtocol.GetParams(ref this.CTParam);
        }

        /// <summary>
        /// 采集状态变化
        /// </summary>
        /// <param name="oldState">旧状态</param>
        /// <param name="newState">新状态</param>
        protected override void OnAcqStateChanged(eNovelAcqState oldState, eNovelAcqState newState)
        {
            // In the SCANNING state, if a CT scan is needed after the NM scan, a SPECT scope is
            // added when CT location mode is active, and the CT scope is created on the NM image.
            // In every other case the TOMO scan is started.
            base.OnAcqStateChanged(oldState, newState);
            if (newState == eNovelAcqState.ACQ_STATE_SCANNING)
            {
                if (base.IsNeedCTScan && (!base.IsCTScanFirst))
                {
                    if (cTScanCtrl.NovelCTProtocol.IsCTLocationModel)
                    {
                        base.AddSPECTScope();
                    }
                    base.CreateCTScanScopeOnNM();
                }
                else
                {
                    // This early return skips both the switch below and AftAcqStateChanged for
                    // this transition.
                    TOMOStart();
                    return;
                }
            }
            try
            {
                switch (newState)
                {
                    case eNovelAcqState.ACQ_STATE_INIT:
                        break;
                    case eNovelAcqState.ACQ_STATE_PAUSE:
                        break;
                    // With CT enabled and the flow turning to the NM scan, reaching the
                    // positioning-ready state sends the virtual-EMI positioning command.
                    case eNovelAcqState.ACQ_STATE_POSITIONING_READY:
                        {
                            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                            {
                                if (base.IsToNMScan)
                                {
                                    OnPositioningCommand();
                                }
                            }
                        }
                        break;
                    case eNovelAcqState.ACQ_STATE_POSITIONING:
                        break;
                    // With CT enabled and CT acquired first, the NM acquisition starts as soon as
                    // positioning is done.
                    case eNovelAcqState.ACQ_STATE_POSITIONED:
                        {
                            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                            {
                                if (base.IsCTScanFirst)
                                {
                                    OnStartAcqCommand();
                                }
                            }
                        }
                        break;
                    case eNovelAcqState.ACQ_STATE_SCANNING:
                        break;
                    case eNovelAcqState.ACQ_STATE_READY_TO_COMPLETE:
                        break;
                    case eNovelAcqState.ACQ_STATE_COMPLETED:
                        break;
                    case eNovelAcqState.ACQ_STATE_SCANNING_PAUSE:
                        break;
                    case eNovelAcqState.ACQ_STATE_STOPPING:
                        break;
                    case eNovelAcqState.ACQ_STATE_STOPPED:
                        break;
                    case eNovelAcqState.ACQ_STATE_DEVICE_ERROR:
                        break;
                    case eNovelAcqState.ACQ_STATE_READY_TO_REC:
                        break;
                    // Without CT, IsTurnToCT is cleared so that the RECONSTRUCTED case cannot
                    // start a CT workflow. With CT after NM, this state is only logged.
                    case eNovelAcqState.ACQ_STATE_RECONSTRUCTION:
                        {
                            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                            {
                                if (!base.IsCTScanFirst)
                                {
                                    NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "NovelSPECTScanTOMOAcqActivity", "IsTurnToCT: {0}", DateTime.Now);
                                }
                            }
                            else
                            {
                                this.IsTurnToCT = false;
                            }
                        }
                        break;
                    case eNovelAcqState.ACQ_STATE_RESTART_REC:
                        break;
                    // The CT workflow starts here only when CT follows the NM scan, CT is enabled
                    // and IsTurnToCT was set by OnCompleteAcqCommand. It runs synchronously on the
                    // widget dispatcher.
                    case eNovelAcqState.ACQ_STATE_RECONSTRUCTED:
                        // 添加飞行定位框
                        if (IsNeedCTScan)
                        {
                            if (!IsCTScanFirst)
                            {
                                if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable && this.IsTurnToCT)
                                {
                                    _SPECTScanWidget.Dispatcher.Invoke(() =>
                                    {
                                        OnStartCTScanWorkflowCommand();
                                        NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "NovelSPECTScanTOMOAcqActivity", "OnStartCTScanWorkflowCommand: {0}", DateTime.Now);
                                    });
                                }
                            }
                        }
                        break;
                    case eNovelAcqState.ACQ_STATE_STOP_REC:
                        break;
                    case eNovelAcqState.ACQ_STATE_RECONSTRUCTION_FAIL:
                        break;
                    case eNovelAcqState.ACQ_STATE_TRUN_TO_9008:
                        break;
                    case eNovelAcqState.ACQ_STATE_WAIT_FOR_EXTENSOR_BACK:
                        break;
                }
                // AftAcqStateChanged runs after the switch, inside the try block. Any exception
                // from the switch or from this call is logged and not rethrown.
                AftAcqStateChanged(newState);
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "NovelSPECTTOMOAcqActivity", "On acquire state change failed, error: {0}",
                    ex.Message);
            }
        }

        protected override void OnPositioningCommand()
        {
            // Builds the bus command for a virtual-EMI detector scan. The source and origin node
            // names are left empty.
            BusMessage messageBody = new BusMessage();
            messageBody.sMessageID = "ACQServer_AcqCtrl_Command";
            messageBody.sSourceNodeName = "";
            messageBody.sFromNodeName = "";

            AcquisitionCtrl acqCtrl = new AcquisitionCtrl();
            acqCtrl.CtrlType = AcqCtrlType.CT_ACQ_DETECTOR_SCAN_CTRL_VIRTUAL_EMI;
            // A fresh command UID is stored in autoPositionUid, so the motion reply handler can
            // recognize the answer to this command.
            this.autoPositionUid = acqCtrl.NCmdUID = this.GenerateNCmdUID();
            messageBody.pData = acqCtrl.ToByteArray();
            messageBody.nDataLen = messageBody.pData.Length;
            // Without ActivityNotify nothing is sent, and CurrentScanCtrl is not updated.
            if (ActivityNotify != null)
            {
                ActivityNotify.OnSendBusMessage(messageBody.sMessageID, messageBody, this);

                this.SPECTAcqReplyMgr.CurrentScanCtrl = acqCtrl;
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="stream"></param>
        public override void Serialize(ISerializeStream stream)
        {
            // Makes sure SPECTScanParam exists. When saving, the values are first refreshed from
            // the controls. The base part is serialized before the parameters in both directions,
            // and this order must match between saving and loading.
            if (SPECTScanParam == null)
            {
                SPECTScanParam = new NovelGatedTomoScanParam();
            }

            if (stream.IsSaving())
            {
                ConfigAcqParam();
            }

            base.Serialize(stream);
            NovelSPECTAcqParamSerializeHelper.Serialize(stream, ref SPECTScanParam);
            // After loading, the controls are updated only when the stored scan type is TOMO
            // gated. Other types are loaded into SPECTScanParam but not shown.
            if (!stream.IsSaving() && SPECTScanParam != null &&
                SPECTScanParam.genenralScanParam.eScanType == NovelScanType.eNovelTOMO_GATED)
            {
                this.InitTOMOGatedModule(SPECTScanParam);
            }
        }

        /// <summary>
        /// 断层启动
        /// </summary>
        protected void TOMOStart()
        {
            // Sends the hybrid TOMO acquisition command and stores its UID in imdUID.
            BusMessage messageBody = new BusMessage();
            messageBody.sMessageID = "ACQServer_AcqCtrl_Command";
            messageBody.sSourceNodeName = "";
            messageBody.sFromNodeName = "";

            AcquisitionCtrl acqCtrl = new AcquisitionCtrl();
            acqCtrl.CtrlType = AcqCtrlType.CT_ACQ_TOMO_HYBRID;
            this.imdUID = acqCtrl.NCmdUID = this.GenerateNCmdUID();
            messageBody.pData = acqCtrl.ToByteArray();
            messageBody.nDataLen = messageBody.pData.Length;
            if (ActivityNotify != null)
            {
                ActivityNotify.OnSendBusMessage(messageBody.sMessageID, messageBody, this);
            }
            // The start time and all counters are reset even when no notifier exists and nothing
            // was sent.
            _AcqStartTime = DateTime.Now;
            //初始化数据
            m_dTotalGammaCount_det1 = 0.0;  //探头1总Gamma射线数量
            m_dTotalGammaCount_det2 = 0.0;  //探头2总Gamma射线数量
            m_ulAcquisitionNumber = 0;
            m_ulAcqTotalTime = 0;
            m_MaxCountingRate = 0;
            m_acquisitionDate = DateTime.Now.ToString("yyyyMMdd");
            // The "FFF" specifier drops trailing zeros. For example, 09:30:15.250 becomes
            // "093015.25".
            m_acquisitionTime = DateTime.Now.ToString("HHmmss.FFF");
        }

        /// <summary>
        /// 保存图像
        /// </summary>
        public override void SaveDICOMFile()
        {
            // The base class saves first. Nothing more happens without a current scan parameter.
            base.SaveDICOMFile();
            if ("NovelSPECTScanTOMOAcqActivity" == ActivityName)
            {
                return;
            }
            string strDestFolder = null;
            if (_CurrentScanParam != null)
            {
                // The images are placed under the server path, then the command UID, then
                // Acquired. For example, root R and UID 42 give R\42\Acquired.
                string strRootRealTimePath = NetworkConnection.GetServerPath();
                string autoFolder = _CurrentScanParam.NCmdUID.ToString();
                string strSourceFolder = strRootRealTimePath + "\\" + autoFolder;
                strDestFolder = strSourceFolder + "\\" + "Acquired";
                NovelDBDefine.DTO.Scan.RegisterDTO newRegistDto = null;
                // The register record is taken from the first inputer, and only when its data
                // source is a RegisterDTO. Otherwise it stays null.
                if (Inputers.Count > 0)
                {
                    if (Inputers[0].DataSource != null &&
                        Inputers[0].DataSource.DataType.DataSourceType == eDataSourceType.RegisterDTO)
                    {
                        newRegistDto = Inputers[0].DataSource.DataBody as NovelDBDefine.DTO.Scan.RegisterDTO;
                    }
                }

                //位置信息
                List<string> imagePositionPatientList = new List<string>();
                // The real-time image position is written as round-trip strings, so the DICOM
                // values keep the full precision of the doubles.
                imagePositionPatientList.Add(this._RealTimeImagePositionX.ToString("r"));
                imagePositionPatientList.Add(this._RealTimeImagePositionY.ToString("r"));
                imagePositionPatientList.Add(this._RealTimeImagePositionZ.ToString("r"));
                //朝向信息
                List<string> imageOrientaionPatientList = new List<string>();
                // These six values are the DICOM image orientation direction cosines: rows along x
                // (1,0,0) and columns along y (0,1,0).
                imageOrientaionPatientList.Add("1");
                imageOrientaionPatientList.Add("0");
                imageOrientaionPatientList.Add("0");
                imageOrientaionPatientList.Add("0");
                imageOrientaionPatientList.Add("1");
                imageOrientaionPatientList.Add("0");

                m_novelSPECTDICOMInfo.CurrentRegist = newRegistDto;
                m_novelSPECTDICOMInfo.strAcqImagePath = strDestFolder;
                m_novelSPECTDICOMInfo.FrameInfoList = mphCalibrationImagePathList;
                m_novelSPECTDICOMInfo.ROIInfoList = null;
                // The registration matrix is built from the collimator and detector mode of the
                // current scan parameter.
                m_novelSPECTDICOMInfo.strNM2CTRegistrationMatrix = GetNM2CTRegistrationMatrix();
                m_novelSPECTDICOMInfo.ImagePositionPatientList = imagePositionPatientList;
                m_novelSPECTDICOMInfo.ImageOrientationPatient = imageOrientaionPatientList;
                // Heartbeat data and the average bpm come from fields kept by the base class.
                m_novelSPECTDICOMInfo.HeartbeatInfoList = m_HeartbeatInfoList;
                m_novelSPECTDICOMInfo.iAvgBpm = m_iAvgBPM;

                if (!NovelSPECTSaveDICOMParamHelper.Instance.SetSaveDICOMParam(SPECTScanParam,
                    m_novelSPECTDICOMInfo))
                {
                    MessageBox.Show("保存图像失败！", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 获取配准矩阵
        /// </summary>
        /// <returns></returns>
        private string GetNM2CTRegistrationMatrix()
        {
            // Starts as the empty string, so a failure that is caught below returns "".
            string strResult = "";

            try
            {
                string strDetId = this._CurrentScanParam.DetImageParam.StrCollName;

                // A collimator name outside the four recognized ones is treated as LEHR. An empty
                // name stays empty. A null name reaches StartsWith, and the resulting exception is
                // logged, leaving the empty result.
                if (!string.IsNullOrEmpty(strDetId) && string.Compare(strDetId, "LEHR") != 0 && string.Compare(strDetId, "LEGP") != 0
                    && string.Compare(strDetId, "HEGP") != 0 && string.Compare(strDetId, "MPH") != 0)
                {
                    strDetId = "LEHR";
                }

                int nDetType = 0;
                // Detector type 2 is chosen for names starting with H. For example, HEGP gives 2,
                // while LEHR, LEGP, MPH or an empty name give 0.
                if (strDetId.StartsWith("H"))
                {
                    nDetType = 2;
                }

                long lDetMode = this._CurrentScanParam.ScanLocationParam.NDetectorMode;
                string strDetMode = GetDetectorMode(lDetMode);

                NovelMedicalPlatformConfigNS.Novel_REG_CalibrationHelper Cal = new NovelMedicalPlatformConfigNS.Novel_REG_CalibrationHelper();
                NovelMedicalPlatformConfigNS.Novel_REG_CalibrationHelper.REGMatrixParam calFactor = Cal.Get_REGMatrixParam(nDetType, strDetMode, strDetId);
                if (calFactor != null)
                {
                    // Sixteen values are joined with commas as four rows: the X, Y and Z factors
                    // with their translation per row, followed by the four default values.
                    strResult = calFactor.X1.ToString("r") + "," + calFactor.Y1.ToString("r") + "," + calFactor.Z1.ToString("r") + "," + calFactor.TX.ToString("r") + "," +
                                calFactor.X2.ToString("r") + "," + calFactor.Y2.ToString("r") + "," + calFactor.Z2.ToString("r") + "," + calFactor.TY.ToString("r") + "," +
                                calFactor.X3.ToString("r") + "," + calFactor.Y3.ToString("r") + "," + calFactor.Z3.ToString("r") + "," + calFactor.TZ.ToString("r") + "," +
                                calFactor.Default1.ToString("r") + "," + calFactor.Default2.ToString("r") + "," + calFactor.Default3.ToString("r") + "," + calFactor.Default4.ToString("r");
                }
                else
                {
                    // When no calibration entry exists, a 4x4 identity matrix is used.
                    strResult = "1.00,0.00,0.00,0.00,0.00,1.00,0.00,0.00,0.00,0.00,1.00,0.00,0.00,0.00,0.00,1.00";
                }
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "GetNM2CTRegistrationMatrix", "GetNM2CTRegistrationMatrix catch ex, error: {0}",
                     ex.Message);
            }

            return strResult;
        }

        /// <summary>
        /// 获取配准参数的探头模式
        /// </summary>
        /// <param name="lDetMode"></param>
        /// <returns></returns>
        private string GetDetectorMode(long lDetMode)
        {
            // Maps detector mode 0, 1 and 2 to "H", "L" and "V". Any other mode gives the empty
            // string.
            string strDetctorMode = "";

            switch (lDetMode)
            {
                case 0:
                    strDetctorMode = "H";
                    break;

                case 1:
                    strDetctorMode = "L";
                    break;

                case 2:
                    strDetctorMode = "V";
                    break;
            }

            return strDetctorMode;
        }

        /// <summary>
        /// 锁定采集参数
        /// </summary>
        protected override void OnLockAcqParamCommand()
        {
            // Every lock clears the energy bands and the prescan scope flag.
            this.ClearAllEnergyBands();
            //每次锁定重置此变量
            IsInitCTScanScopeOnPrescanImage = false;
            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                // CT location mode with CT first, when the lock was started by hand and not by
                // turning to NM, asks whether to do CT positioning. Yes enters CT mode and, on
                // success, notifies message reception. This path does not run the base lock. No
                // unlocks again.
                if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTLocationModel && IsCTScanFirst)
                {
                    if (!this.IsAutoLock && !this.IsToNMScan)
                    {
                        MessageBoxResult chooseResult = NovelMessageBoxHelper.ShowMessage("是否进行CT摆位？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                        if (chooseResult == MessageBoxResult.Yes)
                        {
                            if (this.EnterCTMode())
                            {
                                this.OnNotifyRecieveBusMessage();
                            }
                        }
                        else
                        {
                            this.OnUnLockAcqParamCommand();
                        }
                    }
                    else
                    {
                        // An auto lock or a turn to NM skips the question. It leaves CT mode and
                        // locks directly.
                        this._SPECTScanWidget.CTMode = false;
                        base.OnLockAcqParamCommand();
                        // IsAutoLock is cleared here and again when the auto lock returns.
                        this.IsAutoLock = false;
                    }
                }
                else
                {
                    // Every other CT case leaves CT mode and locks. It then tells the CT protocol
                    // how many energy windows exist and sets each panel's head-first flag.
                    IsInitCTScanScopeOnPrescanImage = false;
                    this._SPECTScanWidget.CTMode = false;
                    base.OnLockAcqParamCommand();
                    if (mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.EnergySetDataSource != null)
                    {
                        cTScanCtrl.NovelCTProtocol.EnergySetCount = mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.EnergySetDataSource.Count;
                        for (int i = 0; i < mainScanParamGateCtrl.GatedAcqMain.StopConditionTGModel.EnergySetDataSource.Count; i++)
                        {
                            if (_SPECTScanWidget.GetSPECTScanImagePanelAt(i) != null)
                            {
                                // Orientation type "0" means head first. Any other value,
                                // including an empty one, means feet first.
                                _SPECTScanWidget.GetSPECTScanImagePanelAt(i).IsHeadFirst = mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.PatientOrientationType == "0" ? true : false;
                            }
                        }
                    }
                }
                // The CT protocol gets a non-null NM scan parameter to work with, even before any
                // scan has been generated.
                if (this._CurrentScanParam == null)
                {
                    this._CurrentScanParam = new NmScanEntireProtoParam();
                }
                cTScanCtrl.NovelCTProtocol.CurrentNMScanParam = this._CurrentScanParam;

                // With CT enabled, the restart command is removed from the reconstruction button
                // sets.
                RemoveRestartBtn();
            }
            else
            {
                // Without CT, the activity is marked as not needing a CT scan before the base lock
                // runs.
                this.IsNeedCTScan = false;
                base.OnLockAcqParamCommand();
            }
        }


        /// <summary>
        /// 自动锁定采集参数
        /// </summary>
        private void OnAutoLockAcqParamCommand()
        {
            // Setting IsAutoLock makes the lock take the path that asks no question, so a lock
            // triggered from the bus never shows a dialog.
            this.IsAutoLock = true;
            this.OnLockAcqParamCommand();
            this.IsAutoLock = false;
        }

        /// <summary>
        /// 退出CT摆位
        /// </summary>
        protected override bool ExitCTMode()
        {
            // With CT acquired first, the number of SPECT scopes is read from the CT scout when
            // one exists.
            try
            {
                if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                {
                    if (IsCTScanFirst)
                    {
                        NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", " 1018 bef _SPECTScanWidget.GetCTImagePanel()?.GetScoutImageController() ");
                        if (this._SPECTScanWidget.GetCTImagePanel()?.GetScoutImageController() != null)
                        {
                            NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", "1018 get in  _SPECTScanWidget.GetCTImagePanel()?.GetScoutImageController() ");
                            CurrentSPECTScanScopeCount = (int)(this._SPECTScanWidget.GetCTImagePanel().GetScoutImageController().SPECTScanScopeCount);
                            NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", "1018 aft urrentSPECTScanScopeCount = (int)_SPECTScanWidget.GetCTImagePanel().GetScoutImageController().SPECTScanScopeCount");
                        }
                    }

                    // Runs only in CT location mode with at least one SPECT scope. When no NM
                    // location exists yet, one is created with one bed, and the start scale is the
                    // smaller absolute scope coordinate. For example, dx -850 and dy 600 give 600.
                    if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTLocationModel && this.CurrentSPECTScanScopeCount != 0)
                    {
                        if (this.NMLocation == null)
                        {
                            this.NMLocation = new NMLocationInfo();
                            this.CurrentSPECTScanScopeCount = (int)(this._SPECTScanWidget.GetCTImagePanel().GetScoutImageController().SPECTScanScopeCount);
                            double dx, dy;
                            dx = 0;
                            dy = 0;
                            this._SPECTScanWidget.GetCTImagePanel().GetScoutImageController().GetSPECTScanScopeInBedScale(ref dx, ref dy);
                            this.CurrentSPECTScanScopeCount = this.NMLocation.BedNumber = 1;
                            this.NMLocation.StartBedScale = Math.Min(Math.Abs(dx), Math.Abs(dy));
                        }
                        NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", "1018 bef set BedNumber");
                        // The bed count, the position model, the FOV count and the scope count are
                        // all forced to 1.
                        this.NMLocation.BedNumber = this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.BedNumber = this.mainScanParamGateCtrl.GatedAcqMain.AcqFOVSet.FovNum = this.CurrentSPECTScanScopeCount = 1;
                        NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", "1018 bef set StartTablePosition");
                        // The bed scale is divided by 10 and formatted with one decimal. For
                        // example, 600 becomes "60.0".
                        this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.StartTablePosition = ((double)this.NMLocation.StartBedScale / 10).ToString("f1");
                        // The table position is recalculated synchronously on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NovelLog.WriteLog(Log4NetLevel.Debug, "NovelMedicalStation", "ExitCTMode", "1018 bef mainScanParamCtrl.AcqMain.OnCalcTablePositionCommand()");
                            mainScanParamGateCtrl.GatedAcqMain.OnCalcTablePositionCommand();
                        });
                    }
                }
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "ExitCTMode", "1018 bef base.ExitCTMode()");
                // The base exit always runs, unless an earlier step threw. Exceptions are logged,
                // and the method returns true in every case.
                base.ExitCTMode();
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.Error, "NovelMedicalStation", "ExitCTMode", "1018 ExitCTMode catch ex, error: {0}",
                     ex.Message);
            }
                return true;
        }

        /// <summary>
        /// 移除重启按钮
        /// </summary>
        private void RemoveRestartBtn()
        {
            // Rebuilds the button arrays for the reconstruction and restart-reconstruction states
            // without "ReStartAcqCommand". The other entries keep their order, and a missing state
            // key is skipped.
            if (this._dicAcqStateCommands.ContainsKey(eNovelAcqState.ACQ_STATE_RECONSTRUCTION))
            {
                List<NovelSPECTScanCommandInfo> commands = new List<NovelSPECTScanCommandInfo>();
                foreach (var item in this._dicAcqStateCommands[eNovelAcqState.ACQ_STATE_RECONSTRUCTION])
                {
                    if ("ReStartAcqCommand" != item.CommandID)
                        commands.Add(item);
                }
                this._dicAcqStateCommands[eNovelAcqState.ACQ_STATE_RECONSTRUCTION] = commands.ToArray();
            }
            if (this._dicAcqStateCommands.ContainsKey(eNovelAcqState.ACQ_STATE_RESTART_REC))
            {
                List<NovelSPECTScanCommandInfo> commands = new List<NovelSPECTScanCommandInfo>();
                foreach (var item in this._dicAcqStateCommands[eNovelAcqState.ACQ_STATE_RESTART_REC])
                {
                    if ("ReStartAcqCommand" != item.CommandID)
                        commands.Add(item);
                }
                this._dicAcqStateCommands[eNovelAcqState.ACQ_STATE_RESTART_REC] = commands.ToArray();
            }
        }

        /// <summary>
        /// 停止采集
        /// </summary>
        protected override void OnStopAcqCommand()
        {
            // m_bIsTomoHy is true only while the base stop runs with CT enabled, and it is reset
            // to false afterwards.
            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                m_bIsTomoHy = true;
            }
            base.OnStopAcqCommand();
            m_bIsTomoHy = false;
        }

        /// <summary>
        /// CT定位框确定的点击处理
        /// </summary>
        protected override void OnCTConfirmCommand()
        {
            // Without CT, nothing happens after the base confirm. The CT scan runs only in NM or
            // CT location mode while the widget is in CT mode. If RunCTScan returns true, the
            // activity moves to scanning; otherwise it moves to locked.
            bool bCTManageUIShow = false;

            base.OnCTConfirmCommand();
            if (!this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                return;
            }
            if (this.CurrentRegistInfo != null)
            {
                cTScanCtrl.NovelCTProtocol.CurrentRegistInfo = this.CurrentRegistInfo;
            }

            if (
            (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.NMLocationModel) 
            || (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTLocationModel))
            {
                if (this._SPECTScanWidget.CTMode)
                {
                    bCTManageUIShow = cTScanCtrl.NovelCTProtocol.RunCTScan();
                }
            }

            if (bCTManageUIShow)
            {
                OnCTScanningCommand();
            }
            else
            {
                OnCTLockedCommand();
            }
        }

        protected override void OnCTScanningCommand()
        {
            base.OnCTScanningCommand();
        }

        protected override void OnCTTerminalCommand()
        {
            base.OnCTTerminalCommand();
        }

        protected override void OnCTEndScanCommand()
        {
            base.OnCTEndScanCommand();
        }

        protected override void OnCTScannedCommand()
        {
            base.OnCTScannedCommand();
        }

        protected override void OnCTCompletedScanCommand()
        {
            // After the CT scan, the NM start table position and FOV count are restored from
            // NMLocation. For example, scale 600 and 1 bed give "60.0" and 1.
            base.OnCTCompletedScanCommand();
            // 解决断层门控不复位问题
            if (NMLocation != null)
            {
                this.mainScanParamGateCtrl.GatedAcqMain.AcqPositionModel.StartTablePosition = ((double)NMLocation.StartBedScale / 10).ToString("f1");
                this.mainScanParamGateCtrl.GatedAcqMain.AcqFOVSet.FovNum = NMLocation.BedNumber;
            }
        }

        protected override void OnCTStateChanged(eNovelCTAcqState oldState, eNovelCTAcqState newState)
        {
            base.OnCTStateChanged(oldState, newState);

        }

        /// <summary>
        /// 开始采集
        /// </summary>
        protected override void OnStartAcqCommand()
        {
            base.OnStartAcqCommand();
        }

        /// <summary>
        /// 完成扫描
        /// </summary>
        protected override void OnCompleteAcqCommand()
        {
            // With CT enabled and without CT location mode, the user is asked whether to go on to
            // CT. Yes in NM location mode sets IsTurnToCT and CT mode, which lets the
            // RECONSTRUCTED state start the CT workflow. No clears IsTurnToCT. Yes in any other
            // mode leaves IsTurnToCT as it was.
            base.OnCompleteAcqCommand();
            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
            {
                if (!this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTLocationModel)
                {
                    MessageBoxResult chooseResult = NovelMessageBoxHelper.ShowMessage("是否进入CT采集？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (chooseResult == MessageBoxResult.Yes)
                    {
                        if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.CTEnable)
                        {
                            if (this.mainScanParamGateCtrl.GatedAcqMain.AcqCTSet.NMLocationModel)
                            {
                                this.IsTurnToCT = true;
                                this._SPECTScanWidget.CTMode = true;
                            }
                        }
                    }
                    else
                    {
                        IsTurnToCT = false;
                    }
                }
            }
        }

        /// <summary>
        /// 数据流打开
        /// </summary>
        /// <param name="inputer">流入器</param>
        public override void OnDataFlowTurnOn(INovelActivityDataInputer inputer)
        {
            // The registration info comes from the first inputer when that inputer is a
            // RegisterDTO. Otherwise the previous value is kept.
            base.OnDataFlowTurnOn(inputer);

            if (Inputers.Count > 0 && Inputers[0].DataSource != null)
            {
                if (Inputers[0].DataSource.DataType.DataSourceType == eDataSourceType.RegisterDTO)
                {
                    this.CurrentRegistInfo = Inputers[0].DataSource.DataBody as NovelDBDefine.DTO.Scan.RegisterDTO;
                }
            }

            // A non-empty organ name and a non-empty operating doctor name are copied into the
            // advanced settings. The CheckInfo is cast directly to CheckInfoEntity to read the
            // doctor name.
            if (CurrentRegistInfo != null && CurrentRegistInfo.CheckInfo != null)
            {
                string strOrganName = CurrentRegistInfo.CheckInfo.OrganName;

                if (!string.IsNullOrEmpty(strOrganName))
                {
                    this.advanceSettingControl.SetBodyPart(strOrganName);
                }
                string strOperName = ((CheckInfoEntity)CurrentRegistInfo.CheckInfo).OperateDoctorName;
                if (!String.IsNullOrEmpty(strOperName))
                {
                    this.advanceSettingControl.SetOperName(strOperName);
                }
            }
        }

        /// <summary>
        /// 启动CT Scan的工作流
        /// </summary>
        private void OnStartCTScanWorkflowCommand()
        {
            // The result of EnterCTMode is not used; the CTMode flag decides what happens next.
            // With NM first, the scout snapshot from the TOMO start becomes the CT scout, and all
            // CT scopes are initialized. With CT first in location mode, a SPECT scope is added.
            EnterCTMode();

            if (this._SPECTScanWidget.CTMode)
            {
                if (!IsCTScanFirst)
                {
                    _SPECTScanWidget.GetCTImagePanel().UpdateScoutImage(NMPrewInstance);

                    _SPECTScanWidget.CTPage.CTModel.InitCTScopeOfAll();
                }
                else
                {
                    if (cTScanCtrl.NovelCTProtocol.IsCTLocationModel)
                    {
                        // 添加定位框
                        base.AddSPECTScope();
                    }
                }
                // The snapshot is released after use, so the next TOMO start captures a new one.
                NMPrewInstance = null;
            }
        }

        /// <summary>
        /// Tomo定时采集启动
        /// </summary>
        private void OnTOMOStartAcqCommand()
        {
            // The current scout image of the first panel is copied into NMPrewInstance before the
            // scan starts and before its CT scopes are removed. The CT workflow later shows this
            // copy as the scout.
            NovelInstance scoutInstance = ((NovelImageController)this._SPECTScanWidget.GetSPECTScanImagePanelAt(0).GetScoutImageController(0))
               .GetDrawingObject() as NovelInstance;

            // The instance is created once, with a GUID in "N" format, which is 32 hex digits
            // without hyphens. Later calls reuse it and only replace its image.
            if (NMPrewInstance == null)
                NMPrewInstance = new NovelImageObjectNS.NovelInstance(Guid.NewGuid().ToString("N"), null);

            NMPrewInstance.CreateImage<ushort>(scoutInstance.Width, scoutInstance.Height,
                16, 16, 15, true, scoutInstance.GetPixelData<ushort>(),
              scoutInstance.PixelSpacing, null, null, 1, 0);

            // The copy keeps the original high-resolution memory mode.
            NMPrewInstance.ImageObjectMemoryMode = NovelImageObjectNS.NovelImageObject.ImageMemoryMode.OriginalHiRes;
            TOMOStart();
            // After the TOMO command is sent, all CT scopes are removed from scouts 0 and 1 of the
            // first panel.
            this._SPECTScanWidget.GetSPECTScanImagePanelAt(0)?.GetScoutImageController(0)?.RemoveAllCTScanScope();
            this._SPECTScanWidget.GetSPECTScanImagePanelAt(0)?.GetScoutImageController(1)?.RemoveAllCTScanScope();
        }

        /// <summary>
        /// 发送总线消息
        /// </summary>
        /// <param name="messageID">消息ID</param>
        /// <param name="message">消息体</param>
        /// <param name="activity">当前的活动</param>
        public override void OnSendBusMessage(string messageID, BusMessage message, INovelActivity activity)
        {
            string strNotifyType = this.ActivityNotify.GetType().Name;
            base.OnSendBusMessage(messageID, message, activity);
        }


        #endregion

        #region 类定义

        /// <summary>
        /// Holds the TOMO start command id. The constructor reads it for both the action map key
        /// and the scanning-state button, so both must carry the same value.
        /// </summary>
        public class NovelTOMOAcqCommandDefine
        {
            public static string TOMOStartAcqCommand = "TOMOStartAcqCommand";
        }

        #endregion
    }
}
