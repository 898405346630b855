// Stand-in for the host's SPECT scan widget (NovelSPECTScanGeneralControl): the window that shows
// the activity's parameter panels, image panels, CT page and command buttons. It lays nothing out.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NovelImageObjectNS;
using NovelSPECTAcqDefine;
using NovelSPECTScanImageControllerNS;

namespace NovelSPECTScanGeneralControl
{
    public enum eSPECTScanWidgetCommandState { Enabled, Disabled }

    public class NovelSPECTScanCommandInfo
    {
        public enum eCommandType { NormalCommand, CheckCommand }

        public string CommandID;
        public int ButtonPos;
        public string DisplayText;
        public eCommandType CommandType;
    }

    public interface INovelSPECTScanParamControlEventHandle
    {
    }

    public interface INovelSPECTScanParamControl
    {
        string ParamControlName { get; }
        string ParamControlID { get; }
        void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData);
        object GetParamValue(string paramName);
        INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }
    }

    /// <summary>What receives the widget's button commands.</summary>
    public interface INovelSPECTScanWidgetCommandOwner
    {
        void OnSPECTScanCommand(string strCommand, object data);
        int OnCustomPanelCommand(string strCommandID, object value);
    }

    /// <summary>One energy window's image panel with its two scout images.</summary>
    public class NovelSPECTScanImagePanel
    {
        private readonly NovelSPECTScanImageController[] scouts =
        {
            new NovelSPECTScanImageController(new NovelInstance("scout0", null)),
            new NovelSPECTScanImageController(new NovelInstance("scout1", null))
        };

        public bool IsHeadFirst { get; set; }

        public NovelSPECTScanImageController GetScoutImageController(int index)
        {
            return scouts[index];
        }
    }

    public class NovelCTImagePanel
    {
        private NovelSPECTScanImageController scout = new NovelSPECTScanImageController(new NovelInstance("ctScout", null));

        public NovelSPECTScanImageController GetScoutImageController()
        {
            return scout;
        }

        public void UpdateScoutImage(NovelInstance image)
        {
            scout = new NovelSPECTScanImageController(image);
        }
    }

    public class NovelCTProtocolList
    {
        public object SelectedProtocol { get; set; }

        public void UpdateCTScanScopePosition(object protocol, double start, double end)
        {
        }
    }

    public class NovelCTModel
    {
        public NovelCTProtocolList CTProtocolList { get; } = new NovelCTProtocolList();

        public void InitCTScopeOfAll()
        {
        }
    }

    public class NovelCTPage
    {
        public NovelCTModel CTModel { get; } = new NovelCTModel();
    }

    public class NovelSPECTScanWidget : UserControl
    {
        private readonly List<NovelSPECTScanImagePanel> imagePanels = new List<NovelSPECTScanImagePanel>();
        private readonly NovelCTImagePanel ctImagePanel = new NovelCTImagePanel();

        public bool CTMode { get; set; }

        public NovelCTPage CTPage { get; } = new NovelCTPage();

        public int CurrentPositionPageIndex { get; private set; }

        /// <summary>The image panel of one energy set, made when first asked.</summary>
        public NovelSPECTScanImagePanel GetSPECTScanImagePanelAt(int index)
        {
            if (index < 0)
            {
                return null;
            }
            while (imagePanels.Count <= index)
            {
                imagePanels.Add(new NovelSPECTScanImagePanel());
            }
            return imagePanels[index];
        }

        public NovelCTImagePanel GetCTImagePanel()
        {
            return ctImagePanel;
        }

        public void TurnToPositionParamPage(int pageIndex)
        {
            CurrentPositionPageIndex = pageIndex;
        }

        public void SetLockParamMaskSize(Thickness margin, double height, double width)
        {
        }

        public void RevertLockParamMaskSize()
        {
        }
    }

    /// <summary>The host's advanced settings panel: body part, operator and series names.</summary>
    public class ScanAdvanceSettingControl : UserControl, INovelSPECTScanParamControl
    {
        private string bodyPart;
        private string operName;

        public ScanAdvanceSettingControl(NovelScanType scanType)
        {
        }

        public string ParamControlName => "高级参数";

        public string ParamControlID => "AcquireAdvanceParam";

        public INovelSPECTScanParamControlEventHandle ParamControlEventHandle { get; set; }

        public void RespondParamChanged(INovelSPECTScanParamControl sourceParamControl, string paramName, object paramData)
        {
        }

        public object GetParamValue(string paramName)
        {
            return null;
        }

        public void SetBodyPart(string strBodyPart)
        {
            bodyPart = strBodyPart;
        }

        public void SetOperName(string strOperName)
        {
            operName = strOperName;
        }

        public bool SetParams(NovelGeneralScanParam generalScanParam)
        {
            bodyPart = generalScanParam.strBodyPart;
            return true;
        }

        public bool GetParams(ref NovelGeneralScanParam generalScanParam)
        {
            generalScanParam.strBodyPart = bodyPart;
            return true;
        }
    }

    public static class NovelMessageBoxHelper
    {
        public static MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(text, caption, button, image, defaultResult);
        }
    }
}

namespace NovelUILib
{
    /// <summary>A titled group that hosts one section of a parameter panel.</summary>
    public class NovelSetScanPanel : GroupBox
    {
        public NovelSetScanPanel(string title, UIElement content)
        {
            Header = title;
            Content = content;
        }
    }
}

namespace NovelSPECTViewControl
{
    /// <summary>The gantry front view: where the two detectors stand.</summary>
    public class NovelSPECTFrontViewControl : FrameworkElement
    {
        public void SetDetectorPosition(double radius, double startX, double startY, double angle1, double endX, double endY, double angle2)
        {
        }
    }

    /// <summary>The table side view: the planned scan positions along the table.</summary>
    public class NovelSPECTSideViewControl : FrameworkElement
    {
        public object EventHandler { get; set; }
        public int ScanPositionOverlap { get; set; }
        public double ScanStartPosition { get; set; }
        public int ScanPositionCount { get; set; }
        public bool ScanByTableIn { get; set; }
    }
}
