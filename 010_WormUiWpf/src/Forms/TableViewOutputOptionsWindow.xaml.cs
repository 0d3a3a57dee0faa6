/*
 * Shows a dialog for table output options, with the given table control as its data context, an
 * optional title and OK caption, and OK or Cancel buttons that close it with a true or false
 * DialogResult.
 */
using System.Windows;
using DevExpress.Xpf.Bars;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Forms
{
    public partial class TableViewOutputOptionsWindow : UiBaseWindow
    {
        public TableViewOutputOptionsWindow(UiDataGridTableBaseControl tableView, string title = null)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(title))
                Title = title;
            // The table control becomes the DataContext inherited by the window's elements.
            DataContext = tableView;
        }
        public string ButOkText
        {
            set { BtnOk.Content = value; }
        }
        private void BtnExport_OnClick(object sender, RoutedEventArgs e)
        {
            // A true DialogResult is what ShowDialog returns to the caller when OK is chosen.
            DialogResult = true;
            Close();
        }
        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
