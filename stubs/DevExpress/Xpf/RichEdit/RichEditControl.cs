// Stand-in for DevExpress RichEdit (commercial, not served): only the members this project uses.
using System;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.XtraRichEdit;

namespace DevExpress.Xpf.RichEdit
{
	public class RichEditControl : Control
	{
		string _htmlText;

		public RichEditViewType ActiveViewType { get; set; }
		public BarManager BarManager { get; set; }
		public bool ReadOnly { get; set; }

		public string HtmlText
		{
			get => _htmlText;
			set {
				if (_htmlText == value) return;
				_htmlText = value;
				ContentChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler ContentChanged;
	}
}
