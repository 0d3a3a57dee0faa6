using System;
using Worm.Notification;
using Worm.Resource;

namespace Worm.Authentication {
	/// <summary>An object whose saves and deletes need the logged user's rights to its class's Permission id.</summary>
	public abstract class AuthorizedObject<T> : DbObject<T>, ICreated where T : AuthorizedObject<T>, new() {
		/// <summary>Who created the object and when, who saved it last and when (set by Save).</summary>
		[DbField(100, FieldFlags.NotUpdate)] public string CreatedBy { get; set; }
		[DbField(FieldFlags.Nullable | FieldFlags.NotUpdate)] public DateTime? CreatedDate { get; set; }
		[DbField(100)] public string ModifiedBy { get; set; }
		[DbField(FieldFlags.Nullable)] public DateTime? ModifiedDate { get; set; }

		/// <summary>True when the type has no Permission, nobody is logged, or the logged user has the rights.</summary>
		public static bool CanAccess(Type type, AccessRights rights) {
			int? permission = PermissionAttribute.Get(type);
			IUser user = Session.LoggedUser;
			return permission == null || user == null || user.HasAccess(permission.Value, rights);
		}

		/// <summary>Whether the logged user may save the object now (writable class, the right, no lock of another workstation).</summary>
		public bool IsUpdatable => !IsReadOnly && CanAccess(GetType(), IsNew ? AccessRights.Create : AccessRights.Update) && !Notifier.IsRemotelyLocked(this);

		/// <summary>Whether the logged user may delete the object now.</summary>
		public bool IsDeletable => !IsNew && !IsReadOnly && CanAccess(GetType(), AccessRights.Delete) && !Notifier.IsRemotelyLocked(this);

		private Result Check(AccessRights rights) {
			var result = new Result();
			if (!CanAccess(GetType(), rights))
				result.AddError("Permission", string.Format(Strings.AccessDenied, rights, GetType().Name));
			return result;
		}

		public override Result Save() {
			Result result = Check(IsNew ? AccessRights.Create : AccessRights.Update);
			if (result.Fail)
				return result;
			string user = Session.LoggedUser?.LoginName;
			if (IsNew) {
				CreatedBy = user;
				CreatedDate = DateTime.Now;
			}
			ModifiedBy = user;
			ModifiedDate = DateTime.Now;
			return base.Save();
		}

		public override Result Delete() {
			Result result = Check(AccessRights.Delete);
			return result.Fail ? result : base.Delete();
		}
	}
}
