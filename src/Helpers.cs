using Microsoft.Win32;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static MelneZo.NativeMethods;

namespace MelneZo
{
    static class Helpers
    {
        /// <summary>
        /// The tray icon's rectangle from the Windows 7 shell, or null where the shell can't tell. An
        /// icon hidden in the overflow area has an empty rectangle, given only when returnIfHidden.
        /// </summary>
        public static Rectangle? GetNotifyIconRectangleWin7(NotifyIcon icon, bool returnIfHidden)
        {
            if (!IsWindows) return null;
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var window = (NativeWindow)typeof(NotifyIcon).GetField("window", flags).GetValue(icon);
            var id = new NOTIFYICONIDENTIFIER
            {
                cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONIDENTIFIER)),
                hWnd = window.Handle,
                uID = (uint)(int)typeof(NotifyIcon).GetField("id", flags).GetValue(icon)
            };
            if (Shell_NotifyIconGetRect(ref id, out RECT r) != 0) return null;
            var rect = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            return rect.IsEmpty && !returnIfHidden ? (Rectangle?)null : rect;
        }

        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>Whether the user's Run key starts the program with the system.</summary>
        public static bool IsAutostartEnabled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                return key?.GetValue("MelneZo") != null;
        }

        public static void SetAutostart(bool enabled)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (enabled)
                    key.SetValue("MelneZo", $"\"{typeof(Helpers).Assembly.Location}\"");
                else
                    key.DeleteValue("MelneZo", false);
            }
        }

        public static bool IsWindowsInDarkMode()
        {
            var value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", null);
            return value is int light && light == 0;
        }
    }
}
