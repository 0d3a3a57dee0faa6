/*
 * Editable combo box that writes the selected item's Value straight into the object behind its
 * Text binding when a selection is made or Return is pressed, then refreshes the control. The
 * binding path decides how the value is written. On a featurable object, a feature binding path
 * sets the feature at the index taken from that path; any other path is set by reflection on a
 * property of that name.
 */
using Worm.Ui.Core;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using Worm.Features;

namespace Worm.Ui.Wpf.UiControls
{
    // przejęta na potrzeby określenia bindingu do pola obiektu 
    // w DataSource kontrolki
    public class EditableComboBox : ChangingComboBox
    {
        public EditableComboBox()
        {
            IsTextSearchEnabled = false;
            IsEditable = true;
        }

        protected TextBox EditableTextBox => GetTemplateChild("PART_EditableTextBox") as TextBox;

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Key == Key.Return || e.Key == Key.Return)
                UpdateDataSource();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // While the inherited suppress flag is set, selection changes are ignored before Text
            // or the source is touched.
            if (_suppress)
                return;

            var added = e.AddedItems.Count > 0 ? e.AddedItems[0] as UiComboBoxItem : null;
            if (added != null)
                Text = added.Value;

            base.OnSelectionChanged(e);
            UpdateDataSource();
        }

        private void UpdateDataSource()
        {
            var b = GetBindingExpression(TextProperty);
            var itm = SelectedItem as UiComboBoxItem;

            // With no Text binding or no selected UiComboBoxItem there is nothing to write, so
            // Return alone does not push typed text.
            if (b == null || itm == null)
                return;

            var bind = b.ParentBinding.Path.Path;

            if (UiHelper.IsFeatureBinding(bind) && FeatureHelper.IsFeaturedObject(b.DataItem))
            {
                var featured = b.DataItem as IFeaturable;
                var feature = featured?.Features[UiHelper.GetFeatureBindingIndex(bind)];
                if (feature != null)
                    feature.SetValue(itm.Value);
            }
            else
            {
                // A path that names no property is passed over by the null-conditional.
                b.DataItem.GetType().GetProperty(bind)?.SetValue(b.DataItem, itm.Value, null);
            }
            
            // Re-reads the source so Text shows the value just written.
            b.UpdateTarget();
        }
    }
}
