using System.Data;

namespace Worm.Core {
	/// <summary>A column as the database describes it.</summary>
	public interface IFieldInfo {
		string ColumnName { get; }
		DbType DataType { get; }
		bool IsNullable { get; }
		int Size { get; }
		int Scale { get; }
	}
}
