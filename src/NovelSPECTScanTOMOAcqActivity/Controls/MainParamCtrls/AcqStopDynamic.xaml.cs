/*
 * Code-behind for a WPF user control; the constructor loads its markup and adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using NovelSPECTAcqDefine;

namespace NovelSPECTScanTOMOAcqActivity.Controls.MainParamCtrls
{
    /// <summary>
    /// AcqStopDynamic.xaml 的交互逻辑
    /// </summary>
    public partial class AcqStopDynamic : UserControl
    {
        public AcqStopDynamic()
        {
            InitializeComponent();
        }
    }
}
