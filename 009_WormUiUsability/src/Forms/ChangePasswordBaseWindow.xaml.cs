/*
 * Base dialog for setting or changing a user's password. It holds the target user and exposes
 * bindable password fields and labels for the XAML. The OK button runs the overridable Change
 * check and, on success, closes with a true DialogResult. Subclasses supply the labels and Info
 * text, and do the password work by overriding Change and calling this base check first.
 * RequireChange can keep the window open until OK succeeds.
 */
using System.Windows;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf;

namespace Worm.Ui.Usability.Forms
{
    /// <summary>
    /// Interaction logic for ChangePasswordBaseWindow.xaml
    /// </summary>
    public partial class ChangePasswordBaseWindow:UiBaseWindow
    {
        /// <summary>
        /// The user whose password is being set; it also feeds UserTitle and the permission check
        /// in Change.
        /// </summary>
        protected readonly ILorvirixUser _user;

        public ChangePasswordBaseWindow(ILorvirixUser user)
        {
            _user = user;
            InitializeComponent();
        }

        /// <summary>
        /// One of two prefixes is chosen by IsOldPasswordRequired, then joined with the
        /// ChangeProperty text and the user's login name.
        /// </summary>
        public virtual string UserTitle
        {
            get
            {
                return (IsOldPasswordRequired ? "Zmiana" : "Ustawienie") + " " + ChangeProperty
                       + " - " + _user.LoginName;
            }
        }

        private bool _requireChange;

        /// <summary>
        /// Each time this is set to true another Closing handler is attached and none is removed.
        /// All handlers read the current field, so closing is cancelled only while the field stays
        /// true. While it is true, Cancel and the window's close button leave the window open.
        /// </summary>
        public bool RequireChange
        {
            get { return _requireChange; }
            set
            {
                _requireChange = value;
                if (_requireChange)
                {
                    Closing += (sender, args) =>
                                   {
                                       if (_requireChange)
                                       {
                                           args.Cancel = true;
                                       }
                                   };
                }
                OnPropertyChanged("RequireChange");
            }
        }

        protected virtual string ChangeProperty { get; }

        public virtual string OldLabel { get; }

        public virtual string NewLabel { get; }

        public virtual string ReNewLabel { get; }

        private string _oldPassword;

        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                _oldPassword = value;
                OnPropertyChanged("OldPassword");
            }
        }

        private string _newPassowrd;

        public string NewPassowrd
        {
            get
            {
                return _newPassowrd;
            }
            set
            {
                _newPassowrd = value;
                OnPropertyChanged("NewPassowrd");
            }
        }

        private string _reNewPassword;

        public string ReNewPassword
        {
            get
            {
                return _reNewPassword;
            }
            set
            {
                _reNewPassword = value;
                OnPropertyChanged("ReNewPassword");
            }
        }

        /// <summary>
        /// Defaults to true; it also selects the prefix used by UserTitle.
        /// </summary>
        private bool _isOldPasswordRequired = true;
        public bool IsOldPasswordRequired
        {
            get { return _isOldPasswordRequired; }
            set
            {
                _isOldPasswordRequired = value;
                OnPropertyChanged("IsOldPasswordRequired");
            }
        }

        private bool _requirementsBtnVisible;

        public bool RequirementsBtnVisible
        {
            get { return _requirementsBtnVisible; }
            set
            {
                _requirementsBtnVisible = value;
                OnPropertyChanged("RequirementsBtnVisible");
            }
        }

        public virtual string Info
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// The base Info returns no text, so this stays false unless a subclass overrides Info.
        /// </summary>
        public bool IsInfoSet => !string.IsNullOrEmpty(Info);

        /// <summary>
        /// Only a successful Change unlocks and closes the window. The field is cleared directly,
        /// without a change notification, so the Closing handlers added by RequireChange stop
        /// cancelling before Close runs.
        /// </summary>
        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            if (!Change())
            {
                return;
            }
            _requireChange = false;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Changing another user's password needs ChangeOtherUserPass with Read rights on the
        /// logged-in account; changing your own needs nothing. On refusal an error box is shown,
        /// and returning false keeps the dialog open.
        /// </summary>
        protected virtual bool Change()
        {
            if (_user.Id!=Session.LoggedUser.Id && !Session.LoggedUser.HasAccess(SystemPermission.ChangeOtherUserPass, AccessRights.Read))
            {
                UiMessageBox.Show("Nie posiadasz prawa do modyfikacji użytkowników.","Brak uprawnienia",MessageBoxButton.OK,
                    MessageBoxImage.Error,closeAfter: true);
                return false;
            }
            return true;
        }

        protected virtual void ShowRequirements()
        {
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnReqClick(object sender, RoutedEventArgs e)
        {
            ShowRequirements();
        }
    }
}
