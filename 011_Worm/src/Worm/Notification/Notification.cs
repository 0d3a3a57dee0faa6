using System;

namespace Worm.Notification {
	/// <summary>A change or an edit lock of one object, written for the other running programs to read.</summary>
	[DbTable("Notification")]
	public class Notification : DbObject<Notification> {
		[DbField(200, FieldFlags.Indexed)]
		public string ObjectType { get; set; }

		[DbField]
		public int ObjectId { get; set; }

		[DbField]
		public OperationType Operation { get; set; }

		[DbField(100)]
		public string WorkstationId { get; set; }

		[DbField(50)]
		public string SessionId { get; set; }

		[DbField(500)]
		public string Info { get; set; }

		[DbField]
		public DateTime Created { get; set; }

		/// <summary>The object, for notifications made in this program.</summary>
		public IDbObject DbObject { get; set; }

		public override string ToString() => Operation + " " + ObjectType + " " + ObjectId + " " + Info;
	}
}
