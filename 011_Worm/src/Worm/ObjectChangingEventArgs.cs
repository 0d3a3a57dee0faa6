using System;

namespace Worm {
	/// <summary>An object about to change (or changed); an error added to Result stops a change that has not happened yet.</summary>
	public class ObjectChangingEventArgs : EventArgs {
		public OperationType Operation { get; }
		public IDbObject DbObject { get; }
		public Result Result { get; }

		public ObjectChangingEventArgs(OperationType operation, IDbObject dbObject, Result result) {
			Operation = operation;
			DbObject = dbObject;
			Result = result;
		}
	}
}
