using LanbeFen.MainParamCtrls.ViewModels;

namespace NovelSPECTScanTOMOAcqActivity.Controls.Other.ViewModels
{
    /// <summary>
    /// The model that OtherControl makes for its own settings.
    /// </summary>
    public class OtherViewModel : BaseViewModel
    {
    }
}
