using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace MelneZo.UI
{
    public class RunnerMenu : Window
    {
        ListBox menu1, menu2, menu3, menu4, menu5;

        /// <summary>
        /// Empty default handlers let the menu raise events without null checks when no one
        /// subscribes.
        /// </summary>
        public event EventHandler OnShowActivityMonitor = (object d, EventArgs e) => { };
        public event EventHandler OnShowPreferences = (object d, EventArgs e) => { };
        public event EventHandler OnShowReviewAccess = (object d, EventArgs e) => { };
        public event EventHandler OnToggleAutostart = (object d, EventArgs e) => { };
        public event EventHandler OnToggleWatchdog = (object d, EventArgs e) => { };
        public event EventHandler OnShutdown = (object d, EventArgs e) => { };


        /// <summary>
        /// Read each time the menu is activated; when unset, the check mark stays hidden.
        /// </summary>
        public Func<bool> GetAutostartState { get; set; }
        public Func<bool> GetWatchdogState { get; set; }

        public Func<string> GetVersion { get; set; }

        /// <summary>
        /// Bound from the axaml: one device pixel, e.g. 0.5 at density 2, so separators and the
        /// border stay one pixel thick.
        /// </summary>
        public double separatorHeight { get; set; }
        public Thickness borderThickness { get; set; }

        public RunnerMenu()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.FindControl<Border>("border").Background = new SolidColorBrush(Helpers.IsWindowsInDarkMode() ? Color.FromRgb(43, 43, 43) : Color.FromRgb(238, 238, 238));

            separatorHeight = 1d / Screens.Primary.Scaling;
            borderThickness = new Thickness(separatorHeight);

            menu1 = this.FindControl<ListBox>("menu1");
            menu2 = this.FindControl<ListBox>("menu2");
            menu3 = this.FindControl<ListBox>("menu3");
            menu4 = this.FindControl<ListBox>("menu4");
            menu5 = this.FindControl<ListBox>("menu5");

            LostFocus += (s, e) =>
            {
                this.Hide();
            };
            Activated += (s, e) => //clear selection state in case last click didnt hit the realItem
            {
                menu1.SelectedIndex = -1;
                menu2.SelectedIndex = -1;
                menu3.SelectedIndex = -1;
                menu4.SelectedIndex = -1;
                menu5.SelectedIndex = -1;
                this.FindControl<Label>("versionLabel").Content = "Version " + (GetVersion != null ? GetVersion() : "0.0.0");
                this.FindControl<PathIcon>("watchodIcon").IsVisible = GetWatchdogState != null ? GetWatchdogState() : false;
                this.FindControl<PathIcon>("autostartIcon").IsVisible = GetAutostartState != null ? GetAutostartState() : false;
            };

            menu1.SelectionChanged += MenuSelectionChanged;
            menu2.SelectionChanged += MenuSelectionChanged;
            menu3.SelectionChanged += MenuSelectionChanged;
            menu4.SelectionChanged += MenuSelectionChanged;
            menu5.SelectionChanged += MenuSelectionChanged;
        }

        /// <summary>
        /// Every list reports here; after firing the matching event the menu always hides, even for
        /// an unknown or missing tag.
        /// </summary>
        void MenuSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedIndex in Activated raises SelectionChanged with no added items, so
            // this guard keeps that reset from firing an event or hiding the menu.
            if (e.AddedItems.Count == 0) return;
            string tag = (e.AddedItems[0] as ListBoxItem)!.Tag as string;
            switch (tag)
            {
                case "activityMonitor":
                    OnShowActivityMonitor(this, null);
                    break;
                case "preferences":
                    OnShowPreferences(this, null);
                    break;
                case "reviewAccess":
                    OnShowReviewAccess(this, null);
                    break;
                case "autostart":
                    OnToggleAutostart(this, null);
                    break;
                case "watchdog":
                    OnToggleWatchdog(this, null);
                    break;
                case "exit":
                    OnShutdown(this, null);
                    break;
                default:
                    break;
            }
            Hide();
        }
    }
}
