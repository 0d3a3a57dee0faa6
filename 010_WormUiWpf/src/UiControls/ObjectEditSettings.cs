/*
 * Button edit settings for a bar item whose value is a database object picked for a filter. On
 * first load, the object is fetched by the id held in the filter's first argument. The button
 * opens a choose window listing objects of the filter's object type. Choosing one sets the item's
 * value and stores, as text in that same first argument, the value of the chosen object's property
 * named by FieldValue. The converter displays a DbObject by its FieldName member and any other
 * value by ToString.
 */
using Worm.Ui.Core;
using DevExpress.Xpf.Editors.Settings;
using System.Windows;
using Worm.Ui.Wpf.Forms;
using DevExpress.Xpf.Bars;
using System;
using System.Windows.Data;

namespace Worm.Ui.Wpf.UiControls
{
    internal class ObjectEditSettings : ButtonEditSettings
    {
        private BarEditItem BarItem => Parent as BarEditItem;

        private bool _isLoaded;
        private readonly FilterBase _filter;
        private Type _objectType;

        public ObjectEditSettings(FilterBase filter)
        {
            _filter = filter;
            IsTextEditable = false;
            Loaded += OnLoaded;
            DefaultButtonClick += OnDefaultButtonClick;
            DisplayTextConverter = new ObjectTextConveter(_filter);
        }

        private Type ObjectType
        {
            get
            {
                // The type is resolved once on first use and cached.
                return _objectType ?? (_objectType = UiHelper.ResolveTypeOrCast(_filter.UiFilter.ObjectType, null));
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, and this flag stops the value from being fetched
            // again each time.
            if (_isLoaded)
                return;

            SetEditValue();
            _isLoaded = true;
        }

        private void OnDefaultButtonClick(object clickSender, RoutedEventArgs clickE)
        {
            var window = new UiChooseWindow(WindowHost.Instance, UiHelper.SelectDbObjects(ObjectType.FullName).Load());
            window.ElementChoosed += (sender, chosen) =>
            {
                SetEditValue(chosen);
                _filter.Arguments[0] = ObjectType.GetProperty(_filter.UiFilter.FieldValue)?.GetValue(chosen, null).ToString();
            };

            // The dialog opens only when the window reports success; otherwise the click does
            // nothing.
            if (!window.Succeed) return;
            window.ShowDialog();
        }

        private void SetEditValue(object context = null)
        {
            // An argument that does not parse as an integer is looked up as id 0.
            object chosen = context ??
                UiHelper.GetDbObject(ObjectType, int.TryParse(_filter.Arguments[0], out int id) ? id : 0);

            // When no object is found, the item keeps its current value.
            if (chosen != null)
                BarItem.EditValue = chosen;
        }
    }

    internal class ObjectTextConveter : IValueConverter
    {
        private readonly FilterBase _filter;

        public ObjectTextConveter(FilterBase filter)
        {
            _filter = filter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DbObject val)
                return TypeHelper.GetMemberValue(val, _filter.UiFilter.FieldName)?.ToString();

            // Null stays null here.
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only; the displayed text is never turned back into an
            // object.
            throw new NotSupportedException();
        }
    }
}
