/*
 * Lets the user define a calculated column on a grid control: it loads the available type names,
 * creates a temporary field on the control, edits that field's expression, then validates the name
 * and expression and adds the real column. The temporary field lives for the window's lifetime and
 * is removed in OnClosing, whether the column was added or cancelled.
 */
using System.Windows;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Forms
{
    public partial class NewCalculatedFieldWindow
    {
        private readonly IUnboundFildControl _uiGrid;

        public NewCalculatedFieldWindow()
        {
            InitializeComponent();
        }

        public NewCalculatedFieldWindow(IUnboundFildControl uiGrid) : this()
        {
            _uiGrid = uiGrid;
            // Init calls into the control, so it must run after _uiGrid is assigned.
            Init();
        }
        
        private void Init()
        {
            cmbUnbandColType.ItemsSource = _uiGrid.GetUnboundNames();
            // The fixed index assumes the type list has at least five entries.
            cmbUnbandColType.SelectedIndex = 4;
            // The temporary field gives the expression editor something to edit before any real
            // column exists.
            _uiGrid.AddTempField();
        }

        private void BeUnbandColExpDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            _uiGrid.ShowUnboundExpressionEditor(this, null);
            // The edited expression is read back from the temporary field, not returned by the
            // editor call.
            beUnboundColExp.Text = _uiGrid.GetTempFieldExpression();
        }

        private void BtnAddCalculatedField_OnClick(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty(teUnbandColName.Text))
            {
                UiMessageBox.Show("Tytuł nie może być pusty.", "Należy wpisać tytuł", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
                teUnbandColName.Focus();
                return;
            }
            if(string.IsNullOrEmpty(beUnboundColExp.Text))
            {
                UiMessageBox.Show("Wyrażenie nie może być puste.", "Należy wprowadzić wyrażenie", MessageBoxButton.OK, MessageBoxImage.Hand, null, false);
                beUnboundColExp.Focus();
                return;
            }

            // The selected item's string form is passed as the column type.
            _uiGrid.AddNewUnboundColumn(teUnbandColName.Text, beUnboundColExp.Text,
                (cmbUnbandColType.SelectedItem).ToString());
            (_uiGrid as UiViewUserControl)?.OnViewHasChanged();
            DialogResult = true;
            Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            _uiGrid.RemoveTempField();
            base.OnClosing(e);
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
