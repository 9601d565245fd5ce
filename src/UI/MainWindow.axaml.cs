using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using MelneZo.Server;
using System.Windows.Forms;
using MelneZo.API;
using System.Drawing.Imaging;
using System.IO;
using Button = Avalonia.Controls.Button;

namespace MelneZo.UI
{
    /// <summary>
    /// Hidden, taskbar-less host window; the tray icon and button handlers wired here are the
    /// agent's entry points.
    /// </summary>
    public class MainWindow : Window
    {
        private RunnerMenu menuWindow;
        private HttpServer server;
        private PeriodicalRequest keep;
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the relative "static" folder before the screenshot handler saves into it,
        /// otherwise Save would fail.
        /// </summary>
        private void InitializeComponent()
        {
            this.Width = 400;
            this.Height = 450;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.ShowInTaskbar = false;
            this.IsVisible = false;
            AvaloniaXamlLoader.Load(this);

            if(!Directory.Exists("static"))
            {
                Directory.CreateDirectory("static");
            }

            menuWindow = new RunnerMenu();

            NotifyIcon trayIcon = new NotifyIcon()
            {
                Visible = true,
                ContextMenuStrip = new ContextMenuStrip()
            };
            trayIcon.ContextMenuStrip.Items.Add("Test1", null, (s, e) =>
            {
                return;
            });
            trayIcon.Click += (s, e) =>
            {
                this.menuWindow.Width = 250;
                this.menuWindow.Height = 350;
                this.menuWindow.SystemDecorations = SystemDecorations.None;
                this.menuWindow.Show();
                return;
            };

            this.Get<Button>("screenshotButton").Click += (s, e) =>
            {
                System.Drawing.Image im = ScreenCapture.CaptureScreen();
                im.Save("static/shot.png", System.Drawing.Imaging.ImageFormat.Png);
            };

            this.Get<Button>("startHttpButton").Click += (s, e) =>
            {
                if (server == null)
                {
                    server = new HttpServer(80, "server1");
                    server.Start();
                }
            };

            this.Get<Button>("stopHttpButton").Click += (s, e) =>
            {
                server?.Stop();
                server = null;
            };

            this.Get<Button>("startTimerButton").Click += (s, e) =>
            {
                if (keep == null)
                {
                    keep = new PeriodicalRequest(10, () =>
                    {
                    });
                    keep.Start();
                }
            };

            this.Get<Button>("stopTimerButton").Click += (s, e) =>
            {
                keep?.Stop();
                keep = null;
            };
        }
    }
}
