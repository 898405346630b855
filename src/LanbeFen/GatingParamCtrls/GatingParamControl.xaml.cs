/*
 * Code-behind for a WPF gating-parameter panel that copies a NovelGatedParam into its controls and
 * back. It also keeps a bar chart's accepted strip set to the average heart rate plus or minus the
 * accepted-window percentage. Init regroups four XAML sections into titled panels at construction.
 * SetGatingModel must run before SetParams, which writes into the view model held in
 * GatingViewModule. Checkbox and radio handlers enable or disable the related text boxes. The
 * strip is computed in beats per minute or, after dividing 60000 by the rate, in milliseconds per
 * beat, and GetParams moves it as a side effect of reading the controls.
 */
using NovelSPECTAcqDefine;
using LanbeFen.GatingParamCtrls.BarCharCtrl;
using LanbeFen.GatingParamCtrls.ViewModel;
using NovelSPECTScanGeneralControl;
using NovelUILib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanbeFen.GatingParamCtrls
{

    public partial class GatingParamControl : UserControl, INovelSPECTScanParamControl  
    {
        /// <summary>
        /// Null until SetGatingModel is called; SetParams dereferences it without a check, so a
        /// model must be supplied first.
        /// </summary>
        private NovelGatingViewModule GatingViewModule = null;

        private float averageHeartRate = 0;

        /// <summary>
        /// The setter always stores the value, but moves the chart strip only while AutoTrack is
        /// checked. With heartrate_rb checked, the value is first converted to milliseconds per
        /// beat, and that converted value replaces the stored one, so the getter then returns it.
        /// </summary>
        public float AverageHeartRate
        {
            get
            {
                return averageHeartRate;
            }
            set
            {
                averageHeartRate = value;
                double min = 0;
                double max = 0;

                if (AutoTrack.IsChecked.Value)
                {
                    double accept = nAccepted.Value;
                    if (heartbeat_rb.IsChecked.Value)
                    {                                                
                        // Example: 70 with nAccepted at 10 gives a strip from 63 to 77.
                        min = averageHeartRate * (1-accept / 100);
                        max = averageHeartRate * (1 + accept / 100);                       
                    }
                    if(heartrate_rb.IsChecked.Value)
                    {
                        // 60000 ms per minute divided by beats per minute gives ms per beat: 75
                        // becomes 800, and with nAccepted at 10 the strip spans 720 to 880.
                        averageHeartRate = 60000 / averageHeartRate;
                        min = averageHeartRate * (1 - accept / 100);
                        max = averageHeartRate * (1 + accept / 100);
                    }

                    // When neither radio is checked, min and max stay 0 and the strip is set to
                    // the range 0 to 0.
                    barHeartChar.StripMin = min;
                    barHeartChar.StripMax = max;
                }
            }
        }

        public GatingParamControl(NovelScanType scanType)
        {
            // InitializeComponent must run before Init, because Init moves the named elements that
            // InitializeComponent creates.
            InitializeComponent();
            Init();           
        }

        public void SetGatingModel(NovelGatingViewModule model)
        {
            GatingViewModule = model;
            // Sets the data context on the whole ScanSetting tree, so bindings beneath it resolve
            // against this view model.
            this.ScanSetting.DataContext = GatingViewModule;
        }

        #region INovelSPCTScanParamControl

        /// <summary>
        /// 处理由其他部分发送的参数变化的消息
        /// </summary>
        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {

        }

        /// <summary>
        /// 获取参数值  
        /// </summary>
        public object GetParamValue(string paramName)
        {
            // Returns null for every name; the gating values are read through GetParams.
            return null;
        }

        /// <summary>
        /// 参数事件处理对象
        /// </summary>
        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        #endregion

        public void Init()
        {
            // Each section must leave ScanSetting before it is placed inside a new panel, because
            // a WPF element can have only one logical parent.
            ScanSetting.Children.Remove(GatingSet);
            ScanSetting.Children.Remove(HeartSet);
            ScanSetting.Children.Remove(PvcSetting);
            ScanSetting.Children.Remove(HeartbeatInfo);

            // Drops the section's name from the namescope; the field of the same name still refers
            // to the element, so the handlers keep working after the move.
            ScanSetting.UnregisterName("GatingSet");
            NovelSetScanPanel gatingsetpanel = new NovelSetScanPanel("门控信息", GatingSet);
            // The wrappers are appended in this order: gating, heart, PVC, then heartbeat info.
            ScanSetting.Children.Add(gatingsetpanel);

            ScanSetting.UnregisterName("HeartSet");
            NovelSetScanPanel heartsetpanel = new NovelSetScanPanel("心跳设置", HeartSet);
            ScanSetting.Children.Add(heartsetpanel);

            ScanSetting.UnregisterName("PvcSetting");
            NovelSetScanPanel pvcsetpanel = new NovelSetScanPanel("PVC设置", PvcSetting);
            ScanSetting.Children.Add(pvcsetpanel);

            ScanSetting.UnregisterName("HeartbeatInfo");
            NovelSetScanPanel heartbeatinfo = new NovelSetScanPanel("心跳信息", HeartbeatInfo);
            ScanSetting.Children.Add(heartbeatinfo);
        }

        public string ParamControlName
        {
            get { return "门控参数"; }
        }

        public string ParamControlID
        {
            get { return "AcquireGatingParam"; }
        }

        private void AutoTrack_Checked(object sender, RoutedEventArgs e)
        {           
            // Enables both tracking radios while AutoTrack is checked and disables them when it is
            // unchecked; a null (indeterminate) state matches neither test and changes nothing.
            if (AutoTrack.IsChecked == true)
            {
                PeakTrack.IsEnabled = true;
                HeartRate.IsEnabled = true;
            }
            if (AutoTrack.IsChecked == false)
            {
                PeakTrack.IsEnabled = false;
                HeartRate.IsEnabled = false;
            }
        }

        private void PeakTrack_Checked(object sender, RoutedEventArgs e)
        {
            // Only the checked radio's interval box stays editable, so after either of these two
            // handlers runs, exactly one of txtPeakTrack and txtHeartRate is enabled.
            if (sender is RadioButton radioButton)
            {
                if (radioButton.IsChecked == true)
                {
                    txtPeakTrack.IsEnabled = true;
                    txtHeartRate.IsEnabled = false;
                }
            }
        }

        private void HeartRate_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.IsChecked == true)
                {
                    txtHeartRate.IsEnabled = true;
                    txtPeakTrack.IsEnabled = false;
                }
            }
        }

        private void PVCDelete_Checked(object sender, RoutedEventArgs e)
        {
            // Both PVC threshold boxes follow the checkbox; unlike AutoTrack_Checked, a null state
            // falls into the else branch and disables them.
            if (PVCDelete.IsChecked == true)
            {
                txtPvcDelete.IsEnabled = true;
                txtPvcValue.IsEnabled = true;
            }
            else
            {
                txtPvcDelete.IsEnabled = false;
                txtPvcValue.IsEnabled = false;
            }
        }             

        public bool SetParams(NovelGatedParam novelGatedParam)
        {
            // Pushes a stored parameter set into the controls and the view model, and returns true
            // once it finishes; it throws if SetGatingModel has not run.
            bool result = false;

            ScanCombobox.SelectedValue = novelGatedParam.nImagesPerCycle;
            GatingViewModule.nImagesPerCycle = novelGatedParam.nImagesPerCycle;
            // This enum-to-index mapping must stay the inverse of the switch in GetParams; a value
            // not listed leaves the combo box selection unchanged.
            switch (novelGatedParam.eTimeFramtType)
            {
                case NovelGatedParam.GatedTimeFrameType.REST:
                    ScanTypeCombobox.SelectedIndex = 0;
                    break;
                case NovelGatedParam.GatedTimeFrameType.ALL_HEART_BEAT:
                    ScanTypeCombobox.SelectedIndex = 1;
                    break;
                case NovelGatedParam.GatedTimeFrameType.HEART_BEAT_INTERVAL:
                    ScanTypeCombobox.SelectedIndex = 2;
                    break;
                case NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_REST:
                    ScanTypeCombobox.SelectedIndex = 3;
                    break;
                case NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_HEART_BEAT:
                    ScanTypeCombobox.SelectedIndex = 4;
                    break;
            }

            txtScanTime.Text = novelGatedParam.nMsPerImage.ToString();
            GatingViewModule.nMsPerImage = novelGatedParam.nMsPerImage;
            // IsTimeSplit is only ever set to true here, so a SAME_TIME parameter does not reset
            // an earlier true value.
            if (novelGatedParam.eGatedFrameType == NovelGatedParam.GatedFrameType.TIME_SPLIT)
            {
                GatingViewModule.IsTimeSplit = true;
            }
            // Each window overwrites the same two fields, so the last entry in vecBpmWin wins and
            // an empty list keeps the current values.
            foreach (NovelGatedParam.AvgBeatWindow item in novelGatedParam.vecBpmWin)
            {
                AvgHR.NumTextValue = item.nAvgBpm;              
                nAccepted.NumTextValue = item.nAcceptedWindow;
            }

            AutoTrack.IsChecked = novelGatedParam.bBpmAutoUpdate;
            PeakTrack.IsChecked = novelGatedParam.bBmpAutoUpdateByPeak;

            txtHeartRate.Text = novelGatedParam.nBpmUpdateInterval.ToString();
            txtPeakTrack.Text = novelGatedParam.nBpmUpdateIntervalByPeak.ToString();           

            PVCDelete.IsChecked = novelGatedParam.bPVC_Rejection;
            // Thresholds are loaded only when rejection is on; otherwise the boxes keep their
            // previous text.
            if (novelGatedParam.bPVC_Rejection)
            {
                txtPvcDelete.Text = novelGatedParam.nPVC_ThresholdWithBeatPerMs.ToString();
                txtPvcValue.Text = novelGatedParam.nPVC_ThresholdWithMsPerBeat.ToString();
            }

            heartbeat_rb.IsChecked = novelGatedParam.bBeatHistogramWithMsPerBeat;
            result = true;

            return result;
        }

        /// <summary>
        /// Reads the controls back into the caller's object and repositions the chart strip. It
        /// returns true whenever it reaches the end, but non-numeric text makes Convert.ToInt32
        /// throw before that.
        /// </summary>
        public bool GetParams(ref NovelGatedParam novelGatedParam)
        {
            // SAME_TIME is the default; only a checked ScanTime switches the frame type to
            // TIME_SPLIT.
            novelGatedParam.eGatedFrameType = NovelGatedParam.GatedFrameType.SAME_TIME;

            if (ScanTime.IsChecked == true)
            {
                novelGatedParam.eGatedFrameType = NovelGatedParam.GatedFrameType.TIME_SPLIT;
            }
            // vecBpmWin is cleared and refilled with this single window, marked used with index 1,
            // so any other windows in the incoming object are discarded.
            NovelGatedParam.AvgBeatWindow item = new NovelGatedParam.AvgBeatWindow();
            item.bUsed = true;
            item.nIndex = 1;
            item.nAvgBpm = Convert.ToInt32(AvgHR.NumTextValue);
            item.nAcceptedWindow = Convert.ToInt32(nAccepted.NumTextValue);

            novelGatedParam.vecBpmWin.Clear();
            novelGatedParam.vecBpmWin.Add(item);

            novelGatedParam.nImagesPerCycle = Convert.ToInt32(ScanCombobox.SelectedValue);
            switch (ScanTypeCombobox.SelectedIndex)
            {
                case 0:
                    novelGatedParam.eTimeFramtType = NovelGatedParam.GatedTimeFrameType.REST;
                    break;
                case 1:
                    novelGatedParam.eTimeFramtType = NovelGatedParam.GatedTimeFrameType.ALL_HEART_BEAT;
                    break;
                case 2:
                    novelGatedParam.eTimeFramtType = NovelGatedParam.GatedTimeFrameType.HEART_BEAT_INTERVAL;
                    break;
                case 3:
                    novelGatedParam.eTimeFramtType = NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_REST;
                    break;
                case 4:
                    novelGatedParam.eTimeFramtType = NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_HEART_BEAT;
                    break;
            }

            // Empty boxes are skipped, leaving whatever value the incoming object already held;
            // the interval and PVC boxes below follow the same rule.
            if (txtScanTime.Text != "")
            {
                novelGatedParam.nMsPerImage = Convert.ToInt32(txtScanTime.Text);
            }

            novelGatedParam.bBpmAutoUpdate = AutoTrack.IsChecked.Value;
            // Interval values are written only while AutoTrack is on; with it off, they keep their
            // incoming values.
            if (AutoTrack.IsChecked == true)
            {
                novelGatedParam.bBmpAutoUpdateByPeak = PeakTrack.IsChecked.Value;
                if (txtHeartRate.Text != "")
                {
                    novelGatedParam.nBpmUpdateInterval = Convert.ToInt32(txtHeartRate.Text);
                }
                if (txtPeakTrack.Text != "")
                {
                    novelGatedParam.nBpmUpdateIntervalByPeak = Convert.ToInt32(txtPeakTrack.Text);
                }
            }
            if (PVCDelete.IsChecked == true)
            {
                novelGatedParam.bPVC_Rejection = true;
                if (txtPvcDelete.Text != "")
                {
                    novelGatedParam.nPVC_ThresholdWithBeatPerMs = Convert.ToInt32(txtPvcDelete.Text);
                }
                if (txtPvcValue.Text != "")
                {
                    novelGatedParam.nPVC_ThresholdWithMsPerBeat = Convert.ToInt32(txtPvcValue.Text);
                }
            }
            else
            {
                novelGatedParam.bPVC_Rejection = false;
            }

            // The strip's centre depends on the mode: the peak or heart-rate interval when
            // auto-tracking, otherwise the average heart rate, each widened by acceptedwin
            // percent.
            double acceptedwin = nAccepted.Value;

            if (AutoTrack.IsChecked.Value)
            {
                // An empty box moves no strip, as the save above skips empty text.
                if (PeakTrack.IsChecked.Value && txtPeakTrack.Text != "")
                {
                    int v = int.Parse(txtPeakTrack.Text);
                    // Example: 800 with acceptedwin at 10 gives a strip from 720 to 880.
                    double min = v - v * (acceptedwin / 100);
                    double max = v + v * (acceptedwin / 100);

                    barHeartChar.StripMin = min;
                    barHeartChar.StripMax = max;
                }
                // This branch runs after the peak branch, so if both radios were checked its strip
                // would be the one kept.
                if (HeartRate.IsChecked.Value && txtHeartRate.Text != "")
                {
                    int v = int.Parse(txtHeartRate.Text);
                    double min = v - v * (acceptedwin / 100);
                    double max = v + v * (acceptedwin / 100);

                    barHeartChar.StripMin = min;
                    barHeartChar.StripMax = max;
                }


            }
            else
            {
                // Manual mode centres the strip on AvgHR as entered; no 60000 conversion is
                // applied in this branch.
                double avghr = AvgHR.Value;
                double min = avghr - avghr * (acceptedwin / 100);
                double max = avghr + avghr * (acceptedwin / 100);

                barHeartChar.StripMin = min;
                barHeartChar.StripMax = max;
            }

            novelGatedParam.bBeatHistogramWithMsPerBeat = heartbeat_rb.IsChecked.Value;

            return true;
        }

        private void TxtScanTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits; setting Handled then cancels the typed
            // text, so signs and decimal points cannot be entered this way.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);//如果匹配表达式，返回true则e.Handled 为true,该事件不被处理
        }

        private void Heartrate_rb_Click(object sender, RoutedEventArgs e)
        {
            // Switching to the ms-per-beat view retitles the chart and converts AvgHR before
            // widening it by nAccepted percent: 60 with 10 gives 900 to 1100. An AvgHR of 0 yields
            // infinity rather than an exception, because the division is done in double.
            if (heartrate_rb.IsChecked.Value)
            {
                barHeartChar.UpdateTitle("时间", "心跳计数");

                double avghr = AvgHR.Value;
                double accept = nAccepted.Value;

                double heartrateAvg = 60000 / avghr;
                double min = heartrateAvg * (1 - accept / 100);
                double max = heartrateAvg * (1 + accept / 100);

                barHeartChar.StripMax = max;
                barHeartChar.StripMin = min;
            }
        }

        private void Heartbeat_rb_Click(object sender, RoutedEventArgs e)
        {
            if (heartbeat_rb.IsChecked.Value)
                barHeartChar.UpdateTitle("心率", "心跳计数");

            // The strip is recomputed from AvgHR in beats per minute on every click, while the
            // title changes only when the radio ends up checked.
            double accept = nAccepted.Value;
            double avghr = AvgHR.Value;
            double min = avghr * (1 - accept / 100);
            double max = avghr * (1 + accept / 100);

            barHeartChar.StripMax = max;
            barHeartChar.StripMin = min;
        }

        private void AvgHR_LostFocus(object sender, RoutedEventArgs e)
        {
            // The entered average goes through the AverageHeartRate setter only with AutoTrack
            // off; that setter moves the strip only while AutoTrack is on, so here it just stores
            // the value.
            if (!AutoTrack.IsChecked.Value)
            {
                AverageHeartRate = Convert.ToSingle(AvgHR.Value);
            }
        }

        public double ParamHeight()
        {
            // Height of the settings without the heartbeat-info section; ActualHeight stays 0
            // until layout has run.
            return this.ScanSetting.ActualHeight - HeartbeatInfo.ActualHeight;
        }
    }
}
