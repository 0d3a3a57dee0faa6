using System;

namespace Worm {
	/// <summary>
	/// Maps a class to a table. WhereExpression (Condition) is SQL added to every select, so several
	/// classes can share one table. Schema, when set, replaces Factory.DefaultSchema ("" = none).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class DbTableAttribute : Attribute {
		public string Name { get; set; }
		public string Condition { get; set; }
		public TableFlags Flags { get; set; }
		public string Schema { get; set; }

		public DbTableAttribute() { }

		public DbTableAttribute(TableFlags flags) {
			Flags = flags;
		}

		public DbTableAttribute(string name, TableFlags flags) {
			Name = name;
			Flags = flags;
		}

		public DbTableAttribute(string name, string whereExpression = null, TableFlags flags = TableFlags.None) {
			Name = name;
			Condition = whereExpression;
			Flags = flags;
		}
	}
}
