/*
 * Application user entity that adds a linked operator account, an AES-encrypted operator password,
 * a per-user feature set and audit logging on save. Save snapshots the stored state of an existing
 * user before calling the base save. After a successful save, CreateChangesLog compares that
 * snapshot with the current roles, permissions and password hash and writes application log
 * entries. OnBeforeSave blocks other users from editing the account named admin. OnAfterSave
 * persists features bound to this user's Id. LogOnWithPin authenticates by PIN and opens a session
 * when sessions are in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Worm;
using Worm.Authentication;
using Worm.Features;
using Worm.Tools;
using Worm.Ui.Core;
using Worm.Resource;
namespace Lorvirix.Manufacture.Business
{
    public class User : LorvirixUser<User>, IFeaturable, ILorvirixHmUser
    {
        /// <summary>
        /// One instance is shared by every User, which is why the password getter serialises
        /// decryption on it with a lock.
        /// </summary>
        private static readonly AesCrypto _crypto = new AesCrypto();
        private FeatureSet _features;
        private Worm.Authentication.IUser _operator;
        public FeatureSet Features
        {
            get
            {
                // Created once per user. SetContext rebinds it to this instance on every read.
                if (_features == null)
                    _features = new FeatureSet(this);
                _features.SetContext(this);
                return _features;
            }
        }
        public Worm.Authentication.IUser Operator
        {
            get
            {
                // Loaded by OperatorId on first access and cached afterwards.
                return _operator ?? (_operator = DbObject<Operator>.Get(OperatorId));
            }
            set
            {
                _operator = value;
                // Keeps OperatorId in step with the assigned operator, using NullId when the
                // operator is cleared.
                OperatorId = _operator == null ? NullId : _operator.Id;
            }
        }
        public string OperatorPassword
        {
            get
            {
                lock (_crypto)
                    return _crypto.DecryptBase64String(EncryptedOperatorPassword);
            }
            set
            {
                // Stores only the Base64 ciphertext. The plain value is recovered through the
                // getter on demand.
                EncryptedOperatorPassword = _crypto.EncryptToBase64String(value);
            }

        }

        public IEnumerable<Worm.Authentication.IUser> LoadOperators()
        {
            return DbObject<Operator>.All().Load();
        }

        protected override void OnBeforeSave(Result result)
        {
            // Adds an error when a logged-in user other than this one edits an account whose login
            // is "admin", compared case-insensitively. The base handler still runs with the error
            // in the result.
            if (Session.LoggedUser != null && Session.LoggedUser.Id != Id && string.Equals(LoginName, "admin", StringComparison.InvariantCultureIgnoreCase))
            {
                result.AddError("Nie masz prawa do edycji konta administracyjnego");
            }
            base.OnBeforeSave(result);
        }

        protected override void OnAfterSave(Result result)
        {
            base.OnAfterSave(result);

            // Features are saved only when the FeatureDef table exists. This runs after the base
            // save, so each feature is stamped with the Id the record holds after saving.
            if (Factory.Provider.TableExists(DbObject<FeatureDef>.Adapter))
            {
                Features.ForEach(f => f.ObjectId = Id);
                result += Features.Save();
            }
        }

        /// <summary>
        /// Only existing users get change logging. New users are saved directly.
        /// </summary>
        public override Result Save()
        {
            Result r;
            if (!IsNew)
            {
                //Get data base state user
                var beforeSave = Get(Id);
                // A separate instance is read again from the database, so it reflects the stored
                // state rather than this object's edits.
                beforeSave.Reload(forceReload: true);

                //return new items of user state
                beforeSave.Roles.ForEach(i => { });
                // Empty ForEach calls enumerate Roles and Permissions of the snapshot before
                // base.Save runs, so whatever they load is read from the pre-save state.
                beforeSave.Permissions.ForEach(i => { });
                r = base.Save();

                // The log is written only if the save succeeded.
                if (r.Succeed)
                    CreateChangesLog(beforeSave);
            }
            else
            {
                r = base.Save();
            }
            return r;
        }

        private void CreateChangesLog(User beforeSave)
        {
            // Refreshes this user's permissions before they are compared with the snapshot.
            UpdatePermissions();

            if (beforeSave.PasswordHash != PasswordHash)
                ApplicationLog.Create($"Zmiana hasła dla {LoginName}", ResultMessageType.Success);

            // Roles present now but absent from the snapshot are logged as granted. The next loop
            // logs roles present only in the snapshot as revoked. Roles are matched by Id.
            foreach (Role role in Roles.Where(role => beforeSave.Roles.All(r => r.Id != role.Id)))
                ApplicationLog.Create($"Nadanie roli '{role.Name}' dla użytkownika '{LoginName}'", ResultMessageType.Success);

            foreach (var role in beforeSave.Roles.Where(role => Roles.All(r => r.Id != role.Id)))
                ApplicationLog.Create($"Odebranie roli '{role.Name}' dla użytkownika '{LoginName}'", ResultMessageType.Success);

            CreatePermissionLog(beforeSave);
        }

        private void CreatePermissionLog(Worm.Authentication.IUser beforeSave)
        {
            foreach (var beforeSavePermission in beforeSave.Permissions)
            {
                var permissionName = GetPermissionName(beforeSavePermission);
                // A snapshot key missing now is logged as revoked with its old value. A key
                // present with a different value is logged as changed with its new value.
                if (!Permissions.Select(pr => pr.Key).Contains(beforeSavePermission.Key))
                    ApplicationLog.Create($"Odebranie uprawnienia '{permissionName}' dla użytkownika '{LoginName}' <{beforeSave.Permissions[beforeSavePermission.Key]}>", ResultMessageType.Success);
                else if (beforeSavePermission.Value != Permissions[beforeSavePermission.Key])
                    ApplicationLog.Create($"Zmiana uprawnienia '{permissionName}' dla użytkownika '{LoginName}' <{Permissions[beforeSavePermission.Key]}>'", ResultMessageType.Success);
            }

            // Keys that exist only in the current permissions are logged as granted.
            foreach (var currPermission in Permissions)
            {
                if (!beforeSave.Permissions.Select(pr => pr.Key).Contains(currPermission.Key))
                {
                    var permissionName = GetPermissionName(currPermission);
                    ApplicationLog.Create($"Nadanie uprawnienia '{permissionName}' dla użytkownika '{LoginName}' <{Permissions[currPermission.Key]}>", ResultMessageType.Success);
                }
            }
        }

        private static string GetPermissionName(KeyValuePair<int, AccessRights> permission)
        {
            // Looks up the built-in permission definitions first. If none is found, it falls back
            // to the template whose unique permission id equals the key. The result may be null
            // when neither matches.
            Worm.Authentication.Permissions.Definitions.TryGetValue(permission.Key, out string permissionName);
            if (string.IsNullOrEmpty(permissionName) && TemplateProvider.CurrentProvider != null)
                permissionName = TemplateProvider.CurrentProvider.TemplateNames.FirstOrDefault(tp => tp.GetUniquePermitionId() == permission.Key);
            return permissionName;
        }

        public static Result LogOnWithPin(string loginName, string pin)
        {
            var user = Get(loginName);
            var r = new Result {Data = user};

            var authOk = user.IsPinMatch(pin);

            //use sessions
            if (AuthenticationModule.UseSessions)
            {
                // With sessions enabled, a session is created when the PIN matches or when the
                // current logged-in user is in a system role, even if the PIN is wrong.
                var isAdmin = Session.IsUserLogged && Session.LoggedUser.IsInSystemRole;

                if (authOk || isAdmin)
                {
                    r.Append(user.CreateSession());
                    return r;
                }

                // Without a session, the result carries the user as Data and an error only when
                // the PIN fails.
                return r.AddError("Login", Strings.WrongLoginOrPassword);
            }

            //no session
            if (authOk)
                return r;

            return r.AddError("Login", Strings.WrongLoginOrPassword);
        }
        bool ILorvirixHmUser.IsOperatorIntegrated
        {
            // Explicit interface implementation forwarding to the inherited property.
            get { return base.IsOperatorIntegrated; }
            set { base.IsOperatorIntegrated = value; }
        }
    }
}
