using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using MelneZo.UI;
using System;

namespace MelneZo
{
    public class App : Application
    {
        internal RunnerSettings Settings { get; } = RunnerSettings.Load("settings.json");
        TaskbarNotify _tray;

        public override void Initialize()
        {
            Styles.Add(new FluentTheme());
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
                desktop.MainWindow = new MainWindow();
                _tray = new TaskbarNotify { State = TaskbarNotify.RunnerState.Idle };
                desktop.Exit += (s, e) => _tray.Dispose();

                // Windows Forms' queue is pumped from Avalonia's loop so that the tray icons get their clicks.
                new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background,
                    (s, e) => System.Windows.Forms.Application.DoEvents()).Start();
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
