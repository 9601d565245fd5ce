using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using MelneZo.API;
using MelneZo.UI;
using System;
using System.Diagnostics;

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
                JoinMenu(_tray.Menu);

                // With Watchdog on, a crash starts the program again before this one ends.
                AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                {
                    if (Settings.Watchdog)
                        Process.Start(new ProcessStartInfo(typeof(App).Assembly.Location) { UseShellExecute = false });
                };

                // Windows Forms' queue is pumped from Avalonia's loop so that the tray icons get their clicks.
                new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background,
                    (s, e) => System.Windows.Forms.Application.DoEvents()).Start();
                CheckForUpdates();
            }
            base.OnFrameworkInitializationCompleted();
        }

        /// <summary>Joins the tray menu's items to the program.</summary>
        internal void JoinMenu(RunnerMenu menu)
        {
            menu.GetVersion = () => typeof(App).Assembly.GetName().Version.ToString(3);
            menu.GetAutostartState = Helpers.IsAutostartEnabled;
            menu.GetWatchdogState = () => Settings.Watchdog;
            menu.OnShowActivityMonitor += (s, e) => ShowActivityMonitor();
            menu.OnShowPreferences += (s, e) => new DebugWindow(Settings).Show();
            menu.OnToggleAutostart += (s, e) => Helpers.SetAutostart(!Helpers.IsAutostartEnabled());
            menu.OnToggleWatchdog += (s, e) =>
            {
                Settings.Watchdog = !Settings.Watchdog;
                Settings.Save("settings.json");
            };
            menu.OnShutdown += (s, e) => (ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
        }

        /// <summary>Installs a newer release from the update channel's feed; what it finds goes into the log.</summary>
        async void CheckForUpdates()
        {
            try
            {
                Updater.Integration();
                using (var updater = new Updater())
                {
                    if (!await updater.NewVersion())
                        Log.AddLine("MelneZo is up to date");
                    else
                        Log.AddLine(await updater.Update() ? "Update installed" : "No update installed");
                }
            }
            catch (Exception ex)
            {
                Log.AddLine("Update check failed: " + ex.Message);
            }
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
