using System.Collections.Generic;

namespace Worm.Ui.Core {
	/// <summary>A report whose rows come from data sets (named queries).</summary>
	public interface IQuerableReport {
		List<string> DataSetsNames { get; }
	}
}
