/*
 * Shows a UiAction as a button and, when the button is clicked, runs the method the action names
 * in Binding through reflection. The constructor chooses the invocation target and resolves that
 * method into _action. The method may belong to the data object or its element type, to an
 * instance built from a compiled script, or, for window actions, be matched by parameter types.
 * InvokeAction asks for confirmation when a message is configured, dispatches by action type, and
 * logs any Result it gets back. _action and _invokeContext are shared by all paths and can be
 * replaced after construction.
 */
using Worm.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Worm.Ui.Core;
using Worm.Ui.Core.Events;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;
using UiAction = Worm.Ui.Core.UiAction;

namespace Worm.Ui.Wpf.UiControls
{
	/// <summary>Kontrolka obslugujaca akcje.</summary>
	public sealed class UiActionControl : UiUserControl
	{
		/// <summary>Metoda.</summary>
		internal MethodInfo _action;

		/// <summary>Akcja.</summary>
		internal readonly UiAction _uiAction;

		/// <summary>Siatka.</summary>
		internal readonly UiDataGridControlBase _dataGrid;

		/// <summary>Obiekt akcji okna.</summary>
		internal readonly object _windowActionObject;

		/// <summary>Kontekst wywoania akcji.</summary>
		internal object _invokeContext;

		/// <summary>Initializes a new instance of the <see cref="UiActionControl"/> class.</summary>
		/// <param name="uiAction">Akcja.</param>
		/// <param name="obj">Obiekt.</param>
		/// <param name="dataGrid">Siatka danych.</param>
		public UiActionControl(Core.UiAction uiAction, object obj, UiDataGridControlBase dataGrid = null)
			: base(uiAction, obj)
		{
			ControlTemplate = uiAction;
			_invokeContext = obj;
			_uiAction = ControlTemplate as Core.UiAction;
			_dataGrid = dataGrid;
			// When a grid is present and the source type is DataContext, the grid's DataContext
			// replaces obj as the target used for method lookup.
			if(_dataGrid != null && uiAction.SourceType == ActionSourceType.DataContext)
			{
				_invokeContext = _dataGrid.DataContext;
			}
			// Strings are excluded because they implement IEnumerable. Any other collection counts
			// as rows, so the method is looked up on its element type rather than on the
			// collection type.
			bool isRows = !(_invokeContext is string) && _invokeContext is IEnumerable;
			switch(uiAction.ActionType)
			{
				case UiActionType.Default:
				case UiActionType.Workspace:
				// An Object action without a script name is resolved like a Default one. With a
				// script name it falls through to the script case below, which matches the
				// dispatch in InvokeAction.
				case UiActionType.Object when string.IsNullOrEmpty(uiAction.ScriptName):
					var type = isRows ? UiHelper.GetGenericObjectType(_invokeContext) : _invokeContext.GetType();
					_action = GetActionMethod(type, uiAction);
					break;
				case UiActionType.Script:
				case UiActionType.Object:
					InitScriptAction();
					break;
				case UiActionType.Window:
					// Window actions target the first element of a collection, or null for an
					// empty one; CreateAction returns null for a null target.
					_windowActionObject = isRows ? ((IEnumerable)_invokeContext).Cast<object>().FirstOrDefault() : _invokeContext;
					_action = CreateAction(uiAction, _windowActionObject);
					break;
			}
			CreateConent(uiAction);
		}

		/// <summary>Inicjalizuje akcje.</summary>
		private void InitScriptAction()
		{
			// The script must be located before GetInstance runs, because GetInstance reports an
			// error while _uiAction.Script is still null.
			InitScript();
			var result = new Result();
			// _invokeContext is replaced by the created script object. On failure it holds what
			// GetInstance returned (the error Result or null) and _action stays null, so
			// InvokeScript later reports that the method was not found.
			_invokeContext = GetInstance(result);
			if(result.Succeed)
			{
				_action = GetActionMethod(_invokeContext.GetType(), _uiAction);
				if(_dataGrid != null)
				{
					// The grid context is refreshed on every change of the grid's current item, so
					// the script object's SelectedRows and Row follow the user's selection between
					// clicks.
					_dataGrid.GridControl.CurrentItemChanged += (sender, e) =>
						{
							if(_invokeContext is IGridContext gridContext)
							{
								SetContextProperties(gridContext, _dataGrid, _dataGrid.ParentForm);
							}
						};
				}
			}
		}

