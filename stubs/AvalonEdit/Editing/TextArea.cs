// Stand-in for ICSharpCode.AvalonEdit Editing (not served): only the members this project uses.
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing {
	public class TextArea : Control {
		public TextDocument Document { get; set; }
		public Caret Caret { get; } = new Caret();
		internal bool ReadOnly { get; set; }

		protected override void OnTextInput(TextCompositionEventArgs e) {
			base.OnTextInput(e);
			if (e.Handled || string.IsNullOrEmpty(e.Text) || Document == null || ReadOnly)
				return;
			// Typed text is only inserted at the caret here; in AvalonEdit it replaces the current
			// selection.
			Document.Insert(Caret.Offset, e.Text);
			Caret.Offset += e.Text.Length;
			e.Handled = true;
		}
	}
}
