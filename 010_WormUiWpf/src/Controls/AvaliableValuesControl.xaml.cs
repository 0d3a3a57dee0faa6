/*
 * Lets the user configure where a filter's available values come from: none, a dictionary, a
 * multi-value dictionary, an SQL query or an object type. The bound UiFilter drives everything;
 * setting it raises change notifications and rebinds the field editors that belong to its
 * ValuesType. Choosing a type in cbValuesType shows one panel and its grid row and hides the
 * others. For queries, the validate button substitutes parent filter values and table variables
 * into the query text, runs it, and fills the field combos with the resulting column names. The
 * parent FilterEditorControl supplies the data set, the filters and the print-report flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using DevExpress.Xpf.Editors;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Worm.Core;
using Worm.Ui.Core;
using Worm.Ui.Core.Reports;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    public partial class AvaliableValuesControl : UserControl, INotifyPropertyChanged
    {
        internal const string FocusedIdParam = "FocusedId";
        internal const string SelectedIdsParam = "SelectedIds";
        internal const string ItemsSourceIdsParam = "ItemsSourceIds";

        /// <summary>
        /// WPF bindings write the dependency property directly and bypass the CLR setter, so the
        /// change callback raises the notifications and rebinds the editors.
        /// </summary>
        public static readonly DependencyProperty UiFilterProperty =
            DependencyProperty.Register("UiFilter", typeof(UiFilter), typeof(AvaliableValuesControl),
                new FrameworkPropertyMetadata(OnTextValueChanged));

        /// <summary>
        /// Display labels for the values-type combo. It is static and shared, so OnLoaded works on
        /// a copy before removing entries.
        /// </summary>
        private static readonly Dictionary<ValuesType, string> typePlNames = new Dictionary<ValuesType, string>
        {
            { ValuesType.None, "Brak" },
            { ValuesType.Dictionary, "Słownik" },
            { ValuesType.MultiDictionary, "Słownik wielowartościowy" },
            { ValuesType.Query, "Zapytanie SQL" },
            { ValuesType.Object, "Obiekt" }
        };

        /// <summary>
        /// Keys are the tokens inserted into the query text. Values are the labels shown in the
        /// "Tabela" context submenu.
        /// </summary>
        private readonly Dictionary<string, string> _tableVariables = new Dictionary<string, string>
        {
            { "@@Table.FocusedId", "Id zazanczonego obiektu " },
            { "@@Table.SelectedIds", "Id zazanczonych obiektów" },
            { "@@Table.ItemsSourceIds", "Id wszytkich obiektów tabeli" }
        };

        /// <summary>
        /// Cache for the FilterEditor lookup.
        /// </summary>
        private FilterEditorControl _filterEditor;

        public AvaliableValuesControl()
        {
            InitializeComponent();

            IHighlightingDefinition highlighting;
            // The SQL highlighting definition is stored as an XSHD string resource, so it is read
            // through an XmlReader over its UTF-8 bytes.
            using (var reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(Worm.Ui.Wpf.Properties.Resources.avaloneditsql))))
            {
                highlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
            }
            // Besides being applied here, the definition is registered globally under "SQL" for
            // the ".sql" extension.
            HighlightingManager.Instance.RegisterHighlighting("SQL", new[] { ".sql" }, highlighting);
            seQuery.SyntaxHighlighting = highlighting;

            Loaded += OnLoaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasContext
        {
            get { return UiFilter != null; }
        }

        private DataSet DataSet
        {
            get { return FilterEditor?.DataSet; }
        }

        private FilterEditorControl FilterEditor
        {
            get
            {
                // The visual-tree search result is cached only when it is non-null, so a failed
                // lookup is retried on the next access.
                return _filterEditor ??
                       (_filterEditor = WpfProvider.FindVisualParent(this, typeof(FilterEditorControl)) as FilterEditorControl);
            }
        }

        public bool IsObjectFilter
        {
            get { return UiFilter?.Container != null; }
        }

        public bool IsPrintReport
        {
            get { return FilterEditor?.IsPrintReport ?? false; }
        }

        public UiFilter UiFilter
        {
            get { return (UiFilter)GetValue(UiFilterProperty); }
            // Setting the property through this setter raises UiFilter and HasContext here. The
            // change callback also raises them whenever the value actually changes.
            set
            {
                SetValue(UiFilterProperty, value);
                OnPropertyChanged("UiFilter");
                OnPropertyChanged("HasContext");
            }
        }

        public IEnumerable<MenuItem> QueryEditorMenuItems
        {
            // This is an iterator, so IsPrintReport is checked each time the context menu
            // enumerates its items, not when the menu is created.
            get
            {
                yield return ContexMenuHelper.CreateGlobalMenuItem(seQuery);

                if (IsPrintReport)
                {
                    yield return new MenuItem
                    {
                        Header = "Tabela",
                        ItemsSource = _tableVariables.Select(tv =>
                        {
                            // The header shows the label, "=" and the token. Clicking inserts the
                            // token stored in Value, for example "@@Table.FocusedId", into
                            // seQuery.
                            var menuItem = new MenuItemExt
                            {
                                Header = ContexMenuHelper.CreateItemHeader(tv.Value, "=", tv.Key),
                                Value = tv.Key
                            };
                            menuItem.Click += (sender, e) => ContexMenuHelper.InsertText(seQuery, (MenuItemExt)sender);
                            return menuItem;
                        })
                    };
                }
            }
        }

        private static void OnTextValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (AvaliableValuesControl)d;
            control.OnPropertyChanged("UiFilter");
            control.OnPropertyChanged("HasContext");
            // Rebinds the field editors to the new UiFilter according to its ValuesType.
            control.SetBindings();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Copies the static map so that removing Object affects only this instance.
            var valuesTypes = typePlNames.ToDictionary(d => d.Key, d => d.Value);
            // The Object choice is offered only when the filter has a Container.
            if (!IsObjectFilter)
            {
                valuesTypes.Remove(ValuesType.Object);
            }

            CreateContexMenu();

            cbValuesType.ItemsSource = valuesTypes;
            // Called with null args to sync panel visibility and bindings with the initial
            // selection.
            CbValuesType_OnSelectedIndexChanged(cbValuesType, null);

            // Lists only dictionaries whose ValueType is MultiValueItem.
            cmbMultiDict.ItemsSource = DbObject<Worm.Features.Dictionary>.All().Load()
                .Where(d => d.ValueType == typeof(MultiValueItem))
                .ToList();
            // Fills cmbMultiValue for any dictionary that is already selected.
            CmbMulitDict_OnSelectedIndexChanged(cmbMultiDict, null);
        }

        private void CreateContexMenu()
        {
            bdTbQuery.ContextMenu = new ContextMenu { ItemsSource = QueryEditorMenuItems };
        }

        private void UpdateDataSetFields()
        {
            cmbFieldValue.Items.Clear();
            cmbFieldName.Items.Clear();

            var result = new Result();
            // Substitutions are made on this local string, so UiFilter.ValuesQueryText keeps its @
            // parameters.
            var query = (string)UiFilter.ValuesQueryText.Clone();
            var dataSet = DataSet;
            // Keeps filters whose CreatePreFilter result is non-null with IsBarFilter false. A
            // null pre-filter makes the comparison null, so that filter is excluded too.
            var filters = FilterEditor.Filters
                .Where(f => f.CreatePreFilter()?.IsBarFilter == false)
                .ToArray();

            if (dataSet != null && filters.Any())
            {
                foreach (var queryFilter in SqlQueryFilter.Parse(query))
                {
                    if (string.IsNullOrEmpty(queryFilter.Name))
                    {
                        continue;
                    }

                    // A query parameter "@Year" is matched to the filter whose Binding is "Year".
                    // Every "@Year" in the text is then replaced with that filter's value in the
                    // data set.
                    var filter = filters.FirstOrDefault(p => p.Binding == queryFilter.Name);
                    if (filter != null)
                    {
                        query = query.Replace("@" + queryFilter.Name, FilterHelper.GetValueOrDefault(filter, dataSet));
                    }
                }
            }

            if (IsPrintReport)
            {
                // In a print report, the @@Table variables are resolved against a report control
                // whose id arrays each hold one element with value 0, so the query can run during
                // editing.
                var reportControl = new UiDbObjectReportControl
                {
                    SourceSelectedIds = new int[1],
                    SourceItemsIds = new int[1]
                };
                query = FilterHelper.ReplaceTableVariables(query, reportControl);
            }

            // On success, the query's column names become the choices for both field combos and
            // the border turns green. On failure, the border turns red, the combos are cleared and
            // disabled, and the result is logged.
            var dataTable = FilterHelper.GetDataTable(query, result, dataSet);
            if (dataTable != null && result.Succeed)
            {
                bdTbQuery.BorderBrush = new SolidColorBrush(Colors.Green);
                foreach (System.Data.DataColumn column in dataTable.Columns)
                {
                    cmbFieldValue.Items.Add(column.ColumnName);
                    cmbFieldName.Items.Add(column.ColumnName);
                }
                cmbFieldName.IsEnabled = cmbFieldValue.IsEnabled = true;
                return;
            }

            bdTbQuery.BorderBrush = new SolidColorBrush(Colors.Red);
            cmbFieldValue.Text = "";
            cmbFieldName.Text = "";
            cmbFieldName.IsEnabled = cmbFieldValue.IsEnabled = false;
            Log.Add(result, true, true, false);
        }

        private void BtnValidateQuery_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(seQuery.Text))
            {
                return;
            }

            // Pushes the editor text into its binding source first. UpdateDataSetFields reads
            // UiFilter.ValuesQueryText, not the editor.
            seQuery.GetBindingExpression(TextEditBase.TextProperty)?.UpdateSource();
            UpdateDataSetFields();
        }

        private void CbValuesType_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            var selectedItem = ((ComboBoxEdit)sender).SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            var selected = (KeyValuePair<ValuesType, string>)selectedItem;

            spObject.Visibility = spMulitDict.Visibility = grdQuery.Visibility =
                btnValidateQuery.Visibility = cbAdvancedSearch.Visibility = enumValues.Visibility = Visibility.Collapsed;

            // Rows 1 to 4 each hold one panel: Dictionary in 1, Query in 2, Object in 3,
            // MultiDictionary in 4. All are collapsed to zero height, then only the chosen row is
            // given star height. None leaves them all collapsed.
            grdMain.RowDefinitions[1].Height = grdMain.RowDefinitions[2].Height =
                grdMain.RowDefinitions[3].Height = grdMain.RowDefinitions[4].Height = new GridLength(0);

            switch (selected.Key)
            {
                case ValuesType.Query:
                    grdQuery.Visibility = btnValidateQuery.Visibility = cbAdvancedSearch.Visibility = Visibility.Visible;
                    grdMain.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                    break;
                case ValuesType.Dictionary:
                    enumValues.Visibility = Visibility.Visible;
                    grdMain.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                    break;
                case ValuesType.Object:
                    spObject.Visibility = Visibility.Visible;
                    grdMain.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                    break;
                case ValuesType.MultiDictionary:
                    spMulitDict.Visibility = Visibility.Visible;
                    grdMain.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);
                    break;
            }

            SetBindings();
        }

        private void SetBindings()
        {
            // Works from UiFilter.ValuesType rather than the combo selection. A null UiFilter
            // behaves like None and binds nothing.
            var valuesType = UiFilter?.ValuesType ?? ValuesType.None;
            switch (valuesType)
            {
                // FieldValue and FieldName are shared by three editor pairs. Only the pair for the
                // current type gets bindings here.
                case ValuesType.Query:
                    cmbFieldValue.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldValue") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    cmbFieldName.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldName") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    return;
                case ValuesType.Object:
                    cmbValue.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldValue") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    cmbDisplay.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldName") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    return;
                case ValuesType.MultiDictionary:
                    cmbMultiValue.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldValue") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    cmbMultiDict.SetBinding(BaseEdit.EditValueProperty,
                        new Binding("FieldName") { Source = UiFilter, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    return;
                default:
                    return;
            }
        }

        private void CmbObject_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The type list is rebuilt on every visibility change. Keys are full type names, which
            // CmbObject_OnSelectedIndexChanged resolves back to types.
            if (e.NewValue is bool)
            {
                ((ComboBoxEdit)sender).ItemsSource = UiHelper.AllDbObjectsTypes
                    .ToDictionary(t => t.FullName, t => UiHelper.GetName(t));
            }
        }

        private void CmbObject_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // A null or unresolvable edit value leaves the current property lists unchanged.
            var type = TypeResolver.ResolveType((((ComboBoxEdit)sender).EditValue ?? "").ToString());
            if (type == null)
            {
                return;
            }

            // Sources are cleared first so that both combos drop their old items before the new
            // list arrives.
            cmbDisplay.ItemsSource = null;
            cmbValue.ItemsSource = null;

            // Only public properties of type string, int or Guid are offered, sorted by name. The
            // same array serves both the value and the display combo.
            var propertyNames = UiHelper.GetPublicProperties(type, null)
                .Where(pr => new[] { typeof(string), typeof(int), typeof(Guid) }.Contains(pr.PropertyType))
                .Select(pi => pi.Name)
                .OrderBy(prn => prn)
                .ToArray();

            cmbValue.ItemsSource = propertyNames;
            cmbDisplay.ItemsSource = propertyNames;
        }

        private void CmbMulitDict_OnSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            var dictionaryName = (((ComboBoxEdit)sender).EditValue ?? "").ToString();
            if (string.IsNullOrEmpty(dictionaryName))
            {
                return;
            }

            // An empty name or an unknown dictionary leaves cmbMultiValue unchanged.
            var dictionary = Worm.Ui.Core.Dictionary.Get(dictionaryName);
            if (dictionary == null)
            {
                return;
            }

            cmbMultiValue.ItemsSource = null;
            // The fixed "Klucz" entry comes first, followed by the first tuple element of each
            // dictionary item value.
            cmbMultiValue.ItemsSource = new[] { "Klucz" }
                .Concat(dictionary.ItemsValues.Select(iv => iv.Item1).ToList());
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
