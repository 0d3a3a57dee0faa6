using DevExpress.Xpf.Editors;

namespace Worm.Ui.Wpf
{
    /// <summary>A pick-only combo box that shows its items' template also for the chosen item (colours).</summary>
    public class ItemTemplateComboBox : ComboBoxEdit
    {
        public ItemTemplateComboBox()
        {
            IsTextEditable = false;
            ApplyItemTemplateToSelectedItem = true;
        }
    }
}
