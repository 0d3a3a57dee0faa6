using System;

namespace Worm {
	/// <summary>
	/// An object change: the object itself for changes made in this process, or only its id when
	/// the notice comes from another workstation (IsRemote).
	/// </summary>
	public class ObjectChangedEventArgs : EventArgs {
		public OperationType Operation { get; }
		public IDbObject DbObject { get; }
		public int DbObjectId { get; }
		public string WorkstationId { get; }
		public bool IsRemote => WorkstationId != null && WorkstationId != Factory.WorkstationId;

		public ObjectChangedEventArgs(OperationType operation, IDbObject dbObject, int dbObjectId, string workstationId) {
			Operation = operation;
			DbObject = dbObject;
			DbObjectId = dbObjectId;
			WorkstationId = workstationId;
		}
	}
}
