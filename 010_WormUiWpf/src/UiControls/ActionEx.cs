/*
 * A read-only bundle of a callback with its caption, icon name and optional key gesture text. It
 * is built either directly or from a UiAddButton's text, icon and gesture.
 */
using System;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public sealed class ActionEx
    {
        public readonly string Caption;
        public readonly string Icon;
        public readonly Action Action;
        public readonly string KeyGesture;
        public ActionEx(Action action, string caption, string icon, string keyGesture = null)
        {
            Action = action;
            Caption = caption;
            Icon = icon;
            KeyGesture = keyGesture;
        }

        public ActionEx(Action action, UiAddButton button) : this(action, button.Text, button.Icon, button.KeyGesture) {}
    }
}
