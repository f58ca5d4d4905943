/*
 * The Windows calls of the tray program: the core control message that a second instance
 * broadcasts to the first, session change notifications, and keeping the display awake while
 * pens write.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Core.GUI
{
    internal static class NativeMethods
    {
        internal const int WM_WTSSESSION_CHANGE = 0x2B1;

        /// <summary>
        /// Registered by name, so every Core instance gets the same message number.
        /// </summary>
        internal static readonly int WM_CORE_CONTROL = RegisterWindowMessage("Core.GUI.WM_CORE_CONTROL");

        private static readonly IntPtr HWND_BROADCAST = (IntPtr)0xFFFF;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        internal enum WTSMessage
        {
            WTS_CONSOLE_CONNECT = 1,
            WTS_CONSOLE_DISCONNECT = 2
        }

        /// <summary>
        /// Posts the message to all top-level windows without waiting for them.
        /// </summary>
        internal static void BroadcastNotifyMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            if (!SendNotifyMessage(HWND_BROADCAST, msg, wParam, lParam))
            {
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Resets the display idle timer, as user input would.
        /// </summary>
        internal static void ResetDisplayIdleTimer()
        {
            SetThreadExecutionState(ES_DISPLAY_REQUIRED);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SendNotifyMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        internal static extern int WTSGetActiveConsoleSessionId();
    }
}
