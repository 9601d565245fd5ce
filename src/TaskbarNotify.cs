using MelneZo.Properties;
using MelneZo.UI;
using Avalonia.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using static MelneZo.NativeMethods;

namespace MelneZo
{
    class TaskbarNotify : IDisposable
    {
        public enum RunnerState
        {
            Misconfigured,
            Idle,
            Busy,
            Error,
            ServerIdle,
            ServerBusy,
            ServerError,
            LastJubSuccess,
            LastJubFailure
        }

        private NotifyIcon _icon;
        private RunnerMenu _menuWindow;
        Window _hiddenWindowHack = new Window() { ShowInTaskbar = false };

        public RunnerMenu Menu { get { return _menuWindow; } }
        public RunnerState State
        {
            set
            {
                SwitchNotifyIcon(value);
            }
        }

        public TaskbarNotify()
        {
            _icon = new NotifyIcon();
            _icon.Visible = true;

            // Goes through the setter so the icon gets an image before anyone sets a state; a
            // visible NotifyIcon with no Icon shows nothing.
            State = RunnerState.Misconfigured;

            _hiddenWindowHack = new Window();
            _hiddenWindowHack.Hide();

            _menuWindow = new RunnerMenu();
            _menuWindow.Width = 250;
            _menuWindow.Height = 233;
            _menuWindow.SystemDecorations = SystemDecorations.BorderOnly;
            _menuWindow.ShowInTaskbar = false;

            _icon.Click += (s, e) =>
            {
                Rectangle? notifyRectangle = Helpers.GetNotifyIconRectangleWin7(_icon, true);
                if (notifyRectangle != null)
                {
                    var scale = _menuWindow.Screens.Primary.Scaling;
                    // Centres the menu horizontally on the icon and places its bottom edge at the
                    // icon's top. Width and Height are scaled by the primary screen's pixel
                    // density; at density 2, X is the icon X minus 250.
                    _menuWindow.Position = new Avalonia.PixelPoint(
                        (int)(notifyRectangle.Value.X - _menuWindow.Width * scale / 2),
                        (int)(notifyRectangle.Value.Y - _menuWindow.Height * scale)
                        );
                }

                // Shown without an owner: Avalonia 11 refuses the hidden window as one, and
                // ShowInTaskbar keeps the menu out of the taskbar.
                _menuWindow.Show();

                // convoluted to bring to front (only if you're clicking tray icon)
                SwitchToThisWindow(_menuWindow.TryGetPlatformHandle().Handle, true);
            };
        }

        void SwitchNotifyIcon(RunnerState state)
        {
            // Several states share a colour: green for idle, yellow for busy, blue for last job
            // success and red for every failure or setup problem. A state with no case leaves the
            // previous icon in place.
            switch (state)
            {
                case RunnerState.Idle:
                    _icon.Icon = Resources.green;
                    break;
                case RunnerState.Busy:
                    _icon.Icon = Resources.yellow;
                    break;
                case RunnerState.Error:
                    _icon.Icon = Resources.red;
                    break;
                case RunnerState.ServerIdle:
                    _icon.Icon = Resources.green;
                    break;
                case RunnerState.ServerBusy:
                    _icon.Icon = Resources.yellow;
                    break;
                case RunnerState.ServerError:
                    _icon.Icon = Resources.red;
                    break;
                case RunnerState.Misconfigured:
                    _icon.Icon = Resources.red;
                    break;
                case RunnerState.LastJubSuccess:
                    _icon.Icon = Resources.blue;
                    break;
                case RunnerState.LastJubFailure:
                    _icon.Icon = Resources.red;
                    break;
            }
        }

        public void Dispose()
        {
            // Hiding before disposing keeps a stale icon from staying in the tray until the mouse
            // passes over it.
            _icon.Visible = false;
            _icon?.Dispose();
        }
    }
}
