using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using MelneZo.UI;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Xunit;
using static MelneZo.TaskbarNotify.RunnerState;

namespace MelneZo.Tests
{
    public class RunnerTests
    {
        static App App => (App)Application.Current;

        /// <summary>Opens the Activity Monitor as the tray menu does and runs the test with it and the states the runner reports.</summary>
        static void WithMonitor(Action<ActivityMonitorWindow, ConcurrentQueue<TaskbarNotify.RunnerState>> test) => Headless.Run(() =>
        {
            var states = new ConcurrentQueue<TaskbarNotify.RunnerState>();
            Action<TaskbarNotify.RunnerState> record = states.Enqueue;
            App.Runner.StateChanged += record;
            var window = App.ShowActivityMonitor();
            try { test(window, states); }
            finally { App.Runner.StateChanged -= record; window.Close(); }
        });

        static void Send(ActivityMonitorWindow window, string text)
        {
            window.Get<TextBox>("input").Text = text;
            window.Get<Button>("sendButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        static bool Shows(ActivityMonitorWindow window, string text) =>
            Headless.WaitFor(() => window.Get<TextBlock>("term").Text?.Contains(text) == true);

        [Fact]
        public void SendRunsAJobWhoseOutputAndExitCodeReachTheMonitor() => WithMonitor((window, states) =>
        {
            Send(window, "");
            Assert.False(App.Runner.IsBusy);

            Send(window, "echo \"hello from\" \\$HOME > /dev/null; echo hello from the job");
            Assert.True(Shows(window, "finished with exit code 0"));
            Assert.True(Shows(window, "] hello from the job"));
            Assert.Equal("Idle", window.Get<Label>("isBusyLabel").Content);
            Assert.Equal(App.Runner.ID, window.Get<Label>("idLabel").Content);
            Assert.True(Directory.Exists(Path.Combine("jobs", App.Runner.ID)));

            Send(window, "exit 3");
            Assert.True(Shows(window, "finished with exit code 3"));
            Assert.Equal(new[] { Busy, LastJubSuccess, Busy, LastJubFailure }, states.ToArray());
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InputGoesToTheRunningJobAndDebugLinesFollowTheSetting(bool debug) => WithMonitor((window, states) =>
        {
            App.Settings.DebugInActivity = debug;
            int start = App.Log.LineCount;
            Send(window, "read line; echo got $line");
            Assert.True(App.Runner.IsBusy);
            Send(window, "some input");
            Assert.True(Shows(window, "got some input"));
            App.Settings.DebugInActivity = false;

            var lines = App.Log.GetRangeDecorated(start, 100, true);
            Assert.Equal(debug, lines.Any(l => l.Contains($"[debug] Job {App.Runner.ID} in ")));
            Assert.Equal(debug, lines.Any(l => l.Contains("[debug] Input: some input")));
        });

        [Fact]
        public void KillEndsTheRunningJob() => WithMonitor((window, states) =>
        {
            App.Runner.Kill();
            Send(window, "sleep 60");
            Assert.True(Shows(window, "started: sleep 60"));
            Assert.Equal("Job running...", window.Get<Label>("isBusyLabel").Content);
            window.Get<Button>("killButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.True(Shows(window, "finished with exit code 137"));
            Assert.Equal(LastJubFailure, states.Last());
        });

        [Fact]
        public void AMonitorWithNoLogOpensAndRefreshes() => Headless.Run(() =>
        {
            var window = new ActivityMonitorWindow { GetIDFunc = () => "no log" };
            window.Show();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
            Assert.Equal("no log", window.Get<Label>("idLabel").Content);
            window.Close();
        });
    }
}
