/*
 * A view model for gating scan settings: it fills two option lists for selection controls and
 * holds the gated acquisition values the view binds to. The constructor fills TimeFrameTypes from
 * five gated time-frame enum members, labelled through GetEnumDesc, then fills ScanNumbers with
 * the 8 and 16 frame choices. Each value property stores to a backing field and calls
 * OnPropertyChanged only when the value actually changes; nMsPerImage also drops values outside 1
 * to 1000. RelayCommand adapts delegates to ICommand, and ViewModuleBase supplies
 * RaisePropertyChanged to classes such as the bar chart's PointDataModel.
 */
using NovelBaseDataContext;
using NovelSPECTAcqDefine;
using LanbeFen.MainParamCtrls.Utils.NovelRules;
using System;
using System.Collections.Generic;

namespace LanbeFen.GatingParamCtrls.ViewModel
{
    public class NovelGatingViewModule : LanbeFen.MainParamCtrls.ViewModels.BaseViewModel
    {
        /// <summary>
        /// The option lists are plain Lists, so items added after a view has bound to them do not
        /// update that view.
        /// </summary>
        public List<ScanNumber> ScanNumbers { get; set; }= new List<ScanNumber>();

        

        public List<ScanNumber> TimeFrameTypes { get; set; } = new List<ScanNumber>();

        private bool isTimeSplit = false;

        public NovelGatingViewModule()
        {
            // Both Bind methods append without clearing, so calling either one again adds
            // duplicate entries.
            BindTimeFrameType();
            BindImagesPerCycle();
        }

        /// <summary>
        /// 是否打开时间分片
        /// </summary>
        public bool IsTimeSplit
        {
            get => isTimeSplit;

            set
            {
                isTimeSplit = value;
                OnPropertyChanged("IsTimeSplit");
            }
        }
        /// <summary>
        /// 帧数
        /// </summary>
        public void BindImagesPerCycle()
        {
            ScanNumbers.Add(new ScanNumber { Name = "8", Value = 8 });
            ScanNumbers.Add(new ScanNumber { Name = "16", Value = 16 });
        }

        /// <summary>
        /// 时间分配方式
        /// </summary>
        public void BindTimeFrameType()
        {
            // The order is the index order of GatingParamControl's ScanTypeCombobox.
            foreach (NovelGatedParam.GatedTimeFrameType type in new[]
            {
                NovelGatedParam.GatedTimeFrameType.REST,
                NovelGatedParam.GatedTimeFrameType.ALL_HEART_BEAT,
                NovelGatedParam.GatedTimeFrameType.HEART_BEAT_INTERVAL,
                NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_REST,
                NovelGatedParam.GatedTimeFrameType.TIME_INTERVAL_HEART_BEAT
            })
            {
                TimeFrameTypes.Add(new ScanNumber { Name = GetEnumDesc(type), Value = type });
            }
        }

        /// <summary>
        /// The default of 8 matches the first ScanNumbers entry; the setter accepts any double
        /// without a range check.
        /// </summary>
        private double _nImagesPerCycle = 8;

        /// <summary>
        /// 帧数
        /// </summary>
        public double nImagesPerCycle
        {
            get
            {
                return _nImagesPerCycle;
            }
            set
            {
                if (_nImagesPerCycle == value) return;
                _nImagesPerCycle = value;
                OnPropertyChanged("nImagesPerCycle");
            }
        }

        private int _nMsPerImage = 80;

        /// <summary>
        /// 间隔时间
        /// </summary>
        [NumberRule(1, 1000, "")]
        public int nMsPerImage
        {
            get
            {
                return _nMsPerImage;
            }
            set
            {
                // Out-of-range values are dropped without notification and the previous value
                // stays, so setting 0 or 1001 leaves 80. These limits match the NumberRule
                // attribute, which this setter does not read.
                if (value < 1 || value > 1000) return;
                if (_nMsPerImage == value) return;
                _nMsPerImage = value;
                OnPropertyChanged("nMsPerImage");
            }
        }

        /// <summary>
        /// AvgHrNum, ErrorRange, PeakTrack, HeartRate, PVCDelete and PVCValue start at 0 and accept
        /// any int. Each setter returns early on an equal value, so bindings get no redundant
        /// change events.
        /// </summary>
        private int _AvgHrNum;

        /// <summary>
        /// 平均心率
        /// </summary>
        public int AvgHrNum
        {
            get
            {
                return _AvgHrNum;
            }
            set
            {
                if (_AvgHrNum == value) return;
                _AvgHrNum = value;
                OnPropertyChanged("AvgHrNum");
            }
        }

        private int _ErrorRange;

        /// <summary>
        /// 心率波性
        /// </summary>
        public int ErrorRange
        {
            get
            {
                return _ErrorRange;
            }
            set
            {
                if (_ErrorRange == value) return;
                _ErrorRange = value;
                OnPropertyChanged("ErrorRange");
            }
        }

        private int _PeakTrack;

        /// <summary>
        /// 峰值/谷底跟踪
        /// </summary>
        public int PeakTrack
        {
            get
            {
                return _PeakTrack;
            }
            set
            {
                if (_PeakTrack == value) return;
                _PeakTrack = value;
                OnPropertyChanged("PeakTrack");
            }
        }
        private int _HeartRate;

        /// <summary>
        /// 选用心率
        /// </summary>
        public int HeartRate
        {
            get
            {
                return _HeartRate;
            }
            set
            {
                if (_HeartRate == value) return;
                _HeartRate = value;
                OnPropertyChanged("HeartRate");
            }
        }

        private int _PVCDelete;
        /// <summary>
        /// PVC删除
        /// </summary>
        public int PVCDelete
        {
            get
            {
                return _PVCDelete;
            }
            set
            {
                if (_PVCDelete == value) return;
                _PVCDelete = value;
                OnPropertyChanged("PVCDelete");
            }
        }

        private int _PVCValue;
        public int PVCValue
        {
            get
            {
                return _PVCValue;
            }
            set
            {
                if (_PVCValue == value) return;
                _PVCValue = value;
                OnPropertyChanged("PVCValue");
            }
        }
        public static string GetEnumDesc(Enum e)
        {
            // The lookup uses the member name that ToString returns, so e must be a named member
            // of its enum.
            System.Reflection.FieldInfo fieldInfo = e.GetType().GetField(e.ToString());
            System.ComponentModel.DescriptionAttribute[] EnumAttributes = (System.ComponentModel.DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // Only the first Description attribute is used; without one, the bare member name is
            // returned.
            if (EnumAttributes.Length > 0)
            {
                return EnumAttributes[0].Description;
            }
            return e.ToString();
        }
    }

    public class RelayCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> ExecuteAction;
        private readonly Predicate<object> CanExecuteAction;

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute
        /// again on its own requery triggers; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                System.Windows.Input.CommandManager.RequerySuggested += value;
            }
            remove
            {
                System.Windows.Input.CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return CanExecuteAction(parameter);
        }
        public void Execute(object parameter)
        {
            ExecuteAction(parameter);
        }
        /// <summary>
        /// Without a predicate, the command can always execute.
        /// </summary>
        public RelayCommand(Action<object> execute) : this(execute, _ => true)
        {
        }
        public RelayCommand(Action<object> action, Predicate<object> canExecute)
        {
            ExecuteAction = action;
            CanExecuteAction = canExecute;
        }
    }

    public class ViewModuleBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null test, so a subscriber removed
            // between the test and the call cannot make the call hit null.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
