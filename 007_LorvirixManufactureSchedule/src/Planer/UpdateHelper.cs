using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Nested update batches: the control stops redrawing at the first BeginUpdate and redraws
    /// once at the matching last EndUpdate.
    /// </summary>
    internal static class UpdateHelper
    {
        private const int WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void BeginUpdate(Control control, ref int counter)
        {
            if (counter++ == 0 && control.IsHandleCreated)
                SendMessage(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }

        public static void EndUpdate(Control control, bool invalidate, ref int counter)
        {
            if (counter == 0 || --counter > 0)
                return;
            if (control.IsHandleCreated)
                SendMessage(control.Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
            if (invalidate)
                control.Invalidate(true);
        }
    }
}
