/*
 * Picks the editor shown in the value cell of each property-grid row and builds it as a
 * DataTemplate from FrameworkElementFactory objects. SelectTemplate stores the row's PropertyItem
 * in _propertyItem, and GetElement chooses a factory by the value's runtime type and, for numbers,
 * chars and strings, by the property name. Every factory reads that field while it builds, so it
 * must be set first. Most editors bind EditValue to PropertyValue with the item as Source and
 * write the value back on selection change or Enter. Combo boxes fill their lists by reflection
 * when their default button is clicked, and some find sibling rows by the name stored in Tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Designer
{
	/// <summary>
	/// Grid template selector that turns a PropertyItem row into a type-specific editor; the
	/// helpers below depend on the order of its calls.
	/// </summary>
	public sealed class PropertyValueTemplateSelector : DataTemplateSelector
	{
		#region Methods
		/// <summary>
		/// Cells whose row is not a PropertyItem fall back to the base selector; every other call
		/// builds a new template.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var pi = (item as GridCellData)?.RowData.Row as PropertyItem;
			if (pi == null)
				return base.SelectTemplate(item, container);

			// Must run before GetElement, because every Create method reads _propertyItem.
			_propertyItem = pi;

			return new DataTemplate {VisualTree = GetElement()};
		}

		private FrameworkElementFactory GetElement()
		{
			// Checks run in a fixed order: exact CustomPropertyItem type, then enum, then
			// numeric/char/string, then bool, else text box. PropertyValue must be non-null, since
			// GetType is called on it.
			if (_propertyItem.PropertyValue.GetType() == typeof(CustomPropertyItem))
				return CreateCustomItem();

			if (_propertyItem.PropertyValue.GetType().IsEnum)
				return CreateEnumComboBox();

			if (UiHelper.IsNumericType(_propertyItem.PropertyValue.GetType()) ||
				_propertyItem.PropertyValue is char ||
				_propertyItem.PropertyValue is string)
			{
				// The name only matters for numeric, char or string values. For example, a string
				// property named "Interval" gets the fixed 15/30/60 list, while a bool property
				// named "Binding" still gets a check edit.
				switch (_propertyItem.PropertyName)
				{
					case "FontColor":
						return CreateColorComboBox();
					case "Context":
					case "ResourceBinding":
					case "AppointmentBinding":
						return CreatePropertyComboBox();
					case "ParentField":
					case "KeyField":
						return CreateBindingConnectedComboBox();
					case "Interval":
						return CreateIntervalComboBox();
					case "LastAccessField":
					case "LastModificationField":
					case "CreationDateField":
					case "FileNameField":
					case "FileSizeField":
					case "Binding":
						return CreateContextConnectedComboBox();
					case "IsEnableBinding":
					case "IsVisibleBinding":
						// Lists only properties typed bool or bool?. Passing false makes it use
						// the edited object's own members rather than those of the Context
						// property's type.
						return CreateContextConnectedComboBox(new[] {typeof(bool), typeof(bool?)}, false);
					case "File":
						return CreateUitContainerComboBox();
					case "Template":
						return CreateUitTemplateComboBox();
					case "Preview":
						return CreateTemplteFormsComobBox();
					default:
						return CreateTextBox();
				}
			}

			if (_propertyItem.PropertyValue is bool)
				return CreateCheckEdit();
			return CreateTextBox();
		}

		/// <summary>
		/// Offers the names of the preview containers for the element type of the collection that
		/// the data grid template's Binding path points to.
		/// </summary>
		private FrameworkElementFactory CreateTemplteFormsComobBox()
		{
			RoutedEventHandler onSelectionChanged = (sender, args) =>
			{
				// Runs on the default button click, because CreateComboBox attaches it to
				// DefaultButtonClickEvent.
				ComboBoxEdit cbx = (ComboBoxEdit)sender;
				//Pierwsze załadowanie
				if (cbx.ItemsSource != null)
					return;

				Type editObjectType = GetObjectType(cbx, out PropertyItem propertyItem);
				UiDataGridControlBase dataGridControl = propertyItem.UiUserControl as UiDataGridControlBase;
				if (dataGridControl == null)
					return;

				// The template's binding path is resolved against the type of the object being
				// edited.
				PropertyInfo prop = TypeHelper.GetMemberByPath(editObjectType, dataGridControl.UiGridTemplate.Binding) as PropertyInfo;
				if (prop == null)
					return;

				Type propType = UiHelper.GetGenericObjectType(prop.PropertyType);
				UiContainer[] previewNames = UserView.LoadPreviews(propType);
				if (!previewNames.Any())
					return;

				cbx.ItemsSource = previewNames.Select(ct => ct.Name).ToArray();
			};

			// Tag "Binding" makes this editor findable by name through GetContextControl.
			return CreateComboBox<ComboBoxEdit>("Binding", true, onSelectionChanged);
		}

		/// <summary>
		/// Both the checked state and the caption come from PropertyValue; the caption goes through
		/// BoolToTextConverter.
		/// </summary>
		private FrameworkElementFactory CreateCheckEdit()
		{
			FrameworkElementFactory edit = new FrameworkElementFactory(typeof(CheckEdit));
			edit.SetBinding(CheckEdit.IsCheckedProperty, new Binding("PropertyValue") { Source = _propertyItem });
			edit.SetBinding(ContentControl.ContentProperty, new Binding("PropertyValue") { Source = _propertyItem, Converter = new BoolToTextConverter() });
			edit.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
			return edit;
		}

		private FrameworkElementFactory CreateTextBox()
		{
			FrameworkElementFactory toReturn = new FrameworkElementFactory(typeof(TextEdit));
			toReturn.SetBinding(TextEdit.EditValueProperty, new Binding("PropertyValue") { Source = _propertyItem });
			// Replaces the editor's border template with a bare Grid and ContentPresenter, so the
			// text box draws no border chrome inside the cell.
			toReturn.SetValue(BaseEdit.BorderTemplateProperty, XamlReader.Parse(@" <ControlTemplate TargetType=""ContentControl"" xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
				<Grid Width=""Auto"" Height=""Auto"">
					<ContentPresenter Content=""{TemplateBinding ContentControl.Content}"" 
						ContentTemplate=""{TemplateBinding ContentControl.ContentTemplate}""
						ContentStringFormat=""{TemplateBinding ContentControl.ContentStringFormat}"" />
				</Grid>
			</ControlTemplate>") as ControlTemplate);
			// Enter commits the text. It writes to the PropertyItem behind this editor's own
			// binding, not to _propertyItem, so it changes the row the editor belongs to.
			toReturn.AddHandler(TextEdit.KeyUpEvent, new KeyEventHandler((se, e) =>
			{
				if (e.Key != Key.Return)
					return;

				TextEdit edit = (TextEdit)se;
				(edit.GetBindingExpression(TextEdit.EditValueProperty).DataItem as PropertyItem).PropertyValue = edit.EditValue;
			}));
			return toReturn;
		}

		/// <summary>
		/// Lists every value of the current value's enum type; text cannot be typed, only picked.
		/// </summary>
		private FrameworkElementFactory CreateEnumComboBox()
		{
			RoutedEventHandler onSelectionChanged = (se, a) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)se;

				//Pierwsze załadowanie
				if (cbx.ItemsSource != null)
					return;

				// DataItem is the PropertyItem that CreateComboBox set as the binding Source.
				PropertyItem propertyItem = cbx.GetBindingExpression(TextEdit.EditValueProperty).DataItem as PropertyItem;
				cbx.ItemsSource = Enum.GetValues(propertyItem.PropertyValue.GetType());
			};

			return CreateComboBox<ComboBoxEdit>(null, false, onSelectionChanged);
		}

		/// <summary>
		/// Shared combo builder. Tag holds a name that GetContextControl matches, EditValue is
		/// bound to PropertyValue, and each index change writes EditValue back to the bound item.
		/// The optional handler runs on the default button and fills the items lazily.
		/// </summary>
		private FrameworkElementFactory CreateComboBox<T>(string propertyName, bool isTextEditable, RoutedEventHandler defaultButtonClick)
			where T : ComboBoxEdit
		{
			FrameworkElementFactory toReturn = new FrameworkElementFactory(typeof(T));
			toReturn.SetValue(BaseEdit.ShowBorderProperty, false);
			toReturn.SetValue(ButtonEdit.IsTextEditableProperty, isTextEditable);
			toReturn.SetValue(FrameworkElement.TagProperty, propertyName);
			toReturn.SetBinding(TextEdit.EditValueProperty, new Binding("PropertyValue") { Source = _propertyItem });
			toReturn.AddHandler(LookUpEditBase.SelectedIndexChangedEvent, new RoutedEventHandler((sender, e) =>
			{
				T edit = (T)sender;
				(edit.GetBindingExpression(TextEdit.EditValueProperty).DataItem as PropertyItem).PropertyValue = edit.EditValue;
			}));
			if (defaultButtonClick != null)
				toReturn.AddHandler(ButtonEdit.DefaultButtonClickEvent, new RoutedEventHandler(defaultButtonClick));

			return toReturn;
		}

		/// <summary>
		/// A 25-wide, non-editable button with the PropertyItem in Tag; clicking it runs the
		/// CustomPropertyItem's Action.
		/// </summary>
		private FrameworkElementFactory CreateCustomItem()
		{
			FrameworkElementFactory toReturn = new FrameworkElementFactory(typeof(ButtonEdit));
			toReturn.SetValue(BaseEdit.ShowBorderProperty, false);
			toReturn.SetValue(ButtonEdit.IsTextEditableProperty, false);
			toReturn.SetValue(FrameworkElement.WidthProperty, 25d);
			toReturn.SetValue(FrameworkElement.TagProperty, _propertyItem);
			toReturn.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
			toReturn.AddHandler(ButtonEdit.DefaultButtonClickEvent, new RoutedEventHandler((sender, e) =>
			{
				// Reads the item from Tag rather than the field, so the button acts on the row it
				// was built for.
				CustomPropertyItem clickAction = (CustomPropertyItem)(((ButtonEdit)sender).Tag as PropertyItem).PropertyValue;
				clickAction.Action();
			}));
			return toReturn;
		}

		/// <summary>
		/// Lists the public instance property names of the edited object. Tag is the property's own
		/// name, such as "Context", which other editors look up.
		/// </summary>
		private FrameworkElementFactory CreatePropertyComboBox()
		{
			RoutedEventHandler onItemsSourceChanged = (se, a) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)se;

				// The type comes from _propertyItem as it stands when the button is clicked.
				Type objectType = _propertyItem.Object.GetType();

				//Pierwsze załadowanie
				if (cbx.ItemsSource == null)
					cbx.ItemsSource = objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name);
			};

			return CreateComboBox<ComboBoxEdit>(_propertyItem.Property.Name, true, onItemsSourceChanged);
		}

		private FrameworkElementFactory CreateUitContainerComboBox()
		{
			RoutedEventHandler onSelectionChanged = (sender, args) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)sender;

				// Unlike the other lists, this one is cleared and rebuilt on every click, so it
				// follows the current UitType.
				cbx.ItemsSource = null;

				PropertyItem pi = cbx.GetBindingExpression(TextEdit.EditValueProperty).DataItem as PropertyItem;
				List<string> itms = new List<string>();
				UitControl uitControl = pi.UiUserControl as UitControl;

				if (uitControl == null)
					return;

				// For File the items are the full paths Directory.GetFiles returns for *.uit files
				// in the templates folder. Any other UitType leaves the list empty.
				switch (uitControl.UitType)
				{
					case UitType.File:
						itms.AddRange(Directory.GetFiles(GlobalSettings.TemplatesPath, "*.uit"));
						break;
					case UitType.Resource:
						IEnumerable<string> resources = UitContainer.GetReourceContainersNames();
						itms.AddRange(resources);
						break;
					case UitType.Database:
						itms.AddRange(Template.Where(t => t.Type == TemplateType.Form).Load().Select(u => u.Name));
						break;
				}

				cbx.ItemsSource = itms;
			};

			return CreateComboBox<ComboBoxEdit>(_propertyItem.Property.Name, true, onSelectionChanged);
		}

		/// <summary>
		/// Lists the template names inside the container chosen in the sibling row tagged "File".
		/// </summary>
		private FrameworkElementFactory CreateUitTemplateComboBox()
		{
			RoutedEventHandler onSelectionChanged = (sender, e) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)sender;

				PropertyItem pi = cbx.GetBindingExpression(TextEdit.EditValueProperty).DataItem as PropertyItem;
				((ComboBoxEdit)sender).ItemsSource = null;

				UitControl uitControl = pi.UiUserControl as UitControl;
				ComboBoxEdit fileControl = GetContextControl(sender, "File");

				if (fileControl == null || uitControl == null)
					return;

				// The file row's EditValue is cast to string and combined with the control's
				// UitType to open the container.
				var uitContainer = UitContainer.Create(uitControl.UitType, (string)fileControl.EditValue);
				((ComboBoxEdit)sender).ItemsSource = uitContainer.TemplateNames;
			};

			return CreateComboBox<ComboBoxEdit>(_propertyItem.PropertyName, true, onSelectionChanged);
		}

		/// <summary>
		/// Walks the visible rows of the parent grid and takes the first ComboBoxEdit in each
		/// "gclValue" cell. It returns the first one whose Tag string equals contextName, or null.
		/// Rows with no combo or an untagged combo are skipped.
		/// </summary>
		private static ComboBoxEdit GetContextControl(object sender, string contextName)
		{
			GridControl grid = LayoutHelper.FindParentObject<GridControl>(sender as DependencyObject);
			TableView view = (TableView)grid.View;

			for (int i = 0; i < grid.VisibleRowCount; i++)
			{
				GridColumn gridColumn = grid.Columns.FirstOrDefault(cl => cl.Name == "gclValue");
				var control = WpfProvider.FindVisualChildren<ComboBoxEdit>(view.GetCellElementByRowHandleAndColumn(i, gridColumn)).FirstOrDefault();
				if (control?.Tag == null)
					continue;
				if (control.Tag.ToString() == contextName)
					return control;
			}

			return null;
		}

		/// <summary>
		/// For ParentField/KeyField. An empty Binding row gives the edited object's sorted property
		/// names; otherwise it gives the properties of the element type of the property that
		/// Binding names.
		/// </summary>
		private FrameworkElementFactory CreateBindingConnectedComboBox()
		{
			RoutedEventHandler onSelectionChanged = (sender, e) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)sender;

				BindingExpression bindingExpression = cbx.GetBindingExpression(TextEdit.EditValueProperty);
				PropertyItem currentProperty = bindingExpression.DataItem as PropertyItem;
				Type queryObjectType = currentProperty.Object.GetType();

				//Pierwsze załadowanie
				if (cbx.ItemsSource != null)
					return;

				GridControl gridControl = LayoutHelper.FindParentObject<GridControl>(sender as DependencyObject);
				// The Binding row is found in the grid's ItemsSource by PropertyName, not through
				// a Tag.
				PropertyItem bindingPict = ((System.Collections.IEnumerable)gridControl.ItemsSource).OfType<PropertyItem>().FirstOrDefault(pi => pi.PropertyName == "Binding");

				if (String.IsNullOrEmpty(bindingPict?.PropertyValue.ToString()))
				{
					cbx.ItemsSource = queryObjectType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name).OrderBy(p => p);
					return;
				}

				// Any exception, for example when Binding names a property the type lacks, leaves
				// the list null.
				try
				{
					Type propertyType = queryObjectType.GetProperty(bindingPict.PropertyValue.ToString()).PropertyType;
					Type genericType = UiHelper.GetGenericObjectType(propertyType);

					// A null element type leaves ItemsSource null, so the next click tries again.
					if (genericType != null)
					{
						var propNames = genericType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name);
						cbx.ItemsSource = propNames;
					}
				}
				catch (Exception)
				{
					cbx.ItemsSource = null;
				}
			};

			return CreateComboBox<ComboBoxEdit>("TreeLine", true, onSelectionChanged);
		}

		/// <summary>
		/// Builds the member list for Binding-style properties. Action controls get method names;
		/// other controls get property names, optionally taken from the Context property's type and
		/// then narrowed by control kind or by propTypes.
		/// </summary>
		private FrameworkElementFactory CreateContextConnectedComboBox(Type[] propTypes = null, bool getContextType = true)
		{
			RoutedEventHandler onSelectionChanged = (sender, a) =>
			{
				ComboBoxEdit cbx = (ComboBoxEdit)sender;
				//Pierwsze załadowanie
				if (cbx.ItemsSource != null)
					return;

				Type objectType = GetObjectType(cbx, out PropertyItem propertyItem);

				//A Actions
				if (propertyItem.UiUserControl is UiActionControl)
				{
					// Keeps methods declared on the type itself that take no parameters, are not
					// special names such as property accessors, and return void or Result.
					var methods = objectType.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly)
						.Where(m => !m.GetParameters().Any() && !m.IsSpecialName && (m.ReturnType == typeof(void) || m.ReturnType == typeof(Result)))
						.OrderBy(m => m.Name)
						.Select(m => m.Name);
					cbx.ItemsSource = methods.ToArray();
					return;
				}

				//Binding zamiast Context
				ComboBoxEdit contextControl = GetContextControl(sender, "Context");
				object targetObject;

				if (contextControl == null)
					targetObject = propertyItem.Object;
				else
				{
					if (!getContextType)
						targetObject = propertyItem.Object;
					else
					{
						// An empty Context value returns with ItemsSource still null, so a later
						// click retries.
						if (String.IsNullOrEmpty(contextControl.EditValue.ToString()))
							return;

						PropertyInfo contextPropertyInfo = objectType.GetProperty(contextControl.EditValue.ToString());
						if (contextPropertyInfo == null)
							return;

						// The context property is read from the object, and its type replaces
						// objectType. A collection is reduced to its element type, so its members
						// are listed, and its first element supplies the feature definitions.
						targetObject = contextPropertyInfo.GetValue(propertyItem.Object, null);
						objectType = contextPropertyInfo.PropertyType;

						// For a collection, the element type's members are listed, and the first
						// element supplies the feature definitions; an empty collection gives a
						// null targetObject.
						if (typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType))
						{
							objectType = UiHelper.GetGenericObjectType(objectType);
							targetObject = (targetObject as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault();
						}
					}
				}

				var properties = objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

				IEnumerable<string> propNames = properties.Select(propertyInfo => propertyInfo.Name).OrderBy(name => name).AsEnumerable();

				// Each IFeatureSet property adds one entry per definition. For example, property
				// Features with a definition whose Shortcut is "A" adds "Features[A].Value". This
				// is skipped when targetObject is null.
				foreach (var prop in properties.Where(p => typeof(IFeatureSet).IsAssignableFrom(p.PropertyType) && targetObject != null))
				{
					var featureDefs = ((IFeatureSet)prop.GetValue(targetObject, null)).GetDefinitions();
					propNames = propNames.Concat(featureDefs.Select(featureDef => prop.Name + "[" + featureDef.Shortcut + "].Value"));
				}

				// Table, tree and pivot controls replace the whole list with their non-string
				// collection properties, which drops the feature entries.
				if (IsTableControl)
					propNames = properties.Where(pr => typeof(System.Collections.IEnumerable).IsAssignableFrom(pr.PropertyType) && pr.PropertyType != typeof(string)).Select(propertyInfo => propertyInfo.Name).OrderBy(name => name);

				// The type filter runs last and overrides both earlier lists.
				if (propTypes != null && propTypes.Any())
					propNames = properties.Where(pr => propTypes.Contains(pr.PropertyType)).Select(propertyInfo => propertyInfo.Name).OrderBy(name => name);

				cbx.ItemsSource = propNames.OrderBy(pr => pr).ToArray();
			};

			return CreateComboBox<ComboBoxEdit>("Binding", true, onSelectionChanged);
		}

		/// <summary>
		/// Returns null for both the type and the item when the editor has no EditValue binding or
		/// its item is not a PropertyItem.
		/// </summary>
		private static Type GetObjectType(ComboBoxEdit cbx, out PropertyItem propertyItem)
		{
			BindingExpression bindingExpression = cbx.GetBindingExpression(TextEdit.EditValueProperty);
			propertyItem = bindingExpression?.DataItem as PropertyItem;
			return propertyItem?.Object.GetType();
		}

		/// <summary>
		/// Tests the control of the item stored by the latest SelectTemplate call.
		/// </summary>
		private bool IsTableControl => _propertyItem.UiUserControl is UiDataGridTableControl || _propertyItem.UiUserControl is UiDataGridTreeControl || _propertyItem.UiUserControl is UiPivotGridControl;

		/// <summary>
		/// A fixed, non-editable list of three strings with no lazy fill handler.
		/// </summary>
		private FrameworkElementFactory CreateIntervalComboBox()
		{
			FrameworkElementFactory toReturn = CreateComboBox<ComboBoxEdit>("Interval", false, null);
			toReturn.SetValue(LookUpEditBase.ItemsSourceProperty, new object[] {"15", "30", "60"});
			return toReturn;
		}

		/// <summary>
		/// Shows colors from Utils.ColorList through the color item template. DisplayMember and
		/// ValueMember are both "Name", so PropertyValue receives the color's name.
		/// </summary>
		private FrameworkElementFactory CreateColorComboBox()
		{
			FrameworkElementFactory toReturn = CreateComboBox<ItemTemplateComboBox>(null, false, null);
			toReturn.SetValue(LookUpEditBase.ItemTemplateProperty, ResourceHelper.ColorComboBoxTemplate);
			toReturn.SetValue(LookUpEditBase.ApplyItemTemplateToSelectedItemProperty, true);
			toReturn.SetValue(LookUpEditBase.ItemsSourceProperty, Utils.ColorList);
			toReturn.SetValue(LookUpEditBase.DisplayMemberProperty, "Name");
			toReturn.SetValue(LookUpEditBase.ValueMemberProperty, "Name");
			return toReturn;
		}
		#endregion

		/// <summary>
		/// Holds the row currently being templated; it is set in SelectTemplate and read by every
		/// factory method.
		/// </summary>
		private PropertyItem _propertyItem;
	}

	#region Help Classes
	/// <summary>
	/// One-way caption converter for CheckEdit; ConvertBack returns null.
	/// </summary>
	internal sealed class BoolToTextConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a bool; each state maps to its own fixed caption string.
			return (bool)value ? "Tak" : "Nie";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
		#endregion
	}
	#endregion
}
