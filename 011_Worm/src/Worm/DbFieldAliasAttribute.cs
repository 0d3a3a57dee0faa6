using System;

namespace Worm {
	/// <summary>Lets queries use an unmapped property in place of the mapped member it wraps.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class DbFieldAliasAttribute : Attribute {
		public string FieldName { get; }

		public DbFieldAliasAttribute(string fieldName) {
			FieldName = fieldName;
		}
	}
}
