/*
 * Lets the user edit a grid template's formatting rules in a DataGrid bound to a working copy.
 * After each row edit or collection change, that copy is written back to the template. Init has to
 * be called first; until then Store does nothing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// Edits the grid's row colouring rules (expression, background and text colour, priority);
    /// every change is written to the template and marks the view changed.
    /// </summary>
    public class GridColorsControl : UserControl
    {
        private readonly DataGrid _rules = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = true, CanUserDeleteRows = true };
        private UiDataGridControlBase _dataGrid;
        private ObservableCollection<FormattingRule> _items;

        public GridColorsControl()
        {
            _rules.Columns.Add(new DataGridTextColumn { Header = "Warunek", Binding = new System.Windows.Data.Binding("Expression"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            _rules.Columns.Add(new DataGridTextColumn { Header = "Tło", Binding = new System.Windows.Data.Binding("BackgroundColor") });
            _rules.Columns.Add(new DataGridTextColumn { Header = "Tekst", Binding = new System.Windows.Data.Binding("ForegroundColor") });
            _rules.Columns.Add(new DataGridTextColumn { Header = "Priorytet", Binding = new System.Windows.Data.Binding("Priority") });
            // RowEditEnding fires before the row's edit is committed, so Store is queued on the
            // dispatcher to run after the new values reach the items.
            _rules.RowEditEnding += (s, e) => Dispatcher.BeginInvoke(new System.Action(Store));
            Content = _rules;
        }

        public void Init(UiDataGridControlBase dataGrid)
        {
            _dataGrid = dataGrid;
            _items = new ObservableCollection<FormattingRule>(dataGrid.UiGridTemplate.FormattingRules);
            _items.CollectionChanged += (s, e) => Store();
            _rules.ItemsSource = _items;
        }

        private void Store()
        {
            if (_dataGrid == null)
                return;
            var rules = _dataGrid.UiGridTemplate.FormattingRules;
            rules.Clear();
            // The template's list is replaced as a whole; rules with an empty Expression, such as
            // a freshly added blank row, are left out.
            rules.AddRange(_items.Where(r => !string.IsNullOrEmpty(r.Expression)));
            _dataGrid.OnViewHasChanged();
        }
    }
}
