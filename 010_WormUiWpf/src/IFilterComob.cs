/*
 * Contract for a filter combo box with an items source, a UiFilter, a selection that may hold
 * several items, and a call that selects every item.
 */
using System.Collections.Generic;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf
{
    public interface IFilterComob
    {
        bool MultiChoose { get; set; }
        object ItemsSource { get; set; }
        int SelectedIndex { get; set; }
        UiFilter Filter { get; set; }
        IEnumerable<object> Selected { get; }
        void SelectAllItems();
    }
    
}
