// Stand-in for DevExpress Editors.ExpressionEditor (commercial, not served): only the members this project uses.
using System.Windows.Controls;
using DevExpress.Data;

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
	public delegate void DialogClosedDelegate(bool? dialogResult);

	public class ExpressionEditorControl : Control
	{
		public ExpressionEditorControl(IDataColumnInfo columnInfo) { Expression = columnInfo?.UnboundExpression ?? ""; }
		public string Expression { get; set; }
	}
}
