using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Picks the display mask of a numeric, date or time column; shown only for those types, it
    /// offers the usual masks of the type and accepts a typed one.
    /// </summary>
    public class MaskControl : UserControl
    {
        private static readonly string[] NumericMasks = { "n0", "n2", "n4", "c2", "p2", "d" };
        private static readonly string[] DateMasks = { "d", "g", "G", "yyyy-MM-dd", "yyyy-MM", "dd.MM.yyyy HH:mm" };
        private static readonly string[] TimeMasks =
            { TimeSpanFormat.HourMinute, TimeSpanFormat.HourMinuteSecond, TimeSpanFormat.DayHourMinuteUnit, TimeSpanFormat.DayHourMinute, TimeSpanFormat.MinuteSecond };

        private readonly ComboBoxEdit _combo = new ComboBoxEdit { IsTextEditable = true, MinWidth = 120 };
        private bool _loading;

        public MaskControl()
        {
            var panel = new DockPanel();
            var label = new TextBlock { Text = "Maska", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
            DockPanel.SetDock(label, Dock.Left);
            panel.Children.Add(label);
            panel.Children.Add(_combo);
            Content = panel;
            Visibility = Visibility.Collapsed;
            _combo.EditValueChanged += (s, e) =>
            {
                if (!_loading)
                    EditValueChanged?.Invoke(this, new MaskChangedEventArgs(e.OldValue as string, e.NewValue as string));
            };
        }

        public event EventHandler<MaskChangedEventArgs> EditValueChanged;

        /// <summary>Shows the masks of dataType with mask selected, or hides the control for other types.</summary>
        public void ShowIfApplicable(string mask, Type dataType)
        {
            var type = Nullable.GetUnderlyingType(dataType) ?? dataType;
            var masks = type == typeof(DateTime) ? DateMasks : type == typeof(TimeSpan) ? TimeMasks : type.IsNumericType() ? NumericMasks : null;
            Visibility = masks == null ? Visibility.Collapsed : Visibility.Visible;
            if (masks == null)
                return;
            _loading = true;
            try
            {
                _combo.ItemsSource = masks;
                _combo.EditValue = mask;
            }
            finally
            {
                _loading = false;
            }
        }
    }
}
