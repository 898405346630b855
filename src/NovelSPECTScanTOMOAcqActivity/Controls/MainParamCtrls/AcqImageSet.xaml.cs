/*
 * Code-behind for a WPF user control whose constructor only loads its markup; no handlers or data
 * context are set here.
 */
using System.Windows;
using System.Windows.Controls;
using NovelSPECTAcqDefine;
using NovelSPECTScanGeneralControl;
using NovelMedicalInterface;

namespace NovelSPECTScanTOMOAcqActivity.Controls.MainParamCtrls
{
    /// <summary>
    /// AcqImageSet.xaml 的交互逻辑
    /// </summary>
    public partial class AcqImageSet : UserControl
    {
        public AcqImageSet()
        {
            InitializeComponent();
        }
    }
}