		/// <summary>Gets the invoke context.</summary>
		public Object InvokeContext
		{
			get
			{
				return _invokeContext;
			}
		}

		/// <summary>Creates the conent.</summary>
		/// <param name="uiAction">The uiAction.</param>
		private void CreateConent(UiAction uiAction)
		{
			var button = new Button();
			SetControlVisualProperties(button, uiAction);
			// Without Text, the bound method name is used as the caption.
			button.Content = string.IsNullOrEmpty(uiAction.Text) ? uiAction.Binding : uiAction.Text;
			if(!string.IsNullOrEmpty(uiAction.Icon))
			{
				// An icon replaces the plain caption with an image-and-text panel that uses the
				// same text fallback.
				button.Content = CreateImageTextBlock(uiAction.Icon, !string.IsNullOrEmpty(uiAction.Text) ? uiAction.Text : uiAction.Binding);
			}
			if(!string.IsNullOrEmpty(uiAction.Name))
			{
				button.Name = uiAction.Name;
			}
			// The value InvokeAction returns is discarded here, because InvokeAction already logs
			// it.
			button.Click += (se, a) => InvokeAction();
			Content = button;
		}

		/// <summary>Pobiera metoda akcji.</summary>
		/// <param name="type">Typ.</param>
		/// <param name="uiAction">Akcja.</param>
		/// <returns>Metoda.</returns>
		private static MethodInfo GetActionMethod(Type type, UiAction uiAction)
		{
			// Prefers an overload taking an Action<string> progress callback and falls back to a
			// parameterless one. Returns null when Binding names neither; for example, a method
			// Save(int) is not found.
			return type.GetMethod(uiAction.Binding, new[] { typeof(Action<string>) }) ?? type.GetMethod(uiAction.Binding, Type.EmptyTypes);
		}

		/// <summary>Creates the action.</summary>
		/// <param name="uiAction">The ui.</param>
		/// <param name="obj">The obj.</param>
		private MethodInfo CreateAction(UiAction uiAction, object obj)
		{
			if(string.IsNullOrEmpty(uiAction.Binding))
			{
				return null;
			}
			var types = new List<Type>();
			if(_dataGrid != null)
			{
				// The grid's ItemsSource runtime type becomes the first parameter type, followed
				// by each declared parameter type resolved through UiHelper.ResolveType. For a
				// grid over List<Order> with one int parameter, the lookup is Binding(List<Order>,
				// int).
				types.Add(_dataGrid.ItemsSource.GetType());
			}
			types.AddRange(uiAction.Parameters.Select(actionParameter => UiHelper.ResolveType(actionParameter.ParameterType, null)));
			// Null when obj is null or no public method matches the exact signature.
			return obj?.GetType().GetMethod(uiAction.Binding, types.ToArray());
		}

		/// <summary>Określa czy użytkownik potwierdził wykonanie akcji.</summary>
		/// <returns>Prawda jesli wykonanie akcji zostało starwdzone.</returns>
		public bool? UserConfirmed()
		{
			// Returns null when neither message text nor title is set, so no question is asked.
			// Otherwise it returns true only when the user picks OK. Message.Icon is cast
			// directly, so its numeric values must equal the MessageBoxImage values.
			return _uiAction.Message?.Text is null && _uiAction.Message?.Title is null ? (bool?)null : (MessageBox.Show(_uiAction.Message.Text, _uiAction.Message.Title, _uiAction.Message.Buttons == UiMessageButton.Ok ? MessageBoxButton.OK : MessageBoxButton.OKCancel, (MessageBoxImage)_uiAction.Message.Icon) == MessageBoxResult.OK);
		}

		private void Update(string text)
		{
			// Passed to action methods as their Action<string> callback and used for per-row
			// progress, so actions can change the wait window text.
			WaitWindow.SetMessage(text);
		}

