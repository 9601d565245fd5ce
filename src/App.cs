using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using MelneZo.API;
using MelneZo.UI;
using System;

namespace MelneZo
{
    public class App : Application
    {
        internal RunnerSettings Settings { get; } = RunnerSettings.Load("settings.json");
        internal MemoryLog Log { get; } = new MemoryLog();
        internal JobRunner Runner { get; private set; }
        TaskbarNotify _tray;

        public override void Initialize()
        {
            Styles.Add(new FluentTheme());
        }

        public override void OnFrameworkInitializationCompleted()
        {
            Runner = new JobRunner(Log, Settings);
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
                desktop.MainWindow = new MainWindow();
                _tray = new TaskbarNotify { State = TaskbarNotify.RunnerState.Idle };
                desktop.Exit += (s, e) => _tray.Dispose();
                Runner.StateChanged += state => Dispatcher.UIThread.Post(() => _tray.State = state);
                _tray.Menu.OnShowActivityMonitor += (s, e) => ShowActivityMonitor();

                // Windows Forms' queue is pumped from Avalonia's loop so that the tray icons get their clicks.
                new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background,
                    (s, e) => System.Windows.Forms.Application.DoEvents()).Start();
            }
            base.OnFrameworkInitializationCompleted();
        }

        internal ActivityMonitorWindow ShowActivityMonitor()
        {
            var window = new ActivityMonitorWindow(Log)
            {
                SendAction = Runner.Send,
                KillAction = Runner.Kill,
                OpenFolderAction = Runner.OpenFolder,
                GetIDFunc = () => Runner.ID,
                GetIsBusy = () => Runner.IsBusy
            };
            window.Show();
            return window;
        }
    }
}
