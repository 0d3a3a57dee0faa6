namespace Worm.Ui.Core {
	/// <summary>An event offered in the object-events editor: its caption and the handler it adds to the script.</summary>
	public class DbObjectEventItem {
		private readonly DbObjectActionEvents _events;

		public DbObjectEventItem(DbObjectActionEvents events, string caption, DbObjectActionEvents.DbObjectActionEventType type) {
			_events = events;
			Caption = caption;
			Type = type;
		}

		public string Caption { get; }
		public DbObjectActionEvents.DbObjectActionEventType Type { get; }

		public void AddEventCode() => _events.AddEventCode(Type);

		public string GetMethodName() => DbObjectActionEvents.GetMethodName(Type);

		public override string ToString() => Caption;
	}
}
