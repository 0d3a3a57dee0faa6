/*
 * Saves and restores a window's position, size and state as one semicolon-separated string of
 * left;top;width;height;state;dock, stored under a key built from the window's type. The serialize
 * and deserialize overrides pick a branch by whether the stated object is a UiBaseWindow or a
 * UiFloatWindow. IsRestoredFromSettings is cleared at the start of deserialization and set again
 * only when every field of the string parses. Reset sizes a floating dock form from its view
 * container, and OnStateStoring moves a minimized base window to Normal before the base storing
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Docking;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;

namespace Worm.Ui.Wpf
{
    public class UiWindowState : UiState
    {
        /// <summary>
        /// The key is "WindowState." plus typeName, or the runtime class name when typeName is null
        /// or empty; a MainWindow with no typeName gives "WindowState.MainWindow".
        /// </summary>
        public UiWindowState(UiBaseWindow window, string typeName)
        {
            StatedObject = window;
            var objType = string.IsNullOrEmpty(typeName) ? window.GetType().Name : typeName;

            Key = "WindowState." + objType;
            IsRestoredFromSettings = true;
        }

        /// <summary>
        /// For a UiDockForm with no typeName the name comes from its ObjectType; when ObjectType is
        /// null the name is null and the key is just "WindowState.".
        /// </summary>
        public UiWindowState(UiFloatWindow window, string typeName)
        {
            StatedObject = window;
            var objType = string.IsNullOrEmpty(typeName)
                ? window is UiDockForm form ? form.ObjectType?.Name : window.GetType().Name
                : typeName;

            Key = "WindowState." + objType;
            IsRestoredFromSettings = true;
        }

        /// <summary>
        /// The defaults are zeros, Maximized and no dock, so a float window whose parent is neither
        /// a FloatGroup nor a DocumentGroup is written as "0;0;0;0;Maximized;False". A stated
        /// object of any other type gives "".
        /// </summary>
        protected override string SeializeValues()
        {
            var left = 0.0;
            var top = 0.0;
            var width = 0.0;
            var height = 0.0;
            var dock = false;
            var state = WindowState.Maximized;

            var baseWindow = StatedObject as UiBaseWindow;
            if (baseWindow != null)
            {
                var window = baseWindow;

                left = window.Left;
                top = window.Top;
                width = window.Width;
                height = window.Height;
                state = window.WindowState;
            }
            else
            {
                var floatWindow = StatedObject as UiFloatWindow;
                if (floatWindow == null)
                    return "";

                var floatGroup = floatWindow.Parent as FloatGroup;
                if (floatGroup != null)
                {
                    // A maximized float window keeps its own bounds, while a normal one takes its
                    // position and size from the enclosing float group.
                    left = floatWindow.IsMaximized ? floatWindow.Left : floatGroup.FloatLocation.X;
                    top = floatWindow.IsMaximized ? floatWindow.Top : floatGroup.FloatLocation.Y;
                    width = floatWindow.IsMaximized ? floatWindow.FloatWidth : floatGroup.FloatSize.Width;
                    height = floatWindow.IsMaximized ? floatWindow.FloatHeight : floatGroup.FloatSize.Height;
                    state = floatWindow.IsMaximized ? WindowState.Maximized : WindowState.Normal;
                }

                // A docked window writes only its float size and the dock flag; left and top stay
                // 0 and the state stays Maximized.
                if (floatWindow.Parent is DocumentGroup)
                {
                    width = floatWindow.FloatWidth;
                    height = floatWindow.FloatHeight;
                    dock = true;
                }
            }

            return $"{left};{top};{width};{height};{state};{dock}";
        }

        private void DeserializeUiBaseWindowValues(IList<string> values)
        {
            var window = StatedObject as UiBaseWindow;
            if (window == null)
                return;

            if (!values.Any())
            {
                window.Width = 800;
                window.Height = 600;
                return;
            }

            try
            {
                window.Left = Convert.ToDouble(values[0]);
                window.Top = Convert.ToDouble(values[1]);
                // A window with NoResize keeps its own size, and only its position is restored.
                if (window.ResizeMode != ResizeMode.NoResize)
                {
                    var width = Convert.ToDouble(values[2]);
                    var height = Convert.ToDouble(values[3]);
                    window.Width = !double.IsNaN(width) ? width : 800;
                    window.Height = !double.IsNaN(height) ? height : 600;
                }

                // Clamping runs before the state is set, so it acts on the normal bounds.
                FixOffscreen();
                window.WindowState = (WindowState) Enum.Parse(typeof(WindowState), values[4]);
                IsRestoredFromSettings = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same layout as the base window, with a sixth field for the dock flag. No offscreen
        /// clamping is done here.
        /// </summary>
        private void DeserializeFloatWindowValues(IList<string> values)
        {
            var window = StatedObject as UiFloatWindow;
            if (window == null)
                return;

            if (!values.Any())
            {
                window.FloatWidth = 800;
                window.FloatHeight = 600;
                return;
            }

            try
            {
                window.Left = Convert.ToDouble(values[0]);
                window.Top = Convert.ToDouble(values[1]);
                var width = Convert.ToDouble(values[2]);
                var height = Convert.ToDouble(values[3]);
                window.FloatWidth = !double.IsNaN(width) ? width : 800;
                window.FloatHeight = !double.IsNaN(height) ? height : 600;
                window.WindowState = (WindowState) Enum.Parse(typeof(WindowState), values[4]);
                window.IsDock = bool.Parse(values[5]);
                IsRestoredFromSettings = true;
            }
            catch (Exception)
            {
            }
        }

        protected override void DeserializeValues(string value)
        {
            // Cleared first so that it stays false for a null string or any failed parse.
            IsRestoredFromSettings = false;
            if (value == null)
            {
                return;
            }

            var values = value.Split(';');

            // Any other stated object goes to the float path, which returns if it is not a
            // UiFloatWindow.
            if (StatedObject is UiBaseWindow)
            {
                DeserializeUiBaseWindowValues(values);
                return;
            }

            DeserializeFloatWindowValues(values);
        }

        /// <summary>
        /// The size is clamped to the virtual screen first, then the origin is moved in. Example:
        /// screen width 1920, width 800 and Left 1500 give 2300 &gt; 1920, so Left becomes 1120.
        /// The origin is measured from 0.
        /// </summary>
        private void FixOffscreen()
        {
            var wnd = StatedObject as UiBaseWindow;
            if(wnd == null)
                return;

            var screenWidth = SystemParameters.VirtualScreenWidth;
            var screenHeight = SystemParameters.VirtualScreenHeight;

            if (wnd.Width > screenWidth)
                wnd.Width = screenWidth;
            if (wnd.Height > screenHeight)
                wnd.Height = screenHeight;

            if (wnd.Left < 0)
                wnd.Left = 0;
            if (wnd.Top < 0)
                wnd.Top = 0;

            if (wnd.Left + wnd.Width > screenWidth)
                wnd.Left = screenWidth - wnd.Width;
            if (wnd.Top + wnd.Height > screenHeight)
                wnd.Top = screenHeight - wnd.Height;
        }

        /// <summary>
        /// Acts only on a UiDockForm that sits directly in a FloatGroup and has a view container.
        /// The group's float size is set from the container's parsed width and height, with NaN
        /// falling back to 800 by 600.
        /// </summary>
        public override void Reset()
        {
            var form = StatedObject as UiDockForm;
            if (!(form?.Parent is FloatGroup))
                return;

            var container = form.UiViewContent.Container;
            if (container == null)
                return;

            var floatGroup = (FloatGroup) form.Parent;
            var width = WpfProvider.ParseSize(container.Width);
            var height = WpfProvider.ParseSize(container.Height);
            floatGroup.FloatSize =
                new Size(!double.IsNaN(width) ? width : 800, !double.IsNaN(height) ? height : 600);

            IsRestoredFromSettings = false;
        }

        protected override void OnStateStoring(UiState state)
        {
            var wnd = StatedObject as UiBaseWindow;
            // The window itself is switched to Normal before the base storing runs.
            if (wnd?.WindowState == WindowState.Minimized)
            {
                wnd.WindowState = WindowState.Normal;
            }

            base.OnStateStoring(state);
        }
    }
}
