/*
 * A WPF parameter control registered as "探头设置" with ID "AcqDetectorSet"; it only builds its XAML
 * content, holds the event handle the framework assigns, discards every parameter-change
 * notification and returns null for any requested parameter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using NovelSPECTScanGeneralControl;
using LanbeFen.MainParamCtrls.ViewModels;
using NovelLogManagement;

namespace LanbeFen.MainParamCtrls
{
    /// <summary>
    /// AcqDetectorSet.xaml 的交互逻辑
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class AcqDetectorSet : UserControl, INovelSPECTScanParamControl
    {

        public AcqDetectorSet()
        {
            InitializeComponent();
        }

        public string ParamControlName => "探头设置";

        public string ParamControlID => "AcqDetectorSet";

        public object GetParamValue(string paramName)
        {
            // Null for every name; no detector value is read back through this interface.
            return null;
        }

        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {


        }

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }
    }
}
