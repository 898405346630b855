/*
 * Builds the key-parameter page of a scan by regrouping its XAML sections into titled
 * NovelSetScanPanel wrappers, then creating an AcqMainCtrlViewModel for the given scan type and
 * making it the DataContext. Parameter changes announced by other controls arrive in
 * RespondParamChanged, which writes them into the view model's AcqPositionModel and, for values
 * that move the scan range, asks it to recalculate table positions. The view model calls back
 * through OnPostionAction so the position control redraws its table image. SetNovelSPECTScanWidget
 * gives both the position control and the view model the main scan widget.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using NovelSPECTScanGeneralControl;
using LanbeFen.MainParamCtrls.ViewModels;
using NovelLogManagement;
using NovelUILib;
using NovelProtocolInterface;
using NovelBusInterface;
using NovelMedicalInterface;
using NovelSPECTAcqDefine;
using NovelSPECTScanTOMOAcqActivity.Controls;

namespace LanbeFen.MainParamCtrls
{
    /// <summary>
    /// AcqMainCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AcqMainCtrl : UserControl, INovelSPECTScanParamControl
    {
        /// <summary>
        /// 复合扫描门控设置
        /// </summary>
        public AcqMainCtrlViewModel GatedAcqMain
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as WHOLEBODY but is replaced by the constructor argument; the DetectorMode case
        /// uses it to look up patient positions.
        /// </summary>
        private NovelScanType _ScanType = NovelScanType.WHOLEBODY;
        public AcqMainCtrl(NovelScanType scanType)
        {
            
            // Must run first, because every named element moved below is created by it.
            InitializeComponent();
            //隐藏扫描范围设置日常
            ScanSetting.Children.Remove(PostionInfo);
            // Each section is detached before being handed to a NovelSetScanPanel, because a WPF
            // element can have only one parent.
            ScanSetting.Children.Remove(ImageAndEngCorSetting);
            ScanSetting.Children.Remove(EnergyCorrectAndGateInfos);
            ScanSetting.Children.Remove(StopInfo);
            //移除key
            ScanSetting.UnregisterName("PostionInfo");
            ScanSetting.UnregisterName("ImageAndEngCorSetting");
            ScanSetting.UnregisterName("EnergyCorrectAndGateInfos");
            ScanSetting.UnregisterName("StopInfo");
            // The inner panes leave their group containers so they can be wrapped too, while the
            // containers themselves are re-added unwrapped.
            ImageAndEngCorSetting.Children.Remove(CTSet);
            ImageAndEngCorSetting.Children.Remove(ImageSet);
            EnergyCorrectAndGateInfos.Children.Remove(EnergyCorrectSet);
            EnergyCorrectAndGateInfos.Children.Remove(GateInfosSet);

            NovelSetScanPanel PostionPanel = new NovelSetScanPanel("位置信息", PostionInfo);
            // Adding in this order fixes the final layout: position panel, CT/image group,
            // energy/gate group, then the stop-condition panel.
            ScanSetting.Children.Add(PostionPanel);

            //创建CT设置
            NovelSetScanPanel CTSetPanel = new NovelSetScanPanel("复合扫描设置", CTSet);
            //图像设置
            NovelSetScanPanel ImageSetPanel = new NovelSetScanPanel("图像设置", ImageSet);
            ImageAndEngCorSetting.Children.Add(CTSetPanel);
            ImageAndEngCorSetting.Children.Add(ImageSetPanel);
            ScanSetting.Children.Add(ImageAndEngCorSetting);


            //创建能量校正信息
            NovelSetScanPanel EnergyCorrectPanel = new NovelSetScanPanel("能量和校正信息", EnergyCorrectSet);
            //创建门控信息
            NovelSetScanPanel GateInfosSetPanel = new NovelSetScanPanel("门控信息", GateInfosSet);
            EnergyCorrectAndGateInfos.Children.Add(EnergyCorrectPanel);
            EnergyCorrectAndGateInfos.Children.Add(GateInfosSetPanel);
            ScanSetting.Children.Add(EnergyCorrectAndGateInfos);

            //创建停止条件信息
            NovelSetScanPanel StopCondition = new NovelSetScanPanel("停止条件", StopInfo);
            ScanSetting.Children.Add(StopCondition);


            _ScanType = scanType;

            // A fresh control has no view model yet; configuring the scan type and callback before
            // DataContext is set means bindings first see a ready model.
            if (GatedAcqMain == null)
            {
                GatedAcqMain = new AcqMainCtrlViewModel();
            }

            GatedAcqMain.SetScanType(scanType);

            GatedAcqMain.OnPositionAction(OnPostionAction);

            this.DataContext = GatedAcqMain;
        }


        /// <summary>
        /// Hands the whole view model to the position control so its table image is redrawn from
        /// current values.
        /// </summary>
        private void OnPostionAction()
        {

            // 触发布局变化
            this.PositionControl.PushTableImageValue(this.GatedAcqMain);
        }

        public string ParamControlName => "关键参数";

        public string ParamControlID => "AcquireMainParam";

        /// <summary>
        /// Mirrors parameters from other controls into AcqPositionModel; unknown names are ignored.
        /// ScanDirection, BedNumber, OverlappingRange and bScanOnExtender recalculate table
        /// positions right after storing the value, while TableHeight and ScanPart are only stored.
        /// Any exception, such as a null paramData failing at ToString or a failed conversion, is
        /// logged and earlier fields keep their values.
        /// </summary>
        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {
            try
            {
                switch (paramName)
                {
                    case "TableHeight":
                        if (!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            Double TableHeight = Convert.ToDouble(paramData);
                            GatedAcqMain.AcqPositionModel.TableHeight = TableHeight;
                        }

                        break;
                    case "DetectorMode":
                        // paramData must be a boxed GantryDetectorMode; an incompatible type
                        // throws InvalidCastException, which is logged.
                        NovelScanLocationParam.GantryDetectorMode DetectorModel = (NovelScanLocationParam.GantryDetectorMode)paramData;

                        //患者体位集合
                        var PatientPositious = new ObservableCollection<NovelSPECTAcqConfigItem>();

                        // The configured positions for this scan type and detector mode are copied
                        // into a new collection, and assigning that new instance replaces the
                        // bound list instead of editing the old one.
                        var _PatientPosition = NovelSPECTAcqConfig.Instance.GetPatientPositions(_ScanType, DetectorModel);

                        foreach (var nodeNew in _PatientPosition)
                            PatientPositious.Add(nodeNew);

                        GatedAcqMain.AcqPositionModel.PatientPositionsDataSource = PatientPositious;
                        break;
                    case "ScanDirection":
                        if (!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            // Convert.ToInt32 accepts "1" but throws on the text "1.5", while a
                            // boxed double 1.5 is rounded to 2; a throw skips the recalculation.
                            int ScanDirection = Convert.ToInt32(paramData);
                            GatedAcqMain.AcqPositionModel.ScanDirection = ScanDirection;
                            GatedAcqMain.OnCalcTablePositionCommand();
                        }

                        break;
                    case "BedNumber":
                        if (!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            int BedNumber = Convert.ToInt32(paramData);
                            GatedAcqMain.AcqPositionModel.BedNumber = BedNumber;
                            GatedAcqMain.OnCalcTablePositionCommand();
                        }
                        break;
                    case "OverlappingRange":
                        if (!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            int OverlappingRange = Convert.ToInt32(paramData);
                            GatedAcqMain.AcqPositionModel.OverlappingRange = OverlappingRange;
                            GatedAcqMain.OnCalcTablePositionCommand();
                        }
                        
                        break;
                    case "bScanOnExtender":
                        if (!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            // Convert.ToBoolean accepts a bool or "True"/"false" text, but a
                            // string such as "1" throws FormatException and is logged.
                            bool  bScanOnExtender = Convert.ToBoolean(paramData);
                            GatedAcqMain.AcqPositionModel.IsScanOnExtenderEnable = bScanOnExtender;
                            GatedAcqMain.OnCalcTablePositionCommand();
                        }
                        break;
                    case "ScanPart":
                        if(!string.IsNullOrEmpty(paramData.ToString()))
                        {
                            string ScanPart = Convert.ToString(paramData);
                            GatedAcqMain.AcqPositionModel.ScanPart = ScanPart;
                        }
                       
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                NovelLog.WriteLog(Log4NetLevel.ERROR, "NovelMedicalStation", "RespondParamChanged", "RespondParamChanged catch ex, error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The position control and the view model each keep their own reference to the widget, so
        /// both are handed it here.
        /// </summary>
        public void SetNovelSPECTScanWidget(NovelSPECTScanWidget _SPECTScanWidget)
        {
            this.PositionControl.SetNovelSPECTScanWidget(_SPECTScanWidget);


            this.GatedAcqMain.SetNovelSPECTScanWidget(_SPECTScanWidget);

        }


        public object GetParamValue(string paramName)
        {

            return null;
        }

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        /// <summary>
        /// Runs whenever ScanSetting loads and shows the more-settings button, undoing the Hidden
        /// state set by OtherControl or the Collapsed state set by the position page's button.
        /// </summary>
        private void ScanSetting_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Loaded!");

            // 点击过来的，则显示按钮
            GatedAcqMain.AcqPositionModel.BtnShowMore = Visibility.Visible;
        }
    }
}
