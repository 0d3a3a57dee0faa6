/*
 * An editable combo box whose dropdown items are inserted as snippets into the typed text instead
 * of replacing it. The caret position in the inner text box is recorded on mouse and key release.
 * A chosen item's Value is inserted at that position, and the selection is then cleared. After
 * each key press or insertion, HasChanged is raised and the text is written directly into the
 * bound source property.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using System.Windows.Controls;

    public sealed class HintTextBox : ComboBox
    {
        /// <summary>
        /// Last recorded caret position, so it is still known when an item is picked from the
        /// dropdown.
        /// </summary>
        private int _carretIndex;

        public HintTextBox()
        {
            IsTextSearchEnabled = false;
            IsEditable = true;
            ItemTemplate = UiComboBoxControl.CreateEditableDataTempleate();
            PreviewKeyDown += (se, a) =>
            {
                HasChanged?.Invoke();
                UpdateDataSource();
            };

            Loaded += (se, e) => {
                var tb = EditableTextBox;
                if (tb == null)
                    return;
                // Removing before adding keeps repeated Loaded events from attaching the handler
                // twice.
                tb.PreviewMouseLeftButtonUp -= SetCaretIndex;
                tb.PreviewMouseLeftButtonUp += SetCaretIndex;
                
                tb.PreviewKeyUp -= SetCaretIndex;
                tb.PreviewKeyUp += SetCaretIndex;
            };
        }
        
        public System.Action HasChanged { get; set; }

        TextBox EditableTextBox 
        { 
            get
            {
                return this.GetTemplateChild("PART_EditableTextBox") as TextBox;
            } 
        }

        private void SetCaretIndex(object sender, System.EventArgs e)
        {
            _carretIndex = EditableTextBox.CaretIndex;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (IsReadOnly)
            {
                e.Handled = true;
                return;
            }

            var added = e.AddedItems;
            if (added.Count == 0)
                return;
            var item = added[0] as UiComboBoxItem;
            if (item != null)
                Text = Text.Insert(_carretIndex, item.Value);
            HasChanged?.Invoke();
            UpdateDataSource();
            
            // Resetting SelectedIndex raises this method again with no added items, which returns
            // early at the Count check. The caret goes back to where the insertion began, not past
            // the inserted value.
            SelectedIndex = -1;
            EditableTextBox.CaretIndex = _carretIndex;
        }

        private void UpdateDataSource()
        {
            if (IsReadOnly)
                return;
            var be = this.GetBindingExpression(TextProperty);
            var text = Text;
            if (be == null || text == null)
                return;
            var property = be.ParentBinding.Path.Path;
            // Reflection writes Text to the property named by the binding's whole path string on
            // DataItem. The target is then refreshed from it.
            be.DataItem.GetType().GetProperty(property)?.SetValue(be.DataItem, text);
            be.UpdateTarget();
        }
    }
}
