// Stand-in for DevExpress Core.ConditionalFormatting (commercial, not served): only the members this project uses.
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
	public class FormatConditionBase : DependencyObject
	{
		public string FieldName { get; set; }
		public string Expression { get; set; }
	}

	public class FormatCondition : FormatConditionBase
	{
		public Format Format { get; set; }
	}

	public class Format : DependencyObject
	{
		public Brush Background { get; set; }
		public Brush Foreground { get; set; }
	}
}
