/*
 * Two dialogs built on a shared change-credential window: one changes a user's password, the other
 * the PIN. Each overrides the labels and a Change step that first runs the base check. It then
 * rejects a wrong current value, a new value equal to the current one, or a mismatched
 * confirmation, showing a Polish message box and returning false. The password dialog also
 * enforces the password policy and can list it. On success the new value is written to the user,
 * and saved only when the old value was required.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Worm.Authentication;
using Worm.Core;
using Worm.Ui.Core;
using Worm.Ui.Wpf;
using Worm.Resource;
using ResourceStrings = Worm.Resource.Strings;

namespace Worm.Ui.Usability.Forms
{
    public class ChangePasswordWindow : ChangePasswordBaseWindow
    {
        public ChangePasswordWindow(ILorvirixUser user)
            : base(user)
        {
            RequirementsBtnVisible = true;
        }

        protected override string ChangeProperty
        {
            get { return "hasła"; }
        }

        public override string OldLabel
        {
            get { return "Stare hasło"; }
        }

        public override string NewLabel
        {
            get { return "Nowe hasło"; }
        }

        public override string ReNewLabel
        {
            get { return "Potwierdź nowe hasło"; }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees one message
        /// at a time. The old password is compared only when the base window requires it.
        /// </summary>
        protected override bool Change()
        {
            if (!base.Change())
                return false;

            if (IsOldPasswordRequired && !_user.IsPasswordMatch(OldPassword))
            {
                UiMessageBox.Show("Podałeś błędne hasło.", "Błędne hasło", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (_user.IsPasswordMatch(NewPassowrd))
            {
                UiMessageBox.Show("Nowe hasło nie może być takie samo jak bieżące.", "Błędne hasło", MessageBoxButton.OK,
                                  MessageBoxImage.Hand);
                return false;
            }

            // The policy comes from UiHelper.PasswordRequirement, the same object ShowRequirements
            // describes, so the listed rules match what is enforced.
            if (UiHelper.PasswordRequirement.Validate(NewPassowrd).Fail)
            {
                UiMessageBox.Show("Nowe hasło nie spełnia wymagań polityki haseł.", "Błędne hasło", MessageBoxButton.OK,
                                  MessageBoxImage.Hand);
                return false;
            }

            if (NewPassowrd != ReNewPassword)
            {
                UiMessageBox.Show("Nowe hasło i potwierdzenie nie pasują.", "Błędne hasła", MessageBoxButton.OK,
                                  MessageBoxImage.Hand);
                return false;
            }

            // The new password is assigned to the user object on every successful path, but Save
            // is called only when the old password was checked; otherwise it stays unsaved here.
            _user.Password = NewPassowrd;

            if (IsOldPasswordRequired)
                _user.Save();

            return true;
        }

        /// <summary>
        /// Builds one line per rule: the two length bounds always, then each character-class rule
        /// that is switched on. For example, minimum 8, maximum 20 and only digits required gives
        /// three lines joined by newlines.
        /// </summary>
        protected override void ShowRequirements()
        {
            var requirements = UiHelper.PasswordRequirement;
            var messages = new List<string>
                {
                    string.Format(ResourceStrings.PasswordLenghtMustBeAtLeast, requirements.MinimumPasswordLength),
                    string.Format(ResourceStrings.PasswordLenghtMustBeNoMoreThen, requirements.MaximumPasswordLength),
                };

            if (requirements.RequiredLetters)
                messages.Add(ResourceStrings.PasswordRequiredLetters);

            if (requirements.RequiredDigits)
                messages.Add(ResourceStrings.PasswordRequiredDigits);

            if (requirements.RequiredSpecial)
                messages.Add(ResourceStrings.PasswordRequiredSpecial);

            if (requirements.RequiredMultiCaseLetters)
                messages.Add(ResourceStrings.PasswordRequiredMultiCaseLeters);

            UiMessageBox.Show(string.Join(Environment.NewLine, messages), "Aktualne wymagania haseł",
                              MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    [UsedImplicitly]
    public class ChangePinWindow : ChangePasswordBaseWindow
    {
        public ChangePinWindow(ILorvirixUser user)
            : base(user)
        {
        }


        protected override string ChangeProperty
        {
            get { return "PIN"; }
        }

        public override string OldLabel
        {
            // All three labels are built from ChangeProperty, so changing it renames every field.
            get { return "Stary " + ChangeProperty; }
        }

        public override string NewLabel
        {
            get { return "Nowy " + ChangeProperty; }
        }

        public override string ReNewLabel
        {
            get { return "Potwierdź nowy " + ChangeProperty; }
        }

        /// <summary>
        /// Unlike the password window, a PIN is not checked against a
        /// policy.
        /// </summary>
        protected override bool Change()
        {
            if (!base.Change())
                return false;

            // The old PIN is verified only when the base window requires it.
            if (IsOldPasswordRequired && !_user.IsPinMatch(OldPassword))
            {
                UiMessageBox.Show("Podałeś błędny PIN.", "Błędny PIN", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (_user.IsPinMatch(NewPassowrd))
            {
                UiMessageBox.Show("Nowy PIN nie może być taki sam jak bieżący.", "Błędne PIN", MessageBoxButton.OK,
                                  MessageBoxImage.Hand);
                return false;
            }

            if (NewPassowrd != ReNewPassword)
            {
                UiMessageBox.Show("Nowy PIN i potwierdzenie nie pasują.", "Błędne piny", MessageBoxButton.OK,
                                  MessageBoxImage.Hand);
                return false;
            }

            // The PIN reuses the base window's password fields (OldPassword, NewPassowrd,
            // ReNewPassword) and is stored through Pin; saving follows the same rule as the
            // password dialog.
            _user.Pin = NewPassowrd;

            if (IsOldPasswordRequired)
                _user.Save();

            return true;
        }
    }
}
