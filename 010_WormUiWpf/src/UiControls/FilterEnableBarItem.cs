/*
 * Check item in a filter bar that switches a filter on or off. Its starting state and icon come
 * from the filter. When the filter can be changed, each toggle does three things: it enables or
 * disables the bar's links carrying the given edit item name, sets the filter's IsEnabled to match
 * and swaps the icon. SetBar must be called first, because toggles made before it are ignored.
 */
using System.Linq;
using System.Windows.Media;
using Worm.Ui.Core;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.UiControls
{
    internal class FilterEnableBarItem : BarCheckItem
    {
        private readonly FilterBase _filter;
        private Bar _bar;
        private readonly string _editItemName;
        private static readonly ImageSource enabledIcon = WpfProvider.GetResImage("filterChecked");
        private static readonly ImageSource disabledIcon = WpfProvider.GetResImage("filterDelete");

        public FilterEnableBarItem(FilterBase filter, string barItemName)
        {
            _filter = filter;
            _editItemName = barItemName;
            Content = "Włącz/wyłącz filtr";
            Glyph = filter.IsEnabled ? enabledIcon : disabledIcon;
            IsChecked = filter.IsEnabled;
            // If the filter cannot be changed, no handler is attached, so checking the item leaves
            // the filter as it is.
            if (filter.UiFilter.CanBeChanged())
                CheckedChanged += OnSwitchFilterCheckedChanged;
        }

        internal void SetBar(Bar bar)
        {
            _bar = bar;
        }

        private void OnSwitchFilterCheckedChanged(object se, ItemClickEventArgs a)
        {
            if (_bar == null)
                return;

            var check = se as BarCheckItem;
            if (check != null)
            {
                var links = _bar.ItemLinks.OfType<BarItemLink>().Where(il =>
                        !(il is BarCheckItemLink) && il.BarItemName == _editItemName);

                foreach (var link in links)
                {
                    var enabled = check.IsChecked.GetValueOrDefault();
                    link.Item.IsEnabled = enabled;
                    // The filter state and glyph are set inside the loop, so if no link matches
                    // they stay unchanged.
                    _filter.IsEnabled = enabled;
                    check.Glyph = enabled ? enabledIcon : disabledIcon;
                }
            }
        }
    }
}
