using System;

namespace Worm.Ui.Core {
	public static class FixerHelper {
		/// <summary>
		/// Runs change on every stored view of the template (default, per user, per role) of the view type
		/// whose container is of the container type; a view is saved when change reports it changed.
		/// </summary>
		public static Result ChangeView(string templateName, TemplateViewType viewType, UiContainerType containerType, Func<UiContainer, bool> change) {
			var result = new Result();
			foreach (var view in UserView.Load(templateName, viewType)) {
				var container = view.Container;
				if (container == null || container.ContainerType != containerType || !change(container)) continue;
				view.Content = TemplateProvider.SerializeContainer(container);
				result.Append(view.Save());
			}
			UserView.ClearCache();
			return result;
		}
	}
}
