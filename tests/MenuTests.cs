using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using MelneZo.UI;
using Microsoft.Win32;
using System.IO;
using Xunit;

namespace MelneZo.Tests
{
    public class MenuTests
    {
        static void Choose(RunnerMenu menu, string list, int index)
        {
            menu.Show();
            menu.Get<ListBox>(list).SelectedIndex = -1;
            menu.Get<ListBox>(list).SelectedIndex = index;
        }

        [Fact]
        public void MenuRoutesTheChosenItemToItsEventAndHides() => Headless.Run(() =>
        {
            var menu = new RunnerMenu();
            string raised = "";
            menu.OnShowActivityMonitor += (s, e) => raised += "monitor ";
            menu.OnShowPreferences += (s, e) => raised += "preferences ";
            menu.OnShutdown += (s, e) => raised += "exit ";

            Choose(menu, "menu1", 1);
            Assert.Equal("preferences ", raised);
            Assert.False(menu.IsVisible);

            menu.Show();
            menu.Get<ListBox>("menu1").SelectedIndex = -1;
            Assert.True(menu.IsVisible);

            Choose(menu, "menu5", 0);
            Assert.Equal("preferences exit ", raised);
            menu.Close();
        });

        [Fact]
        public void StartWithSystemSetsAndClearsTheRunValue() => Headless.Run(() =>
        {
            Helpers.SetAutostart(false);
            var menu = new RunnerMenu();
            ((App)Application.Current).JoinMenu(menu);
            var run = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run";

            Choose(menu, "menu3", 0);
            Assert.True(menu.GetAutostartState());
            Assert.Equal($"\"{typeof(App).Assembly.Location}\"", Registry.GetValue(run, "MelneZo", null));

            Choose(menu, "menu3", 0);
            Assert.False(menu.GetAutostartState());
            Assert.Null(Registry.GetValue(run, "MelneZo", null));
            menu.Close();
        });

        [Fact]
        public void DebugWindowSaveWritesTheChannelAndTheDebugChoice() => Headless.Run(() =>
        {
            File.Delete("settings.json");
            var window = new DebugWindow(new RunnerSettings());
            window.Show();
            window.Get<RadioButton>("betaChannelRadio").IsChecked = true;
            window.Get<RadioButton>("debugTrueRadio").IsChecked = true;
            window.Get<Button>("saveButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

            var saved = RunnerSettings.Load("settings.json");
            Assert.True(saved.BetaChannelUpdates && saved.DebugInActivity);
            Assert.EndsWith("beta", RunnerSettings.UpdateDir);
            Assert.False(window.IsVisible);
            File.Delete("settings.json");
        });
    }
}
