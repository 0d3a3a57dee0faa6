/*
 * Edits a list property of the bound object through a combo box whose text shows one value per
 * item. The Context setting names the list property, found by reflection on the DataContext type,
 * and SetBindings loads that list into _objects and the combo. Two buttons are added: one opens
 * the popup, where choosing an item opens its form, and one opens a chooser that refills the list
 * in place. After any change, SetUiMultiObjectBinding rebuilds the joined text and the item list.
 * A read-only template flag outranks any later IsReadOnly value.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Views;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;


namespace Worm.Ui.Wpf.UiControls
{
    public class UiMultiObjectControl : UiObjectControlBase
    {
        #region Properties

        /// <summary>
        /// The item last selected in the popup; it is kept until the popup closes and OpenForm or a
        /// cancel clears it.
        /// </summary>
        UiMultiObjectControlItem _selectedItem;
        private UiComboBoxEdit _comboBoxEdit;

        public UiMultiObjectControl(UiMultiObject uiObject, object obj)
            : base(uiObject, obj)
        {
            Content = CreateUiObject();
        }

        public UiMultiObject UiMultiObjectTemplate => UiLabeledControl as UiMultiObject;

        private IList _objects;
        private PropertyInfo _contextProperty;
        #endregion

        #region Methods

        public UIElement CreateUiObject()
        {
            var uiObjectTemplate = UiMultiObjectTemplate;
            return uiObjectTemplate == null ? null : CreateButtonEdit(uiObjectTemplate);
        }

        public UIElement CreateButtonEdit(UiMultiObject uiObject)
        {
            // The combo is also stored as the base class's editor field.
            _baseEdit = _comboBoxEdit = CreateUiControl<UiComboBoxEdit>(uiObject, DataContext);

            string templetedContext = uiObject.Context;
            if (!string.IsNullOrEmpty(templetedContext))
            {
                string castTypeName;
                // Context is reduced to a property name through GetCastTypeName before the
                // property lookup.
                templetedContext.GetCastTypeName(out castTypeName);
                _contextProperty = DataContext.GetType().GetProperty(castTypeName);
                // With no Context, or no property of that name, the combo is returned bare: no
                // list, handlers or buttons.
                if (_contextProperty != null)
                {
                    // Bindings must run before the rest, because they fill _objects, which Value
                    // and the null check below depend on.
                    SetBindings();

                    _comboBoxEdit.PopupContentSelectionChanged += ComboBoxEditPopupContentSelectionChanged;

                    _comboBoxEdit.PopupClosed += (se, args) =>
                    {
                        // A normal close opens the selected item's form; any other close reloads
                        // the list and drops the selection.
                        if (args.CloseMode == PopupCloseMode.Normal)
                        {
                            OpenForm();
                            return;
                        }
                        SetBindings();
                        _selectedItem = null;
                    };

                    Value = _objects;

                    if (_objects == null)
                        Log.Add("Właściwość 'Context' musi być listą.", ResultMessageType.Error, false);

                    _comboBoxEdit.IsTextEditable = false;
                    _comboBoxEdit.AllowDefaultButton = false;
                    _comboBoxEdit.UiTemplate = uiObject;

                    if (uiObject.IsReadonly)
                        TemplatedReadOnly = true;

                    var elipsisButton = new ButtonInfo { GlyphKind = GlyphKind.Refresh, ToolTip = "Szczegóły" };
                    _comboBoxEdit.Buttons.Add(elipsisButton);
                    elipsisButton.Click += (se, args) => _comboBoxEdit.ShowPopup();

                    // The combo's DataContext is the loaded list, so a null DataContext means no
                    // list was found, and the details button is then disabled.
                    if (_comboBoxEdit.DataContext == null)
                        elipsisButton.IsEnabled = false;

                    var elipsisButton2 = new ButtonInfo { GlyphKind = GlyphKind.Right, ToolTip = "Wybierz z listy" };

                    // A read-only template disables the chooser for good; otherwise it follows the
                    // inverse of this control's IsReadOnly through a binding.
                    if (uiObject.IsReadonly)
                        elipsisButton2.IsEnabled = false;
                    else
                        elipsisButton2.SetBinding(FrameworkContentElement.IsEnabledProperty, new Binding("IsReadOnly")
                        {
                            Converter = InverseBooleanConverter.Instance,
                            Source = this
                        });

                    _comboBoxEdit.Buttons.Add(elipsisButton2);
                    elipsisButton2.Click += (se, args) =>
                    {
                        var chosenSelect = new UiChoosenFormEventHandler((sender, chosen) =>
                        {
                            // The list is read again from the object at click time rather than
                            // taken from _objects.
                            var list = _contextProperty.GetValue(DataContext, null) as IList;

                            var chosenItems = chosen as IList;
                            if (list == null || chosenItems == null)
                                return;

                            // The existing list instance is cleared and refilled, so the owning
                            // object keeps the same list reference.
                            list.Clear();

                            foreach (object o in chosenItems)
                                list.Add(o);
                            _objects = list;

                            SetUiMultiObjectBinding(uiObject.Binding);

                            Value = chosen;
                            View?.Refresh(uiObject.Binding);
                        });
                        ElipsisButtonClick(uiObject, _contextProperty, chosenSelect, true);
                    };
                }
            }

            return GetLabeledElement(_comboBoxEdit, uiObject);
        }

        void ComboBoxEditPopupContentSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the last newly added item counts when several are selected at once.
            _selectedItem = e.AddedItems.Cast<UiMultiObjectControlItem>().LastOrDefault();
        }

        void OpenForm()
        {
            if (_selectedItem == null) return;

            IUiForm window = UiView.CreateFormView(_selectedItem.Item);
            if (window == null)
            {
                _selectedItem = null;
                return;
            }

            // The form is shown modally, so the display is refreshed only after it closes and only
            // if the object was saved.
            window.ShowDialog(ParentForm);

            if (window.IsObjectSaved)
            {
                SetUiMultiObjectBinding(_selectedItem.Binding);
                View?.Refresh();
            }

            _selectedItem = null;
        }

        void SetUiMultiObjectBinding(string binding)
        {
            if (_objects == null) return;
            // An empty list clears the text and items.
            if (!_objects.Cast<object>().Any())
            {
                _comboBoxEdit.EditValue = "";
                SetItems(binding);
                return;
            }

            var displays = new System.Collections.Generic.List<string>();

            foreach (object item in _objects)
            {
                // The property is looked up separately on each item's runtime type.
                PropertyInfo propertyInfo = item.GetType().GetProperty(binding);
                if (propertyInfo == null)
                    break;

                object o = propertyInfo.GetValue(item, null);
                // A null property value adds an empty string, so the item still gets its own
                // separator.
                displays.Add(o != null ? o.ToString() : "");
            }

            // Every value is followed by "; "; for example, items "A" and "B" give "A; B; ".
            _comboBoxEdit.EditValue = displays.Aggregate("", (current, description) => current + description + "; ");

            SetItems(binding);
        }

        void SetItems(string binding)
        {
            // The old items are cleared before a newly projected sequence is attached.
            _comboBoxEdit.ItemsSource = null;
            _comboBoxEdit.ItemsSource = _objects.Cast<object>().Select(c => new UiMultiObjectControlItem(binding, c));
        }
        #endregion

        private bool _templatedReadOnly;

        private bool TemplatedReadOnly
        {
            get => _templatedReadOnly;
            set
            {
                _templatedReadOnly = value;
                // Setting the flag makes the combo read-only at once.
                _comboBoxEdit.IsReadOnly = _templatedReadOnly;
            }
        }

        public override bool IsReadOnly
        {
            // The getter reports the combo's actual state, which includes the templated flag.
            get => _comboBoxEdit.IsReadOnly;
            set
            {
                SetReadOnly(_comboBoxEdit, TemplatedReadOnly || value);
                // The change notification keeps the chooser button's IsEnabled binding in step
                // with this value.
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);

            // A null argument falls back to the control's current DataContext; if both are null,
            // _objects keeps its previous value.
            var dtx = dataContext ?? DataContext;
            if (dtx != null)
            {
                _objects = _contextProperty.GetValue(dtx, null) as IList;
                _comboBoxEdit.DataContext = _objects;
            }
            SetUiMultiObjectBinding(UiMultiObjectTemplate.Binding);
        }
    }


    /// <summary>
    /// A popup entry that pairs a list item with the property name used to display it.
    /// </summary>
    public class UiMultiObjectControlItem
    {
        public UiMultiObjectControlItem(string binding, object item)
        {
            Binding = binding;
            Item = item;
        }

        public string Binding { get; set; }

        public object Item { get; set; }

        public override string ToString()
        {
            var propertyInfo = Item.GetType().GetProperty(Binding);
            // The named property's value is shown; when the property is missing or its value is
            // null, the item's own ToString is used instead.
            return propertyInfo == null ? Item.ToString() : (propertyInfo.GetValue(Item, null)?.ToString() ?? Item.ToString());
        }
    }
}