		/// <summary>Invokes the action.</summary>
		public object InvokeAction()
		{
			object result = null;
			var confirmed = UserConfirmed();
			// Only an explicit refusal stops the action; null, meaning no confirmation was
			// configured, lets it proceed.
			if(confirmed == false)
			{
				return result;
			}
			string uiCustomControlId = _uiAction.UiCustomControlRef;
			switch(_uiAction.ActionType)
			{
				case UiActionType.Script:
				case UiActionType.Object when !string.IsNullOrEmpty(_uiAction.ScriptName):
					result = InvokeScriptAction();
					break;
				case UiActionType.Default:
				case UiActionType.Workspace:
				case UiActionType.Object:
					if(!string.IsNullOrEmpty(uiCustomControlId))
					{
						// When the referenced element is missing or is not a UiCustomControl,
						// nothing runs and null is returned without logging.
						var customControlAction = _uiAction.Container.FindElement(uiCustomControlId) as UiCustomControl;
						if(customControlAction != null)
						{
							result = InvokeCustomControlAction(customControlAction);
						}
					}
					else if(_dataGrid == null)
					{
						if(_action != null)
						{
							// The wait window is closed even if Invoke throws.
							WaitWindow.BeginLongOperation("Wywoływanie akcji");
							try
							{
								// The target here is this control's DataContext. Passing null
								// parameters lets Invoke supply the progress callback when the
								// method takes one.
								result = Invoke(DataContext, null);
							}
							finally
							{
								WaitWindow.EndLongOperation();
							}
						}
					}
					else
					{
						result = InvokeGridAction();
					}

					break;
				case UiActionType.Window:
					result = UiWindowAction.Invoke(this);
					break;
			}
			// Grid actions return a tuple of the Result and a confirmation flag. Script and
			// custom-control paths return a bare Result, which is logged with its Fail state. Any
			// other return value is returned without logging.
			switch(result)
			{
				case Tuple<Result, bool> actionResult:
					Log.Add(actionResult.Item1, actionResult.Item2, true);
					break;
				case Result actionResult:
					Log.Add(actionResult, actionResult.Fail, false, actionResult.Fail);
					break;
			}
			return result;
		}

		internal Result InvokeScriptAction(bool showWaitWindow = true)
		{
			// When initialization found no script, an error Result is returned before any wait
			// window is shown.
			if(_uiAction.Script == null)
			{
				return new Result().AddError("Nie można odnaleźć skryptu o nazwie " + _uiAction.ScriptName);
			}
			// Callers that already show a wait window pass false. The finally block ends the
			// operation only when it was begun here.
			if(showWaitWindow)
			{
				WaitWindow.BeginLongOperation("Wywoływanie akcji");
			}
			try
			{
				return InvokeScript();
			}
			finally
			{
				if(showWaitWindow)
				{
					WaitWindow.EndLongOperation();
				}
			}
		}

		/// <summary>Inicjalizuje skrypt.
		/// Jeżeli skrypt nie istnieje szuka się go w celu znalezienia skryptu do wywołania na podstawie folderów i nazwy w kontenerze danego UI.</summary>
		private void InitScript()
		{
			// Runs only while no script is attached. A script found or built here is stored on the
			// UiAction itself, so later controls for the same action reuse it.
			if(_uiAction.Script == null)
			{
				var action = ActionScript.Get(WindowHost.ProductName, _uiAction);
				string scriptName = _uiAction.ScriptName;
				if(action != null)
				{
					_uiAction.Script = action.UiScript;
				}
				else
				{
					var container = _uiAction.Container;
					if(container != null)
					{
						// Looks in the container first, then takes what GetElement returns for the
						// first UiPanel in the container.
						_uiAction.Script = container.GetElement<UiScript>(scriptName) ?? container.Items.OfType<UiPanel>().Select(p => p.GetElement<UiScript>(scriptName)).FirstOrDefault();
					}
				}
				if(_uiAction.Script == null)
				{
					// As a last resort, takes the text of resource "Resources/<ScriptName>" from
					// the first template assembly that has it. The text is wrapped in a CDATA
					// section so it can serve as the UiScript body.
					var scriptModel = TemplateModule.AssemblyResources.Select(assRes => assRes.GetText("Resources/" + scriptName)).FirstOrDefault(s => s != null);
					if(scriptModel != null)
					{
						XmlDocument document = new XmlDocument();
						var xmlNode = document.CreateCDataSection(scriptModel);
						_uiAction.Script = new UiScript
						{
							Script = xmlNode,
							Name = scriptName
						};
					}
				}
			}
		}

