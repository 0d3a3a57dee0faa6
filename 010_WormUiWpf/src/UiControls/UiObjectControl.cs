/*
 * Builds an editor for a property that references another object, using a drop-down lookup or, for
 * the Link style, a read-only button editor with optional details, remove, add and pick-from-list
 * buttons. The template's Context path is resolved against the DataContext into a PropertyInfo and
 * its current value. Objects that are chosen, created or removed are written through that property
 * onto the owner returned by GetDataContext, and then the View is refreshed. Until its popup first
 * opens, the lookup lists only the current value, and the popup size is saved per logged-in user.
 * SetBindings raises _initializing so that selection events fired while rebinding do not write
 * back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using Worm.Authentication;
using Worm.Settings;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiObjectControl : UiObjectControlBase
    {
        /// <summary>
        /// CreateUiObject builds one of these two editors, according to the template style, and
        /// also stores it in _baseEdit. The other one stays null, and later code tests them for
        /// null to tell which editor is in use.
        /// </summary>
        private UiButtonEdit _buttonEdit;
        private UiLookUpEdit _lookUpEdit;

        /// <summary>
        /// False until the lookup popup first opens. While it is false, the items source holds only
        /// the current value, and SetBindings or IsInited can clear it so the list is loaded again.
        /// </summary>
        private bool _lookupEditInited;

        /// <summary>
        /// Value read from the context path by the last CreateContext call. It is used as the
        /// single placeholder item of the lookup.
        /// </summary>
        private object _context;

        /// <summary>
        /// Property at the end of the context path, or null when the path does not resolve to a
        /// property. In that case the lookup gets no extra buttons and no popup sizing.
        /// </summary>
        private System.Reflection.PropertyInfo _contextProperty;

        /// <summary>
        /// Type used when the add button creates an object. A cast type name in Context takes
        /// precedence over the declared type of the property.
        /// </summary>
        private System.Type _contextPropertyType;
        private UiObject _uiObject;
        /// <summary>
        /// True while SetBindings runs, so that selection handlers skip writing to the context
        /// property.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Kept as fields so that EnableButtons and the remove handler can toggle them. Each is
        /// null when the template does not ask for that button.
        /// </summary>
        private ButtonInfo _delButton;
        private ButtonInfo _detailsButton;

        public UiObjectControl()
        {
        }

        /// <summary>
        /// Stores the template and builds the editor at once, whereas the parameterless constructor
        /// leaves Content empty until SetBindings receives a data context.
        /// </summary>
        public UiObjectControl(UiObject uiObject, object obj) : base(uiObject, obj)
        {
            ControlTemplate = uiObject;
            Content = CreateUiObject();
        }

        public override object Value { get; set; }

        public UiObject UiObjectTemplate => UiLabeledControl as UiObject;

        /// <summary>
        /// Requires a resolved _contextProperty. For example, a property of type Client declared on
        /// A.B.Order gives "UiObjectControl.PopupSize.A.B.Order.Client".
        /// </summary>
        private string PopupSizeKey
        {
            get
            {
                var type = _contextProperty.DeclaringType;
                var typeName = type.Namespace + "." + type.Name + "." + _contextProperty.PropertyType.Name;
                return "UiObjectControl.PopupSize." + typeName;
            }
        }

        /// <summary>
        /// Returns null when the template is not a UiObject. Every style other than Link gets the
        /// lookup editor.
        /// </summary>
        public UIElement CreateUiObject()
        {
            _uiObject = ControlTemplate as UiObject;
            if (_uiObject == null) return null;

            if (_uiObject.Style != UiObjectStyle.Link) return CreateLookUpEdit();

            return CreateButtonEdit();
        }

        private UIElement CreateLookUpEdit()
        {
            _lookUpEdit = CreateUiControl<UiLookUpEdit>(_uiObject, DataContext);

            _baseEdit = _lookUpEdit;
            // Without a Context the lookup is returned bare, with no list, no buttons and no
            // selection handling.
            if (!string.IsNullOrEmpty(_uiObject.Context))
            {
                // SetContext resolves the property and the current value first. SetBindings is
                // then called with no data context, so it only binds the display text.
                SetContext();
                SetBindings();

                _lookUpEdit.IsTextEditable = false;
                // Display and value both come from the Binding member, so the shown text and the
                // selected value use the same member of each item.
                _lookUpEdit.DisplayMember = _uiObject.Binding;
                _lookUpEdit.ValueMember = _uiObject.Binding;

                _lookUpEdit.AutoPopulateColumns = false;

                _lookUpEdit.AutoComplete = true;
                _lookUpEdit.IncrementalFiltering = true;
                _lookUpEdit.ImmediatePopup = true;
                _lookUpEdit.UiTemplate = _uiObject;

                _lookUpEdit.AllowRecreatePopupContent = true;

                // Shows the current value without loading all objects from the database.
                SetLookupEditFakeItemsSource();

                // The full list is loaded only on the first opening. Later openings reuse it until
                // _lookupEditInited is cleared again.
                _lookUpEdit.PopupOpening += (sender, e) =>
                {
                    if (_lookupEditInited) return;
                    _lookupEditInited = true;
                    _lookUpEdit.ItemsSource = LoadDbObjects(_uiObject);
                };
                _lookUpEdit.PopupClosing += LookUpEditOnPopupClosing;


                if (_contextProperty != null)
                {
                    SetPopupSize();
                    _detailsButton = null;
                    _delButton = null;
                    if (_uiObject.DetailsButton)
                    {
                        _detailsButton = new ButtonInfo {
                            GlyphKind = GlyphKind.GotoEllipsis,
                            ToolTip = "Szczegóły"
                        };
                        _lookUpEdit.Buttons.Add(_detailsButton);

                        _detailsButton.Click += (se, a) =>
                        {
                            // Opens a form for the object currently shown. When the dialog runs
                            // the callback, the edited object is written back (only if the
                            // property has a setter), the list is reloaded, and the object is
                            // shown and refreshed in the view.
                            var form = UiView.CreateFormView(_lookUpEdit.DataContext);
                            if (form == null) return;

                            ShowDetailForm(form, () =>
                            {
                                if (_contextProperty.GetSetMethod() != null)
                                    _contextProperty.SetValue(GetDataContext(), form.UiViewContent.Object);
                                _lookUpEdit.ItemsSource = LoadDbObjects(_uiObject);
                                _lookUpEdit.DataContext = Value = form.UiViewContent.Object;
                                View?.Refresh(_uiObject.Context);
                            });
                        };

                        // Starts disabled when nothing is linked. EnableButtons turns it on after
                        // a choice or an add.
                        if (_lookUpEdit.DataContext == null)
                            _detailsButton.IsEnabled = false;
                    }

                    if (_uiObject.DelButton)
                    {
                        _delButton = new ButtonInfo
                        {
                            GlyphKind = GlyphKind.Cancel,
                            ToolTip = "Usuń powiązanie"
                        };

                        if (_lookUpEdit.DataContext == null)
                            _delButton.IsEnabled = false;

                        // Clears the link, reloading the list, and then disables the details and
                        // remove buttons, since nothing is left to open or remove.
                        _delButton.Click += (se, a) =>
                        {
                            DelButtonClick(lookUpEdit: _lookUpEdit);
                            if (_uiObject.DetailsButton && _detailsButton != null && _detailsButton.IsEnabled)
                                _detailsButton.IsEnabled = false;
                            _delButton.IsEnabled = false;
                        };

                        _delButton.SetBinding(IsEnabledProperty, new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
                        _lookUpEdit.Buttons.Add(_delButton);
                    }

                    if (_uiObject.AddButton)
                    {
                        var addButton = new ButtonInfo {GlyphKind = GlyphKind.Plus, ToolTip = "Dodaj"};
                        addButton.Click += (se, a) => { AddButtonClick(); };
                        _lookUpEdit.Buttons.Add(addButton);
                        addButton.SetBinding(IsEnabledProperty, new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
                    }

                    // Selection changes are not handled in design mode.
                    if (!_isDesignMode)
                        _lookUpEdit.SelectedIndexChanged += OnLookUpEditOnSelectedIndexChanged;

                    var type = _contextProperty.PropertyType;
                    // A popup template set beforehand is kept. Otherwise a grid template is built
                    // from the property type.
                    if (_lookUpEdit.PopupContentTemplate == null)
                        _lookUpEdit.PopupContentTemplate = LookUpEditGridTemplate.CreateLookUpEditTemplate(type, null, null, UiObjectTemplate);
                }
            }

            // Both editor kinds share UiObjectValidate for validation.
            _lookUpEdit.Validate += UiObjectValidate;

            return GetLabeledElement(_lookUpEdit, _uiObject);
        }

        private void OnLookUpEditOnSelectedIndexChanged(object se, RoutedEventArgs a)
        {
            // Returns early when the selection is cleared and the property has a setter. Otherwise
            // it writes the selection to the owner (except while initializing) and runs
            // OnObjectChosen.
            if (_lookUpEdit.SelectedItem == null && _contextProperty.GetSetMethod() != null) return;

            var newValue = _lookUpEdit.SelectedItem;
            if (!_initializing)
                _contextProperty.SetValue(GetDataContext(), newValue);
            OnObjectChosen();
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            _initializing = true;
            base.SetBindings(dataContext);

            if (dataContext != null)
            {
                // Builds the content late when the parameterless constructor was used.
                if (_uiObject == null) Content = CreateUiObject();

                // Without a Context, the editor is simply bound to the new data context. With one,
                // the property is resolved again, and if that fails the method returns before the
                // text binding.
                if (string.IsNullOrEmpty(_uiObject.Context))
                {
                    _baseEdit.DataContext = dataContext;
                }
                else if (!SetContext()) return;

                // When the view's update-trigger property is listed in the template's
                // UpdateItemsByContext, the loaded list is dropped so the next popup opening
                // reloads it for the new context.
                var viewUpdateTriggerProperty = View != null
                    ? View.UpdateTriggerProperty
                    : "";
                var updateItemsContext = _uiObject.UpdateItemsByContext;
                if (_lookUpEdit != null && viewUpdateTriggerProperty != null && updateItemsContext != null &&
                    updateItemsContext.Contains(viewUpdateTriggerProperty))
                    _lookupEditInited = false;
                SetLookupEditFakeItemsSource();
            }

            // The text is bound one way from the Binding path, so typing never writes back; the
            // linked object changes only through the context property.
            this.CheckSetterAndSetBinding(_baseEdit, _uiObject.Binding, TextEditBase.TextProperty, false, UpdateSourceTrigger.PropertyChanged, BindingMode.OneWay);
            _initializing = false;
        }

        /// <summary>
        /// Does nothing once the full list has been loaded, so it never replaces the real items
        /// with the placeholder.
        /// </summary>
        private void SetLookupEditFakeItemsSource()
        {
            if (_lookUpEdit == null) return;
            if (!_lookupEditInited)
                _lookUpEdit.ItemsSource = new[] {_context};
        }

        /// <summary>
        /// Returns false, leaving Value and the editor's data context unchanged, when the context
        /// path does not resolve to a property.
        /// </summary>
        private bool SetContext()
        {
            _contextProperty = CreateContext(_uiObject);
            if (_contextProperty == null) return false;

            Value = _baseEdit.DataContext = _context;

            return true;
        }

        private void SetPopupSize()
        {
            // The setting is stored as "height;width". For example, "300;450" gives a height of
            // 300 and a width of 450. A part that fails to parse becomes 0 and is ignored, so the
            // default stays in place.
            var value = Setting.GetValue((IDbObject) Session.LoggedUser, this.PopupSizeKey, "");

            var parts = value.Split(';');
            if (!string.IsNullOrEmpty(value) && parts.Length == 2)
            {
                double.TryParse(parts[0], out double popupHeight);
                double.TryParse(parts[1], out double popupWidth);

                if (popupHeight > 0)
                    _lookUpEdit.PopupHeight = popupHeight;
                if (popupWidth > 0)
                    _lookUpEdit.PopupWidth = popupWidth;
            }

            // Auto width is turned off even when no size is stored, so the popup keeps the width
            // it is given.
            _lookUpEdit.IsPopupAutoWidth = false;
        }

        private void LookUpEditOnPopupClosing(object sender, ClosePopupEventArgs e)
        {
            // Saved on every closing, in the same "height;width" form that SetPopupSize reads
            // back.
            var value = _lookUpEdit.PopupHeight.ToString() + ";" + _lookUpEdit.PopupWidth.ToString();
            if (_contextProperty != null)
                Setting.SetValue((IDbObject)Session.LoggedUser, this.PopupSizeKey, value);
        }

        private void ShowDetailForm(IUiForm form, Action refreshAction)
        {
            form.ShowDialog(ParentForm, refreshAction);
        }

        /// <summary>
        /// When the DataContext is a DbObject, the validation errors for the context property are
        /// shown and the bindings are applied again, which re-resolves the context and reseeds the
        /// list. The view is then refreshed and the buttons are enabled.
        /// </summary>
        private void OnObjectChosen()
        {
            if (this.DataContext is DbObject dbObject)
            {
                dbObject.Validate();
                var errors = dbObject.Validate().Errors.Where(err => err.PropertyName == UiObjectTemplate.Context);
                SetErrorMessage(errors);
                SetBindings(dbObject);
            }

            View?.Refresh(_uiObject.Context);

            EnableButtons(_detailsButton, _delButton);
        }

        private void EnableButtons(ContentElement detailsButton, ContentElement delButton)
        {
            if (_uiObject.DetailsButton && detailsButton != null && !detailsButton.IsEnabled)
                detailsButton.IsEnabled = true;
            if (_uiObject.DelButton && delButton != null && !delButton.IsEnabled)
                delButton.IsEnabled = true;
        }

        /// <summary>
        /// Creates a new object of _contextPropertyType using the template's default values and
        /// OnAdd, and edits it in a modal form. Only when the form reports saved changes is the
        /// object linked, the lookup list reloaded, the view refreshed and the buttons enabled.
        /// </summary>
        private void AddButtonClick()
        {
            var changesSaved = false;
            if (!string.IsNullOrEmpty(UiObjectTemplate.Context))
            {
                var newEntityToEdit = UiControlCore.CreateObject(_contextPropertyType, UiObjectTemplate.OnAddDefaultValues, UiObjectTemplate.OnAdd, this.DataContext, true);
                var form = UiView.CreateFormView(newEntityToEdit);
                if (form == null) return;

                form.ShowDialog(ParentForm);
                if (form.ChangesSaved)
                {
                    var obj = form.UiViewContent.Object;
                    _contextProperty.SetValue(GetDataContext(), obj);
                    if (_baseEdit is DevExpress.Xpf.Grid.LookUp.LookUpEdit lookUpEdit1)
                    {
                        lookUpEdit1.ItemsSource = LoadDbObjects(UiObjectTemplate);
                        _baseEdit.DataContext = Value = lookUpEdit1.GetItemsSource().OfType<DbObject>().LastOrDefault();
                        changesSaved = true;
                    }

                    if (_baseEdit != null)
                    {
                        _baseEdit.DataContext = Value = obj;
                        changesSaved = true;
                    }

                    View?.Refresh();
                }
            }

            if (!changesSaved) return;
            EnableButtons(_detailsButton, _delButton);
        }

        /// <summary>
        /// Sets the property to null on its owner. The editor passed in is cleared, and a lookup
        /// gets its list reloaded.
        /// </summary>
        private void DelButtonClick(DevExpress.Xpf.Grid.LookUp.LookUpEdit lookUpEdit = null, DevExpress.Xpf.Editors.ButtonEdit buttonEdit = null)
        {
            if (!string.IsNullOrEmpty(UiObjectTemplate.Context))
            {
                _contextProperty.SetValue(GetDataContext(), null);
                if (lookUpEdit != null)
                {
                    lookUpEdit.ItemsSource = LoadDbObjects(UiObjectTemplate);
                    lookUpEdit.DataContext = Value = null;
                }
                if (buttonEdit != null)
                {
                    buttonEdit.DataContext = Value = null;
                }

                View?.Refresh();
            }
        }

        private UIElement CreateButtonEdit()
        {
            _buttonEdit = CreateUiControl<UiButtonEdit>(_uiObject, DataContext);
            _baseEdit = _buttonEdit;
            // The button editor is read-only, so the object can be changed only through its
            // buttons.
            _buttonEdit.IsReadOnly = true;

            if (!string.IsNullOrEmpty(_uiObject.Context))
            {
                SetContext();

                SetBindings();

                _buttonEdit.AllowDefaultButton = false;
                _buttonEdit.UiTemplate = _uiObject;

                _detailsButton = null;
                _delButton = null;

                if (_uiObject.DetailsButton)
                {
                    _detailsButton = new ButtonInfo {
                        GlyphKind = GlyphKind.GotoEllipsis,
                        ToolTip = "Szczegóły"
                    };
                    _buttonEdit.Buttons.Add(_detailsButton);

                    _detailsButton.Click += (se, a) =>
                    {
                        var form = UiView.CreateFormView(_buttonEdit.DataContext);
                        if (form == null) return;
                        // The details form is editable only when the parent form reports AllowEdit
                        // as true. A missing parent or a non-bool value gives false.
                        form.AllowEdit = ParentForm?.AllowEdit as bool? ?? false;
                        ShowDetailForm(form, () =>
                        {
                            if (_contextProperty.GetSetMethod() != null)
                                _contextProperty.SetValue(GetDataContext(), form.UiViewContent.Object);
                            _buttonEdit.DataContext = Value = form.UiViewContent.Object;
                            View?.Refresh(_uiObject.Binding);
                        });
                    };
                    if (_buttonEdit.DataContext == null)
                        _detailsButton.IsEnabled = false;
                }

                if (_uiObject.DelButton)
                {
                    _delButton = new ButtonInfo {
                        GlyphKind = GlyphKind.Cancel,
                        ToolTip = "Usuń powiązanie"
                    };
                    if (_buttonEdit.DataContext == null)
                        _delButton.IsEnabled = false;

                    _delButton.Click += (se, a) =>
                    {
                        DelButtonClick(null, _buttonEdit);
                        if (_uiObject.DetailsButton && _detailsButton != null && _detailsButton.IsEnabled)
                            _detailsButton.IsEnabled = false;
                        _delButton.IsEnabled = false;
                    };

                    _delButton.SetBinding(IsEnabledProperty, new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
                    _buttonEdit.Buttons.Add(_delButton);
                }

                if (_uiObject.AddButton)
                {
                    var addButton = new ButtonInfo {GlyphKind = GlyphKind.Plus, ToolTip = "Dodaj"};
                    addButton.Click += (se, a) => { AddButtonClick(); };
                    addButton.SetBinding(IsEnabledProperty, new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
                    _buttonEdit.Buttons.Add(addButton);
                }

                if (_uiObject.ListButton)
                {
                    var ellipsisButton = new ButtonInfo {GlyphKind = GlyphKind.Ellipsis, ToolTip = "Wybierz z listy"};
                    if (_uiObject.IsReadonly) ellipsisButton.IsEnabled = false;
                    // The list button is disabled on an existing object when the template allows
                    // editing only while the object is new. The read-only binding is added only
                    // while the button is still enabled, so these disabled states remain.
                    if (_context is DbObject obj && !obj.IsNew && _uiObject.IsEditableWhenNew)
                        ellipsisButton.IsEnabled = false;

                    if (ellipsisButton.IsEnabled)
                        ellipsisButton.SetBinding(IsEnabledProperty, new Binding("IsReadOnly") {Converter = InverseBooleanConverter.Instance, Source = this});
                    _buttonEdit.Buttons.Add(ellipsisButton);
                    ellipsisButton.Click += OnEllipsisButtonOnClick;
                }
            }

            _buttonEdit.Validate += UiObjectValidate;
            return GetLabeledElement(_buttonEdit, _uiObject);
        }

        private void OnEllipsisButtonOnClick(object se, RoutedEventArgs a)
        {
            // The chosen object is handled like a lookup selection: it is written to the owner
            // unless initializing, and then OnObjectChosen runs.
            ElipsisButtonClick(_uiObject, _contextProperty, (sender, chosen) =>
            {
                if (!_initializing)
                    _contextProperty.SetValue(GetDataContext(), chosen);
                OnObjectChosen();
            });
        }

        /// <summary>
        /// Returns the object that owns the context property. For the path "Order.Customer" it
        /// evaluates "Order" on the DataContext; for "A.B.C" it evaluates "A.B"; for a path without
        /// a dot it returns the DataContext itself.
        /// </summary>
        private object GetDataContext()
        {
            UiHelper.GetCastTypeName(UiObjectTemplate.Context, out var contextPropertyName);
            if (!contextPropertyName.Contains(".")) return DataContext;
            var parts = contextPropertyName.Split('.');
            return DataContext.GetMemberValue(string.Join(".", parts.Take(parts.Length - 1)));
        }

        /// <summary>
        /// Besides returning the property, this sets _contextPropertyType and _context, which
        /// AddButtonClick and SetLookupEditFakeItemsSource rely on.
        /// </summary>
        private System.Reflection.PropertyInfo CreateContext(UiObject uiObject)
        {
            var contextTypeName = UiHelper.GetCastTypeName(uiObject.Context, out var contextPropertyName);

            var pi = DataContext.GetType().GetMemberByPath(contextPropertyName, DataContext) as System.Reflection.PropertyInfo;
            if (pi == null) return null;

            _contextPropertyType = !string.IsNullOrEmpty(contextTypeName)
                ? UiHelper.ResolveType(contextTypeName, null)
                : pi.PropertyType;

            _context = DataContext.GetMemberValue(contextPropertyName);

            return pi;
        }

        /// <summary>
        /// For the button editor, the validated value is copied into EditValue first. Validity
        /// depends only on ErrorMessage, which OnObjectChosen fills through SetErrorMessage.
        /// </summary>
        private void UiObjectValidate(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_buttonEdit != null)
                _baseEdit.EditValue = ((ValidationEventArgs) e).Value;

            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ((ValidationEventArgs) e).IsValid = true;
                return;
            }

            ((ValidationEventArgs) e).IsValid = false;
            ((ValidationEventArgs) e).SetError(ErrorMessage);
        }

        /// <summary>
        /// Runs validation on whichever editor exists.
        /// </summary>
        public override void Validate()
        {
            _lookUpEdit?.DoValidate();
            _buttonEdit?.DoValidate();
        }

        public override bool IsReadOnly
        {
            // The getter reads the lookup when it exists and otherwise the button editor's
            // ReadOnly. The setter applies to both, and the change notification updates the
            // buttons bound to IsReadOnly.
            get => _lookUpEdit?.IsReadOnly ?? _buttonEdit.ReadOnly;
            set
            {
                UiUserControl.SetReadOnly(_lookUpEdit, value);
                if (_buttonEdit != null)
                    _buttonEdit.ReadOnly = value;
                UiUserControl.SetReadOnlyVisual(_buttonEdit, value);
                
                OnPropertyChanged();
            }
        }

        public BaseEdit Editor => _baseEdit;
        /// <summary>
        /// Clearing this makes the next popup opening reload the list.
        /// </summary>
        public bool IsInited { get => _lookupEditInited; set => _lookupEditInited = value; }
    }

    /// <summary>
    /// Lookup editor that carries the template it was built from.
    /// </summary>
    public class UiLookUpEdit : DevExpress.Xpf.Grid.LookUp.LookUpEdit
    {
        public UiControl UiTemplate { get; set; }
    }

    public class UiButtonEdit : ButtonEdit
    {
        /// <summary>
        /// Separate from the editor's own IsReadOnly, which UiObjectControl keeps true. This flag
        /// records the control's read-only state for the button editor.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.RegisterAttached(nameof(ReadOnly), typeof(bool), typeof(UiButtonEdit));
        public UiControl UiTemplate { get; set; }

        public bool ReadOnly
        {
            get => (bool) GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }
    }

    public class UiComboBoxEdit : ComboBoxEdit
    {
        public UiControl UiTemplate { get; set; }
    }

    /// <summary>
    /// Wraps a scroll viewer as a control with its container template.
    /// </summary>
    public class UiScrollableControl : UiUserControl
    {
        public UiScrollableControl(ScrollViewer control, UiContainer container)
        {
            ControlTemplate = container;
            Content = control;
        }
    }

    public class UiTabItemControl : UiUserControl
    {
        public readonly DevExpress.Xpf.Core.DXTabItem Item;

        /// <summary>
        /// The tab item takes the container's name, so it can be found by the panel's name.
        /// </summary>
        public UiTabItemControl(DevExpress.Xpf.Core.DXTabItem tabItem, UiPanel container)
        {
            ControlTemplate = container;
            Item = tabItem;
            Item.Name = container.Name;
        }
    }
}
