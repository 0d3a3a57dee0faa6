/*
 * Extends a grid column so that one column can show an ordinary property path, an indexed value, a
 * dictionary entry or a feature value of each row. SetBinding reads the column template's binding
 * and flags it as a feature, native feature or indexed binding, then picks DataType and
 * UnboundType. SetMask and CreateEditSettings build editor masks that ExcelFormatString and
 * FormatTime later translate. When the grid asks for unbound data, CustomUnboundData sends each
 * row to feature, dictionary or property access. Feature writes rely on GetFeatureContextObject
 * recording the context type that FeatureDefinition then resolves against. A failed feature access
 * sets HasError, after which reads return a fixed error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Themes;
using Worm.Features;
using Worm.Provider;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Helpers;
using BaseEditSettings=DevExpress.Xpf.Editors.Settings.BaseEditSettings;
using Feature = Worm.Features.Feature;
using Stretch=System.Windows.Media.Stretch;
using TextEditSettings=DevExpress.Xpf.Editors.Settings.TextEditSettings;

namespace Worm.Ui.Wpf.UiControls
{
	public class GridColumnEx : GridColumn, IField
	{
		const string BaseNumericFormat = "# ##0";
		object _featureContext;
		Type _featureContextType;
		GridControl _gridControl;
		private static Style _defaultPrintCellStyle;
		FeatureDefinition _featureDefinition;
		private string _nestedObjName;
		string _fieldInfo;
		PropertyInfo _propertyInfo;
		/// <summary>
		/// Captures a currency, number or percent letter and an optional one- or two-digit
		/// precision; for example "n3" gives spec "n" and prec "3", and a bare "c" leaves prec
		/// empty.
		/// </summary>
		private static readonly Regex __numericFormatRegex=new Regex(@"(?<spec>(?:c|C|n|N|p|P))((?<prec>\d{1,2})|)", RegexOptions.Compiled);

		public GridColumnEx()
		{
			HeaderToolTipTemplate = ResourceHelper.GridColumnHeaderToolTip;
		}

		public Column UiColumn { get; set; }

		public UiColumnBase FieldTemplate
		{
			get { return UiColumn; }
		}

		public UiDataGrid UiDataGridTemplate { get; set; }
		public ButtonEx Button { get; set; }
		public string Icon { get; set; }
		public string ProgressBinding { get; set; }
		public bool IsProgressBinding { get; set; }
		public Type DataType { get; set; }
		public Type GridDataType { get; set; }
		public bool HasError { get; set; }

		public GridControl GridControl
		{
			// Cached on first read: it prefers the owning UiDataGrid's control and otherwise uses
			// the view's data control, so later changes to UiDataGrid no longer affect it.
			get { return _gridControl ?? (_gridControl = UiDataGrid != null ? UiDataGrid.GridControl : (GridControl)View.DataControl); }
			set { _gridControl = value; }
		}

		public static Style DefaultPrintCellStyle
		{
			// Shared by all columns and looked up in the application's theme resources; a null
			// result is not cached, so the lookup runs again on the next read.
			get { return _defaultPrintCellStyle ?? (_defaultPrintCellStyle = Application.Current?.FindResource(new TableViewThemeKeyExtension { ResourceKey = TableViewThemeKeys.PrintCellStyle }) as Style); }
		}

		public string ExcelFormatString
		{
			get
			{
				// Time span masks are not translated and are exported exactly as the template
				// gives them.
				if (DataType == typeof (TimeSpan) || DataType == typeof (TimeSpan?))
				{
					return UiColumn.Mask;
				}

				// Only text-based edit settings carry a mask to translate (the date settings built
				// by CreateEditSettings derive from them); other columns export without a format.
				if (!(EditSettings is TextEditSettings te))
					return null;

				switch (te.MaskType)
				{
					case MaskType.DateTime:
						// Standard date format letters map to Excel patterns, and any other mask
						// is passed through as a custom pattern.
						switch (te.Mask)
						{
							case "d":
								return "yyyy-mm-dd";
							case "D":
								return "[$-F800]dddd, mmmm dd, yyyy";
							case "t":
								return "hh:mm";
							case "T":
								return "hh:mm:ss";
							case "f":
								return "[$-415]d mmmm yyyy hh:mm";
							case "g":
								return "yyyy-mm-dd hh:mm";
							default:
								return te.Mask;
						}
					case MaskType.Numeric:
						var match = __numericFormatRegex.Match(te.Mask);
						if (match.Success)
						{
							string spec = match.Groups["spec"].Value.ToLower();
							// A mask without digits, such as "n", defaults to two decimals.
							int prec = Convert.ToInt32(string.IsNullOrWhiteSpace(match.Groups["prec"].Value) ? "2" : match.Groups["prec"].Value);
							string formatString = BaseNumericFormat;
							// For "n3", "# ##0." is padded with zeros to 5+3+1=9 characters,
							// giving "# ##0.000"; precision 0 leaves "# ##0".
							if (prec>0)formatString=(formatString + ".").PadRight(formatString.Length+prec+1, '0');
							// For "c2" the result is "# ##0.00" followed by a space and the
							// current culture's currency symbol; "p1" gives "# ##0.0%".
							if (spec== "c")formatString+= " " +NumberFormatInfo.CurrentInfo.CurrencySymbol;
							if (spec== "p")formatString+= "%";
							return formatString;
						}
						return null;
					default:
						return null;
				}
			}
		}
		public UiDataGridControlBase UiDataGrid { get; set; }

		public FeatureDefinition FeatureDefinition
		{
			get
			{
				// Resolved only after a context type is known, from SetFeatureContextType or
				// GetFeatureContextObject; while no definition is found, every read tries again.
				if (_featureDefinition == null && _featureContextType != null)
				{
					string fDefName = UiHelper.GetFeatureBindingIndex(FieldName);
					// DataTable rows with a feature key switch the context type to GlobalFeature
					// for good, which also makes GetParentObject wrap each row.
					if (_featureContextType == typeof(DataTable) && !string.IsNullOrEmpty(UiColumn.FeatureKey))
					{
						_featureContextType = typeof(GlobalFeature);
					}
					FeatureDef fDef = FeatureDef.Get(_featureContextType, fDefName);
					if (fDef != null)
					{
						_featureDefinition = new FeatureDefinition(fDef);
					}
				}

				return _featureDefinition;
			}
		}

		string NestedObjName
		{
			get
			{
				if (_nestedObjName==null)
				{ 
					var fname = FieldName;
					// When the field name holds no "Features[", the index is -1 and the whole name
					// is kept.
					var ind = fname.LastIndexOf("Features[", StringComparison.InvariantCulture);
					// The owner path ends before the dot that precedes the last "Features[":
					// "Order.Features[X]" gives index 6 and "Order", while "Features[X]" gives
					// index 0 and an empty name.
					_nestedObjName = ind < 0 ? fname : fname.Substring(0, ind == 0 ? 0 : ind - 1);
				}
				return _nestedObjName;
			}
		}

		public string FieldInfo
		{
			get
			{
				if (_fieldInfo == null)
				{
					// An empty string marks the lookup as done, so a field with no summary is not
					// searched again.
					_fieldInfo = "";
					if (UiColumn.IsUnbound)
					{
						_fieldInfo = "Wyrażenie: " + UnboundExpression;
						return _fieldInfo;
					}
					MemberInfo member = GridDataType?.GetMemberByPath(FieldName);
					if (member!=null)
					{
						string summary = XmlSummary.Instance.Get(member);
						if (summary != null)
						{
							var descriptions = summary.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
							// Only the last line of the member's XML summary, trimmed, is kept.
							_fieldInfo = descriptions.Last().Trim();
						}
					}
				}
				return _fieldInfo;
			}
		}

		internal bool IsTimeSpan
		{
			get { return DataType == typeof(TimeSpan) || DataType == typeof(TimeSpan?); }
		}

		internal bool IsDateTime
		{
			get { return DataType == typeof(DateTime) || DataType == typeof(DateTime?); }
		}

		internal bool IsNumeric
		{
			get { return UiHelper.IsNumericType(DataType); }
		}

		internal bool IsFloat
		{
			get { return UiHelper.IsFloatType(DataType); }
		}

		public IFeaturable GetFeatureContextObject(object parentObject)
		{
			// The context starts as the row, or its GlobalFeature wrapper, and is replaced by the
			// nested member read from the original row when the field path names one. Its runtime
			// type is stored for FeatureDefinition, and null is returned when the context is not
			// IFeaturable.
			_featureContext = GetParentObject(parentObject);

			var nestedObjName = NestedObjName;
			if (!string.IsNullOrEmpty(nestedObjName))
			{
				_featureContext = parentObject.GetMemberValue(nestedObjName);
			}

			if (_featureContext != null)
			{
				_featureContextType = _featureContext.GetType();
			}

			return _featureContext as IFeaturable;
		}

		public PropertyInfo PropertyInfo
		{
			get
			{
				if (_propertyInfo==null)
				{
					// Path resolution gets a sample item: the grid's first item, or a new
					// GridDataType instance when there is none, which needs a parameterless
					// constructor.
					object item = (GridControl.ItemsSource as IEnumerable)?.Cast<object>().FirstOrDefault() ?? Activator.CreateInstance(GridDataType);					
					_propertyInfo = GridDataType.GetMemberByPath(FieldName, item) as PropertyInfo;
				}
				return _propertyInfo;
			}
		}

		public bool IsSettable
		{
			// Feature columns count as settable; other columns need a public setter on the cached
			// property, which stays null until PropertyInfo has been read.
			get { return UiColumn.IsFeature || _propertyInfo?.GetSetMethod() != null; }
		}

		public Stretch Stretch
		{
			get
			{
				// The template's stretch value is matched by name, and an unmatched name falls
				// back to None.
				return !Enum.TryParse(UiColumn.ImageStretch.ToString(), out Stretch stretch) ? System.Windows.Media.Stretch.None : stretch;
			}
		}

		object GetParentObject(object parentObject)
		{
			// Rows are wrapped only after FeatureDefinition has switched the context type to
			// GlobalFeature; a row that is not a DataRowView is passed in as null.
			return _featureContextType == typeof(GlobalFeature) ? new GlobalFeature(parentObject as DataRowView, UiColumn.FeatureKey) : parentObject;
		}

		public void SetBinding(Type contextType, bool allowEdit)
		{
			// The flags set here on the template are what CustomUnboundData later reads to route
			// each row.
			var column = UiColumn;
			if (column.IsUnbound)
			{
				UiDataGridControlBase.SetUnboundExpression(this, allowEdit);
			}
			var binding = column.Binding;
			column.IsFeature = UiHelper.IsFeatureBinding(binding);
			column.IsNativeFeature = UiHelper.IsNativeFeatureBinding(binding);
			column.IsIndexed = UiHelper.IsIndexed(binding);

			if (column.IsFeature && !column.IsNativeFeature)
			{
				// Non-native feature bindings are configured by the grid base, with the first row
				// given as a sample.
				UiDataGridControlBase.SetFeatureBinding(this, contextType, GetFirstItem());
			}
			else
			{
				if (!string.IsNullOrEmpty(column.UnboundType))
				{
					UnboundColumnType unboundType;
					// The parse result is ignored, so an unknown name yields the enum's default
					// value.
					Enum.TryParse(column.UnboundType, out unboundType);
					UnboundType = unboundType;
				}

				if (column.IsIndexed)
				{
					// An indexed column that is still Bound takes its unbound type from the
					// resolved property, or String when no property resolves.
					if (UnboundType==UnboundColumnType.Bound)
						UnboundType = PropertyInfo!=null ? FeatureHelper.GetUnboundType(PropertyInfo.PropertyType) : UnboundColumnType.String;
					string indexMember = UiHelper.GetIndexedProperty(binding);
					var indexer = contextType.GetMemberByPath(indexMember) as PropertyInfo;
					if (indexer != null)
					{
						// For worker factory indexers, a throwaway factory instance supplies
						// WorkerType, and the indexed member's type becomes DataType; with no
						// member the value is treated as a string.
						if ( UiControlCore.IsWorkerFactoryType(indexer.PropertyType))
						{
							string member = UiHelper.GetIndexMemeber(binding);
							if (!string.IsNullOrEmpty(member))
							{
								var item=Activator.CreateInstance(indexer.PropertyType) as IWorkerFactory;
								var prop = item.WorkerType.GetMemberByPath(member) as PropertyInfo;
								if (prop != null)
								{
									DataType = prop.PropertyType;
								}
							}
							else
							{
								DataType = typeof(string);
							}
						}
						
						if (typeof(IFeatureSet).IsAssignableFrom(indexer.PropertyType))
						{
							// For feature set indexers, the definitions come from the grid's first
							// item or a new context instance, and the one whose shortcut matches
							// the binding index gives the type; no match means string.
							IFeatureSet fs = ((UiDataGrid.ItemsSource as IEnumerable)?.Cast<object>().FirstOrDefault() ?? Activator.CreateInstance(contextType)).GetMemberValue(indexMember) as IFeatureSet;
							string defShortcut = UiHelper.GetBindingIndex(binding, indexMember);
							DataType = fs?.GetDefinitions().FirstOrDefault(d => d.Shortcut == defShortcut)?.ValueType ?? typeof(string);
							UnboundType = FeatureHelper.GetUnboundType(DataType);
						}
					}
				}
			}
		}

		private object GetFirstItem()
		{
			// The first item comes straight from the enumerator; a source that is not enumerable,
			// or is empty, gives null.
			var items = GridControl.ItemsSource as IEnumerable;
			
			if (items == null) return null;
			
			var ie = items.GetEnumerator();
			
			if (!ie.MoveNext()) return null;
			
			return ie.Current;
		}

		public void SetFeatureContextType(Type type)
		{
			_featureContextType = type;
		}

		internal void SetMask()
		{
			// The mask "Brak" removes edit settings; otherwise numeric, date and time span types
			// are checked in that order, and any other type keeps its current settings.
			if (UiColumn.Mask=="Brak" )
			{
				EditSettings=null;
			}else if (IsNumeric )
			{
				// Float columns default to the module's precision, so a precision of 2 gives "n2",
				// and integers get "n0"; a template mask still overrides both in
				// CreateEditSettings.
				EditSettings = CreateEditSettings<TextEditSettings>(MaskType.Numeric, string.Format("n{0}", IsFloat ? WormUiModule.Settings.DefaultFloatPrecision : 0));
			}
			else if (IsDateTime )
			{
				EditSettings = CreateEditSettings<DateEditSettings>(MaskType.DateTime, "yyyy-MM-dd");
			}
			else if (IsTimeSpan)
			{
				EditSettings = CreateEditSettings<TextEditSettings>(MaskType.TimeSpan, "hh:mm");
			}
		}

		T CreateEditSettings<T>(MaskType maskType, string defaultMask = null) where T : TextEditSettings, new()
		{
			string mask = UiColumn.Mask;
			// The template mask wins, and the default is used only when the template mask is
			// empty.
			if (string.IsNullOrEmpty(mask)) mask = defaultMask;

			// Numeric and time span editors are right aligned, and all others keep the default
			// alignment.
			var editSettings = new T
			{
				MaskUseAsDisplayFormat = true,
				MaskType = maskType,
				Mask = mask,
				HorizontalContentAlignment = !(maskType == MaskType.Numeric || maskType == MaskType.TimeSpan) ? EditSettingsHorizontalAlignment.Default : EditSettingsHorizontalAlignment.Right,
				AllowSpinOnMouseWheel = UiColumn.AllowSpin
			};
			if (maskType==MaskType.DateTime)
			{
				// Date cells holding the provider's default not-null date display as empty text.
				editSettings.NullValue = DbProvider.DefaultNotNullDbDateTime;	
				editSettings.NullText = "";
			}
			
			return editSettings;
		}

		protected override ColumnFilterInfoBase CreateColumnFilterInfo()
		{
			switch (FilterPopupMode)
			{
				case FilterPopupMode.List:
					// List filters on date columns use the date-specific list, and unknown modes
					// yield no filter info.
					return IsDateTime ? new DateListColumnFilterInfo(this) : (ColumnFilterInfoBase)new ListColumnFilterInfo(this);
				case FilterPopupMode.CheckedList:
					return new CheckedListColumnFilterInfo(this);
				case FilterPopupMode.Custom:
					return new CustomColumnFilterInfo(this);
				case FilterPopupMode.Excel:
					return new ExcelColumnFilterInfo(this);
				case FilterPopupMode.ExcelSmart:
					return new ExcelSmartColumnFilterInfo(this);
				default:
					return null;
			}
		}

		public string FormatTime(TimeSpan value)
		{
			// The totals include days: 1 day 2 h 5 min gives hours 26 and minutes 1565, so "hh:mm"
			// gives "26:05", "dd.hh:mm" gives "1.2:05" and "mm" gives "1565"; unlisted masks give
			// null.
			int hours = value.Days * 24 + value.Hours;
			int minutes = hours * 60 + value.Minutes;
			switch (UiColumn.Mask)
			{
				case "dd.hh:mm":
					return $"{value.Days}.{value.Hours}:{value.Minutes:D2}";
				case "hh:mm":
					return $"{hours}:{value.Minutes:D2}";
				case "hh:mm:ss":
					return $"{hours}:{value.Minutes:D2}:{value.Seconds:D2}";
				case "mm:ss":
					return $"{minutes}:{value.Seconds:D2}";
				case "mm":
					return $"{minutes}";
			}
			return null;
		}
		public void SetProgressTemplate()
		{
			ProgressBinding = UiColumn.ProgressBinding;
			IsProgressBinding = UiColumn.IsProgress;
			if (CellTemplateSelector != null)
			{
				CellTemplateSelector = null;
			}
			CellTemplateSelector = new ProgressRowCellTemplateSelector();
		}
		public void SetIconTemplate()
		{
			Icon = UiColumn.Icon;

			// Tree list views show the icon as a node image chosen by GridControlNodeImage; other
			// views get an image cell template selector instead.
			if (GridControl.View is TreeListView)
			{
				TreeListView tlw = GridControl.View as TreeListView;
				tlw.ShowNodeImages = true;
				if (tlw.NodeImageSelector != null )
					tlw.NodeImageSelector = null;
				tlw.NodeImageSelector = new GridControlNodeImage();
			}
			else
			{
				if (CellTemplateSelector != null)
				{
					CellTemplateSelector = null;
				}
				CellTemplateSelector = new ImageRowCellTemplateSelector();
			}
		}

		public void CustomUnboundData(object obj, GridColumnEx column, ColumnDataEventArgsBase e)
		{
			// The grid evaluates expression columns itself, so this handler does nothing for them.
			if (!string.IsNullOrEmpty(UnboundExpression))return;
			
			// Only reads are short-circuited after an error; writes still go through the routing
			// below.
			if (HasError && e.IsGetData)
			{
				e.Value="(błąd)";
				return;
			}
			
			var uiColumn = column.UiColumn;

			// Non-native feature columns on IFeaturable rows, and every DataRowView row, use
			// feature access; dictionary items use an index or member, and everything else uses
			// the plain field path.
			if ((obj is IFeaturable && uiColumn.IsFeature && !uiColumn.IsNativeFeature) ||
			    obj is DataRowView)
			{
				if (e.IsGetData)
				{
					e.Value = CustomUnboundFeatureData(e.Value, obj, true);
				}
				else
				{
					CustomUnboundFeatureData(e.Value, obj, false);
				}
			}
			else if (obj is DictionaryItem)
			{
				CustomUnboundDictionaryData((DictionaryItem)obj, e);
			}
			else
			{
				CustomUnboundProperyData(e, obj);
			}
		}

		private void CustomUnboundProperyData(ColumnDataEventArgsBase e, object obj)
		{
			if (e.IsGetData)
			{
				e.Value = obj.GetMemberValue(FieldName);
			}
			else
			{
				obj.SetMemberValue(FieldName, e.Value);
			}
		}

		private void CustomUnboundDictionaryData(DictionaryItem dictItem, ColumnDataEventArgsBase e)
		{
			var isGetData = e.IsGetData;
			var fieldName = FieldName;
			var value = dictItem?.Value as MultiValueItem;
			if (value != null)
			{
				// A MultiValueItem is indexed by the number taken from the binding index after
				// "Value"; a non-numeric index makes Convert.ToInt32 throw.
				var i = Convert.ToInt32(UiHelper.GetBindingIndex(fieldName, "Value"));
				if (isGetData)
				{
					e.Value = value[i];
				}
				else
				{
					value[i] = e.Value;
				}
				
			}
			else
			{
				if (isGetData)
				{
					e.Value = dictItem.GetMemberValue(fieldName);
				}
				else
				{
					dictItem.SetMemberValue(fieldName, e.Value);
				}
			}
		}

		protected object CustomUnboundFeatureData(object val, object obj, bool isGetData)
		{
			Result result=new Result();
			if (isGetData)
			{
				object objValue = null;
				try
				{
					// Reads go through GetParentObject so GlobalFeature rows are wrapped; a
					// WormException is collected into the result rather than propagated.
					objValue = GetParentObject(obj).GetMemberValue(FieldName);
				}
				catch (WormException ex)
				{
					result.Append(ex.Result);
				}

				if(result.Fail)SetError(result);
				
				if (objValue is IDbObject)
				{
					// A database object that is read-only, not edited inline or picked through a
					// chooser is shown by the property named in the last path segment, with
					// "Value" mapped to "Shortcut"; for example "Customer.Name" reads Name, and
					// the object itself is returned if no such property exists.
					if (ReadOnly || !UiDataGridTemplate.EditInline || UiColumn.Chooser != UiColumnChooserType.None)
					{
						var langProps = FieldName;
						var prop = langProps.Substring(langProps.LastIndexOf('.') + 1);
						var pi = objValue.GetType().GetProperty(prop == "Value" ? "Shortcut" : prop);
						return pi != null ? pi.GetValue(objValue, null) : objValue;
					}
					return objValue;
				}
				return objValue;
			}

			// Writes resolve the context, the definition and then the feature; a missing context
			// or definition drops the value without error, and this path always returns null.
			Feature f = null;
			try
			{
				IFeaturable parentObject = GetFeatureContextObject(obj);
				if (parentObject == null)
					return null;

				FeatureDefinition fd = FeatureDefinition;
				if (fd == null)
					return null;

				f = parentObject.Features[fd.FDef];
				if (f != null)
					f.Value = val;
			}
			catch (WormException ex)
			{
				result.Append(ex.Result);
			}
			
			if (result.Fail)
			{
				SetError(result);
			}
			else if (f != null)
			{
				// A successful write is saved at once, and the save result is logged.
				Log.Add(f.Save(), false, true, false);
			}
			return null;
		}

		public void SetError(Result result)
		{
			// HasError makes later reads in CustomUnboundData return error text; the unbound type
			// switch is queued on the dispatcher rather than applied during the current call.
			HasError = true;
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>//Normal może mieć wpływ na wydajność przy wolnych featurach
			{
				UnboundType = UnboundColumnType.String;
			}));
			Log.Add(result, false, true, false);
		}

		public void UpdateTimeSpanBinding(int rowHandle)
		{
			// The first TextEdit in the row's cell re-reads EditValue from its binding source;
			// nothing happens without an editor or binding.
			var te = View.GetCellElementByRowHandleAndColumn(rowHandle, this).FindVisualChildren<TextEdit>().FirstOrDefault();
			te?.GetBindingExpression(BaseEdit.EditValueProperty)?.UpdateTarget();
		}

        public System.Collections.Generic.IEnumerable<string> GetColumnFilterValues()
		{
			// A binary criterion yields its right operand, an IN criterion yields each operand
			// value, and any other criterion yields nothing; the criteria are read only when
			// enumeration starts.
			var filter = GridControl.GetColumnFilterCriteria(this);
			var bin = filter as BinaryOperator;
			if (bin != null)
			{
				yield return bin.RightOperand.ToString();
				yield break;
			}
			var inO = filter as InOperator;
			if (inO == null) yield break;
			foreach (var operand in inO.Operands)
			{
				var oper = (OperandValue)operand;
				yield return oper.Value.ToString();
			}
		}
	}
}
