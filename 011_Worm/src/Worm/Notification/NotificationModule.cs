using System.Collections.Generic;

namespace Worm.Notification {
	/// <summary>The notifications table; starts polling the other programs' notifications.</summary>
	public class NotificationModule : WormModule {
		public override IEnumerable<TableAdapter> RegisteredAdapters {
			get { yield return DbObject<Notification>.Adapter; }
		}

		protected override Result Init() {
			Notifier.Start();
			return new Result();
		}
	}
}
