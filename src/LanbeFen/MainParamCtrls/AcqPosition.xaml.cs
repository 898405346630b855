/*
 * Displays and edits scan positioning: it hosts a front view of the detectors and a side view of
 * the table, which owners fill through PushDetImageValue and PushTableImageValue. Edits to the
 * start table position run the view model's CalcTablePositionCommand when focus leaves or Enter is
 * pressed. Once SetNovelSPECTScanWidget supplies the main widget, the more-settings button
 * switches to position page 1 and hides itself, and loading on page 0 shows it again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NovelSPECTViewControl;
using NovelSPECTScanGeneralControl;
using LanbeFen.MainParamCtrls.Models;
using LanbeFen.MainParamCtrls.ViewModels;

namespace LanbeFen.MainParamCtrls
{
    /// <summary>
    /// AcqPosition.xaml 的交互逻辑
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class AcqPosition : UserControl, INovelSPECTScanParamControl
    {
        public NovelSPECTFrontViewControl novelSPECTFrontView = new NovelSPECTFrontViewControl();
        public NovelSPECTSideViewControl SideViewControl = new NovelSPECTSideViewControl();
        /// <summary>
        /// Stays null until SetNovelSPECTScanWidget is called; the button and load handlers do
        /// nothing while it is null.
        /// </summary>
        public NovelSPECTScanWidget novelSPECTScanWidget = null;
        public AcqPosition()
        {
            InitializeComponent();
            InitGantryImage();
            InitTableImage();
            // Passing null leaves the side view at its defaults, because PushTableImageValue
            // writes values only for a non-null view model.
            PushTableImageValue(null);
        }
        private void InitGantryImage()
        {
            novelSPECTFrontView.Width = 170;
            novelSPECTFrontView.Height = 170;
            novelSPECTFrontView.Margin = new Thickness(0, 0, 0, 0);
            DetImageSet.Children.Add(novelSPECTFrontView);
        }
        /// <summary>
        /// SPECT筒图
        /// </summary>
        private void InitTableImage()
        {
            SideViewControl.Width = 300;
            SideViewControl.Height = 150;
            TableImageSet.Children.Add(SideViewControl);
        }

        //SPECT主窗体对象
        public void SetNovelSPECTScanWidget(NovelSPECTScanWidget novelScanWidget)
        {
            novelSPECTScanWidget = novelScanWidget;
        }

        public void PushDetImageValue(AcqPositionModel acqPosition)
        {
            novelSPECTFrontView.SetDetectorPosition(acqPosition.Radius1, acqPosition.StartX, acqPosition.StartY,
                acqPosition.Angle1, acqPosition.EndX, acqPosition.EndY,
                acqPosition.Angle2);
        }
        public void PushTableImageValue(AcqMainCtrlViewModel acqMain)
        {
            if (acqMain != null)
            {
                SideViewControl.EventHandler = acqMain;
                SideViewControl.ScanPositionOverlap = acqMain.AcqFOVSet.FovOverLap;
                // The start table position is scaled by 10 for the side view, so a value of 12.5
                // is shown as 125.
                SideViewControl.ScanStartPosition = Convert.ToDouble(acqMain.AcqPositionModel.StartTablePosition) * 10;
                SideViewControl.ScanPositionCount = acqMain.AcqFOVSet.FovNum;
                // Scan direction 0 sets ScanByTableIn to true; any other value sets it to false.
                SideViewControl.ScanByTableIn = acqMain.AcqFOVSet.AcqScanDirection == 0;
            }
        }

        public string ParamControlName => "位置信息";

        public string ParamControlID => "AcqPosition";

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {

        }

        public object GetParamValue(string paramName)
        {
            return null;
        }

        /// <summary>
        /// Relies on the inherited DataContext being an AcqMainCtrlViewModel; leaving the box
        /// recalculates positions from the edited start.
        /// </summary>
        private void TablePositionStart_LostFocus(object sender, RoutedEventArgs e)
        {

            (this.DataContext as AcqMainCtrlViewModel).CalcTablePositionCommand.Execute(null);
        }

        /// <summary>
        /// Only the Return key recalculates, so ordinary typing does not trigger a recalculation
        /// per keystroke.
        /// </summary>
        private void TablePositionStart_KeyDown(object sender, KeyEventArgs e)
        {
            // 触发更新
            if (e.Key == Key.Return)
            {
                (this.DataContext as AcqMainCtrlViewModel).CalcTablePositionCommand.Execute(null);
            }
        }

        private void btnMorePositionParam_Click(object sender, RoutedEventArgs e)
        {
            // Without the widget the click does nothing; otherwise page 1 is shown and the button
            // is collapsed so it takes no layout space.
            if (this.novelSPECTScanWidget != null)
            {
                // 切换到床体更多设置界面
                this.novelSPECTScanWidget.TurnToPositionParamPage(1);

                // 触发事件
                (this.DataContext as AcqMainCtrlViewModel).AcqPositionModel.BtnShowMore = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 扫描定位界面，当前显示为扫描定位界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the button again only when the widget reports page 0, the scan-positioning
            // page.
            if (this.novelSPECTScanWidget != null)
            {
                if (this.novelSPECTScanWidget.CurrentPositionPageIndex == 0)
                {
                    // 返回，则设置按钮显示
                    (this.DataContext as AcqMainCtrlViewModel).AcqPositionModel.BtnShowMore = Visibility.Visible;
                }
            }
        }
    }
}
