/*
 * Provides a settings panel for one data grid, with tabs that are filled lazily by their load
 * handlers. Grid-wide options are bindable properties: each setter writes back to the grid's
 * template or view and then calls OnViewHasChanged. Per-column settings are edited for whichever
 * column is selected in the column list: total summaries, mask, progress-bar display, unbound
 * expression and deletion. The panel can also open a calculated-field window and, for
 * DataTable-backed grids, add a global-feature column. The column list is rebuilt whenever the
 * grid's columns change, but only after SubscribeColumnsChanged has been called; the summaries
 * popup shares the OK flag between its open and close handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Mvvm;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using System.Windows.Interactivity;
using DevExpress.Xpf.Printing;
using Worm.Authentication;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    public partial class GridColumnChooserControl : FieldChooserControlBase
    {
        /// <summary>
        /// Summary types offered for every column. Keys must equal SummaryType enum names, because
        /// the current selection is matched against SummaryType.ToString() and the keys are passed
        /// to AddTotalSummary. Values are the display labels.
        /// </summary>
        private static readonly Dictionary<string, string> baseSummTypes = new Dictionary<string, string>
                                                                           {
                                                                               { "Min", "Minimum" },
                                                                               { "Max", "Maksimum"},
                                                                               { "Count", "Licznik"}
                                                                           };
        /// <summary>
        /// Appended to the base summary types only when the column's value type is numeric or
        /// TimeSpan.
        /// </summary>
        private static readonly Dictionary<string, string> numericSummTypes = new Dictionary<string, string>
                                                                              {
                                                                                  { "Sum", "Suma" },
                                                                                  { "Average", "Średnia" }
                                                                              };

        /// <summary>
        /// Display labels mapped to DevExpress filter popup modes; InitColumnTab uses this as the
        /// item source of the filter popup combo.
        /// </summary>
        private static readonly Dictionary<string, FilterPopupMode> filterPopupModes = new Dictionary<string, FilterPopupMode>
        {
            { "Brak", FilterPopupMode.Default },
            { "Lista", FilterPopupMode.List },
            { "Lista wielowybór", FilterPopupMode.CheckedList },
            { "Styl Excela", FilterPopupMode.ExcelSmart }
        };
        /// <summary>
        /// The grid being configured; it is also set as DataContext, so XAML bindings resolve
        /// against it.
        /// </summary>
        private readonly UiDataGridControlBase _dataGrid;
        /// <summary>
        /// Reset when the summaries popup opens and set by its OK button. Closing the popup applies
        /// changes only when this is true, so any other way of closing leaves the grid's summaries
        /// as they were.
        /// </summary>
        private bool _cmbSummariesOkClicked;
        /// <summary>
        /// Set from outside after a column is added. LbxColumnsLoaded rebuilds the column list once
        /// when it is true, then clears it.
        /// </summary>
        public bool ColumnAdded;

        public GridColumnChooserControl(UiDataGridControlBase dataGrid)
        {
            _dataGrid = dataGrid;
            InitializeComponent();
            // Toolbar-action options are shown only when the logged user has a system role and the
            // grid is not a lookup grid.
            gbAllowToolBarActions.Visibility = Session.LoggedUser.IsInSystemRole && !IsLookupView ? Visibility.Visible : Visibility.Collapsed;
            DataContext = _dataGrid;
            // The global-feature button is added only for DataTable grids; its handler reads
            // DataTable columns through IReportControl.
            if (_dataGrid.ItemType == typeof(DataTable))
            {
                mainBar.ItemLinks.Add(btnAddGlobalFeature);
            }
        }

        public bool IsOpen { get; set; }

        public bool IsObjectGrid => !(_dataGrid is IReportControl);

        /// <summary>
        /// Filter editing requires both an object grid and a grid hosted in a window.
        /// </summary>
        public bool AllowEditFilter => IsObjectGrid && _dataGrid.IsWindowHost;

        public bool IsTableView => _dataGrid.GridView is CustomAutoFilterTableView;

        public bool IsTreeView => _dataGrid.GridView is UnTreeListView;

        public bool IsLookupView => _dataGrid is UiDataGridTableLookup;

        /// <summary>
        /// False when the template has no container.
        /// </summary>
        public bool IsReport => _dataGrid.UiGridTemplate.Container?.IsReport ?? false;

        #region global view options

        /// <summary>
        /// Each option in this region reads from the grid's template or view, and its setter writes
        /// back and calls OnViewHasChanged so the grid registers the change. Setters that also
        /// raise PropertyChanged keep XAML bound to that property up to date.
        /// </summary>
        public bool AllowAdd
        {
            get => _dataGrid.UiGridTemplate.AllowAdd;
            set
            {
                _dataGrid.UiGridTemplate.AllowAdd = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(AllowAdd));
            }
        }

        public bool AllowRemove
        {
            get => _dataGrid.UiGridTemplate.AllowRemove;
            set
            {
                _dataGrid.UiGridTemplate.AllowRemove = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public bool ImmediateUpdateAutoFilter
        {
            get => _dataGrid.UiGridTemplate.ImmediateUpdateAutoFilter;
            set
            {
                _dataGrid.UiGridTemplate.ImmediateUpdateAutoFilter = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public bool AutoPopulateColumns
        {
            get => _dataGrid.UiGridTemplate.AutoPopulateColumns;
            set
            {
                _dataGrid.UiGridTemplate.AutoPopulateColumns = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public bool EditInline
        {
            get => _dataGrid.UiGridTemplate.EditInline;
            set
            {
                _dataGrid.UiGridTemplate.EditInline = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(EditInline));
            }
        }

        public bool AllowPreFilter
        {
            // Returns false when the template has no container; the setter expects a container to
            // exist.
            get => _dataGrid.UiGridTemplate.Container?.AllowPreFilter ?? false;
            set
            {
                _dataGrid.UiGridTemplate.Container.AllowPreFilter = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public UiGroupSummaryDisplayMode GroupSummaryDisplayMode
        {
            get => _dataGrid.UiGridTemplate.GroupSummaryDisplayMode;
            set
            {
                _dataGrid.UiGridTemplate.GroupSummaryDisplayMode = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public RowSummaryMode TotalSummaryMode
        {
            get => _dataGrid.UiGridTemplate.TotalSummaryMode;
            set
            {
                _dataGrid.UiGridTemplate.TotalSummaryMode = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public string PreviewFormName
        {
            get => _dataGrid.UiGridTemplate.Preview;
            set
            {
                _dataGrid.UiGridTemplate.Preview = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public DockType PreviewDockType
        {
            get => _dataGrid.UiGridTemplate.PreviewDock;
            set
            {
                _dataGrid.UiGridTemplate.PreviewDock = value;
                _dataGrid.OnViewHasChanged();
            }
        }

        public bool ShowIndicator
        {
            // Stored on the view, not the template. A null view reads as false.
            get => ((ITableView)_dataGrid.GridView)?.ShowIndicator ?? false;
            set
            {
                // The value is only applied when the view is a table view, but OnViewHasChanged is
                // called in every case.
                if (_dataGrid.GridView is ITableView table)
                {
                    table.ShowIndicator = value;
                }
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(ShowIndicator));
            }
        }

        public bool ShowAutoFilterRow
        {
            get => _dataGrid.ShowAutoFilterRow;
            set
            {
                _dataGrid.ShowAutoFilterRow = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(ShowAutoFilterRow));
            }
        }

        public bool MultiRowsSelect
        {
            get => _dataGrid.UiGridTemplate.MultiRowsSelect;
            set
            {
                _dataGrid.UiGridTemplate.MultiRowsSelect = value;
                // Besides storing the flag, this switches the live grid immediately: true gives
                // MultipleRow selection, false gives single Row selection.
                _dataGrid.DataGrid.SelectionMode = value ? MultiSelectMode.MultipleRow : MultiSelectMode.Row;
                _dataGrid.OnViewHasChanged();
            }
        }

        public bool DisableSortOnColumHeaderClick
        {
            get => _dataGrid.UiGridTemplate.DisableSortOnColumHeaderClick;
            set
            {
                _dataGrid.UiGridTemplate.DisableSortOnColumHeaderClick = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(DisableSortOnColumHeaderClick));
            }
        }

        public bool RefreshDataOnNotification
        {
            get => _dataGrid.UiGridTemplate.RefreshDataOnNotification;
            set
            {
                _dataGrid.UiGridTemplate.RefreshDataOnNotification = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(RefreshDataOnNotification));
            }
        }

        public bool ExpandGroupsOnLoad
        {
            get => _dataGrid.UiGridTemplate.ExpandGroupsOnLoad;
            set
            {
                _dataGrid.UiGridTemplate.ExpandGroupsOnLoad = value;
                _dataGrid.OnViewHasChanged();
                OnPropertyChanged(nameof(ExpandGroupsOnLoad));
            }
        }
        #endregion

        /// <summary>
        /// Hands the grid to the base chooser class.
        /// </summary>
        protected override UiGridControl Grid => _dataGrid;

        public GridColumnEx Selected => lbxColumns.SelectedItem as GridColumnEx;

        /// <summary>
        /// The base class works on the selected column through its IField interface.
        /// </summary>
        protected override IField SelectedIField => Selected;

        /// <summary>
        /// Fires on any change to the grid's columns. It rebuilds the list, which selects the first
        /// column, and then refreshes the detail editors; the handler ignores its arguments, so
        /// nulls are passed.
        /// </summary>
        private void ColumnsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitColumnTab();
            LbxColumns_OnSelectedIndexChanged(null, null);
        }

        private void TiFieldsOnLoaded(object sender, RoutedEventArgs e)
        {
            fieldChooserControl.Init(_dataGrid);
        }

        /// <summary>
        /// Fills the column tab on first display and shows details for the first column.
        /// </summary>
        private void TiColumnOnLoadContent(object sender, EventArgs eventArgs)
        {
            InitColumnTab();
            lbxColumns.SelectedIndex = 0;
            LbxColumns_OnSelectedIndexChanged(null, null);
        }

        private void TiColorsOnLoadContent(object sender, EventArgs eventArgs)
        {
            gcfColors.Init(_dataGrid);
        }

        private void TiFiltersOnLoadContent(object sender, EventArgs eventArgs)
        {
            InitFilterTab();
        }

        private void TiGridOnContentLoad(object sender, EventArgs eventArgs)
        {
            // Preview dock choices as display label to DockType pairs.
            cmbPreviewDockType.ItemsSource = new Dictionary<string, DockType>
                                             {
                                                 { "Lewo", DockType.Left },
                                                 { "Góra", DockType.Top },
                                                 { "Prawo", DockType.Right },
                                                 { "Dół", DockType.Bottom }
                                             };

            // Only preview names are listed; the chosen name is stored in the template's Preview.
            cmbPreviewForm.ItemsSource = UserView.LoadPreviews(_dataGrid.ItemType).Select(ct => ct.Name);
        }

        /// <summary>
        /// A new filter editor is created each time this runs. Its Filters is bound through the
        /// grid to the template's container filters, so a replaced template or container is picked
        /// up by the binding path.
        /// </summary>
        private void InitFilterTab()
        {
            var control = new FilterEditorControl(_dataGrid.ItemType, _dataGrid.UiGridTemplate.Container);
            tiFilters.Content = new ScrollViewer
                                {
                                    Content = control,
                                    HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                                };
            control.SetBinding(FilterEditorControl.FiltersProperty,
                               new Binding
                               {
                                   Source = _dataGrid,
                                   Path = new PropertyPath("UiGridTemplate.Container.Filters")
                               });
        }

        /// <summary>
        /// ItemsSource is a lazy OfType query over the grid's columns. Reassigning it and setting
        /// SelectedIndex to 0 resets the selection after adds and deletes.
        /// </summary>
        private void InitColumnTab()
        {
            lbxColumns.ItemsSource = _dataGrid.Columns.OfType<GridColumnEx>();
            lbxColumns.SelectedIndex = 0;
            cmbFilterPopup.ItemsSource = filterPopupModes;
            // Only columns with a known numeric DataType can serve as the progress source.
            cmbProgressPopup.ItemsSource =
                _dataGrid.Columns.OfType<GridColumnEx>()
                .Where(c => c.DataType != null && TypeHelper.IsNumeric(c.DataType));
        }

        /// <summary>
        /// Loads the selected column's settings into the detail editors; nothing happens when no
        /// column is selected.
        /// </summary>
        private void LbxColumns_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            var col = Selected;
            if (col == null)
            {
                return;
            }
            // Hidden first, so it stays collapsed unless the unbound check further down shows it.
            stkUnbounExp.Visibility = Visibility.Collapsed;
            var fieldType = ((IDataColumnInfo)col).FieldType;
            // An object field type falls back to the column's DataType. For example, FieldType
            // object with DataType decimal gives decimal, so Sum and Average are offered.
            var sampleValueType = fieldType == typeof(object) ? col.DataType : fieldType;
            IEnumerable<KeyValuePair<string, string>> summaries = baseSummTypes;
            if (sampleValueType.IsNumericType() || sampleValueType.Is<TimeSpan>())
            {
                summaries = summaries.Concat(numericSummTypes);
            }
            // Materialized once, so the item source and the selection lookup below work on the
            // same pairs.
            var summ = summaries.ToArray();
            cmbSummaries.ItemsSource = summ;
            // Type names of the existing total summaries, e.g. "Min" and "Sum"; null when the
            // column has no TotalSummaries.
            var sumsFormat = col.TotalSummaries?
                             .Select(ts => ts.Item).Select(sumItem => sumItem.SummaryType.ToString())
                             .ToArray();

            // Cleared before the template lookup, so a column without a template entry shows no
            // checked summaries.
            cmbSummaries.SelectedItems.Clear();
            // The template column is matched by Name. Without a match, the mask, db-object,
            // summary, progress and unbound sections are skipped for this column.
            var c = _dataGrid.TemplateColumns.FirstOrDefault(cl => cl.Name == col.Name);
            if (c == null)
            {
                return;
            }
            MaskControl.ShowIfApplicable(c.Mask, sampleValueType);
            dpDbObjectProp.Visibility = c.IsDbObject ? Visibility.Visible : Visibility.Collapsed;
            if (sumsFormat != null)
            {
                foreach (string summary in sumsFormat)
                {
                    // No match yields a default pair whose Key is null. For example, a Sum summary
                    // on a column that is now non-numeric is not offered, so it is not checked.
                    var p = summ.FirstOrDefault(s => s.Key == summary);
                    if (!string.IsNullOrEmpty(p.Key))
                    {
                        cmbSummaries.SelectedItems.Add(p);
                    }
                }
            }

            // The progress box is checked only when a binding is set and the flag is on; otherwise
            // both are reset.
            if (!string.IsNullOrEmpty(col.ProgressBinding) && col.IsProgressBinding)
            {
                cbShowAsProgress.IsChecked = true;
                cmbProgressPopup.EditValue = col.ProgressBinding;
            }
            else
            {
                cbShowAsProgress.IsChecked = false;
                cmbProgressPopup.EditValue = "";
            }

            // The expression editor appears only for unbound columns whose template column is not
            // indexed.
            if (col.UnboundType != UnboundColumnType.Bound && !c.IsIndexed)
            {
                beUnboundColExp.Text = col.UnboundExpression;
                stkUnbounExp.Visibility = Visibility.Visible;
            }

            // The progress option is offered only when the column's DataType is numeric.
            dpShowAsProgress.Visibility = TypeHelper.IsNumeric(Selected.DataType) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BeUnbandColExpDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Once the editor call returns, the text box is refreshed from the column's
            // expression.
            _dataGrid.ShowUnboundExpressionEditor(Parent as Window, Selected);
            beUnboundColExp.Text = Selected.UnboundExpression;
        }

        /// <summary>
        /// Removes the selected columns from both the template and the live grid, asking for
        /// confirmation first. Template entries are matched by column Name.
        /// </summary>
        private void DelColBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var selectedItems = ((ObservableCollection<object>)lbxColumns.SelectedItems).Cast<GridColumn>();
            // The cast result is reused if it is already an array, and copied into one otherwise.
            var gridColumns = selectedItems as GridColumn[] ?? selectedItems.ToArray();
            var count = gridColumns.Length;

            if (count == 0)
            {
                return;
            }
            // With a single column selected, the confirmation shows the column's caption and field
            // name.
            if (count == 1)
            {
                if (UiMessageBox.Show(
                    $"Czy na pewno chcesz usunąć kolumnę '{Selected.HeaderCaption}' {Selected.FieldName}?",
                    "Usuwanie kolumny", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
                _dataGrid.UiGridTemplate.Columns.Remove(
                    _dataGrid.UiGridTemplate.Columns.FirstOrDefault(
                        c => c.Name == Selected.Name));
                _dataGrid.Columns.Remove(Selected);
                _dataGrid.OnViewHasChanged();
            }
            else
            {
                if (UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczone kolumny?",
                                       "Usuwanie kolumn", MessageBoxButton.YesNo,
                                       MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
                foreach (var gridColumn in gridColumns)
                {
                    _dataGrid.UiGridTemplate.Columns.Remove(
                        _dataGrid.UiGridTemplate.Columns.FirstOrDefault(
                            c => c.Name == gridColumn.Name));
                    _dataGrid.Columns.Remove(gridColumn);
                }
                // The grid is notified once, after all removals.
                _dataGrid.OnViewHasChanged();
            }
            // Rebuilds the list so removed columns disappear and the first column is selected.
            InitColumnTab();
        }

        private void CmbSummaries_OnPopupOpened(object sender, RoutedEventArgs e)
        {
            // Cleared on every opening; only a click on OK sets it before the popup closes.
            _cmbSummariesOkClicked = false;
            var okButton = PopupBaseEditHelper.GetOkButton((ComboBoxEdit)sender);
            if (okButton != null)
            {
                okButton.Click += (s, ea) => _cmbSummariesOkClicked = true;
            }
        }

        /// <summary>
        /// Makes the grid's total summaries for the selected column match the checked types. The
        /// live column is looked up by Name because AddTotalSummary needs its UiColumn and
        /// DataType.
        /// </summary>
        private void CmbSummaries_OnPopupClosed(object sender, ClosePopupEventArgs e)
        {
            if (!_cmbSummariesOkClicked)
            {
                return;
            }
            if (!(_dataGrid.Columns.FirstOrDefault(uc => uc.Name == Selected.Name) is GridColumnEx col))
            {
                return;
            }
            var selectedSummaries = cmbSummaries.SelectedItems.OfType<KeyValuePair<string, string>>().Select(it => it.Key).ToArray();

            var columnSummaries = _dataGrid.TotalSummary.Cast<GridSummaryItem>()
                                           .Where(ts => ts.FieldName == Selected.FieldName).ToArray();
            // Summaries whose type is no longer checked are removed. For example, with existing
            // Min and Sum and checked Sum and Count, Min is removed.
            foreach (var gridSummaryItem in columnSummaries.Where(cs => !selectedSummaries.Contains(cs.SummaryType.ToString()))
                                                           .ToArray())
            {
                _dataGrid.TotalSummary.Remove(gridSummaryItem);
            }
            // A checked type is added only if no existing summary type name contains it. In the
            // same example Count is added and Sum is kept.
            foreach (var summaryType in selectedSummaries.Where(ss => columnSummaries.All(cs => !cs.SummaryType.ToString().Contains(ss))))
            {
                _dataGrid.AddTotalSummary(col.UiColumn, col.DataType, summaryType);
            }
        }

        private void BtnShowAddUnbounCol_OnClick(object sender, RoutedEventArgs e)
        {
            // The window is owned by the panel's parent window when that parent is a Window.
            var window = new NewCalculatedFieldWindow(_dataGrid)
                         {
                             Owner = Parent as Window
                         };
            window.ShowDialog();
            // After the dialog closes, the FilterEditorControl items among the tab items are
            // disabled.
            foreach (var filterEditorControl in tabControl.Items.OfType<FilterEditorControl>())
            {
                filterEditorControl.IsEnabled = false;
            }
        }

        /// <summary>
        /// Stores the new mask on the template column, reapplies it to the grid column and updates
        /// the summary formats to match.
        /// </summary>
        private void Mask_OnEditValueChanged(object sender, MaskChangedEventArgs e)
        {
            var gridColumn = Selected;
            if (gridColumn == null)
            {
                return;
            }
            var c = _dataGrid.TemplateColumns.FirstOrDefault(cl => cl.Name == gridColumn.Name);
            if (c == null)
            {
                return;
            }
            var val = e.NewValue;
            c.Mask = val;
            gridColumn.SetMask();
            UpdateTotoalSummary(gridColumn, val);
        }

        /// <summary>
        /// Keeps each total summary's display prefix and replaces only its mask part; a column
        /// without summaries is left as it is.
        /// </summary>
        private static void UpdateTotoalSummary(GridColumn gridColumn, string mask)
        {
            var summaries = gridColumn.TotalSummaries;
            if (summaries == null) return;

            foreach (var summary in summaries.Select(s => s.Item))
            {
                var prefix = summary.DisplayFormat.GetPrefixAndMask().Item1;
                UiDataGridControlBase.SetDisplayFormat(summary, prefix, mask);
            }
        }

        /// <summary>
        /// Rebuilds the list only when ColumnAdded has been set since the last load.
        /// </summary>
        private void LbxColumnsLoaded(object sender, RoutedEventArgs e)
        {
            if (!ColumnAdded)
            {
                return;
            }
            InitColumnTab();
            ColumnAdded = false;
        }

        private void CmbColumnChooser_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (cmbColumnChooser.SelectedItem == null)
            {
                return;
            }
            var val = (EnumMemberInfo)cmbColumnChooser.SelectedItem;
            // Lookup settings are shown only for the List chooser type.
            spLookUpSettings.Visibility = (UiColumnChooserType)val.Id == UiColumnChooserType.List
                                              ? Visibility.Visible
                                              : Visibility.Collapsed;
        }

        private void BtnSummariesFormatOnClick(object sender, RoutedEventArgs e)
        {
            _dataGrid.GridControl.View.ShowTotalSummaryEditor(Selected);
        }

        /// <summary>
        /// Asks for a global feature definition and a key column, then adds a column bound to that
        /// feature. Only features whose ObjectType is GlobalFeature, and only int or string
        /// DataTable columns, are offered.
        /// </summary>
        private void BtnShowAddGlobalFeature_OnClick(object sender, ItemClickEventArgs e)
        {
            var cmb = new ComboBoxEdit
                      {
                          Width = 200,
                          ItemsSource =
                              DbObject<FeatureDef>.Where(fd => fd.ObjectType == typeof(GlobalFeature)).Load(),
                          DisplayMember = nameof(FeatureDef.Shortcut),
                          IsTextEditable = false,
                          Margin = new Thickness(2)
                      };
            var cmb2 = new ComboBoxEdit
                       {
                           Width = 200,
                           ItemsSource = ((IReportControl)_dataGrid).DataTable.Columns.OfType<DataColumn>().Where(dc => dc.DataType == typeof(int) || dc.DataType == typeof(string)),
                           DisplayMember = nameof(DataColumn.ColumnName),
                           IsTextEditable = false,
                           Margin = new Thickness(2)
                       };
            // Both combos are shown inside the message box; anything other than OK cancels.
            if (UiMessageBox.Show(@"Wybierz nazwę cechy oraz kolumnę klucz",
                                  @"Dodaj cechę globalną",
                                  MessageBoxButton.OKCancel, MessageBoxImage.Information,
                                  new[]
                                  {
                                      cmb, cmb2
                                  }, true) != MessageBoxResult.OK)
            {
                return;
            }
            // Each selection is checked separately so the error names whichever one is missing.
            if (!(cmb.EditValue is FeatureDef f))
            {
                UiMessageBox.Show(@"Nie wybrano cechy", @"Brak cechy", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!(cmb2.EditValue is DataColumn dc))
            {
                UiMessageBox.Show(@"Nie wybrano kolumny klucz", @"Brak klucza", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The binding indexes Features by the feature's shortcut, and FeatureKey holds the
            // name of the key column. The column is created in the grid first, then recorded in
            // the template.
            var column = new Column
                          {
                              Binding = $"Features[{f.Shortcut}].Value",
                              Text = f.Shortcut,
                              FeatureKey = dc.ColumnName
                          };
            _dataGrid.CreateGridControlColumn(column);
            _dataGrid.UiGridTemplate.Columns.Add(column);
        }

        private void CmbColumnPopup_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var cmb = sender as ComboBoxEdit;
            // The template column is matched on the selected column's Name; when nothing matches,
            // nothing is stored.
            if (!(_dataGrid.UiGridTemplate.Columns.FirstOrDefault(uc => uc.Name == Selected?.Name) is Column
                    uiColumn))
            {
                return;
            }
            // A cleared combo stores null as ProgressBinding.
            uiColumn.ProgressBinding = cmb?.EditValue?.ToString();
        }



        private void CbShowAsProgress_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The checkbox value is written straight to the selected column; the cast expects a
            // non-null bool.
            Selected.IsProgressBinding = (bool) e.NewValue;
        }

        /// <summary>
        /// Removing before adding leaves one subscription even when this is called repeatedly.
        /// </summary>
        public void SubscribeColumnsChanged()
        {
            _dataGrid.Columns.CollectionChanged -= ColumnsOnCollectionChanged;
            _dataGrid.Columns.CollectionChanged += ColumnsOnCollectionChanged;
        }
    }
}
