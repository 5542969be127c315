/*
 * Maps the window handle that Win32 GetFocus reports as focused to its WinForms Control, or
 * returns null when nothing is focused.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace syroto.Utils
{
    public static class FormUtils
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr GetFocus();

        public static Control GetFocusedControl()
        {
            Control focusedControl = null;
            
            IntPtr focusHandle = GetFocus();

            if (focusHandle != IntPtr.Zero)
            {
                // .NET Wrapper class for window handles
                focusedControl = Control.FromHandle(focusHandle);               
            }
            // Control.FromHandle also gives null for a window that no WinForms control wraps.
            return focusedControl;
        }


    }
}
