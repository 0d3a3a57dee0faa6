/*
 * Saves the default view through the view's template provider, or opens a modal dialog to save a
 * user template owned by the given form.
 */
using System.Windows;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.Helpers
{
	public class TemplateHelper
	{
		public static Result SaveDefaultView(UiContainer container)
		{
			return UiView.TemplateProvider.SaveView(container);
		}

		/// <summary>
		/// Возвращает результат сохранения
		/// </summary>
		/// <param name="container"></param>
		/// <param name="viewName"></param>
		/// <param name="parentForm"></param>
		/// <returns></returns>
		public static bool SaveUserTemplate(UiContainer container, string viewName, UiForm parentForm)
		{
			var saveViewWindow = new SaveViewWindow(container, viewName) {Owner = parentForm};
			// ShowDialog returns a nullable bool, so a dialog closed without a result counts as
			// not saved.
			return saveViewWindow.ShowDialog() == true;
		}
	}
}
