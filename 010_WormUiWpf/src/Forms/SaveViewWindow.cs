/*
 * Saves the container's view settings for each checked entry in the users-and-roles list: the
 * global entry goes through the template provider, and the others become stored per-user or
 * per-role views. Before saving, it finds existing contexts that would override what is being
 * saved and asks whether to delete them; Cancel aborts the whole save. Results are accumulated and
 * logged, and the base save runs only when no part failed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.Forms
{
    public class SaveViewWindow : SaveViewWindowBase
    {
        public SaveViewWindow(UiContainer container, string viewName)
            : base(container, viewName)
        {
            Title = "Zapis ustawień";
        }

        protected override void Save()
        {
            var result = new Result();
            var contextsToDelete = new List<UserItem>();
            var needStopEdit = false;
            var userItems = _usersAndRoles.Where(ur => !ur.IsGlobal && ur.HasContext).ToArray();
            // When only the global entry is checked, every existing user or role context would
            // override it, so they are offered for deletion; First expects a global entry to be
            // present in the list.
            if (userItems.Any() && userItems.All(ur => !ur.IsChecked))
            {
                if (_usersAndRoles.First(ur => ur.IsGlobal).IsChecked)
                {
                    contextsToDelete.AddRange(_usersAndRoles.Where(ur => !ur.IsGlobal && ur.HasContext));
                    if (AskToDelete(contextsToDelete)) return;
                }
            }

            // True when any role of the current user that has an entry in the list is checked;
            // FirstOrDefault always finds an item here because the Where above kept only listed
            // roles.
            var roles = Session.Current.User.Roles.Select(r => r.Id).Where(userRolsId => _usersAndRoles.Any(ur => ur.RoleId == userRolsId))
                .Select(userRolsId => _usersAndRoles.FirstOrDefault(u => u.RoleId == userRolsId))
                .Any(roleUserItem => roleUserItem.RoleId.HasValue && roleUserItem.IsChecked);
            if (roles)
            {
                var currentUserId = Session.Current.UserId;
                var userUserItem = _usersAndRoles.FirstOrDefault(ur => ur.UserId == currentUserId && ur.HasContext);
                if (userUserItem != null)
                {
                    // A checked own context is simply overwritten later, so no prompt is needed;
                    // an unchecked one would hide the role settings and is queued for deletion.
                    if (userUserItem.IsChecked) needStopEdit = true;
                    else contextsToDelete.Add(userUserItem);
                }
                if (!needStopEdit && contextsToDelete.Any() && AskToDelete(contextsToDelete)) return;
            }

            foreach (var u in _usersAndRoles.Where(u => u.IsChecked))
            {
                if (u.IsGlobal)
                {
                    UiView.TemplateProvider.SaveView(UiContainer);
                    ReportControl?.SaveParams(null);
                }
                else result += SaveView(UiContainer, u, _viewName);
            }

            Log.Add(result,true);
            if (result.Fail) return;
            base.Save();
        }

        private bool AskToDelete(List<UserItem> contextsToDelete)
        {
            const string separator = "- ";
            // One line per context, for example type A with name B gives "- A B" followed by a
            // newline.
            var names = contextsToDelete.Aggregate("", (current, userItem) => current + (separator + userItem.Type + " " + userItem.Name + System.Environment.NewLine));
            var ret = UiMessageBox.Show(
                $"Bieżące konteksty przykrywają aktualne ustawienia zapisywanych widoków:{System.Environment.NewLine}{System.Environment.NewLine}{names}{System.Environment.NewLine}Czy chcesz usunąć powyższe konteksty ?",
                "Potwierdzenie", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (ret == MessageBoxResult.Yes)
                foreach (var lc in contextsToDelete)
                    DeleteContext(lc);
            // Yes deletes the listed contexts and No keeps them, and both let the save continue;
            // only Cancel returns true, which makes Save stop.
            return ret == MessageBoxResult.Cancel;
        }

        private void DeleteContext(UserItem userItem)
        {
            if (userItem.IsGlobal) return;
            var uv = GetUserView(UiContainer, _viewName, userItem);
            if (uv == null) return;
            userItem.IsChecked = false;
            uv.Delete();

            if (ReportControl != null)
            {
                // Only entries with a UserId have report parameters to remove, which matches
                // SaveView saving parameters only for non-role entries.
                if (userItem.UserId != null) ReportControl.RemoveParams(userItem.UserId.Value);
            }
        }

        public Result SaveView(UiContainer container, UserItem userItem, string viewName)
        {
            var result = new Result();
            // An existing stored view for this entry is reused and overwritten, otherwise a new
            // one is created; either way its content becomes the serialized container.
            var uv = GetUserView(container, viewName, userItem) ?? CreateUserView(container, viewName, userItem);
            uv.Content = TemplateProvider.SerializeContainer(container);
            result += uv.Save();
            if (ReportControl != null)
                if (userItem.RoleId == null)
                    ReportControl.SaveParams(userItem.UserId);
            return result;
        }
    }
}
