/*
 * Builds a toolbar of pre-filter editors for a filterable control. CreatePreFilters makes one
 * fixed bar and turns each UiFilter into a FilterBase. For bar filters it adds the items
 * CreateBarItems yields, collects those filters on the control, and registers the bar and a submit
 * button with the control's bar manager. Each editor is chosen from the filter's values type,
 * multi-choice flag and field type, and is seeded from the default value or the filter's
 * arguments. An EditValueChanged handler writes edits back into the arguments or the Between
 * bounds. A value list that cannot be built shows as a red read-only error editor; exceptions from
 * query and multi-choice lists are logged.
 */
using System;
using System.Collections;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using Worm.Ui.Core;
using Worm.Authentication;
using System.Globalization;
using System.ComponentModel;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiPreFilters
    {
        #region InternalMethods
        /// <summary>
        /// The items are added to the bar before the bar and the button reach the manager. The
        /// control's UiBarManager is used when set, otherwise GetBarManager.
        /// </summary>
        public static void CreatePreFilters(IFilterableObject filterableControl)
        {
            var preFilterBar = CreatePrefilterBar();
            var uiControl = filterableControl;
            CreatePrefilters(uiControl, preFilterBar);
            var button = new SubmitBarItem(uiControl);
            SetBarManager(uiControl.UiBarManager ?? filterableControl.GetBarManager(), preFilterBar, button);
        }

        private static Bar CreatePrefilterBar()
        {
            // One full-width, multi-line bar that users cannot customise or drag, so many filter
            // editors can take several rows.
            var preFilterBar = new Bar
            {
                Name = "FilterBar",
                AllowQuickCustomization = DefaultBoolean.False,
                Caption = "Filtry",
                ShowDragWidget = false,
                UseWholeRow = DefaultBoolean.True,
                IsMultiLine = true,
            };
            return preFilterBar;
        }

        private static void SetBarManager(UiBarManager barManager, Bar preFilterBar, BarButtonItem button)
        {
            // Customisation is switched off on the whole manager, so it affects every bar of that
            // control, not just the filter bar.
            barManager.AllowQuickCustomization = false;
            barManager.AllowHotCustomization = false;
            barManager.AllowCustomization = false;
            barManager.Bars.Add(preFilterBar);
            barManager.Items.Add(button);
            // The link finds the submit button by name, so it depends on the button carrying this
            // BarItemName. The button was added to Items just before, so that name can resolve.
            var link = new BarButtonItemLink
            {
                BarItemName = "btnZastosuj",
                BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph
            };
            preFilterBar.ItemLinks.Add(link);
        }

        private static void CreatePrefilters(IFilterableObject filterableControl, Bar preFilterBar)
        {
            // The Filters list is replaced on each call, so filters from an earlier call are
            // dropped.
            filterableControl.Filters = new List<FilterBase>();
            var uiFilters = filterableControl.UiFilters;
            var isAnalysisControl = filterableControl is UiAnalysisReportControl;

            foreach (var uiFilter in uiFilters)
            {
                // This changes the UiFilter itself, so analysis report controls keep it as a plain
                // Filter afterwards.
                if(isAnalysisControl && uiFilter.Type == UiFilterType.Query)
                    uiFilter.Type = UiFilterType.Filter;

                var filter = uiFilter.CreatePreFilter();

                // Null filters and filters that are not bar filters get no items and are not added
                // to Filters.
                if (filter == null || !filter.IsBarFilter) continue;
                var items = CreateBarItems(filter);
                foreach (var barItem in items)
                {
                    preFilterBar.ItemLinks.Add(barItem);
                    // Enable-toggle items get a reference to the bar they sit on.
                    if (barItem is FilterEnableBarItem item)
                    {
                        var barItemLink = item;
                        barItemLink.SetBar(preFilterBar);
                    }
                }

                filterableControl.Filters.Add(filter);
            }
        }

        /// <summary>
        /// Lazily yields, for one filter: an optional label, the editor, an optional binding
        /// chooser, an optional enable toggle and a separator. The editor and the separator share
        /// one name. Unsupported filter types, a null field type or a missing editor yield nothing.
        /// Nothing is built until the caller enumerates the result.
        /// </summary>
        internal static IEnumerable<BarItem> CreateBarItems(FilterBase filter)
        {
            BarEditItem labelItem = null;
            var barItemName = filter.Binding.GetUniqueName();
            var uiFilter = filter.UiFilter;
            BarItem editItem = null;
            if (filter is PeriodFilter periodFilter)
            {
                CratePeriodBarItems(periodFilter, barItemName, out editItem, out labelItem);
            }
            else if (filter is EqualsFilter || filter is NotEqualsFilter
                    || filter is LikeFilter || filter is NotLikeFilter
                    || filter is LessOrEqualFilter || filter is GreaterOrEqualFilter
                    || filter is LessThanFilter || filter is GreaterThanFilter
                    || filter is BetweenFilter  || filter is QueryFilter
                    || filter is InFilter       || filter is NotInFilter)
            {
                var objFieldType = filter.FieldType;
                if (objFieldType == null)
                {
                    yield break;
                }

                // A DatePeriod field under a comparison filter gets a period picker instead. Its
                // arguments are joined with commas into a new PeriodFilter, so arguments a and b
                // become "a,b".
                if (objFieldType == typeof(DatePeriod))
                {
                    CratePeriodBarItems(new PeriodFilter(string.Join(",", filter.Arguments), filter.UiFilter), barItemName, out editItem, out labelItem);
                }
                else
                {
                    editItem = CreateCommonFilterBarItem(objFieldType, uiFilter, barItemName, filter);
                }
            }

            if (editItem == null)
            {
                yield break;
            }

            editItem.ToolTip = uiFilter.Description;
            editItem.Hint = uiFilter.Description;

            // Administrator filters are locked unless the logged-in user is in a system role; when
            // no user is logged in, the filter counts as locked.
            bool isAdmnistrationDisabled = uiFilter.IsAdministratorFilter && !(Session.LoggedUser?.IsInSystemRole ?? false);

            if (!filter.IsEnabled || isAdmnistrationDisabled)
            {
                editItem.IsEnabled = false;
            }
            // Hidden filters yield no items, but the caller still adds them to the control's
            // Filters.
            if (filter.IsHidden) yield break;
            if (labelItem != null)
            {
                yield return labelItem;
            }
            yield return editItem;

            if (uiFilter.AvalBindings.Any())
            {
                yield return new BindingChooseBarItem(filter, barItemName);
            }

            // Locked administrator filters never get an enable toggle, so a user cannot switch
            // them off.
            if (uiFilter.AllowEnableChanged && !isAdmnistrationDisabled)
            {
                yield return new FilterEnableBarItem(filter, barItemName);
            }

            yield return new BarItemSeparator {Name = barItemName};
        }

        private static void CratePeriodBarItems(PeriodFilter periodFilter, string barItemName, out BarItem editItem, out BarEditItem labelItem)
        {
            editItem = CreatePeriodFilterBarItem(periodFilter, barItemName);
            labelItem = new BarEditItem
            {
                Content = periodFilter.Text.Trim()
            };
        }

        private static BarEditItem CreateCommonFilterBarItem(Type objFieldType, UiFilter uiFilter, string barItemName, FilterBase filter)
        {
            // For example, Text "Amount" with operator name ">=" gives the label "Amount >=", or
            // just "Amount" when HideOperatorInLabel is set.
            var filterItem = new BarEditItem
            {
                Content = filter.Text + (filter.HideOperatorInLabel ? "" : " " + filter.OperatorName),
                BarItemName = barItemName,
            };
            // Checkbox and date editors keep their default width; all other editors are fixed at
            // 100.
            if(!objFieldType.Is<bool>() && !objFieldType.Is<DateTime>())
            {
                filterItem.EditWidth = 100;
            }
            // The value is set before the change handler is attached, so this first assignment
            // does not write back into the filter.
            filterItem.EditValue = GetEditValue(uiFilter, filter, objFieldType);
            filterItem.EditSettings = CreateEditSettings(objFieldType, uiFilter, filter);

            // Error settings come from list loads that failed or from an object type or member
            // that cannot be resolved.
            if (filterItem.EditSettings is ErrorEditSettings)
            {
                SetError(filterItem);
            }

            filterItem.EditValueChanged += (se, e) => OnFilterItemOnEditValueChanged(se, filter, uiFilter);
            return filterItem;
        }

        private static void SetError(BarEditItem filterItem)
        {
            Style editStyle = new Style(typeof(TextEdit));
            editStyle.Setters.Add(new Setter(Control.ForegroundProperty, System.Windows.Media.Brushes.Red));
            filterItem.EditStyle = editStyle;
            filterItem.EditValue = "Błąd ładowania, sprawdź ustawienia filtru";
            filterItem.IsReadOnly = true;
            // The item is enabled here, but CreateBarItems can still disable it afterwards for a
            // disabled or locked filter.
            filterItem.IsEnabled = true;
        }

        /// <summary>
        /// Order of precedence: a fixed value list comes first, with multi-choice lists before the
        /// values-type switch. Next come Between and In filters as free text. Then the field type
        /// decides: an enum combo, a checkbox, a date with the "g" pattern, a numeric mask, or else
        /// plain text.
        /// </summary>
        private static BaseEditSettings CreateEditSettings(Type objFieldType, UiFilter uiFilter, FilterBase filter)
        {
            if (uiFilter.ValuesType != ValuesType.None)
            {
                if (uiFilter.AllowMultiChoose)
                {
                    return CreateMultiChooseBarItem(uiFilter, filter);
                }

                switch (uiFilter.ValuesType)
                {
                    case ValuesType.Enum:
                        return CreateCbEditSettings(CreateEnumDictionary(filter));
                    case ValuesType.Query:
                        return CreateQueryFilterItem(uiFilter);
                    case ValuesType.DbObject:
                        return CreateObjectFilterItem(filter);
                    default:
                        // A values type other than Enum, Query or DbObject falls back to free
                        // text.
                        return new TextEditSettings();
                }
            }

            // Between and In filters take comma-separated text, which the change handler splits
            // back apart.
            if (filter is BetweenFilter || filter is InFilterBase)
            {
                return new TextEditSettings();
            }

            if (objFieldType.IsEnum)
            {
                return CreateCbEditSettings(CreateEnumDictionary(uiFilter, objFieldType));
            }
            if (objFieldType == typeof(bool))
            {
                return new CheckEditSettings();
            }
            if (objFieldType.Is<DateTime>())
            {
                return new DateEditSettings
                {
                    Mask = "g",
                    MaskType = MaskType.DateTimeAdvancingCaret,
                    MaskUseAsDisplayFormat = true
                };
            }

            if (objFieldType.IsNumericType())
            {
                return new TextEditSettings
                {
                    Mask = objFieldType.IsFloatType() ? "f4" : "n0",
                    MaskType = MaskType.Numeric,
                    MaskUseAsDisplayFormat = true
                };
            }
            return new TextEditSettings();
        }

        /// <summary>
        /// The checks follow the same order as CreateEditSettings, so the value's shape matches the
        /// editor. The shapes are an enum name, the argument array for multi-choice lists, a bool,
        /// "from,to" for Between, joined text for In, and otherwise a converted scalar.
        /// </summary>
        private static object GetEditValue(UiFilter uiFilter, FilterBase filter, Type fieldType)
        {
            if (fieldType.IsEnum)
            {
                return GetEnumName(filter, fieldType);
            }
            if (uiFilter.AllowMultiChoose && uiFilter.ValuesType != ValuesType.None)
            {
                return filter.Arguments;
            }

            if (fieldType == typeof(bool))
            {
                // Only a first argument of exactly "1" gives true; anything else, or no arguments,
                // gives false.
                return filter.Arguments.Any() && "1".Equals(filter.Arguments[0]);
            }
            if (filter is BetweenFilter bf)
            {
                return bf.ValueFrom + "," + bf.ValueTo;
            }
            if (filter is InFilterBase)
            {
                return string.Join(",", filter.Arguments);
            }
            // A non-blank DefaultValue wins over the filter's current arguments; single quotes are
            // trimmed either way.
            if (!string.IsNullOrWhiteSpace(uiFilter.DefaultValue))
            {
                return GetEditValue(uiFilter.DefaultValue.Trim('\''), fieldType);
            }

            return GetEditValue((filter.Arguments.Any() ? filter.Arguments[0] : "").Trim('\''), fieldType);
        }

        private static object GetEditValue(string stringValue, Type fieldType)
        {
            if (fieldType.Is<DateTime>())
            {
                // Dates are parsed with the invariant culture; text that does not parse, including
                // empty text, becomes DateTime.MinValue.
                return DateTime.TryParse(stringValue, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
            }

            return stringValue.ChangeTypeOrDefault(fieldType);
        }

        /// <summary>
        /// The first argument may hold a name or a number. For example, "'2'" becomes "2", which
        /// parses, so the name of the constant with value 2 is returned. A number with no matching
        /// constant gives null, and non-numeric text is returned as is.
        /// </summary>
        private static string GetEnumName(FilterBase filter, Type objFieldType)
        {
            var str = filter.Arguments.Any() ? filter.Arguments[0].Trim('\'') : "";
            if (!int.TryParse(str, out int i))
            {
                return str;
            }

            return Enum.GetName(objFieldType, i);
        }

        /// <summary>
        /// Writes the editor's value back into the filter. A DbObject is first reduced to its
        /// FieldValue member.
        /// </summary>
        private static void OnFilterItemOnEditValueChanged(object sender, FilterBase filter, UiFilter uiFilter)
        {
            var value = ((BarEditItem)sender).EditValue;
            if (value  is DbObject)
            {
                value = value.GetMemberValue(filter.UiFilter.FieldValue);
            }
            if (filter is BetweenFilter bf)
            {
                // For example, "5,10" gives From "5" and To "10". "5" gives To "". "1,2,3" gives
                // From "1" and To "", because only exactly two parts fill To.
                var arr = Factory.Provider.FormatValue(value).Trim('\'').Split(',');
                bf.ValueFrom = arr[0];
                bf.ValueTo = arr.Length == 2 ? arr[1] : "";
            }
            else
            {
                if (uiFilter.AllowMultiChoose)
                {
                    // A multi-choice value that is not a list leaves Arguments unchanged.
                    if (value is IList list)
                    {
                        filter.Arguments = list.Cast<object>().Select(kv => FormatValue(filter, kv)).ToArray();
                    }
                }
                else if (filter is InFilterBase)
                {
                    filter.Arguments = FilterBase.ParseArguments(value?.ToString());
                }
                else
                {
                    var firstArg = Factory.Provider.FormatValue(value).Trim('\'');
                    // Only the first argument is replaced; any further arguments stay as they
                    // were.
                    if (filter.Arguments.Any())
                    {
                        filter.Arguments[0] = firstArg;
                    }
                    else
                    {
                        filter.Arguments = new[] { firstArg };
                    }
                }
            }
        }

        private static string FormatValue(FilterBase filter, object kv)
        {
            // Each chosen key is converted to the field type before the provider formats it, with
            // single quotes trimmed.
            var val = kv.ChangeTypeOrDefault(filter.FieldType);
            return Factory.Provider.FormatValue(val).Trim('\'');
        }

        private static BaseEditSettings CreateMultiChooseBarItem(UiFilter uiFilter, FilterBase filter)
        {
            FilterComobBoxSettings cbEditSettings = new FilterComobBoxSettings();

            try
            {
                Dictionary<string, string> dictionary = null;
                switch (uiFilter.ValuesType)
                {
                    case ValuesType.Enum:
                        dictionary = CreateEnumDictionary(filter);
                        cbEditSettings = CreateCbEditSettings(dictionary, true);
                        break;
                    case ValuesType.Query:
                        var itemSource = FilterHelper.GetItemSource(uiFilter, uiFilter.DataSet).ToArray();
                        // ToDictionary throws if two items that survive Distinct share a Binding;
                        // the catch below turns that into an error editor.
                        dictionary = itemSource.Distinct().ToDictionary(k => k.Binding, v => v.Text);
                        cbEditSettings = CreateCbEditSettings(dictionary, true);
                        if (uiFilter.UseAdvancedSearch)
                        {
                            CreateAdvancedSearchEditSettings(uiFilter, cbEditSettings, itemSource);
                        }
                        break;

                    case ValuesType.DbObject:
                        // Loads every object of ObjectType, ordered by the display member, keyed
                        // by FieldValue and shown by FieldName; null members become empty strings.
                        var query = from IDbObject bo in uiFilter.ObjectType.SelectDbObjects().AsEnumerable()
                                    orderby bo.GetMemberValue(uiFilter.FieldName)
                                    select bo;
                        var valuesDictionary = query
                            .ToDictionary(k => (k.GetMemberValue(uiFilter.FieldValue) ?? "").ToString(),
                                v => (v.GetMemberValue(uiFilter.FieldName) ?? "").ToString());
                        // When there are no objects, the dictionary stays null and the combo gets
                        // a null item source.
                        if (valuesDictionary.Count > 0)
                        {
                            dictionary = valuesDictionary;
                        }
                        cbEditSettings = CreateCbEditSettings(dictionary, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception while building a list is logged, and the filter shows the error
                // editor instead.
                Log.Add(new Result().AddError(ex));
                return new ErrorEditSettings();
            }
            return cbEditSettings;
        }
        /// <summary>
        /// Only checks that the type and both named properties exist; loading the objects is left
        /// to ObjectEditSettings.
        /// </summary>
        private static BaseEditSettings CreateObjectFilterItem(FilterBase filter)
        {
            var uiFilter = filter.UiFilter;
            var objType = uiFilter.ObjectType.ResolveTypeOrCast();
            if (objType == null || string.IsNullOrEmpty(uiFilter.FieldName) || string.IsNullOrEmpty(uiFilter.FieldValue))
            {
                return new ErrorEditSettings();
            }
            var fieldname = objType.GetProperty(uiFilter.FieldName);
            var valueMember = objType.GetProperty(uiFilter.FieldValue);
            if (fieldname == null || valueMember == null)
            {
                return new ErrorEditSettings();
            }

            return new ObjectEditSettings(filter);
        }

        private static BaseEditSettings CreateQueryFilterItem(UiFilter uiFilter)
        {
            UiComboBoxValue[] itemsSource;
            Dictionary<string, string> dictionary;

            try
            {
                itemsSource = FilterHelper.GetItemSource(uiFilter, uiFilter.DataSet).ToArray();
                // The single-choice query list is not deduplicated, so any repeated Binding throws
                // here and ends in the error editor.
                dictionary = itemsSource.ToDictionary(k => k.Binding, v => v.Text);
            }
            catch (Exception ex)
            {
                Log.Add(new Result().AddError(ex));
                return new ErrorEditSettings();
            }

            var cbEditSettings = CreateCbEditSettings(dictionary);
            if (uiFilter.UseAdvancedSearch)
            {
                CreateAdvancedSearchEditSettings(uiFilter, cbEditSettings, itemsSource);
            }

            return cbEditSettings;
        }

        /// <summary>
        /// Adds a search button that opens a picker window and hides the default drop-down button.
        /// The items are exposed again as tuples, with Item1 as the value and Item2 as the text, in
        /// place of the dictionary item source.
        /// </summary>
        private static void CreateAdvancedSearchEditSettings(UiFilter uiFilter, FilterComobBoxSettings cbEditSettings, UiComboBoxValue[] itemSource)
        {
            var button = new ButtonInfo { GlyphKind = GlyphKind.Search, ToolTip = "Wybierz z listy" };
            cbEditSettings.Filter = uiFilter;
            cbEditSettings.MultiChoose = uiFilter.AllowMultiChoose;
            cbEditSettings.Buttons.Add(button);
            cbEditSettings.AllowDefaultButton = false;
            cbEditSettings.ValueMember = nameof(Tuple<object, string>.Item1);
            cbEditSettings.DisplayMember = nameof(Tuple<object, string>.Item2);

            cbEditSettings.ItemsSource = itemSource.Select(s => new Tuple<object, string>(s.Binding, s.Text));
            button.Click += (se, e) => FilterHelper.ButtonEditOnDefaultButtonClick(cbEditSettings, WindowHost.Instance);
        }

        /// <summary>
        /// Keys are the enum's constant names. The text comes from the matching AvalValues entry,
        /// or else from the constant's GetDescription.
        /// </summary>
        private static Dictionary<string, string> CreateEnumDictionary(UiFilter uiFilter, Type objFieldType)
        {
            var dictionary = new Dictionary<string, string>();
            var names = Enum.GetNames(objFieldType);
            for (var j = 0; j < names.Length; j++)
            {
                var enumName = names[j];
                var comboBoxValue = uiFilter.AvalValues.FirstOrDefault(en => en.Binding == enumName);
                var description = comboBoxValue == null ? ((Enum)Enum.Parse(objFieldType, enumName)).GetDescription(): comboBoxValue.Text;
                dictionary.Add(enumName, description);
            }
            return dictionary;
        }

        private static Dictionary<string, string> CreateEnumDictionary(FilterBase filter)
        {
            // ToDictionary throws on a repeated Binding; only the multi-choice caller catches
            // that.
            var dictionary = filter.UiFilter.AvalValues.ToDictionary(value => value.Binding, value => value.Text);
            return dictionary;
        }

        private static FilterComobBoxSettings CreateCbEditSettings(Dictionary<string, string> itemsSource, bool allowMultichoose = false)
        {
            var cbEditSettings = new FilterComobBoxSettings
            {
                ItemsSource = itemsSource,
                ValueMember = "Key",
                DisplayMember = "Value"
            };
            // Users can only pick listed values; they cannot type free text.
            cbEditSettings.IsTextEditable = false;

            if (allowMultichoose)
            {
                // The checked style makes the edit value a list, which matches the argument array
                // GetEditValue supplies and the IList the change handler expects.
                cbEditSettings.StyleSettings = new CheckedComboBoxStyleSettings();
            }
            return cbEditSettings;
        }

        private static BarItem CreatePeriodFilterBarItem(PeriodFilter filter, string barItemName)
        {
            var barItem = new BarStaticItem
            {
                ShowBorder = false
            };
            // The period editor is a PeriodBarControl built from a template and given this filter
            // through FilterProperty. The filter keeps a reference back to its bar item.
            var factoryPeriodFactoryPeriod = new FrameworkElementFactory(typeof(Controls.PeriodBarControl), filter.Binding);
            DataTemplate contentTemplate = new DataTemplate
            {
                VisualTree = factoryPeriodFactoryPeriod
            };
            barItem.ContentTemplate = contentTemplate;
            factoryPeriodFactoryPeriod.SetValue(Controls.PeriodBarControl.FilterProperty, filter);
            filter.BarItem = barItem;
            barItem.Category = new BarManagerCategory();
            barItem.BarItemName = barItemName;
            return barItem;
        }
        #endregion InternalMethods
    }
}
