/*
 * Code-behind for a WPF user control; constructing it only loads the content declared in its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace NovelSPECTScanTOMOAcqActivity.Controls.Other
{
    /// <summary>
    /// AcqDetectorSet.xaml 的交互逻辑
    /// </summary>
    public partial class AcqDetectorSet : UserControl
    {
        public AcqDetectorSet()
        {
            InitializeComponent();
        }
    }
}
