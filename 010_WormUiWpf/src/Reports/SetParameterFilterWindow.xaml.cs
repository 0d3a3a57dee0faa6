/*
 * Builds a dialog with one labelled editor for each parameter filter of an analysis report, with
 * filters sharing a Binding collapsed into one, and writes the edited values back into those
 * filters when the user confirms. InternalConstruct picks the editor kind from the pre-filter's
 * field type and the filter's ValuesType, tags each editor with its Binding, and keeps it in
 * _lControls, where later lookups find it by that tag. Combo boxes fed by a query re-run it on
 * focus after replacing @name placeholders with the current values of other editors, so their
 * choices follow earlier inputs. Dictionary-typed filters share cached dictionaries and items:
 * picking a key rebinds sibling editors to that item's values, and those items are saved together
 * with the filters on OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using DevExpress.Xpf.Editors;

using Worm.Features;
using Worm.Ui.Core;
using RowDefinition = System.Windows.Controls.RowDefinition;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Reports;
/// <summary>
/// Interaction logic for SetParameterFilterWindow.xaml
/// </summary>
public partial class SetParameterFilterWindow : UiBaseWindow
{
    /// <summary>
    /// The report supplies both the filters and the data sets that editor queries run against.
    /// </summary>
    private readonly UiAnalysisReportControl _analysisReport;
    private readonly IEnumerable<DataSet> _dataSets;
    private static readonly Thickness controlMargin = new(0, 2, 0, 2);

    /// <summary>
    /// Editors in creation order; SetFilterValues and the dictionary rebinding find them by their
    /// Tag.
    /// </summary>
    private readonly List<BaseEdit> _lControls = new();
    /// <summary>
    /// Dictionaries cached by FieldName; GetComboBoxValues fills this, and the key-selection
    /// handler reads it.
    /// </summary>
    private readonly Dictionary<string, Core.Dictionary> _dictionaries = new();
    /// <summary>
    /// Dictionary items cached by key so that the same instance stays bound to editors and is saved
    /// on OK.
    /// </summary>
    private readonly Dictionary<string, DictionaryItem> _dictionaryItems = new();
    /// <summary>
    /// Grid row for the next label/editor pair; it advances only when an editor was actually
    /// created.
    /// </summary>
    private int _currentRowIndex;

    private SetParameterFilterWindow(Window owner) : base("InputParameterWindow", owner)
    {
        InitializeComponent();
    }

    /// <summary>
    /// _dataSets must be set before InternalConstruct, because building advanced-search and
    /// data-table combos already resolves data sets through GetDataSet.
    /// </summary>
    public SetParameterFilterWindow(Window owner, UiAnalysisReportControl analysisReport) : this(owner)
    {
        _analysisReport = analysisReport;
        Title += _analysisReport.Name;

        _dataSets = _analysisReport.DataSets;

        InternalConstruct();
    }

    /// <summary>
    /// Read from the report on each access, so the values written by SetFilterValues land on the
    /// report's own filter objects.
    /// </summary>
    private IEnumerable<UiFilter> ParameterFilters => _analysisReport.ParameterFilters;

    private void InternalConstruct()
    {
        _currentRowIndex = 0;
        // Filters are made distinct by Binding, so two filters sharing a binding produce one row,
        // which shows the first filter's text and description.
        foreach (var filter in ParameterFilters.Distinct(new UiFilterBindingComparer()))
        {
            // Each new row goes in at index 0, so any rows already defined in the grid move below
            // the generated parameter rows.
            grdParams.RowDefinitions.Insert(0,
                new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

            var lbl = new Label
            {
                Content = filter.Text,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                ToolTip = filter.Description
            };

            BaseEdit editor = null;

            // A pre-filter that is not a ParameterFilter fails this cast; a null one is skipped,
            // and no row content is added for it.
            var pf = (ParameterFilter)filter.CreatePreFilter();
            if (pf is not null)
            {
                if (pf.FieldType == typeof(bool))
                {
                    editor = new CheckEdit
                    {
                        Tag = filter.Binding,
                        Margin = controlMargin,
                        EditValue = GetFilterValue(pf)
                    };
                }
                else if (pf.FieldType == typeof(string))
                {
                    editor = AddTextFilter(pf, filter.AllowMultiChoose);
                }
                else if (pf.FieldType == typeof(int) || pf.FieldType == typeof(decimal))
                {
                    // Numeric fields: Constants gives a single-choice combo, DataTable gives
                    // either the advanced search or a query-fed combo, and any other values type
                    // gives a spin edit that allows fractions only for decimal.
                    switch (filter.ValuesType)
                    {
                        case ValuesType.Constants:
                            editor = AddComboValues(pf, false, false);
                            break;
                        case ValuesType.DataTable:
                                editor = filter.UseAdvancedSearch
                                    ? AddAdvanecedSearch(filter)
                                    : AddComboValues(pf, false, true);
                                break;
                        default:
                            editor = AddSpinEdit(pf, pf.FieldType == typeof(decimal));
                            break;
                    }
                }
                else if (pf.FieldType == typeof(DateTime))
                {
                    // If the stored default cannot be converted to DateTime, the editor starts at
                    // today's date.
                    editor = new DateEdit
                    {
                        Tag = filter.Binding,
                        EditValue = GetFilterValue(pf, DateTime.Now.Date),
                        Margin = controlMargin
                    };
                }
                // Field types other than bool, string, int, decimal and DateTime get no editor, so
                // their label is not added either.
                if (editor is not null)
                {
                    editor.ToolTip = filter.Description;
                    _lControls.Add(editor);
                    Grid.SetRow(lbl, _currentRowIndex);
                    grdParams.Children.Add(lbl);

                    Grid.SetColumn(editor, 1);
                    Grid.SetRow(editor, _currentRowIndex);
                    grdParams.Children.Add(editor);

                    _currentRowIndex++;
                }
            }
        }
    }

    /// <summary>
    /// isMultiLine carries the filter's AllowMultiChoose flag and only decides whether the combo
    /// shows checked items.
    /// </summary>
    private BaseEdit AddTextFilter(ParameterFilter filter, bool isMultiLine)
    {
        BaseEdit parEditCtr;
        var uiFilter = filter.UiFilter;
        switch (uiFilter.ValuesType)
        {
            case ValuesType.DataTable:
                parEditCtr = uiFilter.UseAdvancedSearch
                    ? AddAdvanecedSearch(uiFilter)
                    : AddComboValues(filter, isMultiLine, true);
                break;
            case ValuesType.Constants:
                parEditCtr = AddComboValues(filter, isMultiLine);
                break;
            case ValuesType.Dictionary:
                // With this FieldValue the filter acts as the dictionary key selector: its combo
                // lists the dictionary keys. The other dictionary filters become text edits that
                // receive bindings from it.
                if (uiFilter.FieldValue == "Klucz")
                {
                    parEditCtr = AddComboValues(filter, false);
                    ((ComboBoxEdit)parEditCtr).SelectedIndexChanged += MulitValue_OnSelectedIndexChanged;
                    var keyEdit = parEditCtr;
                    // Running the handler once on Loaded binds the sibling editors to the
                    // initially selected key without waiting for a user change.
                    keyEdit.Loaded += (sender, e) => MulitValue_OnSelectedIndexChanged(keyEdit, null);
                }
                else
                {
                    parEditCtr = AddTextEdit(filter);
                }
                break;
            default:
                parEditCtr = AddTextEdit(filter);
                break;
        }

        return parEditCtr;
    }

    /// <summary>
    /// Rebinds every other dictionary editor with the same FieldName to the dictionary item for the
    /// selected key. This depends on GetComboBoxValues having already cached the dictionary under
    /// that FieldName.
    /// </summary>
    private void MulitValue_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
    {
        var comboBoxEdit = (ComboBoxEdit)sender;
        if (comboBoxEdit.SelectedItem is not UiComboBoxValue val)
            return;

        var selIndex = ParameterFilters.FirstOrDefault(p => p.Binding == comboBoxEdit.Tag.ToString());

        if (selIndex == null)
            return;
        _dictionaries.TryGetValue(selIndex.FieldName, out var dictParame);
        if (dictParame == null)
            return;
        var itemKey = val.Binding;
        _dictionaryItems.TryGetValue(itemKey, out var item);
        if (item == null)
        {
            // The item is found by matching its key to the selected combo value and is then cached
            // for reuse and for saving.
            item = dictParame.Items.FirstOrDefault(it => it.Value.Key == itemKey);
            _dictionaryItems.Add(itemKey, item);
        }

        foreach (var lControl in _lControls.Where(c => !c.Equals(comboBoxEdit)))
        {
            var param = ParameterFilters.FirstOrDefault(p => p.Binding == lControl.Tag.ToString());

            if (param is not {ValuesType: ValuesType.Dictionary}) continue;
            if (param.FieldName != selIndex.FieldName)
                continue;
            // The sibling filter's FieldValue selects a column in ItemsValues; its position
            // becomes the indexer in the binding path. For example, a match at position 2 binds
            // the editor to "Value[2]" on the item.
            var vald = dictParame.ItemsValues.FirstOrDefault(iv => iv.Item1 == param.FieldValue);
            if (vald != null)
            {
                var idx = dictParame.ItemsValues.IndexOf(vald);
                lControl.SetBinding(BaseEdit.EditValueProperty, new Binding("Value[" + idx + "]")
                {
                    Source = item
                });
            }
        }
    }

    /// <summary>
    /// Builds a read-only multi-choice combo whose entries are tuples shown by Item2 and stored by
    /// Item1. Its list is chosen through the extra button, which hands the combo and this window to
    /// FilterHelper.
    /// </summary>
    private ButtonEdit AddAdvanecedSearch(UiFilter uiParam)
    {
        var comboBoxEdit = new FilterComobBox
        {
            NullText = "Nie wybrano",
            DataContext = uiParam,
            IsTextEditable = false,
            Tag = uiParam.Binding,
            AllowDefaultButton = false,
            DisplayMember = "Item2",
            ValueMember = "Item1",
            StyleSettings = new CheckedComboBoxStyleSettings()
        };
        var btnAnalysisInfo = new ButtonInfo
        {
            GlyphKind = GlyphKind.Regular,
            ToolTip = "Wybierz z listy"
        };
        btnAnalysisInfo.Click += (se, e) => FilterHelper.ButtonEditOnDefaultButtonClick(comboBoxEdit, this);

        comboBoxEdit.GotFocus += SetItemSource;

        comboBoxEdit.MultiChoose = true;
        // At first the combo holds the report's own filter, so this DataSet assignment is made on
        // that shared instance. SetItemSource later swaps in a clone.
        comboBoxEdit.Filter = uiParam;
        comboBoxEdit.Filter.DataSet = GetDataSet(uiParam);

        comboBoxEdit.Buttons.Add(btnAnalysisInfo);
        return comboBoxEdit;

    }
    /// <summary>
    /// On each focus, replaces the combo's filter with a clone whose query reflects the current
    /// values of the other editors, and resolves its data set again.
    /// </summary>
    private void SetItemSource(object sender, RoutedEventArgs e)
    {
        var comboBoxEdit = (FilterComobBox)sender;
        var uiFilter = comboBoxEdit.Filter;
        if (uiFilter == null)
            return;
        var orgFilter = ParameterFilters.FirstOrDefault(p => p.Binding == uiFilter.Binding);
        var currentFilter = SetQueryText(orgFilter);
        comboBoxEdit.Filter   = currentFilter;
        comboBoxEdit.Filter.DataSet = GetDataSet(currentFilter);
    }

    private ComboBoxEdit AddComboValues(ParameterFilter filter, bool allowMulti, bool fromDataTable = false)
    {
        var uiFilter = filter.UiFilter;
        
        var itemSource = GetComboBoxValues(uiFilter, fromDataTable);

        var comboBoxEdit = new ComboBoxEdit
        {
            Tag = filter.Binding,
            AutoComplete = true,
            StyleSettings = allowMulti ? new CheckedComboBoxStyleSettings() : null,
            ShowSizeGrip = true,
            NullText = "Nie wybrano",
            DisplayMember = "Text",
            ValueMember = "Binding",
            Margin = controlMargin,
            ItemsSource = itemSource,
            EditValue = allowMulti ? GetFilterMulitValue(filter) : GetFilterValue(filter)
        };
        // A query-fed list can depend on other editors, so it is fetched again on focus.
        // ItemsSource is replaced only when the values differ, which leaves an unchanged list in
        // place.
        if (fromDataTable)
            comboBoxEdit.GotFocus += (sender, e) =>
            {
                var ismDataTable = GetItemSource(uiFilter);
                if (!UiComboBoxValue.AreEqual(comboBoxEdit.ItemsSource as UiComboBoxValue[], ismDataTable))
                    comboBoxEdit.ItemsSource = ismDataTable;
            };

        return comboBoxEdit;
    }

    private UiComboBoxValue[] GetComboBoxValues(UiFilter filter, bool fromDataTable)
    {
        Func<UiComboBoxValue[]> getFromNative = () =>
        {
            // Constant entries show their Text, or their Binding when Text is empty.
            if (!fromDataTable)
                return filter.AvalValues.Select(va =>
                    new UiComboBoxValue(va.Binding, !string.IsNullOrEmpty(va.Text) ? va.Text : va.Binding)).ToArray();
            return GetItemSource(filter);
        };
        // Only Dictionary filters use the dictionary cache; all others take the constant or query
        // path directly.
        if (filter.ValuesType != ValuesType.Dictionary)
            return getFromNative();

        _dictionaries.TryGetValue(filter.FieldName, out var dictType);
        if (dictType == null)
        {
            dictType = Core.Dictionary.Get(filter.FieldName);
            _dictionaries.Add(filter.FieldName, dictType);
        }

        // Dictionary entries show and store the item key. When no dictionary is found, the filter
        // falls back to constants or the query.
        if (dictType != null)
            return dictType.Items.Select(di =>
            {
                var key = di.Value.Key;
                return new UiComboBoxValue(key, key);
            }).ToArray();
        return getFromNative();
    }
    
    private UiComboBoxValue[] GetItemSource(UiFilter filter) => FilterHelper
        .GetItemSource(SetQueryText(filter), GetDataSet(filter)).ToArray();

    private UiFilter SetQueryText(UiFilter filter)
    {
        // Works on a clone so that substituting placeholders never changes the report filter's own
        // query text.
        var uiFilter = (UiFilter)filter.Clone();
        foreach (var queryFilter in SqlQueryFilter.Parse(uiFilter.ValuesQueryText))
        {
            if (string.IsNullOrEmpty(queryFilter.Name)) 
                continue;            
            var p = ParameterFilters.FirstOrDefault(p => p.Binding == queryFilter.Name);
            if (p == null) 
                continue;            
            // The referenced filter's editor value is copied into that filter first, so
            // GetValueOrDefault sees what the user currently entered rather than the old
            // arguments.
            SetFilterValues(p);
            uiFilter.ValuesQueryText = uiFilter.ValuesQueryText.Replace("@" + queryFilter.Name, FilterHelper.GetValueOrDefault(p, GetDataSet(p)));
        }
        // Only database-object reports have table variables to replace in the query.
        if (_analysisReport is UiDbObjectReportControl rc)
        {
            uiFilter.ValuesQueryText = FilterHelper.ReplaceTableVariables(uiFilter.ValuesQueryText, rc);
        }
        return uiFilter;
    }
    private DataSet GetDataSet(UiFilter filter) => _dataSets.FirstOrDefault(ds => ds.Name == filter.DataSetName);

    private static TextEdit AddTextEdit(ParameterFilter filter) => new()
    {
        Tag = filter.Binding,
        Text = (string)GetFilterValue(filter),
        Margin = controlMargin
    };

    /// <summary>
    /// Converts the UI default, or else the joined arguments, to the field type. If conversion
    /// throws, it returns the caller's fallback, or else the type's default value.
    /// </summary>
    private static object GetFilterValue(ParameterFilter filter, object defaultValue = null)
    {
        try
        {
            return GetDefaultOrValue(filter).ChangeType(filter.FieldType);
        }
        catch
        {
            return defaultValue ?? filter.FieldType.DefaultValue();
        }
    }
    private static string GetDefaultOrValue(ParameterFilter filter)
    {
        var val = filter.UiFilter.DefaultValue;
        // For example, an empty DefaultValue with arguments "3" and "7" yields "3,7".
        return string.IsNullOrEmpty(val) ? string.Join(",", filter.Arguments) : val;
    }

    private static IEnumerable GetFilterMulitValue(ParameterFilter filter)
    {
        var val = filter.UiFilter.DefaultValue;
        // Multi-choice combos get one converted value per comma-separated default, or per argument
        // when there is no default.
        var args = string.IsNullOrEmpty(val) ? filter.Arguments : val.Split(',');
        return args.Select(v => v.ChangeTypeOrDefault(filter.FieldType));
    }
    private static SpinEdit AddSpinEdit(ParameterFilter filter, bool isFloat) => new()
    {
        IsFloatValue = isFloat, Tag = filter.Binding,
        Margin = controlMargin,
        Value = Convert.ToDecimal(GetFilterValue(filter))
    };

    /// <summary>
    /// Finds the editor whose Tag equals the trimmed binding, ignoring case, or a tuple-tagged
    /// editor whose filter Name matches. It then stores the editor's display text and its values as
    /// the filter's display value and expression arguments.
    /// </summary>
    private void SetFilterValues(UiFilter filter)
    {
        BaseEdit baseEdit = null;

        foreach (var lControl in _lControls.Where(c => c != null))
        {
            if (string.Equals(lControl.Tag.ToString(), filter.Binding.Trim(), StringComparison.InvariantCultureIgnoreCase))
            {
                baseEdit = lControl;
                break;
            }

            if (!(lControl.Tag is Tuple<UiFilter, DataSet, bool> tuple)) continue;
            if (!string.Equals(tuple.Item1.Name, filter.Binding.Trim(), StringComparison.InvariantCultureIgnoreCase)) continue;
            baseEdit = lControl;
            break;
        }

        if (baseEdit == null)
            return;
        // A CheckEdit reports its EditValue as text; other editors report what they display.
        filter.DisplayValue = baseEdit is CheckEdit ? baseEdit.EditValue.ToString() : baseEdit.DisplayText;
        // An empty editor is given an empty string first, so the conversion below always has a
        // value to turn into text.
        if (baseEdit.EditValue is null or DBNull)
            baseEdit.EditValue = "";
        // Checked combos return a collection, which becomes one argument per selected value, e.g.
        // 3 and 7 give "3" and "7". A string is not an IEnumerable<object>, so text stays a single
        // argument.
        filter.ExpressionArguments = FilterBase.Join(baseEdit.EditValue is IEnumerable<object> @value
            ? @value.Select(v => v.ToString()).ToArray()
            : new[] {baseEdit.EditValue.ToString()});
    }

    private void BtnSaveClick(object sender, RoutedEventArgs e)
    {
        foreach (var filter in ParameterFilters)
        {
            SetFilterValues(filter);
        }
        // Saving the cached dictionary items keeps the values edited through the rebound text
        // editors.
        foreach (var dictionaryItem in _dictionaryItems.Values)
        {
            dictionaryItem.Save();
        }
        DialogResult = true;
        Close();
    }


    private void BtnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Brings the dialog to the front and gives it keyboard focus once it is shown.
        Activate();
        Focus();
    }
}

/// <summary>
/// Treats filters as equal when their Binding strings match exactly. The filters and their bindings
/// must not be null.
/// </summary>
public sealed class UiFilterBindingComparer : IEqualityComparer<UiFilter>
{
    public bool Equals(UiFilter x, UiFilter y)
    {
        return x.Binding == y.Binding;
    }

    public int GetHashCode(UiFilter filter)
    {
        return filter.Binding.GetHashCode();
    }
}
