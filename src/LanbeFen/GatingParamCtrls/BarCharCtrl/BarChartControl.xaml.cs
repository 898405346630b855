/*
 * A chart control that plots points as index/value pairs and widens its axes so new points stay in
 * view. UpdateChart takes one point at a time: it may raise the Y maximum with 15% headroom, lower
 * the Y minimum or extend the X maximum, then appends the point. ClearPoints empties the series
 * and UpdateTitle sets the two axis labels. The axis and strip properties keep a backing field and
 * write each new value straight into the matching chart element. PointDataModel keeps its own
 * observable list of points.
 */
using DevExpress.Xpf.Charts;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace LanbeFen.GatingParamCtrls.BarCharCtrl
{
    /// <summary>
    /// BarChartControl.xaml 的交互逻辑
    /// </summary>
    public partial class BarChartControl : UserControl
    {
        public double StripMin
        {
            get => stripMin;

            set
            {
                stripMin = value;
                Strip.MinLimit = stripMin;
            }
        }

        public double StripMax
        {
            get => stripMax;

            set
            {
                stripMax = value;
                Strip.MaxLimit = stripMax;
            }
        }
        /// <summary>
        /// 坐标轴
        /// </summary>
        public PointDataModel AxisModels = new PointDataModel();

        private double maxValue_X;
        /// <summary>
        /// Each axis property caches its value and assigns it to its range element. The getter
        /// returns the cache, so a range moved elsewhere, such as by UpdateChart, is not reflected
        /// here.
        /// </summary>
        public double MaxValue_X
        {
            get => maxValue_X;

            set
            {
                maxValue_X = value;
                range_x.MaxValue = maxValue_X;
            }
        }

        private double minValue_X;
        public double MinValue_X
        {
            get => minValue_X;

            set
            {
                minValue_X = value;
                range_x.MinValue = minValue_X;
            }
        }

        private double minValue_Y;
        public double MinValue_Y
        {
            get => minValue_Y;
            set
            {
                minValue_Y = value;
                range_y.MinValue = minValue_Y;
            }
        }

        private double maxValue_Y;
        public double MaxValue_Y
        {
            get => maxValue_Y;

            set
            {
                maxValue_Y = value;
                range_y.MaxValue = maxValue_Y;
            }
        }
        /// <summary>
        /// These are the strip limit defaults. This class writes them to Strip only when StripMin
        /// or StripMax is set.
        /// </summary>
        private double stripMin = 1;
        private double stripMax = 3;

        public BarChartControl()
        {
            InitializeComponent();
        }
        public void UpdateChart(PointData point)
        {
            var pointCollection = (lineChart as Series).Points;
            if(pointCollection == null)
                pointCollection = new SeriesPointCollection();

            // Range limits are read as objects and converted to double. A point above the Y
            // maximum raises it to 115% of the value, so value 20 over a maximum of 10 gives 23.
            // The Y minimum and X maximum move to exactly the point's value or index, with no
            // margin.
            if (point.Value > System.Convert.ToDouble(range_y.MaxValue)) range_y.MaxValue = point.Value * 1.15;
            if (point.Value < System.Convert.ToDouble(range_y.MinValue)) range_y.MinValue = point.Value;
            if (point.Index > System.Convert.ToDouble(range_x.MaxValue)) range_x.MaxValue = point.Index;
            // Index is an int; multiplying by 1.0 passes both arguments as doubles.
            pointCollection.Add(new SeriesPoint(point.Index * 1.0, point.Value * 1.0));
        }

        public void UpdateTitle(string strX, string strY)
        {
            this.label_x.Content = strX;
            this.label_y.Content = strY;
        }

        public void ClearPoints()
        {
            var pointCollection = (this.lineChart as Series).Points;
            if (pointCollection != null)
                pointCollection.Clear();
        }

        private void  Curve_OnSelectPointEvent(object obj, LansaDex.Curves.Controls.NovelCurveChart.SelectChangedEventArgs args)
        {
        }
    }

    public class PointData
    {
        /// <summary>
        /// Number indicates image number
        /// </summary>
        public int Index { get; set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// Axis model
    /// </summary>
    public class PointDataModel : ViewModel.ViewModuleBase
    {
        public ObservableCollection<PointData> PointDatas { get; private set; }

        /// <summary>
        /// The list starts with nine points, values 1 to 9 at indices 0 to 8. AddPoint appends
        /// after them and ClearPoints removes them too.
        /// </summary>
        public PointDataModel()
        {
            PointDatas = new ObservableCollection<PointData>()
            {
                new PointData() {Value = 1,Index = 0},
                new PointData() { Value = 2, Index = 1 },
                new PointData() { Value = 3, Index = 2 },
                new PointData() { Value = 4, Index = 3 },
                new PointData() { Value = 5, Index = 4 },
                new PointData() { Value = 6, Index = 5 },
                new PointData() { Value = 7, Index = 6 },
                new PointData() { Value = 8, Index = 7 },
                new PointData() { Value = 9, Index = 8 }
            };
        }

        public void AddPoint(PointData pointData)
        {
            PointDatas.Add(pointData);
        }
        public void ClearPoints()
        {
            PointDatas.Clear();
        }
    }

   
}
