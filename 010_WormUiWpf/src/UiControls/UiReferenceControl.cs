/*
 * Edits a reference held in one feature of the bound object, chosen by the template's Context. The
 * referenced DbObject appears in a button edit that cannot be typed into, with a details button,
 * an optional delete button and a pick-from-list button. SetBindings finds the featurable object,
 * either the data context itself or the member named by NestedBinding, then stores the feature and
 * its value type name. The pick handler uses that type name to load candidates and writes the
 * chosen object back into the feature. Delete clears the feature's text and the control's Value,
 * and details opens a form for the current object.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using Worm.Features;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;
using UiReference = Worm.Ui.Core.UiReference;
using Worm.Ui.Core;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiReferenceControl : LabeledControl
    {
        private UiButtonEdit _buttonEdit;
        /// <summary>
        /// Feature found by Context in SetBindings; the list chooser writes the selected object
        /// into it.
        /// </summary>
        private Feature _feature;
        /// <summary>
        /// Full name of the feature's value type; while empty, the pick button loads nothing.
        /// </summary>
        private string _typeName;
        /// <summary>
        /// Stays null when the template has no delete button.
        /// </summary>
        private ButtonInfo _delButton;
        private ButtonInfo _ellipsisButton;

        public UiReferenceControl(UiReference uiReference, object obj) : base(uiReference, obj)
        {
            Content = CreateUiReference();
        }

        public UiReference UiReferenceTemplate => UiLabeledControl as UiReference;

        public override bool IsReadOnly
        {
            // Only picking is turned on or off; the details and delete buttons are left unchanged.
            set { if (_ellipsisButton != null) _ellipsisButton.IsEnabled = !value; }
        }

        public UIElement CreateUiReference()
        {
            // With no featured data context, an empty element is returned and _buttonEdit and the
            // buttons are never created.
            if (DataContext == null || !FeatureHelper.IsFeaturedObject(DataContext))
            {
                return new UIElement();
            }
            _buttonEdit = CreateUiControl<UiButtonEdit>(UiReferenceTemplate, DataContext);
            // With typing and the default button disabled, the value can change only through the
            // extra buttons.
            _buttonEdit.AllowDefaultButton = _buttonEdit.IsTextEditable = false;

            // Must run after _buttonEdit is assigned, because SetBindings sets its DataContext and
            // text binding.
            SetBindings();
            _buttonEdit.UiTemplate = UiReferenceTemplate;
            _buttonEdit.IsReadOnly = UiReferenceTemplate.IsReadonly;

            var detailsButton = new ButtonInfo { GlyphKind = GlyphKind.Info, ToolTip = "Szczegóły" };
            detailsButton.Click += OnDetailsButtonOnClick;
            _buttonEdit.Buttons.Add(detailsButton);
            _delButton = null;
            if (UiReferenceTemplate.DelButton)
            {
                _delButton = new ButtonInfo { GlyphKind = GlyphKind.Cancel, ToolTip = "Usuń powiązanie" };
                // Delete starts disabled when no referenced object is shown.
                if(_buttonEdit.DataContext == null) _delButton.IsEnabled = false;
                _delButton.Click += OnDelButtonOnClick;
                _buttonEdit.Buttons.Add(_delButton);
            }
            _ellipsisButton = new ButtonInfo { GlyphKind = GlyphKind.Ellipsis, ToolTip = "Wybierz z listy", IsEnabled = !UiReferenceTemplate.IsReadonly };
            _ellipsisButton.Click += OnEllipsisButtonOnClick;
            _buttonEdit.Buttons.Add(_ellipsisButton);

            return GetLabeledElement(_buttonEdit, UiReferenceTemplate);
        }

        private void OnEllipsisButtonOnClick(object se, RoutedEventArgs a)
        {
            // Without Context the feature cannot be found, so a message is shown instead of a
            // chooser.
            if(UiReferenceTemplate.Context == null)
            {
                UiMessageBox.Show("Unable to create window because 'Context' is null." + Environment.NewLine +
                                  "Add 'Context' argument containing property name to UiObject control and try again.",
                                  null, MessageBoxButton.OK, MessageBoxImage.None, null, true);
                return;
            }
            WaitWindow.BeginLongOperation("Wczytywanie danych");
            // _typeName is filled only when SetBindings found the feature.
            if (!string.IsNullOrEmpty(_typeName))
            {
                IDbSet dbSet = UiHelper.SelectDbObjects(_typeName).Load();

                var choose = new UiChooseWindow(ParentForm, dbSet);
                // Stores the selection in the feature and in the edit, refreshes the view and
                // enables delete once something is referenced.
                choose.ElementChoosed += (sender, chosen) =>
                {
                    DbObject dbObject = (DbObject)chosen;
                    if (_feature != null) _feature.Value = dbObject;
                    _buttonEdit.DataContext = chosen;
                    View.Refresh();

                    if(DataContext != null && _delButton != null) _delButton.IsEnabled = true;
                };
                // The dialog opens only when the chooser reports that it was set up successfully.
                if (choose.Succeed)
                {
                    WaitWindow.EndLongOperation();
                    choose.ShowDialog();
                }
                else
                {
                    WaitWindow.EndLongOperation();
                }
            }
            WaitWindow.EndLongOperation();
        }

        private void OnDelButtonOnClick(object se, RoutedEventArgs a)
        {
            // The clicked button is disabled only when the reference was actually cleared.
            if (DelButtonClick(_buttonEdit))
                ((ButtonInfo)se).IsEnabled = false;
        }

        private void OnDetailsButtonOnClick(object se, RoutedEventArgs a)
        {
            // A null DataContext on the edit means there is no referenced object to open.
            if (_buttonEdit.DataContext == null)
            {
                UiMessageBox.Show("Unable to show this Form, because property returned null value.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
                return;
            }
            UiView.OpenFormView(_buttonEdit.DataContext, null, false, ParentForm);
        }

        private bool DelButtonClick(ButtonEdit buttonEdit)
        {
            var context = UiReferenceTemplate.Context;
            // Returns false without changing anything when Context is empty or the data context is
            // not featured.
            if (string.IsNullOrEmpty(context) || !FeatureHelper.IsFeaturedObject(DataContext)) return false;
            IFeaturable iFObject = (string.IsNullOrEmpty(UiReferenceTemplate.NestedBinding))
                ? (IFeaturable)DataContext
                : TypeHelper.GetMemberValue(DataContext, UiReferenceTemplate.NestedBinding) as IFeaturable;
            if (iFObject == null) return false;
            var feature = iFObject.Features[context];
            if (feature == null) return false;
            // Clears the feature first, then the control's Value and the edit's DataContext,
            // before refreshing the view.
            feature.ValueText = null;
            if (buttonEdit == null) return false;
            buttonEdit.DataContext = Value = null;
            View?.Refresh();
            return true;
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            // No bindings are set in design mode.
            if (_isDesignMode)
                return;
            if (dataContext == null)
                dataContext = DataContext;
 
            base.SetBindings(dataContext);
            IFeaturable iFObject = (string.IsNullOrEmpty(UiReferenceTemplate.NestedBinding))
                ? (IFeaturable) dataContext
                : TypeHelper.GetMemberValue(dataContext, UiReferenceTemplate.NestedBinding) as IFeaturable;

            if (iFObject == null) return;
            _feature = iFObject.Features[UiReferenceTemplate.Context];
            var dbObject = dataContext as DbObject;
            // When the feature exists, the edit shows its value; otherwise it shows the bound
            // object itself as a DbObject.
            if (_feature != null)
            {
                dbObject = _feature.Value as DbObject;
                _typeName = _feature.Definition.ValueType.FullName;
            }
            _buttonEdit.DataContext = dbObject;
            // The binding has no Source, so Binding is read one way from the edit's DataContext,
            // the referenced DbObject.
            if (!string.IsNullOrEmpty(UiReferenceTemplate.Binding))
                _buttonEdit.SetBinding(TextEditBase.TextProperty, new Binding
                {
                    Path = new PropertyPath(UiReferenceTemplate.Binding),
                    Mode = BindingMode.OneWay
                });
        }
    }
}
