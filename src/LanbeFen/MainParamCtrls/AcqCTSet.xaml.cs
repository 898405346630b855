/*
 * A WPF parameter control that reports the fixed name "CT设置" and ID "CTSetParam" to the
 * scan-parameter framework, but ignores every parameter change and answers every value query with
 * null.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using NovelSPECTScanGeneralControl;

namespace LanbeFen.MainParamCtrls
{
    [DesignTimeVisible(false)]
    public partial class AcqCTSet : UserControl, INovelSPECTScanParamControl
    {
        public AcqCTSet()
        {
            InitializeComponent();
           
        }


        public string ParamControlName => "CT设置";

        public string ParamControlID => "CTSetParam";

      
        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {
           
        }

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        public object GetParamValue(string paramName)
        {
            // No parameter is exposed here, so a null, unknown or known name all get null.
            return null;
        }


    }
}
