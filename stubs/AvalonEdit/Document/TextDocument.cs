// Stand-in for ICSharpCode.AvalonEdit Document (not served): only the members this project uses.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document {
	public sealed class TextDocument {
		private string _text = string.Empty;
		private List<int> _lineStarts = new List<int> { 0 };

		public event EventHandler TextChanged;

		public string Text {
			get { return _text; }
			set { Replace(0, _text.Length, value); }
		}

		public int TextLength => _text.Length;
		public int LineCount => _lineStarts.Count;

		public void Insert(int offset, string text) {
			Replace(offset, 0, text);
		}

		public void Replace(ISegment segment, string text) {
			Replace(segment.Offset, segment.Length, text);
		}

		public void Replace(int offset, int length, string text) {
			if (offset < 0 || length < 0 || offset + length > _text.Length)
				throw new ArgumentOutOfRangeException(nameof(offset));
			// A null text counts as empty here; AvalonEdit's TextDocument throws
			// ArgumentNullException for it.
			_text = _text.Substring(0, offset) + (text ?? string.Empty) + _text.Substring(offset + length);
			_lineStarts = new List<int> { 0 };
			// Line starts are rebuilt over the whole text on every change, whereas AvalonEdit
			// updates only the lines that changed.
			for (int i = 0; i < _text.Length; i++) {
				if (_text[i] == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n')
					i++;
				if (_text[i] == '\r' || _text[i] == '\n')
					_lineStarts.Add(i + 1);
			}
			TextChanged?.Invoke(this, EventArgs.Empty);
		}

		public DocumentLine GetLineByNumber(int number) {
			if (number < 1 || number > LineCount)
				throw new ArgumentOutOfRangeException(nameof(number));
			int start = _lineStarts[number - 1];
			int end = _text.Length;
			if (number < LineCount) {
				end = _lineStarts[number] - 1;
				if (_text[end] == '\n' && end > start && _text[end - 1] == '\r')
					end--;
			}
			return new DocumentLine(this, number, start, end - start);
		}

		public DocumentLine GetLineByOffset(int offset) {
			if (offset < 0 || offset > _text.Length)
				throw new ArgumentOutOfRangeException(nameof(offset));
			int index = _lineStarts.BinarySearch(offset);
			return GetLineByNumber(index >= 0 ? index + 1 : ~index);
		}
	}
}
