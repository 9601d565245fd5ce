/*
 * Shows the runner's update channel and debug flag as two pairs of radio buttons in a fixed 400 by
 * 200 window. It writes the choices back into RunnerSettings, saves them to settings.json and
 * closes, and also offers a button that throws on purpose. The settings constructor loads the
 * markup before ConfigureWindow, because ConfigureWindow finds controls by names that exist only
 * after loading.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System.Drawing;
using Newtonsoft.Json;
using Avalonia.Threading;

namespace MelneZo.UI
{
    public class DebugWindow : Window
    {
        RunnerSettings _settings;

        /// <summary>
        /// Only loads the markup: _settings stays null and ConfigureWindow is not run, so no radios
        /// are preset and no handlers are wired here.
        /// </summary>
        public DebugWindow()
        {
            this.InitializeComponent();
        }

        public DebugWindow(RunnerSettings settings)
        {
            this.InitializeComponent();

            _settings = settings;
            
            this.ConfigureWindow();
        }

        private void ConfigureWindow()
        {
            Width = 400;
            Height = 200;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            CanResize = false;

            // One radio of each pair is checked up front, so saving without changes keeps the
            // stored values.
            if (_settings.BetaChannelUpdates)
                this.FindControl<RadioButton>("betaChannelRadio").IsChecked = true;
            else
                this.FindControl<RadioButton>("stableChannelRadio").IsChecked = true;

            if (_settings.DebugInActivity)
                this.FindControl<RadioButton>("debugTrueRadio").IsChecked = true;
            else
                this.FindControl<RadioButton>("debugFalseRadio").IsChecked = true;

            this.FindControl<Button>("saveButton").Click += (s, e) =>
            {
                // Only the beta and debug-true radios are read; since each pair is exclusive,
                // their checked state alone gives each boolean. A null IsChecked keeps the old
                // value.
                if (this.FindControl<RadioButton>("betaChannelRadio").IsChecked.HasValue)
                {
                    _settings.BetaChannelUpdates = this.FindControl<RadioButton>("betaChannelRadio").IsChecked.Value;
                }

                if (this.FindControl<RadioButton>("debugTrueRadio").IsChecked.HasValue)
                {
                    _settings.DebugInActivity = this.FindControl<RadioButton>("debugTrueRadio").IsChecked.Value;
                }

                // The relative file name resolves against the current working directory.
                _settings.Save("settings.json");

                this.Close();
            };

            this.FindControl<Button>("crashButton").Click += (s, e) =>
            {
                // Throws inside the click handler, so the exception leaves through Avalonia's
                // event dispatch.
                throw new Exception("Debug manual crash");
            };
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            Icon = new WindowIcon($"{RunnerSettings.DataFolder}\\Assets\\bridelor.ico");
        }

        private void SaveButton_Clicked(object sender, RoutedEventArgs e)
        {
            // Does the same steps as the save lambda in ConfigureWindow: update both flags, save,
            // close.
            if (this.FindControl<RadioButton>("betaChannelRadio").IsChecked.HasValue)
            {
                _settings.BetaChannelUpdates = this.FindControl<RadioButton>("betaChannelRadio").IsChecked.Value;
            }

            if (this.FindControl<RadioButton>("debugTrueRadio").IsChecked.HasValue)
            {
                _settings.DebugInActivity = this.FindControl<RadioButton>("debugTrueRadio").IsChecked.Value;
            }

            _settings.Save("settings.json");

            this.Close();
        }
    }
}
