/*
 * Print-options dialog whose DataContext is the given pivot grid control, so its fields bind to
 * that control's settings. An optional title and OK button caption replace the defaults, and the
 * buttons close it with DialogResult true or false.
 */
using System.Windows;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Forms
{
    public partial class PivotGridPrintOptionsWindow
    {
        public PivotGridPrintOptionsWindow(UiPivotGridBaseControl pivotGrid, string title = null)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(title))
                Title = title;
            DataContext = pivotGrid;
        }

        public string ButOkText
        {
            set => BtnOk.Content = value;
        }

        private void BtnOK_OnClick(object sender, RoutedEventArgs e)
        {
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
