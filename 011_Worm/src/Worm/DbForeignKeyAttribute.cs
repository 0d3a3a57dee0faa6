using System;

namespace Worm {
	/// <summary>Marks an object property loaded from a local id column (ForeignField: the column it matches, Id by default).</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class DbForeignKeyAttribute : Attribute {
		public string LocalField { get; }
		public string ForeignField { get; }

		public DbForeignKeyAttribute(string localField, string foreignField = "Id") {
			LocalField = localField;
			ForeignField = foreignField;
		}
	}
}
