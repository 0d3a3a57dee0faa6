namespace Worm.Ui.Core {
	/// <summary>
	/// The base of an object-events script class (one per mapped type, see ObjectEvents). "-ing"
	/// handlers stop the change by adding an error to e.Result.
	/// </summary>
	public abstract class DbObjectEventBase {
		public virtual void OnInserting(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnInserted(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnUpdating(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnUpdated(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnDeleting(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnDeleted(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnBeforeEdit(object sender, ObjectChangingEventArgs e) { }
		public virtual void OnBeforeCancelEdit(object sender, ObjectChangingEventArgs e) { }
	}
}
