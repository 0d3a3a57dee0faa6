// Stand-in for DevExpress Editors.Helpers (commercial, not served): only the members this project uses.
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors.Helpers
{
	public static class PopupBaseEditHelper
	{
		public static Button GetOkButton(PopupBaseEdit edit)
		{
			for (var i = 0; edit != null && i < VisualTreeHelper.GetChildrenCount(edit); i++)
				if (VisualTreeHelper.GetChild(edit, i) is Button b && (b.IsDefault || "OK".Equals(b.Content))) return b;
			return null;
		}
	}
}
