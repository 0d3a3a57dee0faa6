/*
 * Presents a labelled DevExpress date editor bound to the template's Binding path and writes edits
 * back into the control's Value. Construction builds the editor, and SetBindings then decides
 * whether the binding is writable. If it is not, a templated read-only flag is set, and that flag
 * outranks any read-only value set later. Validation comes from ErrorMessage: calling Validate
 * makes the editor raise its Validate event, and DatePickerValidate reports the error.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Worm.Ui.Wpf.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors.Validation;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    public class UiDatePickerControl : LabeledControl
    {
        #region Properties

        private DateEdit _datePicker;

        public UiDatePickerControl(UiControl uiDatePicker, object obj)
            : base(uiDatePicker, obj)
        {
            Content = CreateUiDatePicker();
        }

        public UiDatePicker UiDatePickerTemplate => UiLabeledControl as UiDatePicker;


        private bool _templatedReadOnly;
        #endregion

        #region Methods

        public UIElement CreateUiDatePicker()
        {
            // The editor is created and bound first, so every setting below is applied to an
            // editor that already has its DataContext.
            _datePicker = CreateUiControl<DateEdit>(UiDatePickerTemplate, DataContext);

            var allowNullInput = UiDatePickerTemplate.AllowNullInput;
            _datePicker.AllowNullInput = allowNullInput;
            // When nulls are not allowed, Factory.DbNow is used as the editor's null value instead
            // of an empty DateTime?.
            _datePicker.NullValue = allowNullInput ? new DateTime?() : Factory.DbNow;
            SetBindings();
            _datePicker.MaskType = MaskType.DateTimeAdvancingCaret;
            _datePicker.MaskUseAsDisplayFormat = true;
            _datePicker.InvalidValueBehavior = InvalidValueBehavior.AllowLeaveEditor;
            _datePicker.StyleSettings = GetSettingsStyle();
            Value = _datePicker.EditValue;

            // TemplatedReadOnly is only known after SetBindings has run, so the change handler is
            // attached only when the binding was found writable.
            if (!TemplatedReadOnly)
                _datePicker.EditValueChanged += OnDatePickerOnEditValueChanged;

            // An object that has already been saved gets a disabled editor when the template marks
            // the field as editable only while the object is new.
            if (DataContext is DbObject dbObject && dbObject.IsNew == false && UiDatePickerTemplate.IsEditableWhenNew)
                _datePicker.IsEnabled = false;

            _datePicker.Validate += DatePickerValidate;
            return GetLabeledElement(_datePicker, UiDatePickerTemplate);
        }

        private void OnDatePickerOnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            Value = _datePicker.EditValue;
            View?.Refresh();
        }


        protected virtual BaseEditStyleSettings GetSettingsStyle() => new DateEditNavigatorStyleSettings();


        protected internal override void SetBindings(object dataContext = null)
        {
            base.SetBindings(dataContext);

            // A null argument keeps the editor's current DataContext; the base call still runs in
            // both cases.
            if (dataContext != null)
                _datePicker.DataContext = dataContext;

            if (string.IsNullOrEmpty(UiDatePickerTemplate.Binding)) return;

            // A true result means the binding was applied to EditValue and the editor stays
            // editable; otherwise it falls through to read-only mode.
            if (CheckSetterAndSetBinding(_datePicker, UiDatePickerTemplate.Binding, DateEdit.EditValueProperty))
                return;

            //set readonly mode
            TemplatedReadOnly = true;
            _datePicker.AllowDefaultButton = false;
        }
        #endregion


        private void DatePickerValidate(object sender, ValidationEventArgs e)
        {
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                e.IsValid = true;
                return;
            }

            // Any non-empty ErrorMessage marks the value invalid, whatever date is in the editor.
            e.IsValid = false;
            e.SetError(ErrorMessage);
        }

        private bool TemplatedReadOnly
        {
            get => _templatedReadOnly;
            set
            {
                _templatedReadOnly = value;
                // Setting the flag also sets the editor's IsReadOnly at once, so switching to
                // read-only during SetBindings takes effect immediately.
                _datePicker.IsReadOnly = _templatedReadOnly;
            }
        }

        public override bool IsReadOnly
        {
            set
            {
                // A templated read-only editor stays read-only even when false is assigned here;
                // for example, TemplatedReadOnly true with value false still gives true.
                bool readonlyVal = TemplatedReadOnly || value;
                _datePicker.PopupFooterButtons = readonlyVal
                    ? PopupFooterButtons.None
                    : PopupFooterButtons.OkCancel;

                SetReadOnly(_datePicker, readonlyVal);
            }
        }

        public override void Validate() => _datePicker.DoValidate();
    }
}
