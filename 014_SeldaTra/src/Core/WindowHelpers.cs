/*
 * Windows API glue for WPF windows. It reads the mouse pointer in element coordinates, docks a
 * window to a screen edge as a shell app bar and back, and takes away a window's maximise button.
 * NativeMethods holds the user32 and shell32 declarations and the constants they take.
 * AppBarFunctions keeps, per window, the bounds it had before it was first docked. That record
 * both marks the window as registered with the shell and is what undocking restores.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace SeldaTra
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Sequential layout keeps the fields in native order, so these structs can be passed by
        /// ref to the API calls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT { public int X; public int Y; }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT { public int left; public int top; public int right; public int bottom; }

        [StructLayout(LayoutKind.Sequential)]
        internal struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        /// <summary>
        /// Message codes for SHAppBarMessage: register, unregister, ask for a position, reserve it.
        /// </summary>
        internal const int ABM_NEW = 0, ABM_REMOVE = 1, ABM_QUERYPOS = 2, ABM_SETPOS = 3;
        internal const int GWL_STYLE = -16;
        internal const int WS_MAXIMIZEBOX = 0x10000;

        [DllImport("user32.dll")] internal static extern bool GetCursorPos(ref POINT pt);
        [DllImport("user32.dll")] internal static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")] internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")] internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")] internal static extern int RegisterWindowMessage(string msg);
        [DllImport("shell32.dll")] internal static extern UIntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);
    }

    public static class MouseUtilities
    {
        /// <summary>
        /// Position of the mouse pointer relative to the element.
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            NativeMethods.POINT point = new NativeMethods.POINT();
            // GetCursorPos gives screen coordinates, and PointFromScreen turns them into the
            // element's own. WPF throws if the element is not shown in a window at that moment.
            NativeMethods.GetCursorPos(ref point);
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }

    public enum ABEdge
    {
        /// <summary>
        /// LEFT to BOTTOM carry the shell's edge numbers and go straight into uEdge. NONE is not a
        /// shell edge and only means undock.
        /// </summary>
        LEFT = 0,
        TOP = 1,
        RIGHT = 2,
        BOTTOM = 3,
        NONE = 4
    }

    /// <summary>
    /// Docks a window to a screen edge as a Windows app bar (other windows keep clear of it), or
    /// undocks it with ABEdge.NONE.
    /// </summary>
    public static class AppBarFunctions
    {
        /// <summary>
        /// A key here means SetAppBar has registered that window with the shell. The value is the
        /// window's bounds before its first docking, and it is not updated when the window moves to
        /// another edge.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Window, Rect> mobjUndockedBounds = new System.Collections.Generic.Dictionary<Window, Rect>();

        public static void SetAppBar(Window appbarWindow, ABEdge edge)
        {
            IntPtr handle = new WindowInteropHelper(appbarWindow).Handle;
            NativeMethods.APPBARDATA data = new NativeMethods.APPBARDATA();
            // The shell reads the struct's size from cbSize, so it must be set before any message.
            data.cbSize = Marshal.SizeOf(data);
            data.hWnd = handle;
            bool registered = mobjUndockedBounds.ContainsKey(appbarWindow);
            // Undocking a window that was never docked does nothing. Otherwise the shell releases
            // the reserved strip, and the saved bounds come back.
            if (edge == ABEdge.NONE)
            {
                if (registered)
                {
                    NativeMethods.SHAppBarMessage(NativeMethods.ABM_REMOVE, ref data);
                    Rect bounds = mobjUndockedBounds[appbarWindow];
                    mobjUndockedBounds.Remove(appbarWindow);
                    appbarWindow.Left = bounds.Left;
                    appbarWindow.Top = bounds.Top;
                    appbarWindow.Width = bounds.Width;
                    appbarWindow.Height = bounds.Height;
                }
                return;
            }
            // Registration happens once per window; a later call with another edge only moves the
            // window.
            if (!registered)
            {
                mobjUndockedBounds[appbarWindow] = new Rect(appbarWindow.Left, appbarWindow.Top, appbarWindow.Width, appbarWindow.Height);
                data.uCallbackMessage = NativeMethods.RegisterWindowMessage("AppBarMessage");
                NativeMethods.SHAppBarMessage(NativeMethods.ABM_NEW, ref data);
            }
            // ActualWidth stays 0 until the window has been laid out, so the set Width is used
            // until then.
            double width = appbarWindow.ActualWidth > 0 ? appbarWindow.ActualWidth : appbarWindow.Width;
            double height = appbarWindow.ActualHeight > 0 ? appbarWindow.ActualHeight : appbarWindow.Height;
            data.uEdge = (int)edge;
            // Starts from the whole primary screen and cuts it to a strip along the edge. Example:
            // on a screen 1920 wide, a window 300 wide docked RIGHT gets left 1620 and right 1920.
            data.rc.left = 0;
            data.rc.top = 0;
            data.rc.right = (int)SystemParameters.PrimaryScreenWidth;
            data.rc.bottom = (int)SystemParameters.PrimaryScreenHeight;
            switch (edge)
            {
                case ABEdge.LEFT: data.rc.right = (int)width; break;
                case ABEdge.RIGHT: data.rc.left = data.rc.right - (int)width; break;
                case ABEdge.TOP: data.rc.bottom = (int)height; break;
                case ABEdge.BOTTOM: data.rc.top = data.rc.bottom - (int)height; break;
            }
            // QUERYPOS lets the shell shift the proposed rectangle off space others hold, such as
            // the taskbar. SETPOS then reserves the adjusted rectangle, and the window takes its
            // final bounds from data.
            NativeMethods.SHAppBarMessage(NativeMethods.ABM_QUERYPOS, ref data);
            NativeMethods.SHAppBarMessage(NativeMethods.ABM_SETPOS, ref data);
            appbarWindow.Left = data.rc.left;
            appbarWindow.Top = data.rc.top;
            appbarWindow.Width = data.rc.right - data.rc.left;
            appbarWindow.Height = data.rc.bottom - data.rc.top;
        }
    }
}

namespace SeldaTra.WindowCustomizer
{
    public static class WindowHelper
    {
        /// <summary>
        /// Removes the window's maximise button (once it has a handle, or when it gets one).
        /// </summary>
        public static void DisableMaximize(Window window)
        {
            // Before the window has a native handle there is no style to change, so the call runs
            // again from SourceInitialized. Each such early call adds one more handler.
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                window.SourceInitialized += (sender, e) => DisableMaximize(window);
                return;
            }
            int style = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            // Clears only the maximise bit; every other style bit keeps its value.
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE, style & ~NativeMethods.WS_MAXIMIZEBOX);
        }
    }
}
