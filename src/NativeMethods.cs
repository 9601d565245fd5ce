using System;
using System.Runtime.InteropServices;

namespace MelneZo
{
    /// <summary>
    /// Win32 calls. Off Windows (Mono) user32 and shell32 are not there: the shell's rectangle is
    /// unknown, and the X server's input focus stands for SwitchToThisWindow.
    /// </summary>
    static class NativeMethods
    {
        public static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT { public int left, top, right, bottom; }

        [StructLayout(LayoutKind.Sequential)]
        public struct NOTIFYICONIDENTIFIER
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uID;
            public Guid guidItem;
        }

        [DllImport("shell32.dll")]
        public static extern int Shell_NotifyIconGetRect(ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        [DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")]
        static extern void SwitchToThisWindowWin32(IntPtr hWnd, bool fAltTab);

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        /// <summary>Brings the window to the front and activates it.</summary>
        public static void SwitchToThisWindow(IntPtr hWnd, bool fAltTab)
        {
            if (IsWindows)
            {
                SwitchToThisWindowWin32(hWnd, fAltTab);
                return;
            }
            var display = XOpenDisplay(IntPtr.Zero);
            XSetInputFocus(display, hWnd, 2 /* RevertToParent */, IntPtr.Zero /* CurrentTime */);
            XCloseDisplay(display);
        }
    }
}
