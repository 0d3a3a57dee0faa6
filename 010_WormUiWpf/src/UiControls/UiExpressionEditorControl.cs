/*
 * Text field with a button that opens a modal expression editor seeded with the current text.
 * Confirming writes the edited expression back as EditValue, and cancelling leaves the field as it
 * was.
 */
using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>A text field holding an expression; its button opens the expression editor.</summary>
    public class UiExpressionEditorControl : UiTextBoxControlBase
    {
        public UiExpressionEditorControl(UiExpressionEditor uiExpressionEditor, object obj)
            : base(uiExpressionEditor, obj)
        {
            CreateUiTextBoxBase<ButtonEdit>();
            ((ButtonEdit)_textBox).DefaultButtonClick += OnEditExpression;
            Content = GetLabeledElement(_textBox, UiTextBoxTemplate);
        }

        private void OnEditExpression(object sender, RoutedEventArgs e)
        {
            // A read-only field never opens the editor, so its value cannot change through it.
            if (_textBox.IsReadOnly)
                return;
            // Null text is passed as an empty expression.
            var editor = new ExpressionEditorControl(null) { Expression = _textBox.Text ?? "" };
            new ExpressionEditorWindow(editor, System.Windows.Window.GetWindow(this), result =>
            {
                // Only an explicit true result writes back; false or null changes nothing.
                if (result == true)
                    _textBox.EditValue = editor.Expression;
            }).ShowDialog();
        }
    }
}
