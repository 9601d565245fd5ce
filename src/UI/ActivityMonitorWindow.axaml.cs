/*
 * Shows a MemoryLog as a scrolling console inside an Avalonia window, with an input box for
 * sending commands and buttons that call delegates supplied by the caller. Log changes, scrolling,
 * the mouse wheel, opening the window and viewport resizes all go through LogContentChanged, which
 * redraws the visible slice. SetMaxLines works out from the viewport height how many lines that
 * slice holds. The window subscribes to LogChanged when it is built and unsubscribes when it
 * closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using MelneZo.API;
using System;
using System.Text;
using Avalonia.Threading;
using Avalonia.Controls.Primitives;
using System.Collections.Generic;
using Avalonia.Input;

namespace MelneZo.UI
{
    public class ActivityMonitorWindow : Window
    {
        private MemoryLog _memoryLog;
        /// <summary>
        /// Visible line count. It stays at 20 until the first viewport change calls SetMaxLines.
        /// </summary>
        int maxLines = 20;
        SolidColorBrush busyBrush = new SolidColorBrush(Colors.Red);
        SolidColorBrush idleBrush = new SolidColorBrush(Colors.LightGreen);

        public Action KillAction { get; set; }
        public Action<string> SendAction { get; set; }
        public Action OpenFolderAction { get; set; }
        public Func<string> GetIDFunc { get; set; }
        public Func<bool> GetIsBusy { get; set; }

        private string _jobId;

        TextBlock term;
        TextBox input;
        CheckBox enterSendsCheckBox;
        Button sendButton;
        Button killButton;
        ScrollBar scroll;

        public ActivityMonitorWindow()
        {
            _memoryLog = new MemoryLog();
            this.InitializeComponent();
        }

        public ActivityMonitorWindow(MemoryLog memoryLog)
        {
            _memoryLog = memoryLog;
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            this.Icon = new WindowIcon(RunnerSettings.DataFolder + @"\Assets\bridelor.ico");

            term = this.Get<TextBlock>("term");
            input = this.Get<TextBox>("input");
            enterSendsCheckBox = this.Get<CheckBox>("enterSendsCheckBox");
            sendButton = this.Get<Button>("sendButton");
            killButton = this.Get<Button>("killButton");
            scroll = this.Get<ScrollBar>("scroll");

            input.AcceptsReturn = !enterSendsCheckBox.IsChecked.GetValueOrDefault(false);

            enterSendsCheckBox.Unchecked += (s, e) => { input.AcceptsReturn = true; };
            enterSendsCheckBox.Checked += (s, e) => { input.AcceptsReturn = false; };

            input.KeyDown += (s, e) =>
            {
                if (input.AcceptsReturn)
                    return;

                if (e.Key == Key.Enter)
                    SendButton_Click(s, e);
            };

            killButton.Click += (s, e) =>
            {
                if (KillAction != null)
                    KillAction();
            };

            sendButton.Click += SendButton_Click;
            term.EffectiveViewportChanged += (s, e) =>
                   {
                   };

            scroll.Scroll += (s, e) =>
            {
                LogContentChanged(null, null);
            };

            if (_memoryLog != null)
            {
                _memoryLog.LogChanged += LogContentChanged;
            }

            this.Get<MenuItem>("copyPureMenuItem").Click += (s, e) =>
            {
                System.Windows.Clipboard.SetText(_memoryLog.GetAllLinesPure());
            };
            this.Get<MenuItem>("copyDecoratedMenuItem").Click += (s, e) =>
            {
                System.Windows.Clipboard.SetText(_memoryLog.GetAllLinesDecorated());
            };
            this.Get<Button>("copyIdButton").Click += (s, e) =>
            {
                if (GetIDFunc != null)
                    System.Windows.Clipboard.SetText(GetIDFunc());
            };
            this.Get<Button>("openFolderButton").Click += (s, e) =>
            {
                OpenFolderAction?.Invoke();
            };

            term.PointerWheelChanged += (s, e) =>
            {
                scroll.Value += -Math.Sign(e.Delta.Y);
                LogContentChanged(null, null);
            };

            _firstTimeScroll = true;
            LogContentChanged(null, null);

            term.EffectiveViewportChanged += (s, e) =>
            {
                SetMaxLines(term.Bounds.Size.Height);
                LogContentChanged(null, null);
            };
        }

        void SetMaxLines(double viewportHeight)
        {
            // Нужно определить число линий, которые влезут в консоль.
            var fontSize = term.FontSize;
            // Measured with Consolas, the same family the term TextBlock uses, so the line count
            // matches what is drawn; where Consolas is missing both fall back to the same font.
            var typeface = new Avalonia.Media.Typeface("Consolas", FontStyle.Normal, FontWeight.Normal);
            var glyphTypeface = typeface.GlyphTypeface;
            var scale = fontSize / glyphTypeface.Metrics.DesignEmHeight;
            var lineHeight = glyphTypeface.Metrics.LineSpacing * scale;
            var screenPixelDensity = this.Screens.Primary.Scaling;
            var lineHeightPixelsRounded = Math.Round(lineHeight * screenPixelDensity); // Высота каждой строки, округленная до целых пикселей.
            // Example: a 300-unit viewport at 1.5 scaling is 450 px. A 16-unit line becomes 24 px,
            // and floor(450/24) gives 18 lines. Rounding the line height first keeps a partial
            // line from being counted.
            maxLines = (int)Math.Floor((viewportHeight * screenPixelDensity) / lineHeightPixelsRounded);
        }

        protected override void OnClosing(WindowClosingEventArgs e)
        {
            base.OnClosing(e);
            if (_memoryLog != null)
            {
                _memoryLog.LogChanged -= LogContentChanged;
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            LogContentChanged(null, null);
        }

        /// <summary>
        /// Set to true at the end of InitializeComponent, so the first redraw jumps straight to the
        /// newest lines.
        /// </summary>
        bool _firstTimeScroll = false;

        /// <summary>
        /// Posts the redraw to the UI thread, so any caller can trigger it.
        /// </summary>
        void LogContentChanged(object sender, EventArgs e)
        {
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                scroll.Minimum = 0;
                // Read before Maximum changes, so a view that was scrolled to the bottom keeps
                // following new lines. A view scrolled up stays where it is.
                bool isInMax = scroll.Value == scroll.Maximum;
                if (_firstTimeScroll)
                {
                    isInMax = true;
                    _firstTimeScroll = false;
                }
                // Example: with 100 lines and 18 visible, the maximum is 82. When the log has
                // fewer lines than fit, the maximum is clamped to 0.
                scroll.Maximum = Math.Max(0, _memoryLog.LineCount - maxLines);
                if (isInMax)
                    scroll.Value = scroll.Maximum;

                // Takes maxLines decorated lines, starting at the scroll position.
                var logRange = _memoryLog.GetRangeDecorated((int)scroll.Value, maxLines, true);

                var sb = new StringBuilder();
                logRange.ForEach(l => sb.AppendLine(l));
                term.Text = sb.ToString();

                if (GetIDFunc != null)
                    this.Get<Label>("idLabel").Content = GetIDFunc();

                if (GetIsBusy != null)
                {
                    if (GetIsBusy())
                    {
                        this.Get<Label>("isBusyLabel").Content = "Job running...";
                        this.Get<Label>("isBusyLabel").Foreground = busyBrush;
                    }
                    else
                    {
                        this.Get<Label>("isBusyLabel").Content = "Idle";
                        this.Get<Label>("isBusyLabel").Foreground = idleBrush;
                    }
                }
            }, DispatcherPriority.Normal);
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            string command = input.Text;
            // The box is cleared before SendAction runs, even when no SendAction is set.
            input.Text = "";
            SendAction?.Invoke(command);
        }
    }
}
