// Stand-in for ICSharpCode.AvalonEdit TextEditor (not served): only the members this project uses.
using System;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit {
	public class TextEditor : Control {
		private TextDocument _document;
		private int _selectionStart;
		private int _selectionLength;

		public TextEditor() {
			Document = new TextDocument();
		}

		public event EventHandler TextChanged;

		public TextArea TextArea { get; } = new TextArea();
		/// <summary>
		/// Only stored here: nothing draws highlighting or line numbers, as AvalonEdit does.
		/// </summary>
		public IHighlightingDefinition SyntaxHighlighting { get; set; }
		public bool ShowLineNumbers { get; set; }

		public bool IsReadOnly {
			get { return TextArea.ReadOnly; }
			set { TextArea.ReadOnly = value; }
		}

		public TextDocument Document {
			get { return _document; }
			set {
				if (_document != null)
					_document.TextChanged -= OnDocumentTextChanged;
				_document = value;
				TextArea.Document = value;
				if (value != null)
					value.TextChanged += OnDocumentTextChanged;
				OnDocumentTextChanged(value, EventArgs.Empty);
			}
		}

		public string Text {
			get { return Document.Text; }
			set {
				Document.Text = value;
				Select(0, 0);
			}
		}

		public int CaretOffset {
			get { return TextArea.Caret.Offset; }
			set { TextArea.Caret.Offset = value; }
		}

		public int SelectionStart {
			get { return _selectionLength == 0 ? CaretOffset : _selectionStart; }
			set { Select(value, SelectionLength); }
		}

		public int SelectionLength {
			get { return _selectionLength; }
			set { Select(SelectionStart, value); }
		}

		public void Select(int start, int length) {
			if (start < 0 || length < 0 || start + length > Document.TextLength)
				throw new ArgumentOutOfRangeException(nameof(start));
			_selectionStart = start;
			_selectionLength = length;
			CaretOffset = start + length;
		}

		public void ScrollToLine(int line) {
			Document.GetLineByNumber(line);
			// Brings the whole control into view rather than scrolling its text to the line, as
			// AvalonEdit does.
			BringIntoView();
		}

		private void OnDocumentTextChanged(object sender, EventArgs e) {
			TextChanged?.Invoke(this, e);
		}
	}
}
