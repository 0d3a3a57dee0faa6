/*
 * Contract for an object filtered through a bar manager; it holds a FilterBase collection and
 * UiFilters and has setters for its data source and filter type.
 */
using DevExpress.Xpf.Bars;
using System.Collections.Generic;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public interface IFilterableObject
    {
        UiBarManager UiBarManager { get; }

        ICollection<FilterBase> Filters { get; set; }

        IEnumerable<UiFilter> UiFilters { get; }
        void SetDataSource(ICollection<UiFilter> uiFilters);

        UiBarManager GetBarManager();
        void SetFilterType(FilterBase preFilter);
    }
}
