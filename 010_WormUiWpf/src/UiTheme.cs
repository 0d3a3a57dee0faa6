/*
 * Pairs DevExpress themes with a brush for read-only editors and caches each control type's
 * editable background. AppTheme maps display names to these pairs, keeps the current theme and
 * stores each user's choice in settings. Assigning Current pushes the theme name to DevExpress's
 * GlobalThemeHelper. Reading Current without a stored value derives the theme from that helper's
 * application theme name. UiThemes builds a new dictionary on every access, so separate lookups
 * return distinct UiTheme objects with separate colour caches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using Worm.Authentication;
using Worm.Settings;

namespace Worm.Ui.Wpf
{
    public class UiTheme
    {
        public readonly Theme Theme;
        /// <summary>
        /// Keyed by the control's runtime type, so all controls of one type share one brush.
        /// </summary>
        private readonly Dictionary<Type, Brush> _editableColors = new Dictionary<Type, Brush>();

        public UiTheme(Theme theme, Brush readonlyColor)
        {
            Theme = theme;
            ReadOnlyColor = readonlyColor;
        }

        public Brush ReadOnlyColor { get; set; }

        /// <summary>
        /// The first control of a type seen fixes the cached brush from its current Background;
        /// later controls of that type get that brush even if their own background differs.
        /// </summary>
        public Brush GetEditableColor(Control control)
        {
            Type t = control.GetType();
            if (!_editableColors.TryGetValue(t, out var res))
                res = _editableColors[t] = control.Background;

            return res;
        }
    }

    public static class AppTheme
    {
        private const string AppColorThemeKey = "App.ColorTheme";
        private static UiTheme _current;

        /// <summary>
        /// Keys are display names, not DevExpress theme names, and a new dictionary is built on
        /// every access.
        /// </summary>
        private static Dictionary<string, UiTheme> UiThemes => new Dictionary<string, UiTheme>
        {
            { "Biały", new UiTheme(Theme.Office2019White,        Brushes.WhiteSmoke) },
            { "Jasny", new UiTheme(Theme.Office2019Colorful,     Brushes.WhiteSmoke) },
            { "Ciemny", new UiTheme(Theme.Office2019DarkGray,     Brushes.DarkGray) },
            { "Czarny", new UiTheme(Theme.Office2019Black,        Brushes.DarkGray) },
            { "Niebieski", new UiTheme(Theme.DeepBlue,        new SolidColorBrush(Color.FromRgb(220, 228, 239)).GetAsFrozen() as Brush) },
        };

        public static UiTheme DefaultTheme => UiThemes["Jasny"];

        /// <summary>
        /// Reading Current resolves a theme, which is the default when there is no WindowHost
        /// instance. Assigning it back writes that theme's name to DevExpress.
        /// </summary>
        public static void Init()
        {
            // setting current property starts applying selected theme
            Current = Current;
        }

        public static UiTheme Current
        {
            get
            {
                // In this case the default is returned without being stored in _current.
                if (WindowHost.Instance == null)
                    return DefaultTheme;

                // The application theme name is matched against each theme's name; an unknown
                // name yields the default theme.
                return _current ?? (_current = GetUiThemeByThemeName(DevExpress.Xpf.Utils.Themes.GlobalThemeHelper.Instance.ApplicationThemeName));
            }

            set
            {
                _current = value;
                DevExpress.Xpf.Utils.Themes.GlobalThemeHelper.Instance.ApplicationThemeName = _current.Theme.Name;
            }
        }

        private static UiTheme GetUiThemeByThemeName(string themeName)
        {
            foreach (var uiTheme in UiThemes.Values)
                if (uiTheme.Theme.Name == themeName)
                    return uiTheme;

            return DefaultTheme;
        }

        /// <summary>
        /// Looks up by display key, unlike GetUiThemeByThemeName, which matches DevExpress theme
        /// names; an unknown key yields the default.
        /// </summary>
        public static UiTheme GetUiTheme(string themeName)
        {
            if (!UiThemes.TryGetValue(themeName, out var res))
                return DefaultTheme;

            return res;
        }

        /// <summary>
        /// Read and written under App.ColorTheme for the logged user. With no user, reads return
        /// the default theme's DevExpress name and writes are dropped.
        /// </summary>
        public static string UserTheme
        {
            get
            {
                var loggedUser = Session.LoggedUser;
                return loggedUser != null ? Setting.GetValue(loggedUser?.Id, AppColorThemeKey, DefaultTheme.Theme.Name) : DefaultTheme.Theme.Name;
            }
            set
            {
                var loggedUser = Session.LoggedUser;
                if (loggedUser == null)
                    return;
                Setting.SetValue(loggedUser?.Id, AppColorThemeKey, value);
            }
        }
    }
}
