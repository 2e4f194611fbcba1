using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PictureViewer.Tool.Help
{
    /// <summary>
    /// The Win32 calls the program's borderless windows use.
    /// </summary>
    public static class Win32
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        private const uint MONITOR_DEFAULTTONEAREST = 0x00000002;

        [DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// A maximized borderless window fills the work area of its monitor, not the whole screen.
        /// </summary>
        public static void SetWindowMinMaxInfo(Window window)
        {
            // The window's handle must already exist, from SourceInitialized on. Before that
            // Handle is zero and FromHwnd gives null.
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle).AddHook(WindowProc);
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO)
            {
                // GetMonitorInfo fails unless cbSize is set first.
                var info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
                // The nearest monitor is used, so a window lying off every screen still gets a
                // work area.
                if (GetMonitorInfo(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST), ref info))
                {
                    var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                    // ptMaxPosition is relative to the monitor's origin. For a monitor at x=1920
                    // with a 40-px taskbar on its left, 1960 - 1920 = 40.
                    mmi.ptMaxPosition.x = info.rcWork.left - info.rcMonitor.left;
                    mmi.ptMaxPosition.y = info.rcWork.top - info.rcMonitor.top;
                    // The size is the work area. For a 1920x1080 screen with a 40-px bottom
                    // taskbar, this gives 1920x1040.
                    mmi.ptMaxSize.x = info.rcWork.right - info.rcWork.left;
                    mmi.ptMaxSize.y = info.rcWork.bottom - info.rcWork.top;
                    // PtrToStructure returned a copy, so the changes must be written back.
                    Marshal.StructureToPtr(mmi, lParam, true);
                }
            }
            // handled stays false, so default processing still runs and uses the changed values.
            return IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Field order must match the Win32 layout for marshalling to work.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }
    }
}
