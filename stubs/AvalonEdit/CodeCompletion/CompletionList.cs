// Stand-in for ICSharpCode.AvalonEdit CodeCompletion (not served): only the members this project uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit.CodeCompletion {
	public class CompletionList : Control {
		public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();
	}
}
