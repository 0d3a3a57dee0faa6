/*
 * Abstract report base carrying a list of data set names, empty by default.
 */
using System.Collections.Generic;

namespace Worm.Ui.Core {
	public abstract class UiAnalysisReport : UiBaseReport, IQuerableReport {
		public List<string> DataSetsNames { get; set; } = new List<string>();
	}
}
