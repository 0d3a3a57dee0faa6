using System;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>A template stored for a user or a role.</summary>
	public abstract class UserTemplateBase<T> : PermittedObject<T> where T : UserTemplateBase<T>, new() {
		/// <summary>The program's user class, whose objects the templates' user ids name (the logged user's class when unset).</summary>
		public static Type UserType { get; set; }
	}
}