		/// <summary>Invokes the script.</summary>
		private Result InvokeScript()
		{
			var result = new Result();
			if(_dataGrid != null && _invokeContext is IGridContext gridContext)
			{
				SetContextProperties(gridContext, _dataGrid, _dataGrid.ParentForm);
			}
			if(_action == null)
			{
				return result.AddError("Nie znaleziono metody " + _uiAction.Binding + " w " + _invokeContext?.GetType().Name);
			}
			// The Action<string> overload receives Update; other script methods are invoked
			// without arguments.
			result.Data = _action.Invoke(_invokeContext, _action.GetParameters().Length == 1 ? new object[] { new Action<string>(Update) } : null);
			if(result.Data is not null)
			{
				// A returned Result is merged into this one; any other non-null value is reported
				// as an informational message using its string form.
				if(result.Data is Result actionResult)
				{
					result.Append(actionResult);
				}
				else
				{
					result.AddInfo("Result", string.Format("Wynik operacji: {0}", result.Data));
				}
			}
			return result;
		}

		/// <summary>Gets the instance.</summary>
		/// <param name="result">The result.</param>
		/// <returns>The instance.</returns>
		private object GetInstance(Result result)
		{
			if(_uiAction.Script == null)
			{
				// Both error paths return the Result itself, so callers check result.Succeed
				// rather than the returned object.
				return result.AddError("Nie znaleziono skryptu o nazwie '" + _uiAction.ScriptName + "'");
			}
			var assembly = _uiAction.Script.GetAssembly(result);
			if(result.Fail)
			{
				return result;
			}
			string namespaceString = _uiAction.Namespace;
			try
			{
				// Namespace is used as the full type name. If the assembly has no such type,
				// GetType returns null and CreateInstance throws, and the catch turns that into an
				// error.
				var instance = Activator.CreateInstance(assembly.GetType(namespaceString));
				if(_dataGrid != null)
				{
					if(instance is IGridContext gridContext)
					{
						SetContextProperties(gridContext, _dataGrid, _dataGrid.ParentForm);
					}
				}
				return instance;
			}
			catch(Exception e)
			{
				result.AddError(e.Message);
				// Constructor failures arrive wrapped in TargetInvocationException, so the inner
				// exception carries the underlying cause.
				if(e.InnerException is not null)
				{
					result.AddError(e.InnerException);
				}

				return null;
			}
		}

		/// <summary>Ustawia właściwości kontekstu akcji.</summary>
		/// <param name="gridContext">Kontekst.</param>
		/// <param name="dataGrid">Siatka.</param>
		/// <param name="parentForm">Formularz najwyższego poziomu.</param>
		private static void SetContextProperties(IGridContext gridContext, UiDataGridControlBase dataGrid, UiForm parentForm = null)
		{
			var instanceType = gridContext.GetType();
			// The rows are materialized once so SelectedRows and Row agree. Row is the first
			// selected row, or null when nothing is selected.
			var selectedRows = dataGrid.SelectedRows.OfType<object>().ToArray();
			gridContext.SelectedRows = selectedRows;
			gridContext.ItemsSource = dataGrid.ItemsSource?.OfType<object>();
			gridContext.Row = selectedRows.FirstOrDefault();
			if(gridContext is IFormGridContext formContext)
			{
				formContext.Grid = dataGrid;
				formContext.Form = parentForm;
			}
			// Besides the interface, public properties named Grid and ParentForm are set by
			// reflection. This happens only when their declared type is exactly
			// UiDataGridControlBase or UiForm; a property typed as a subclass or interface is left
			// alone.
			var gridProperty = instanceType.GetProperty("Grid");
			if(gridProperty is not null && gridProperty.PropertyType == typeof(UiDataGridControlBase))
			{
				gridProperty.SetValue(gridContext, dataGrid, null);
			}
			if(parentForm is not null)
			{
				var parentFormProperty = instanceType.GetProperty("ParentForm");
				if(parentFormProperty is not null && parentFormProperty.PropertyType == typeof(UiForm))
					parentFormProperty.SetValue(gridContext, parentForm, null);
			}
		}

