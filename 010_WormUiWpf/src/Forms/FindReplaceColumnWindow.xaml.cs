/*
 * Runs a find-and-replace over one grid column. When the window loads, it builds a ReplaceModel
 * from the grid's selected rows and from the column's data type, field name and header text, then
 * binds it as the DataContext. The model reports back through two callbacks: Result refreshes the
 * grid and logs the outcome, and SaveQuestion asks a yes/no question and returns true only for
 * Yes.
 */
using System.Linq;
using System.Windows;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Interaction logic for FindReplaceColumnWindow.xaml
    /// </summary>
    public partial class FindReplaceColumnWindow : UiBaseWindow
    {
        private readonly UiDataGridControlBase uiDataGrid;

        public FindReplaceColumnWindow(UiDataGridControlBase uiDataGrid) : base("FindReplaceColumnWindow")
        {
            this.uiDataGrid = uiDataGrid;
            InitializeComponent();
        }

        private void SetFeatureWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var model = new ReplaceModel(uiDataGrid.SelectedRows.Cast<IDbObject>(), Column.DataType,
                Column.FieldName, Column.Header.ToString())
            {
                Result = result =>
                {
                    // The refresh and log run before the success check, so a failed attempt still
                    // redraws the selected rows and the window stays open.
                    uiDataGrid.RefreshSelectedRows();
                    Log.Add(result, true, false, true);
                    if (result.Succeed)
                        Close();
                },

                SaveQuestion = (message) =>
                    UiMessageBox.Show(message, "Czy zapisać?", MessageBoxButton.YesNo, MessageBoxImage.Question, null, true) ==
                    MessageBoxResult.Yes
                
            };
            

            DataContext = model;
        }

        private void BtnCloseOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
