/*
 * A user control built from a UiScript template that adds nothing to its base.
 */
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
	public class UiScriptControl : UiUserControl
	{
		public UiScriptControl(UiScript uiScript, object obj) : base(uiScript, obj)
		{
		}

		public UiScriptControl()
		{
		}
	}
}
