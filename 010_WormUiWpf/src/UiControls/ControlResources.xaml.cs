/*
 * Provides event handlers for a resource dictionary. One handler opens an attachment picker from
 * an image editor's load button and stores the chosen attachment on the enclosing UiImageControl.
 * The other handler runs when a pivot grid cell's text editor loads: it copies the field's cell
 * format and picks a numeric or date-time mask from the letters in that format.
 */
using System.Windows;
using DevExpress.Xpf.Editors;
using Worm.Ui.Wpf.Attachments;

namespace Worm.Ui.Wpf.UiControls
{
    public partial class ControlsResources : ResourceDictionary
    {
        private void ImageEditLoadToolButtonClick(object sender, RoutedEventArgs e)
        {
            // The tool button's CommandTarget must be an ImageEdit; any other sender or target
            // ends the handler silently.
            var imageEdit = (sender as ImageEditToolButton)?.CommandTarget as ImageEdit;
            if (imageEdit == null)
            {
                return;
            }
            // Attachments come from the Context of the enclosing UiImageControl, so an ImageEdit
            // outside one, or one with a null Context, does nothing.
            var parent = imageEdit.FindVisualParent<UiImageControl>();
            var attachable = parent?.Context;
            if (attachable == null)
            {
                return;
            }
            var attch = new AttachmentTab(true);
            attch.SetGridContent(attachable);
            var window = new UiBaseWindow("UiImage.Attachments");
            window.Content = attch;
            window.Title = "Wybierz załącznik";
            // Only a confirmed dialog writes the selection back; cancelling leaves Attachment
            // unchanged.
            if (window.ShowDialog() == true)
            {
                parent.Attachment = attch.SelectedAttachment;
            }
        }

        private void EditLoaded(object sender, RoutedEventArgs e)
        {
            var edits = sender as TextEdit;
            if (edits == null || !(edits.DataContext is DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem))
            {
                return;
            }
            var objItem = (DevExpress.Xpf.PivotGrid.Internal.CellsAreaItem)edits.DataContext;
            // The format is copied even when it is empty, so an empty format still replaces the
            // previous display format before the early return.
            edits.DisplayFormatString = objItem.Field.CellFormat;
            if (string.IsNullOrEmpty(objItem.Field.CellFormat))
            {
                return;
            }
            // Numeric letters are tested first, so "n2" gets a numeric mask. A format with none of
            // c, n or p but with d, t, f or g, such as "dd-MM", gets a date-time mask. Any other
            // format keeps the current mask.
            if (objItem.Field.CellFormat.Contains("c") || objItem.Field.CellFormat.Contains("n") || objItem.Field.CellFormat.Contains("p"))
            {
                edits.MaskType = MaskType.Numeric;
            }
            else if (objItem.Field.CellFormat.Contains("d") || objItem.Field.CellFormat.Contains("D") || objItem.Field.CellFormat.Contains("t") || objItem.Field.CellFormat.Contains("T") || objItem.Field.CellFormat.Contains("f") || objItem.Field.CellFormat.Contains("g"))
            {
                edits.MaskType = MaskType.DateTime;
            }
        }
    }
}
