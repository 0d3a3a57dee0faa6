/*
 * Lets the user inspect and edit the fields of one pivot grid. Selecting a field in a list fills
 * detail panels for summary, date grouping, unbound expression and format mask, and buttons delete
 * fields or open NewCalculatedFieldWindow. Deletions and format changes write to two places kept
 * in step: the grid template's field list, matched by Name, and the grid's live Fields collection.
 * The _initComplited flag gates the selection and allowed-areas handlers. It stays false during
 * construction and is cleared while a handler or a deletion rewires the list, so the events those
 * changes raise are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.PivotGrid;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    public sealed partial class PivotFieldChooserControl : FieldChooserControlBase
	{
        public PivotFieldChooserControl(UiPivotGridBaseControl pivotGrid)
        {
            // DataContext is set before InitializeComponent, so XAML bindings see the grid from
            // the start, and the same grid is kept in _uiPivotGrid.
            this.DataContext = _uiPivotGrid = pivotGrid;
            
			InitializeComponent();

            #region Init
            InitTreeList();
            InitPivotFieldTab();
            InitFilterTab();
            #endregion
            // Set only after the Init calls, so the SelectedIndex changes made by
            // InitPivotFieldTab above do not run the selection handler.
            _initComplited = true;
            // Only the first Loaded event acts: it selects the first field and calls the selection
            // handler directly to fill the panels. Later Loaded events return at once.
            this.Loaded += (se, e) =>
            {
                if (_firstLoaded)
                    return; 
                lbxFields.SelectedIndex = 0;
                LbxFieldSelectedIndexChanged(null, null);
                _firstLoaded = true;
            };
		}

        private readonly UiPivotGridBaseControl _uiPivotGrid;
        private bool _initComplited;

        public bool IsObjectGrid => !(_uiPivotGrid is IReportControl);

        public bool AllowCellEditing
        {
            get { return _uiPivotGrid.UiPivotGridTemplate.AllowCellEditing; }
            set
            {
                _uiPivotGrid.UiPivotGridTemplate.AllowCellEditing = value;
                _uiPivotGrid.OnViewHasChanged();
            }
        }

        public LazyFilterPivotGridField SelectedField => (LazyFilterPivotGridField)lbxFields.SelectedItem;

        protected override UiGridControl Grid => _uiPivotGrid;

        protected override IField SelectedIField => SelectedField;

		public bool FixedRowHeaders
		{
			get { return _uiPivotGrid.UiPivotGridTemplate.FixedRowHeaders; }
			set
			{
				_uiPivotGrid.UiPivotGridTemplate.FixedRowHeaders = value;
                _uiPivotGrid.OnViewHasChanged();
			}
		}

        public bool AllowShowRowTotals => _uiPivotGrid.PivotGridControl.RowTotalsLocation != FieldRowTotalsLocation.Tree;

        public FieldRowTotalsLocation RowTotalsLocation
        {
            get { return _uiPivotGrid.PivotGridControl.RowTotalsLocation; }
            // The Tree location forces ShowRowTotals to true. AllowShowRowTotals is derived from
            // this value, so its change is raised whatever value was set.
            set
            {
                _uiPivotGrid.PivotGridControl.RowTotalsLocation = value;
                if (value == FieldRowTotalsLocation.Tree)
                {
                    _uiPivotGrid.PivotGridControl.ShowRowTotals = true;
                }
                OnPropertyChanged(nameof(AllowShowRowTotals));
            }
        }

        #region PivotInit
        private void InitFilterTab()
        {
            // The filter tab is built only when filter adding is allowed, the grid is hosted in a
            // window, and the grid is not an IReportControl.
            if (!_uiPivotGrid.UiPivotGridTemplate.AllowFilterAdding || !_uiPivotGrid.IsWindowHost || _uiPivotGrid is IReportControl)
                return;

            var control = new FilterEditorControl(_uiPivotGrid.ItemType, _uiPivotGrid.UiPivotGridTemplate.Container);
            // The editor is bound by path through the grid, so it follows
            // UiPivotGridTemplate.Container.Filters.
            control.SetBinding(FilterEditorControl.FiltersProperty, new System.Windows.Data.Binding
            {
                Source = _uiPivotGrid,
                Path = new PropertyPath("UiPivotGridTemplate.Container.Filters")
            });
            if (tabControl != null)
            {
                var item = new DXTabItem
                {
                    Header = "Filtry",
                    AllowHide = DevExpress.Utils.DefaultBoolean.True,
                    Content = new System.Windows.Controls.ScrollViewer()
                    {
                        VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
                        HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled,
                        Content = control
                    }

                };

                tabControl.Items.Add(item);
            }
        }

        private void InitTreeList()
        {
            if (_uiPivotGrid.PivotGridControl.DataSource == null)
                return;
            fieldChooserControl.Init(_uiPivotGrid);
        }

        private void InitPivotFieldTab(bool refreshFields = true)
        {
            if (!refreshFields)
                return;
            // Clearing ItemsSource before reassigning it makes the list rebuild from
            // _uiPivotGrid.Fields. Selecting -1 and then 0 makes index 0 a real change, so
            // selection is raised even when the first item was already selected.
            lbxFields.ItemsSource = null;
            lbxFields.ItemsSource = _uiPivotGrid.Fields;
            lbxFields.SelectedIndex = -1;
            lbxFields.SelectedIndex = 0;
        }
        #endregion

        #region events
        private void LbxFieldSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (!_initComplited)
                return;

            // Cleared while the panels are updated, so events raised by these changes do not
            // re-enter handlers that check the flag.
            _initComplited = false;

            var field = SelectedField;

            if (field != null)
            {
                // All optional panels start collapsed, and only those matching the field are shown
                // again below.
                stkGroupInterval.Visibility = stkUnbounExp.Visibility = Visibility.Collapsed;

                var col = _uiPivotGrid.UiPivotGridTemplate.Fields.FirstOrDefault(cl=>cl.Name == field.Name);

                // The data type comes from the item type of the grid's data source. A null type
                // leaves only the unbound-expression panel possible.
                var type = _uiPivotGrid.PivotGridControl.DataSource.GetGenericObjectType();
                var dataType = _uiPivotGrid.GetFieldDataType(type, field);
                GbxSummary.Visibility = stkGroupInterval.Visibility = Visibility.Collapsed;

                if (dataType != null)
                {
                    MaskControl.ShowIfApplicable(field.UiField.FormatString, dataType);

                    // Numeric fields show the summary box and DateTime fields show the
                    // group-interval panel; other types show neither.
                    if (dataType.IsNumericType())
                    {
                        GbxSummary.Visibility = Visibility.Visible;
                    } 
                    else if (dataType.Is<DateTime>())
                    {
                        stkGroupInterval.Visibility = Visibility.Visible;
                    }
                } 

                // The expression panel needs a template entry with the same Name, an unbound
                // field, and a binding that is not a feature binding.
                if (col != null && field.UnboundType != FieldUnboundColumnType.Bound && !col.Binding.IsFeatureBinding())
                {
                    beUnboundColExp.Text = field.UnboundExpression;
                    stkUnbounExp.Visibility = Visibility.Visible;
                }
            }

            _initComplited = true;
        }

        private void CmbAllowedAreasEditValueChanged(object sender,
            DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (!_initComplited)
                return;

            var areaCmb = FieldAreasConverter.Aggregate(e.NewValue);

            // FieldArea is mapped to FieldAllowedAreas by its name. If the name does not parse,
            // prevAreaCmb stays 0 and the check below never prompts.
            Enum.TryParse(SelectedField.Area.ToString(), out FieldAllowedAreas prevAreaCmb);

            // True when the new set drops the current area. With current RowArea and new
            // DataArea|ColumnArea, the AND gives 0, not RowArea, so the user is asked.
            if ((prevAreaCmb & areaCmb) != prevAreaCmb)
            {
                var result = UiMessageBox.Show("Aktualne ustawienia dostępnych obszarów dla pola ('" +
                                          SelectedField.Caption + "' - '" + SelectedField.FieldName +
                                          "')\n" +
                                          "nie zezwalają bieżącemu polu na pozostanie w swoim obszarze.\n" +
                                          "Czy chcesz aby pole pozostało w swoim obszarze?\n" +
                                          "Uwaga! W przeciwnym wypadku pole zostanie usunięte.",
                    "Dostępne obszary", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                switch (result)
                {
                    // Yes keeps the field: its current area is ORed back in and Visible is cycled
                    // off and on. The combo box then rereads its bound value, so it shows the
                    // widened set.
                    case MessageBoxResult.Yes:
                    {
                        areaCmb = areaCmb | prevAreaCmb;
                        SelectedField.AllowedAreas = (UiAllowedAreas)areaCmb;

                        SelectedField.Visible = false;
                        SelectedField.Visible = true;
                        ((DevExpress.Xpf.Editors.ComboBoxEdit)sender).GetBindingExpression(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty)?.UpdateTarget();
                    };
                        break;
                    // No removes the field from the template, matched by Name, and from the grid's
                    // Fields. Cancel changes nothing here.
                    case MessageBoxResult.No:
                    {
                        var dsColOld = _uiPivotGrid.UiPivotGridTemplate.Fields
                            .FirstOrDefault(c => c.Name == SelectedField.Name);

                        _uiPivotGrid.UiPivotGridTemplate.Fields.Remove(dsColOld);
                        _uiPivotGrid.Fields.Remove(SelectedField);
                        break;
                    }
                }

                // Runs for every answer, rebuilding the list and reselecting the first field.
                InitPivotFieldTab();
            }
        }

        private void BtnDelFieldClick(object sender, RoutedEventArgs e)
        {
            // The selection is copied into an array, so the count and the loop work on a fixed
            // snapshot while fields are removed.
            var selectedFields = lbxFields.SelectedItems.Cast<PivotGridField>();
            var array = selectedFields as PivotGridField[] ?? selectedFields.ToArray();
            var len = array.Length;
            if (len == 0)
                return;

            // Kept false through removal and the list rebuild, so selection changes do not run the
            // detail handler. Each early return sets it back to true.
            _initComplited = false;
            if (len == 1)
            {
                if (UiMessageBox.Show($"Czy na pewno chcesz usunąć pole '{SelectedField.Caption}' {SelectedField.FieldName}?",
                    "Usuwanie pola", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    _initComplited = true;
                    return;
                }
                _uiPivotGrid.UiPivotGridTemplate.Fields.Remove(_uiPivotGrid.UiPivotGridTemplate.Fields.FirstOrDefault(c => c.Name == SelectedField.Name));
                _uiPivotGrid.Fields.Remove(SelectedField);
                _uiPivotGrid.OnViewHasChanged();
            }
            else
            {
                if (UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczone pola?", "Usuwanie pól",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    _initComplited = true;
                    return;
                }
                // Each field is removed by Name from the template and from the grid's Fields, and
                // OnViewHasChanged is called once after the loop.
                foreach (var field in array)
                {
                    _uiPivotGrid.UiPivotGridTemplate.Fields.Remove(
                        _uiPivotGrid.UiPivotGridTemplate.Fields.FirstOrDefault(c => c.Name == field.Name));
                    _uiPivotGrid.Fields.Remove(field);
                }
                _uiPivotGrid.OnViewHasChanged();
            }

            // The list is rebuilt and the guard reopened, then the handler is called directly so
            // the panels show the new first field.
            InitPivotFieldTab();
            _initComplited = true;
            LbxFieldSelectedIndexChanged(null, null);
        }

        private void BtnShowAddUnbounField_OnClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            var window = new NewCalculatedFieldWindow(_uiPivotGrid);
            window.Owner = this.Parent as Window;
            window.ShowDialog();
        }

        private void BeUnbandColExpDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            _uiPivotGrid.ShowUnboundExpressionEditor(Parent as Window, SelectedField);
            // The text box is refreshed from the field after the expression editor returns.
            beUnboundColExp.Text = SelectedField.UnboundExpression;
        }

        private void Mask_OnEditValueChanged(object sender, MaskChangedEventArgs e)
        {
            var field = SelectedField;
            if (field == null)
                return;
            // A format change applies only to fields that have a template entry with the same
            // Name.
            var col = _uiPivotGrid.UiPivotGridTemplate.Fields.FirstOrDefault(cl => cl.Name == field.Name);
            if (col == null)
                return;

            var value = e.NewValue;

            // The template entry and the live field's cell and value formats get the same string,
            // so they stay in step.
            col.FormatString = value;

            field.CellFormat = field.ValueFormat = value;
        }
        #endregion
    }
}
