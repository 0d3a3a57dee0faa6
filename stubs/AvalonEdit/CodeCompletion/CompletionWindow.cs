// Stand-in for ICSharpCode.AvalonEdit CodeCompletion (not served): only the members this project uses.
using System.Windows;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion {
	public class CompletionWindow : Window {
		public CompletionWindow(TextArea textArea) {
			TextArea = textArea;
			StartOffset = EndOffset = textArea.Caret.Offset;
			Content = CompletionList;
		}

		public TextArea TextArea { get; }
		public CompletionList CompletionList { get; } = new CompletionList();
		public int StartOffset { get; set; }
		public int EndOffset { get; set; }
	}
}
