using System.Collections.Generic;

namespace Worm.Core {
	/// <summary>A table as the database describes it.</summary>
	public interface ITableInfo {
		string Name { get; }
		IEnumerable<IFieldInfo> Columns { get; }
	}
}
