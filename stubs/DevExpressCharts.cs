// Stand-in for the DevExpress WPF chart that BarChartControl.xaml names, registered for its xmlns
// URI. It keeps the points, ranges and strip it is given and draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]

namespace DevExpress.Xpf.Charts
{
    [ContentProperty("Diagram")]
    public class ChartControl : Control
    {
        /// <summary>
        /// Typed here as XYDiagram2D and held in a plain property, where the DevExpress chart takes
        /// any Diagram and renders it.
        /// </summary>
        public XYDiagram2D Diagram { get; set; }
    }

    public class Pane
    {
    }

    public class SeriesPoint
    {
        public SeriesPoint(double argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        public double Argument { get; }
        public double Value { get; }
    }

    public class SeriesPointCollection : Collection<SeriesPoint>
    {
    }

    public class Series
    {
        public SeriesPointCollection Points { get; } = new SeriesPointCollection();
    }

    public class SplineSeries2D : Series
    {
    }

    public class AxisTitle
    {
        public object Content { get; set; }
    }

    public class Strip
    {
        public double MinLimit { get; set; }
        public double MaxLimit { get; set; }
    }

    public class Range
    {
        public object MinValue { get; set; } = 0.0;
        public object MaxValue { get; set; } = 0.0;
    }

    public class AxisY2D
    {
        public AxisTitle Title { get; set; }
        public Range WholeRange { get; set; }
    }

    public class AxisX2D : AxisY2D
    {
        public List<Strip> Strips { get; } = new List<Strip>();
    }

    public class XYDiagram2D
    {
        public Pane DefaultPane { get; set; }
        public List<Series> Series { get; } = new List<Series>();
        public AxisX2D AxisX { get; set; }
        public AxisY2D AxisY { get; set; }
    }
}

namespace LansaDex.Curves.Controls
{
    /// <summary>Stand-in for the curve chart library's chart, with its selection event data.</summary>
    public class NovelCurveChart
    {
        public class SelectChangedEventArgs : System.EventArgs
        {
        }
    }
}
