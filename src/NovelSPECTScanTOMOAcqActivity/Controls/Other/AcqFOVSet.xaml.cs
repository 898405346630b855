/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace NovelSPECTScanTOMOAcqActivity.Controls.Other
{
    /// <summary>
    /// AcqFOVSet.xaml 的交互逻辑
    /// </summary>
    public partial class AcqFOVSet : UserControl
    {
        public AcqFOVSet()
        {
            InitializeComponent();
        }
    }
}
