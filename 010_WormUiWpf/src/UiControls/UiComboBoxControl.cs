/*
 * Builds a labeled WPF combo box from a UiComboBox template and fills its items from one of four
 * sources: a named dictionary, a feature definition's dictionary, a static method named in
 * ItemsSource, or the template's own values (mapped onto enum members when the bound property is
 * an enum). The constructor stores the object before building the content, because item loading
 * and binding both read it. Once items are set, display and value paths are chosen and the
 * selection is bound to the template's Binding path. Read-only state is enforced by cancelling
 * selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Worm.Features;
using Worm.Ui.Core;
using Binding = System.Windows.Data.Binding;
using Dictionary = Worm.Features.Dictionary;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiComboBoxControl : LabeledControl
    {
        /// <summary>
        /// Object the control edits; its type is used to resolve the binding path and to find
        /// feature definitions.
        /// </summary>
        private readonly object _object;
        private ChangingComboBox _comboBox;

        public UiComboBoxControl(UiComboBox uiComboBox, object obj)
            : base(uiComboBox, obj)
        {
            _object = obj;
            Content = CreateUiComboBox();
        }

        /// <summary>
        /// Reads and writes the selected item object itself, not the SelectedValue that the binding
        /// updates.
        /// </summary>
        public override object Value
        {
            get => _comboBox.SelectedItem;
            set => _comboBox.SelectedItem = value;
        }

        public UiComboBox UiComboBoxTemplate => UiLabeledControl as UiComboBox;

        public UIElement CreateUiComboBox()
        {
            // Editable templates get an EditableComboBox; all others get a ChangingComboBox, whose
            // SelectionChanging event is used below.
            _comboBox = UiComboBoxTemplate.IsTextEditable
                ? this.CreateUiControl<EditableComboBox>(UiComboBoxTemplate, _object)
                : this.CreateUiControl<ChangingComboBox>(UiComboBoxTemplate, _object);
            string itemsSource = UiComboBoxTemplate.ItemsSource;
            // Without a binding path, no items, paths or bindings are set up.
            if (string.IsNullOrEmpty(UiComboBoxTemplate.Binding))
            {
                return GetLabeledElement(_comboBox, UiComboBoxTemplate);
            }
            // SetItemSource returns true only when the binding path does not resolve on the
            // object's type; the combo is then returned without display paths, bindings or event
            // handlers.
            if (SetItemSource(itemsSource))
            {
                return GetLabeledElement(_comboBox, UiComboBoxTemplate);
            }
            if (UiComboBoxTemplate.IsTextEditable)
            {
                _comboBox.ItemTemplate = CreateEditableDataTempleate();
                SetBindings();
            }
            else
            {
                // Items from a static-method source are read through Key and Value members;
                // template or enum items show Text and select by Value.
                _comboBox.DisplayMemberPath = !string.IsNullOrEmpty(itemsSource) ? "Value" : "Text";
                _comboBox.SelectedValuePath = !string.IsNullOrEmpty(itemsSource) ? "Key" : "Value";
                SetBindings();
            }
            _comboBox.SelectionChanged += ((se, a) => View?.Refresh(UiComboBoxTemplate.Context));
            // Cancelling here stops a read-only combo from changing selection while still letting
            // it be displayed normally.
            _comboBox.SelectionChanging += ((se, a) => a.Cancel = _comboBox.IsReadOnly);
            return GetLabeledElement(_comboBox, UiComboBoxTemplate);
        }

        /// <summary>
        /// Fills ItemsSource from the first matching source and applies the template's sort order;
        /// the return value tells the caller to skip the rest of the setup.
        /// </summary>
        private bool SetItemSource(string itemsSourceBinding)
        {
            UiComboBoxItem CreateComboBoxItem(DictionaryItem di)
            {
                return new UiComboBoxItem(di.ValueText + (string.IsNullOrEmpty(di.Symbol) ? "" : " (" + di.Symbol + ")"));
            }

            string dictShortcut = UiComboBoxTemplate.Dictionary;
            if (!string.IsNullOrEmpty(dictShortcut))
            {
                // Looks up the dictionary whose Shortcut equals the template's Dictionary; an
                // unknown shortcut leaves the combo empty.
                Dictionary d = Dictionary.Get(di => di.Shortcut == dictShortcut);
                if (d == null)
                {
                    return false;
                }
                List<UiComboBoxItem> itemSources = (from DictItem in d.Items select CreateComboBoxItem(DictItem)).ToList();
                // An empty-text item is appended after the dictionary items, so the list also
                // offers a blank entry.
                itemSources.Add(new UiComboBoxItem(""));
                _comboBox.ItemsSource = itemSources;
            }
            else if (!UiHelper.IsFeatureBinding(UiComboBoxTemplate.Binding))
            {
                if (!string.IsNullOrEmpty(itemsSourceBinding))
                {
                    // The last dot-separated part is the method name and the rest is the type
                    // name, e.g. "Ns.Types.GetItems" resolves type "Ns.Types" and calls
                    // "GetItems"; two parts or fewer are rejected.
                    string[] itemsSourceParts = itemsSourceBinding.Split('.');
                    var count = itemsSourceParts.Length;
                    if (count <= 2)
                    {
                        return false;
                    }
                    string fullTypeName = string.Join(".", itemsSourceParts.Take(count - 1));
                    Type itemsSourceType = TypeResolver.ResolveType(fullTypeName);
                    if (itemsSourceType == null)
                    {
                        return false;
                    }
                    try
                    {
                        // If the method's result is not an IEnumerable, the as-cast leaves
                        // ItemsSource null.
                        _comboBox.ItemsSource = itemsSourceType.InvokeStaticGenericMethod(itemsSourceParts[count - 1]) as IEnumerable;
                    }
                    catch (Exception)
                    {
                        Log.Add("Nie pobrać metody " + fullTypeName, ResultMessageType.Error);
                    }
                }
                else
                {
                    if (_object.GetType().GetMemberByPath(UiComboBoxTemplate.Binding) == null)
                    {
                        return true;
                    }
                    PropertyInfo pi = _comboBox.GetPropertyInfo(UiComboBoxTemplate.Binding);
                    _comboBox.ItemsSource = pi.PropertyType.IsEnum
                        ? GetComboBoxItems(pi.PropertyType, UiComboBoxTemplate.Values)
                        : UiComboBoxTemplate.Values.Select(va => new UiComboBoxItem(va.Text, va.Binding));
                }
            }
            else
            {
                Type objType = _object.GetType();
                string bindingIndex = UiComboBoxTemplate.Binding.GetFeatureBindingIndex();
                // The feature definition must match both the object's exact runtime type and the
                // index taken from the feature binding.
                FeatureDef featureDef = FeatureDef.Get(fd => fd.ObjectType == objType && fd.Shortcut == bindingIndex);
                if (featureDef == null)
                {
                    return false;
                }
                var itemSources = (from DictItem in featureDef.Dictionary.Items select CreateComboBoxItem(DictItem)).ToList();
                itemSources.Add(new UiComboBoxItem(""));
                _comboBox.ItemsSource = itemSources;
            }
            // Sorting applies only to UiComboBoxItem lists and compares their Text; any other sort
            // order keeps the source order.
            if (_comboBox.ItemsSource is IEnumerable<UiComboBoxItem> itemsSource)
            {
                switch (UiComboBoxTemplate.SortOrder)
                {
                    case UiSortOrder.Asc:
                        _comboBox.ItemsSource = itemsSource.OrderBy(it => it.Text).ToList();
                        break;
                    case UiSortOrder.Desc:
                        _comboBox.ItemsSource = itemsSource.OrderByDescending(it => it.Text).ToList();
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an item template showing each item's Text in bold dark blue followed by its
        /// Value.
        /// </summary>
        internal static DataTemplate CreateEditableDataTempleate()
        {
            var spFactory = new FrameworkElementFactory(typeof(StackPanel));
            spFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(TextBlock.ForegroundProperty, Brushes.DarkBlue);
            textFactory.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            textFactory.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            spFactory.AppendChild(textFactory);

            var valueFactory = new FrameworkElementFactory(typeof(TextBlock));
            valueFactory.SetBinding(TextBlock.TextProperty, new Binding("Value"));
            textFactory.SetValue(TextBlock.MarginProperty, new Thickness(4, 0, 4, 0));
            spFactory.AppendChild(valueFactory);

            var dt = new DataTemplate();
            dt.VisualTree = spFactory;
            return dt;
        }

        public override bool IsReadOnly
        {
            set
            {
                _comboBox.IsReadOnly = value;
                UiUserControl.SetReadOnlyVisual(_comboBox, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs the base bindings first, then binds the combo, optionally under a new data context.
        /// </summary>
        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);
            if (dataContext != null)
            {
                _comboBox.DataContext = dataContext;
            }
            if (UiComboBoxTemplate.IsTextEditable)
            {
                // Editable combos push typed text to the source only when focus leaves, so each
                // keystroke does not write back.
                this.CheckSetterAndSetBinding(_comboBox, this.UiLabeledControl.Binding, ComboBox.TextProperty, false, UpdateSourceTrigger.LostFocus);
            }
            else
            {
                this.CheckSetterAndSetBinding(_comboBox, this.UiLabeledControl.Binding, Selector.SelectedValueProperty, false, UpdateSourceTrigger.PropertyChanged);
            }
        }

        /// <summary>
        /// Maps each browsable enum member, in declaration order, to an item whose value is the
        /// member name. Text comes from the template value with the same Binding when it has text,
        /// otherwise from the member's description, otherwise the name; e.g. member Red with
        /// neither gives text "Red", value "Red".
        /// </summary>
        private IEnumerable<UiComboBoxItem> GetComboBoxItems(Type enumType, IEnumerable<UiComboBoxValue> values)
        {
            return EnumExtension
                .GetValuesDeclOrder(enumType)
                .Where(ev => ev.GetAttribute<BrowsableAttribute>()?.Browsable ?? true)
                .Select(e => e.ToString())
                .Select(enumName => new
                {
                    enumName,
                    desc = EnumExtension.GetDescriptions(enumType).FirstOrDefault(en => en.Key.ToString() == enumName)
                })
                .Select(a => new { a, value = values.FirstOrDefault(vl => vl.Binding == a.enumName) })
                .Select(a => new
                    {
                        a,
                        text = string.IsNullOrEmpty(a.value?.Text)
                            ? (a.a.desc.Equals(default(KeyValuePair<Enum, string>)) ? a.a.enumName : a.a.desc.Value)
                            : a.value?.Text
                    })
                .Select(a => new UiComboBoxItem(a.text, a.a.a.enumName));
        }
    }
}
