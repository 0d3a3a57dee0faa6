/*
 * Apply button for a filterable control's bar. Under a wait window, it copies each bar filter's
 * current editor state into the matching UI filter and then reloads the control's data with all UI
 * filters. For each bar filter, the filter type is set first. Dates are then read from the period
 * control whose name matches the filter's UI name. Finally Binding, IsEnabled and Expression are
 * copied onto the UI filter with the same Name and Type.
 */
using System.Collections.Generic;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using DevExpress.Xpf.Bars;
using System.Linq;

namespace Worm.Ui.Wpf.UiControls
{
    internal class SubmitBarItem : BarButtonItem
    {
        public const string ButtonName = "btnZastosuj";
        private readonly IFilterableObject _control;

        public SubmitBarItem(IFilterableObject control)
        {
            _control = control;
            Name = ButtonName;
            Content = "Zastosuj";
            Glyph = WpfProvider.GetResImage("filterShow");
            ItemClick += OnClick;
        }

        private void OnClick(object se, ItemClickEventArgs a)
        {
            WaitWindow.BeginLongOperation("Ładowanie danych", true);
            ICollection<FilterBase> preFilters = _control.Filters;
            UiFilter[] filters = _control.UiFilters as UiFilter[] ?? _control.UiFilters.ToArray();

            // Filters that are not bar filters are passed to the data source as they are.
            foreach (var preFilter in preFilters.Where(f => f.IsBarFilter))
            {
                _control.SetFilterType(preFilter);

                if (preFilter is PeriodFilter periodFilter)
                {
                    var ctrl = GetPeriodBarControl(preFilter);
                    if (ctrl != null)
                    {
                        // The typed period is split into the filter's date arguments, and the
                        // editor text is then replaced by the filter's own display text.
                        preFilter.Arguments = DateParser.SplitPeriodDates(ctrl.periodEdit.Text);
                        ctrl.periodEdit.Text = periodFilter.DisplayText;
                    }
                }

                // Other filters on DatePeriod fields, shown with a period control of their own, read
                // the text the same way but leave it as typed.
                if (!(preFilter is PeriodFilter) && preFilter.FieldType == typeof(DatePeriod))
                {
                    var ctrl = GetPeriodBarControl(preFilter);
                    if (ctrl != null)
                        preFilter.Arguments = DateParser.SplitPeriodDates(ctrl.periodEdit.Text);
                }

                // A bar filter with no UI filter of the same Name and Type changes nothing in what
                // SetDataSource receives.
                var filter = filters.FirstOrDefault(fl => fl.Name == preFilter.Name &&
                        fl.Type == preFilter.Type);

                if (filter != null)
                {
                    filter.Binding = preFilter.Binding;
                    filter.IsEnabled = preFilter.IsEnabled;
                    filter.Expression = preFilter.Expression;
                }
            }

            _control.SetDataSource(filters);
            WaitWindow.EndLongOperation();
        }

        private PeriodBarControl GetPeriodBarControl(FilterBase preFilter)
        {
            // Searches the visual tree under the control's bar manager and returns the first
            // period control whose ControlName equals the filter's UI name, or null if there is
            // none.
            return WpfProvider.FindVisualChildren<PeriodBarControl>(_control.UiBarManager).FirstOrDefault(kl =>
                kl.ControlName == preFilter.UiFilter.Name);
        }
    }
}
