// The start: a short example that does the host's part. It makes the WPF application, hands the
// activity a scan widget and a bus that lists what the activity sends, gives it a fixed ID, loads
// its parameters from the folder on the command line, shows the host's command buttons and the
// panels the activity added in one window, and saves <ActivityUID>.xml there on close.
using System;
using System.Windows;
using System.Windows.Controls;
using NovelBusInterface;
using NovelProtocolInterface;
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

            ListBox busMessages = new ListBox { Height = 120 };
            SelteTia activity = new SelteTia();
            activity.ActivityNotify = new ExampleBus(busMessages);
            activity.SetSPECTScanWidget(new NovelSPECTScanWidget());
            activity.Init();
            activity.ActivityUID = "ExampleGatedTomoActivity";
            activity.ReadActivityParam(folder);

            WrapPanel buttons = new WrapPanel();
            string[] commands =
            {
                "LockAcqParamCommand", "UnLockAcqParamCommand", "StartAcqCommand", "StopAcqCommand", "CompleteAcqCommand",
                SelteTia.NovelTOMOAcqCommandDefine.TOMOStartAcqCommand, "CTConfirmCommand", "ExitCTModeCommand", "CTCompletedScanCommand"
            };
            foreach (string command in commands)
            {
                Button button = new Button { Content = command, Margin = new Thickness(2) };
                button.Click += (sender, e) => activity.OnSPECTScanCommand(command, null);
                buttons.Children.Add(button);
            }
            Button turnToNMScan = new Button { Content = "TurnToNMScan", Margin = new Thickness(2) };
            turnToNMScan.Click += (sender, e) => activity.OnReceiveBusMessage("TurnToNMScan", new BusMessage { sMessageID = "TurnToNMScan" });
            buttons.Children.Add(turnToNMScan);

            StackPanel panels = new StackPanel();
            panels.Children.Add(buttons);
            panels.Children.Add(busMessages);
            foreach (INovelSPECTScanParamControl control in activity.ScanParamControls)
            {
                panels.Children.Add((UIElement)control);
            }
            Window window = new Window { Title = activity.ActivityDisplayName, Width = 900, Height = 800, Content = new ScrollViewer { Content = panels } };
            window.Closed += (sender, e) => activity.SaveActivityParam(folder);
            app.Run(window);
        }

        /// <summary>The host's bus: one line in the window for each message the activity sends.</summary>
        private sealed class ExampleBus : INovelActivityNotify
        {
            private readonly ListBox messages;

            public ExampleBus(ListBox messages)
            {
                this.messages = messages;
            }

            public void OnSendBusMessage(string messageID, BusMessage message, INovelActivity activity)
            {
                string line = messageID;
                if (messageID == "ACQServer_AcqCtrl_Command")
                {
                    AcquisitionCtrl acqCtrl = AcquisitionCtrl.Parser.ParseFrom(message.pData);
                    line += ": " + acqCtrl.CtrlType + ", NCmdUID " + acqCtrl.NCmdUID;
                }
                messages.Items.Add(line);
            }
        }
    }
}
