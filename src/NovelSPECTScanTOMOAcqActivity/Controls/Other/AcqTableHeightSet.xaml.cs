/*
 * Code-behind of a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace NovelSPECTScanTOMOAcqActivity.Controls.Other
{
    /// <summary>
    /// AcqTableHeightSet.xaml 的交互逻辑
    /// </summary>
    public partial class AcqTableHeightSet : UserControl
    {
        public AcqTableHeightSet()
        {
            InitializeComponent();
        }
    }
}
