/*
 * Builds a non-editable bar combo box in which the user picks which binding a filter uses; the
 * pick is written back to the filter's Binding property.
 */
using Worm.Ui.Core;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using System.Windows.Data;

namespace Worm.Ui.Wpf.UiControls
{
    internal class BindingChooseBarItem : BarEditItem
    {
        private readonly FilterBase _filter;

        public BindingChooseBarItem(FilterBase filter, string barItemName)
        {
            _filter = filter;
            Name = barItemName;
            Content = "według";

            CreateEditSettings();
            SetBinding(EditValueProperty, new Binding("Binding") { Source = _filter });
        }

        private void CreateEditSettings()
        {
            var settings = new FilterComobBoxSettings();
            settings.ItemsSource = _filter.UiFilter.AvalBindings;
            settings.DisplayMember = "Text";
            // Each item shows its Text and carries its Binding as the edit value, which the
            // constructor's binding then ties to the filter's Binding.
            settings.ValueMember = "Binding";
            settings.IsTextEditable = false;
            EditSettings = settings;
        }
    }
}
