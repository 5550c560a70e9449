/*
 * The Windows user interface calls the program makes directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Depiction.Utility
{
    public static class User32
    {
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
