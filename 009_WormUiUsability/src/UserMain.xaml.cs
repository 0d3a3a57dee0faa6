/*
 * Edits which operator is linked to the ILorvirixHmUser found in the DataContext, and that
 * operator's password. Values derived from HmUser raise PropertyChanged whenever their inputs
 * change: on DataContext switch, on integration toggle, on clearing the operator and on operator
 * combo updates. This lets bindings re-read AllowPassword. A password reaches HmUser only while an
 * operator is set, not integrated and the grid is editable.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Controls;

namespace Worm.Ui.Usability
{
    /// <summary>
    /// Interaction logic for UserMain.xaml
    /// </summary>
    public partial class UserMain : UserControl, ICustomControl, INotifyPropertyChanged
    {
        public UserMain()
        {
            InitializeComponent();
            // A new DataContext means a different HmUser, so both derived properties are
            // re-announced or bindings keep the old values.
            DataContextChanged += delegate { OnPropertyChanged(nameof(HmUser)); OnPropertyChanged(nameof(AllowPassword)); };
        }

        private void CbeOperatorLoaded(object sender, RoutedEventArgs e)
        {
            ((ComboBoxEdit) sender).ItemsSource = LoadOperators();
        }

        private IEnumerable LoadOperators()
        {
            // Yields null when the DataContext is not an ILorvirixHmUser, leaving the combo
            // without items.
            var loadOperators = HmUser?.LoadOperators();
            return
                loadOperators?.OrderBy(op => op.LoginName).ToDictionary(op => op.LoginName, op => op);
        }
        
        #region DataProperty

        public ILorvirixHmUser HmUser => DataContext as ILorvirixHmUser;

        /// <summary>
        /// False when no operator is selected or the operator is integrated.
        /// </summary>
        public bool AllowPassword => HmUser?.Operator != null && !HmUser.IsOperatorIntegrated;

        #endregion

        #region ICustomControl

        public string Caption => null;

        public bool IsReadOnly
        {
            // Read-only state is simply the inverse of grdGeneral being enabled, so setting it
            // disables every editor in that grid.
            get => !grdGeneral.IsEnabled;
            set => grdGeneral.IsEnabled = !value;
        }

        public string OperatorPassword
        {
            set
            {
                // Otherwise the value is dropped without notice.
                if (AllowPassword && !IsReadOnly) HmUser.OperatorPassword = value;
            }
        }

        public bool OperatorIntegrated
        {
            get => HmUser.IsOperatorIntegrated;
            set
            {
                HmUser.IsOperatorIntegrated = value;
                OnPropertyChanged(nameof(OperatorIntegrated));
                // AllowPassword depends on integration, so it is re-announced too.
                OnPropertyChanged(nameof(AllowPassword));
            }
        }

        public void Connect(object obj, UiCustomControl uiCustomControl)
        {
        }

        public event UiCustomControlEventArgs Refresh;

        public void OnRefresh()
        {
            Refresh?.Invoke();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void BtnClearOperatorOnClick(object sender, RoutedEventArgs e)
        {
            HmUser.Operator = null;
            HmUser.OperatorPassword = "";
            // nameof(HmUser.Operator) yields just "Operator".
            OnPropertyChanged(nameof(HmUser.Operator));
            OnPropertyChanged(nameof(HmUser));
            OnPropertyChanged(nameof(AllowPassword));
        }

        private void PbOperPassword_OnValidate(object sender, ValidationEventArgs e)
        {
            // Returning early leaves e.IsValid at its incoming value.
            if (IsReadOnly || !AllowPassword) return;

            // A null entry is checked as an empty password.
            e.IsValid = HmUser.Operator.IsPasswordMatch((string) e.Value?? "");
            e.ErrorContent = e.IsValid ? null : "Wpisane hasło nie jest zgodne z hasłem wpisanym w systemie Handlowym.";
        }

        private void CbOperator_OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            // A new selection may set or clear the operator, changing AllowPassword.
            OnPropertyChanged(nameof(AllowPassword));
        }

        
    }
}
