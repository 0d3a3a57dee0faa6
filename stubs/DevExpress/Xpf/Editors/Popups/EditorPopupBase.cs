// Stand-in for DevExpress Editors.Popups (commercial, not served): only the members this project uses.
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Editors.Popups
{
	public class EditorPopupBase : Popup
	{
		object _content;

		public object PopupContent
		{
			get => _content;
			set { _content = value; Child = value as System.Windows.UIElement; }
		}
	}
}
