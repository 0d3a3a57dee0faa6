/*
 * Edits the shared password requirement through this window's DataContext and stores it back in
 * UiHelper on Save.
 */
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.Forms
{
    /// <summary>
    /// Interaction logic for PasswordRequirementWindow.xaml
    /// </summary>
    public sealed partial class PasswordRequirementWindow : UiBaseWindow
    {
        public PasswordRequirementWindow()
        {
            InitializeComponent();
            // Falls back to a fresh PasswordRequirement when none is shared yet; only Save
            // publishes that object, and Cancel just closes.
            DataContext = UiHelper.PasswordRequirement ?? new PasswordRequirement();
        }

        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            UiHelper.PasswordRequirement = (PasswordRequirement) DataContext;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
