/*
 * Variant of ChangePasswordWindow for a newly created user. It replaces the title and labels, and
 * its Info text says the account was created automatically.
 */
using Worm.Authentication;
using Worm.Ui.Core;

namespace Worm.Ui.Usability.Forms
{
    public class SetPasswordWindow:ChangePasswordWindow
    {
        public SetPasswordWindow(ILorvirixUser user):base(user)
        {
        }

        public override string UserTitle
        {
            get { return "Ustaw hasło"; }
        }

        public override string Info
        {
            get { return "Automatycznie utworzono użytkownika '"+ _user.LoginName+"'."; }
        }

        public override string NewLabel
        {
            get { return "Ustaw hasło"; }
        }

        public override string ReNewLabel
        {
            get { return "Potwierdź hasło"; }
        }

        /// <summary>
        /// The user is saved only when the inherited Change returns true. That result is passed on
        /// unchanged, so OK closes the window only on success.
        /// </summary>
        protected override bool Change()
        {
            var isAuthorized=base.Change();
            if(isAuthorized)
            {
                _user.Save();
            }
            return isAuthorized;
        }
    }
}
