/*
 * Wraps a HintTextBox in a labeled control. The combo box text is bound through the template's
 * binding, and the template's Values become dropdown entries. Each entry's Binding string is the
 * text inserted on selection. UiComboBoxItem pairs a display Text with that inserted Value.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    public class UiHintTextBoxControl : UiTextBoxControlBase
    {
        public UiHintTextBoxControl(Worm.Ui.Core.UiTextBox uiTextBox, object obj)
            : base(uiTextBox, obj)
        {
            Content = CreateControl();
        }

        private Worm.Ui.Core.UiHintTextBox UiTemplate
        {
            get
            {
                return UiLabeledControl as Worm.Ui.Core.UiHintTextBox;
            }
        }

        HintTextBox HintTextBox { get; set; }

        private UIElement CreateControl()
        {
  
            HintTextBox = CreateUiControl<HintTextBox>(UiTextBoxTemplate, DataContext);

            // Bindings are set before the items are supplied; a failed binding marks the control
            // read-only through the template.
            SetBindings();
            HintTextBox.ItemsSource = UiTemplate
                .Values.Select(va => new UiComboBoxItem(va.Text, va.Binding));

            return GetLabeledElement(HintTextBox, UiTextBoxTemplate);
        }

        public override bool IsReadOnly
        {
            set
            {
                // A template that is read-only stays read-only; the setter can only add read-only
                // on top of it.
                bool b = TemplatedReadOnly || value;
                HintTextBox.IsReadOnly = b;
                SetReadOnlyVisual(HintTextBox, b);
            }
        }

        protected internal override void SetBindings(object dataContext = null)
        {
            if (dataContext != null)
                HintTextBox.DataContext = GetContext(dataContext);

            // A false result from CheckSetterAndSetBinding sets TemplatedReadOnly, which the
            // IsReadOnly setter then always respects.
            if (!CheckSetterAndSetBinding(HintTextBox, UiTextBoxTemplate.Binding, System.Windows.Controls.ComboBox.TextProperty))
            {
                TemplatedReadOnly = true;
            }
        }

        public override void Validate()
        {
        }
    }

    public class UiComboBoxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public UiComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }
        public UiComboBoxItem(string text)
        {
            Text = Value = text;
        }
        /// <summary>
        /// Returns Value, so anywhere the item is rendered as plain text shows the inserted text
        /// rather than the label.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }

}
