/*
 * Code-behind for a WPF window; one constructor also assigns a caller-supplied data context.
 */
using System.Windows;
using System.Windows.Controls;
using NovelSPECTAcqDefine;

namespace NovelSPECTScanTOMOAcqActivity.Controls.MainParamCtrls
{
    /// <summary>
    /// EditContinuousDynamic.xaml 的交互逻辑
    /// </summary>
    public partial class EditContinuousDynamic : Window
    {
        public EditContinuousDynamic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the default constructor, loading the markup before the data context is set.
        /// </summary>
        public EditContinuousDynamic(object obj)
            : this()
        {
            this.DataContext = obj;
        }
    }

}
