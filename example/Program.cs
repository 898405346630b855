// The start: a short example that does the host's part. It makes the WPF application, hands the
// activity a scan widget, loads the activity's parameters from the folder on the command line,
// shows the panels the activity added in one window, and saves <ActivityUID>.xml there on close.
using System;
using System.Windows;
using System.Windows.Controls;
using NovelSPECTScanGeneralControl;
using NovelSPECTScanTOMOGatedActivity.Activity;

namespace NovelSPECTScanExampleHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application app = new Application();
            string folder = args.Length > 0 ? args[0] : Environment.CurrentDirectory;

            SelteTia activity = new SelteTia();
            activity.SetSPECTScanWidget(new NovelSPECTScanWidget());
            activity.Init();
            activity.ReadActivityParam(folder);

            StackPanel panels = new StackPanel();
            foreach (INovelSPECTScanParamControl control in activity.ScanParamControls)
            {
                panels.Children.Add((UIElement)control);
            }
            Window window = new Window { Title = activity.ActivityDisplayName, Width = 900, Height = 800, Content = new ScrollViewer { Content = panels } };
            window.Closed += (sender, e) => activity.SaveActivityParam(folder);
            app.Run(window);
        }
    }
}
