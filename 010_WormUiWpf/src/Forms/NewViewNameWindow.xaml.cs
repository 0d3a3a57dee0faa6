/*
 * Modal dialog that asks for a view name. OK refuses to close while the text box is empty and
 * otherwise closes with DialogResult true. Cancel closes with false, and the caller reads ViewName
 * afterwards.
 */
using System.Windows;

namespace Worm.Ui.Wpf.Forms
{
    /// <summary>
    /// Interaction logic for NewViewNameWindow.xaml
    /// </summary>
    public partial class NewViewNameWindow
    {
        public NewViewNameWindow()
        {
            InitializeComponent();
            btnOk.Click += BtnOkClick;
            btnCancel.Click += BtnCancelClick;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// ViewName reads and writes the text box directly, so a caller can preset the name before
        /// showing the dialog.
        /// </summary>
        public string ViewName
        {
            get => txtNewViewName.Text;
            set => txtNewViewName.Text = value;
        }

        public bool SaveFilters { get; set; }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ViewName))
            {
                UiMessageBox.Show("Nazwa wyswietlana dla widoku nie może być pusta.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            DialogResult = true;
            Close();
        }
    }
}