		/// <summary>Invokes the custom control action.</summary>
		/// <param name="customControl">The custom control.</param>
		private object InvokeCustomControlAction(UiCustomControl customControl)
		{
			var result = new Result();
			// Load failures are logged here and the method returns null, so InvokeAction has no
			// Result to log.
			var type = UiHelper.LoadCustomControlType(customControl.Assembly, customControl.Control, result);
			if(result.Fail)
			{
				Log.Add(result, false, true);
				return null;
			}
			if(type == null)
			{
				return null;
			}
			// The custom control receives this control's DataContext when UseDataContext is set or
			// there is no grid. Otherwise it receives all grid items with UseAllLines, or only the
			// selected rows.
			var dataContext = _uiAction.UseDataContext || _dataGrid == null ? DataContext : _uiAction.UseAllLines ? _dataGrid.ItemsSource : (object)_dataGrid.SelectedRows;
			object instance = Activator.CreateInstance(type);
			// The created type must implement ICustomControl, or this cast throws. Instances that
			// also implement ICustomControl2 get the Connect overload that also receives the grid.
			var customControlInstance = (ICustomControl)instance;
			var customControl2Instance = instance as ICustomControl2;
			if(customControl2Instance is not null)
			{
				customControl2Instance.Connect(dataContext, new CustomControl2Args
				{
					CustomControl = customControl,
					DataGrid = _dataGrid
				});
			}
			else
			{
				customControlInstance.Connect(dataContext, customControl);
			}
			// A handler is attached to each newly created instance, and it does nothing when there
			// is no grid.
			customControlInstance.Refresh += () =>
			{
				if(_dataGrid is not null)
				{
					switch(_uiAction.RefreshMode)
					{
						// Only the affected records are reloaded from their source: the selected
						// rows in a table view or the current item in a tree list. The grid is
						// then redrawn.
						case RefreshMode.AloneRecord:
							if(_dataGrid.GridView is DevExpress.Xpf.Grid.TableView)
							{
								var rows = _dataGrid.SelectedRows.OfType<IDbObject>();
								foreach(var sel in rows)
								{
									sel.Reload(true);
								}
							}
							else if(_dataGrid.GridView is DevExpress.Xpf.Grid.TreeListView)
							{
								(_dataGrid.GridControl.CurrentItem as IDbObject)?.Reload(true);
							}
							_dataGrid.Refresh();
							break;
						// SoftRefresh only redraws the grid; otherwise ReloadData is called.
						case RefreshMode.FullReload:
							if(_uiAction.SoftRefresh)
							{
								_dataGrid.Refresh();
							}
							else
							{
								_dataGrid.ReloadData();
							}

							break;
					}
				}
			};
			// _action is replaced with the method on the custom control's type, so the method is
			// resolved again on every call.
			_action = GetActionMethod(instance.GetType(), _uiAction);
			return Invoke(instance);
		}

