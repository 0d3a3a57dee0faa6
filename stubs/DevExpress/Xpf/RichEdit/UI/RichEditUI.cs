// Stand-in for DevExpress RichEdit.UI (commercial, not served): only the members this project uses.
// The commands are routed commands a rich edit control can bind.
using System.Windows.Input;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.RichEdit.UI
{
	public class RichEditFontSizeComboBoxEditSettings : ComboBoxEditSettings
	{
		public RichEditControl RichEditControl { get; set; }
	}

	public class RichEditUICommand : RoutedUICommand
	{
		RichEditUICommand(string name) : base(name, name, typeof(RichEditControl)) { }

		public static RichEditUICommand FormatFontName { get; } = new RichEditUICommand(nameof(FormatFontName));
		public static RichEditUICommand FormatFontSize { get; } = new RichEditUICommand(nameof(FormatFontSize));
		public static RichEditUICommand FormatIncreaseFontSize { get; } = new RichEditUICommand(nameof(FormatIncreaseFontSize));
		public static RichEditUICommand FormatDecreaseFontSize { get; } = new RichEditUICommand(nameof(FormatDecreaseFontSize));
		public static RichEditUICommand FormatClearFormatting { get; } = new RichEditUICommand(nameof(FormatClearFormatting));
		public static RichEditUICommand FormatFontBold { get; } = new RichEditUICommand(nameof(FormatFontBold));
		public static RichEditUICommand FormatFontItalic { get; } = new RichEditUICommand(nameof(FormatFontItalic));
		public static RichEditUICommand FormatFontUnderline { get; } = new RichEditUICommand(nameof(FormatFontUnderline));
		public static RichEditUICommand FormatFontStrikeout { get; } = new RichEditUICommand(nameof(FormatFontStrikeout));
		public static RichEditUICommand FormatFontSuperscript { get; } = new RichEditUICommand(nameof(FormatFontSuperscript));
		public static RichEditUICommand FormatFontSubscript { get; } = new RichEditUICommand(nameof(FormatFontSubscript));
		public static RichEditUICommand FormatFontBackColor { get; } = new RichEditUICommand(nameof(FormatFontBackColor));
		public static RichEditUICommand FormatFontForeColor { get; } = new RichEditUICommand(nameof(FormatFontForeColor));
		public static RichEditUICommand InsertTable { get; } = new RichEditUICommand(nameof(InsertTable));
		public static RichEditUICommand InsertSymbol { get; } = new RichEditUICommand(nameof(InsertSymbol));
		public static RichEditUICommand InsertPicture { get; } = new RichEditUICommand(nameof(InsertPicture));
	}
}
