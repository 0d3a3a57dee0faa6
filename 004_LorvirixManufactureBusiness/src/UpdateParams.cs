/*
 * Holds the settings for adding one column and filling it: name, CLR type, SQL expression for the
 * value, and nullability.
 */
namespace Lorvirix.Manufacture.Business {
	using System;

	internal class UpdateParams {
		public UpdateParams(string fieldName, Type fieldType, string newValueQuery, bool notNull) {
			FieldName = fieldName;
			FieldType = fieldType;
			NewValueQuery = newValueQuery;
			NotNull = notNull;
		}

		public string FieldName { get; }

		public Type FieldType { get; }

		public string NewValueQuery { get; }

		public bool NotNull { get; }
	}
}
