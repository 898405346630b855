/*
 * Builds the more-position-parameters page: the constructor wraps its position, table-height and
 * detector groups in titled NovelSetScanPanel containers, in that order. The owner must set
 * AcqMain, after which OnPositionAction pushes both table and detector values from that view model
 * into the embedded position control. When its ScanSetting panel loads while visible, it hides the
 * more-settings button on the shared AcqPositionModel, the counterpart of AcqMainCtrl showing it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using NovelSPECTScanGeneralControl;
using NovelSPECTAcqDefine;
using NovelUILib;
using System.Windows.Controls.Primitives;
using LanbeFen.MainParamCtrls;
using LanbeFen.MainParamCtrls.ViewModels;
using NovelSPECTScanTOMOAcqActivity.Controls.Other.ViewModels;
// 约束规则：【 非桥接类只允许直接访问桥接类的属性 】

namespace LanbeFen.Other
{
    /// <summary>
    /// OtherControl.xaml 的交互逻辑
    /// </summary>
    public partial class OtherControl : UserControl, INovelSPECTScanParamControl
    {
        /// <summary>
        /// 重叠度值
        /// </summary>
        private int iOverlap;
        /// <summary>
        /// 探头模式
        /// </summary>
        private NovelSPECTAcqConfigItem[] ProbeMode;

        public Action<double> ChangeValue;

        /// <summary>
        /// Must be assigned before OnPositionAction or ScanSetting_Loaded run, since both
        /// dereference it.
        /// </summary>
        public AcqMainCtrlViewModel AcqMain { get; set; }
        /// <summary>
        /// Holds FULLBODY_TOMO only until the constructor stores the scan type passed in.
        /// </summary>
        private NovelScanType _ScanType = NovelScanType.FULLBODY_TOMO;

        public OtherViewModel ViewModel { get; set; } = new OtherViewModel();

        public OtherControl(NovelScanType scanType)
        {
            InitializeComponent();
            _ScanType = scanType;

           
            //隐藏扫描范围设置日常
            ScanSetting.Children.Remove(gpositionSetOther);
            // Each group is detached before wrapping, because a WPF element can have only one
            // parent.
            ScanSetting.Children.Remove(gtableSet);
            ScanSetting.Children.Remove(gdetectorSet);
            //移除key
            ScanSetting.UnregisterName("gpositionSetOther");

            NovelSetScanPanel gpositionSetOtherPanel = new NovelSetScanPanel("位置信息", gpositionSetOther);
            ScanSetting.Children.Add(gpositionSetOtherPanel);
            ScanSetting.UnregisterName("gtableSet");

            NovelSetScanPanel gtableSetPanel = new NovelSetScanPanel("床高度设置", gtableSet);
            ScanSetting.Children.Add(gtableSetPanel);
            ScanSetting.UnregisterName("gdetectorSet");

            NovelSetScanPanel gdetectorSetPanel = new NovelSetScanPanel("探头设置", gdetectorSet);
            // The final order in ScanSetting is position, table height, then detector panel.
            ScanSetting.Children.Add(gdetectorSetPanel);

            Init();
        }

        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {
        }

        public object GetParamValue(string paramName)
        {
         

            return null;
        }

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            List<DZoom_list> Dzoom_list = new List<DZoom_list>();
            Dzoom_list.Add(new DZoom_list() { Name = "1", ID = 0 });
            Dzoom_list.Add(new DZoom_list() { Name = "1.25", ID = 1 });
            Dzoom_list.Add(new DZoom_list() { Name = "1.5", ID = 2 });
            Dzoom_list.Add(new DZoom_list() { Name = "1.75", ID = 3 });
            Dzoom_list.Add(new DZoom_list() { Name = "2", ID = 4 });
            Dzoom_list.Add(new DZoom_list() { Name = "2.5", ID = 5 });
            Dzoom_list.Add(new DZoom_list() { Name = "3", ID = 6 });
            Dzoom_list.Add(new DZoom_list() { Name = "4", ID = 7 });
            Dzoom_list.Add(new DZoom_list() { Name = "5", ID = 8 });

        }
        /// <summary>
        /// 重叠度值
        /// </summary>
        public class OverlappingRangeList
        {
            public string Name { get; set; }

            public OverlappingRangeList()
            {

            }
        }
        /// <summary>
        /// 放大倍数
        /// </summary>
        public class DZoom_list
        {
            public string Name { get; set; }
            public int ID { get; set; }

            public DZoom_list()
            {

            }
        }
        /// <summary>
        /// 起始角度
        /// </summary>
        public class StartingAngle_list
        {
            public string Name { get; set; }
            public int ID { get; set; }

            public StartingAngle_list()
            {

            }
        }

        /// <summary>
        /// Refreshes both pictures in the embedded position control: the table view from the whole
        /// view model and the detector view from its AcqPositionModel.
        /// </summary>
        public void OnPositionAction()
        {

          this.positionSetOther.PushTableImageValue(AcqMain);

          this.positionSetOther.PushDetImageValue(AcqMain.AcqPositionModel);
        }

        public string ParamControlName => "更多位置参数";

        public string ParamControlID => "AcquireOtherParam";

        private void TextBox_CustomTableHeight_TextChanged(object sender, TextChangedEventArgs e)
        {


        }

        /// <summary>
        /// Loaded can fire while the panel is not visible, so the early return keeps such a load
        /// from hiding the button on the main page.
        /// </summary>
        private void ScanSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (!ScanSetting.IsVisible)
            {
                return;
            }

            // 进入，则设置按钮不可见
            AcqMain.AcqPositionModel.BtnShowMore = Visibility.Hidden;
        }
    }
}
