using System;
using System.Collections.Generic;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
	/// <summary>
	/// Runs a window action: each argument the action declares is asked for in a window (an object
	/// of a mapped type is chosen from its list, any other is filled in a form of a new instance),
	/// then the method is called on the action's object with the grid's rows first.
	/// </summary>
	public static class UiWindowAction
	{
		public static object Invoke(UiActionControl control)
		{
			var uiAction = control._uiAction;
			if (control._windowActionObject == null || control._action == null)
				return new Result().AddError("Nie znaleziono metody " + uiAction.Binding);
			var args = new List<object>();
			if (control._dataGrid != null)
				args.Add(control._dataGrid.ItemsSource);
			foreach (var parameter in uiAction.Parameters)
			{
				var value = AskValue(UiHelper.ResolveType(parameter.ParameterType, null));
				if (value == null)
					return null;
				args.Add(value);
			}
			return control.Invoke(control._windowActionObject, args.ToArray());
		}

		private static object AskValue(Type type)
		{
			if (type == null)
				return null;
			if (typeof(IDbObject).IsAssignableFrom(type))
			{
				object chosen = null;
				var choose = new UiChooseWindow(WindowHost.Instance, UiHelper.SelectDbObjects(type.FullName).Load());
				choose.ElementChoosed += (s, obj) => chosen = obj;
				if (!choose.Succeed) return null;
				choose.ShowDialog();
				return chosen;
			}
			var value = Activator.CreateInstance(type);
			return UiView.CreateFormView(value, false)?.ShowDialog(WindowHost.Instance) == true ? value : null;
		}
	}
}
