/*
 * Code-behind for a WPF user control that adds no logic; constructing it only loads the content
 * declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using NovelSPECTAcqDefine;
using NovelSPECTScanGeneralControl;

namespace NovelSPECTScanTOMOAcqActivity.Controls.MainParamCtrls
{
    /// <summary>
    /// AcqEnergyCorrectSet.xaml 的交互逻辑
    /// </summary>
    public partial class AcqEnergyCorrectSet : UserControl
    {
        public AcqEnergyCorrectSet()
        {
            InitializeComponent();
        }
    }
}