		/// <summary>Invokes the grid action.</summary>
		private Tuple<Result, bool> InvokeGridAction()
		{
			WaitWindow.BeginLongOperation("Wywoływanie akcji");
			try
			{
			// Pending cell edits are posted before any row is read, so the action sees the edited
			// values.
			_dataGrid.PostEditor();
			bool confirmed = false;
			var result = new Result();
			if(_uiAction.UseAllLines)
			{
				// With UseAllLines every item is invoked, and confirmed ends up holding the last
				// item's flag.
				foreach(var itemsSourceItem in _dataGrid.ItemsSource)
				{
					confirmed = GetInvokeResult(itemsSourceItem, result);
				}
			}
			else
			{
				object context = _uiAction.SourceType == ActionSourceType.DataContext ? _dataGrid.DataContext : _dataGrid.ItemsSource;
				bool invoked = false;
				// Each selected row is invoked with the selection list passed along for progress
				// text. A TargetException, raised by reflection when a row does not match the
				// method's declaring type, switches to a single call on the grid-level context and
				// ends the loop.
				foreach(var selectedRow in _dataGrid.SelectedRows)
				{
					try
					{
						confirmed = GetInvokeResult(selectedRow, result, _dataGrid.SelectedRows);
						invoked = true;
					}
					catch(TargetException)
					{
						confirmed = GetInvokeResult(context, result);
						invoked = true;
						break;
					}
				}
				// With no selected rows, the first item of an enumerable context is used, or the
				// context itself otherwise. An empty collection invokes nothing.
				if(!invoked)
				{
					if(context is IEnumerable clist)
					{
						var item = clist.Cast<object>().FirstOrDefault();
						if(item is not null)
						{
							confirmed = GetInvokeResult(item, result);
						}
					}
					else
					{
						confirmed = GetInvokeResult(context, result);
					}
				}
			}
			// After the action, the grid is redrawn and the current row is moved forward and then
			// back.
			_dataGrid.Refresh();
			_dataGrid.MoveNextRow();
			_dataGrid.MovePrevRow();
			return new Tuple<Result, bool>(result, confirmed);
			}
			finally
			{
				WaitWindow.EndLongOperation();
			}
		}

		/// <summary>Pobiera wynik wywołania akcji.</summary>
		/// <param name="obj">Obiekt.</param>
		/// <param name="result">Rezultat.</param>
		/// <param name="objects">Wywoływane obiekty.</param>
		/// <returns>Prawda jesli akcja właności.</returns>
		private bool GetInvokeResult(object obj, Result result, [CanBeNull] IList objects = null)
		{
			// Only Result and Tuple<Result, bool> returns are collected. A plain Result yields
			// false, and any other return value is ignored and also yields false.
			switch(Invoke(obj, null, objects))
			{
				case Result actionResult:
					result.Append(actionResult);
					break;
				case Tuple<Result, bool> invokeResultState:
					result.Append(invokeResultState.Item1);
					return invokeResultState.Item2;
			}
			return false;
		}

		/// <summary>Wywołuje akcje.</summary>
		/// <param name="obj">Obiekt.</param>
		/// <param name="parameters">Parametry.</param>
		/// <param name="objects">Obiekty lub wiersze siatki danych.</param>
		internal object Invoke(object obj, object[] parameters = null, [CanBeNull] IList objects = null)
		{
			_dataGrid?.PostEditor();
			// A progress-callback parameter replaces whatever parameters the caller passed.
			// Otherwise, when a row list is given, progress shows the zero-based index of obj and
			// the row count; the second of three rows gives 1/3.
			if(_action.GetParameters().Any(pr => pr.ParameterType == typeof(Action<string>)))
			{
				parameters = new object[] { new Action<string>(Update) };
			}
			else if(objects is not null)
			{
				Update($"Wywoływanie akcji obiekt {objects.IndexOf(obj)}/{objects.Count}");
			}
			// A remotely locked editable object is not passed to the method; the result of its
			// BeginEdit is returned instead.
			if(obj is IEditable item && item.IsRemotelyLocked)
			{
				return item.BeginEdit();
			}
			return _action.Invoke(obj, parameters);
		}

		/// <summary>Creates the image text block.</summary>
		/// <param name="imageName">The image name.</param>
		/// <param name="text">The text.</param>
		private StackPanel CreateImageTextBlock(string imageName, string text)
		{
			// Builds a horizontal panel holding the image file imageName + ".png" from
			// WpfProvider, followed by the caption text.
			var stackPanel = new StackPanel
			{
				Orientation = Orientation.Horizontal
			};
			var image = new Image
			{
				Margin = new Thickness(0, 2, 4, 2),
				Stretch = System.Windows.Media.Stretch.None,
				Source = WpfProvider.GetFileImage(imageName + ".png")
			};
			stackPanel.Children.Add(image);
			var textBlock = new TextBlock
			{
				Margin = new Thickness(0, 2, 0, 0),
				Text = text
			};
			stackPanel.Children.Add(textBlock);
			return stackPanel;
		}
	}
}
