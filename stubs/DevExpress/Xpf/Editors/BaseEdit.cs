// Stand-in for DevExpress Editors (commercial, not served): only the members this project uses.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
	public interface IBaseEdit
	{
		object EditValue { get; set; }
		void SelectAll();
	}

	public class BaseEdit : Control, IBaseEdit
	{
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
			new PropertyMetadata(null, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue), (d, v) => ((BaseEdit)d).CoerceEditValue(v)));
		public static readonly DependencyProperty IsReadOnlyProperty = Dp.Reg<BaseEdit>("IsReadOnly", typeof(bool));
		public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register("ShowBorder", typeof(bool), typeof(BaseEdit), new PropertyMetadata(true));
		public static readonly DependencyProperty BorderTemplateProperty = Dp.Reg<BaseEdit>("BorderTemplate", typeof(ControlTemplate));
		/// <summary>
		/// DisplayText is never computed from EditValue in this stub, and DisplayFormatString and
		/// NullText are ignored, unlike DevExpress, where DisplayText holds the formatted text the
		/// editor shows.
		/// </summary>
		public static readonly DependencyProperty DisplayTextProperty = Dp.Reg<BaseEdit>("DisplayText", typeof(string));
		public static readonly DependencyProperty FieldNameProperty = Dp.Reg<BaseEdit>("FieldName", typeof(string));
		public static readonly DependencyProperty FieldHeaderProperty = Dp.Reg<BaseEdit>("FieldHeader", typeof(string));
		public static readonly DependencyProperty DisplayTemplateProperty = Dp.Reg<BaseEdit>("DisplayTemplate", typeof(ControlTemplate));

		public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
		public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
		public bool ShowBorder { get => (bool)GetValue(ShowBorderProperty); set => SetValue(ShowBorderProperty, value); }
		public ControlTemplate BorderTemplate { get => (ControlTemplate)GetValue(BorderTemplateProperty); set => SetValue(BorderTemplateProperty, value); }
		public string DisplayText { get => (string)GetValue(DisplayTextProperty); set => SetValue(DisplayTextProperty, value); }
		public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
		public string FieldHeader { get => (string)GetValue(FieldHeaderProperty); set => SetValue(FieldHeaderProperty, value); }
		public ControlTemplate DisplayTemplate { get => (ControlTemplate)GetValue(DisplayTemplateProperty); set => SetValue(DisplayTemplateProperty, value); }
		public bool AllowSpinOnMouseWheel { get; set; } = true;
		public bool AllowNullInput { get; set; }
		public object NullValue { get; set; }
		public string NullText { get; set; }
		public string DisplayFormatString { get; set; }
		public EditMode EditMode { get; set; }
		public InvalidValueBehavior InvalidValueBehavior { get; set; }
		public bool ValidateOnTextInput { get; set; }
		public BaseEditStyleSettings StyleSettings { get; set; }
		public Validation.BaseValidationError ValidationError { get; private set; }

		public event EditValueChangedEventHandler EditValueChanged;
		public event EditValueChangingEventHandler EditValueChanging;
		public event ValidationEventHandler Validate;

		object CoerceEditValue(object value)
		{
			var e = new EditValueChangingEventArgs(EditValue, value);
			if (!Equals(EditValue, value)) EditValueChanging?.Invoke(this, e);
			return e.IsCancel ? EditValue : value;
		}

		protected virtual void OnEditValueChanged(object oldValue, object newValue) =>
			EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));

		public virtual void SelectAll() { }

		public bool DoValidate()
		{
			var e = new ValidationEventArgs(EditValue);
			Validate?.Invoke(this, e);
			ValidationError = e.IsValid ? null : new Validation.BaseValidationError(e.ErrorContent);
			return e.IsValid;
		}
	}

	public class TextEditBase : BaseEdit
	{
		public static readonly DependencyProperty TextProperty = Dp.Reg<TextEditBase>("Text", typeof(string), (d, e) => ((TextEditBase)d).OnTextChanged((string)e.NewValue));
		public static readonly DependencyProperty TextTrimmingProperty = Dp.Reg<TextEditBase>("TextTrimming", typeof(TextTrimming));
		public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
		public TextTrimming TextTrimming { get => (TextTrimming)GetValue(TextTrimmingProperty); set => SetValue(TextTrimmingProperty, value); }
		public bool AcceptsReturn { get; set; }
		public TextWrapping TextWrapping { get; set; }
		public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
		public MaskType MaskType { get; set; }
		public string Mask { get; set; }
		public bool MaskUseAsDisplayFormat { get; set; }
		public int SelectionStart { get; set; }
		public int SelectionLength { get; set; }

		void OnTextChanged(string text)
		{
			if (EditValue?.ToString() != text) EditValue = text;
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			Text = newValue?.ToString();
			base.OnEditValueChanged(oldValue, newValue);
		}

		public override void SelectAll()
		{
			SelectionStart = 0;
			SelectionLength = Text?.Length ?? 0;
		}
	}

	public class TextEdit : TextEditBase
	{
		/// <summary>
		/// Spin is never raised in this stub, unlike DevExpress, which raises it when the user
		/// spins the value.
		/// </summary>
		public event SpinEventHandler Spin;
	}

	[ContentProperty("Buttons")]
	public class ButtonEdit : TextEdit
	{
		public static readonly RoutedEvent DefaultButtonClickEvent = EventManager.RegisterRoutedEvent("DefaultButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonEdit));
		public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register("IsTextEditable", typeof(bool?), typeof(ButtonEdit), new PropertyMetadata(true));

		public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();
		public bool? IsTextEditable { get => (bool?)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }
		public bool? AllowDefaultButton { get; set; } = true;

		public event RoutedEventHandler DefaultButtonClick { add => AddHandler(DefaultButtonClickEvent, value); remove => RemoveHandler(DefaultButtonClickEvent, value); }
	}

	public class PopupBaseEdit : ButtonEdit
	{
		public bool IsPopupOpen { get; private set; }

		/// <summary>
		/// No popup window appears in this stub: ShowPopup only raises PopupOpening, then raises
		/// PopupOpened and sets IsPopupOpen unless that was cancelled. Nothing here closes the
		/// popup or raises PopupClosing or PopupClosed, unlike DevExpress, which opens and closes a
		/// real popup.
		/// </summary>
		public void ShowPopup()
		{
			var e = new OpenPopupEventArgs();
			PopupOpening?.Invoke(this, e);
			IsPopupOpen = !e.Cancel;
			if (IsPopupOpen) PopupOpened?.Invoke(this, new RoutedEventArgs());
		}

		public event OpenPopupEventHandler PopupOpening;
		public event RoutedEventHandler PopupOpened;
		public event ClosePopupEventHandler PopupClosing;
		public event ClosePopupEventHandler PopupClosed;
	}

	public class LookUpEditBase : PopupBaseEdit
	{
		public static readonly DependencyProperty ItemsSourceProperty = Dp.Reg<LookUpEditBase>("ItemsSource", typeof(object));
		public static readonly DependencyProperty DisplayMemberProperty = Dp.Reg<LookUpEditBase>("DisplayMember", typeof(string));
		public static readonly DependencyProperty ValueMemberProperty = Dp.Reg<LookUpEditBase>("ValueMember", typeof(string));
		public static readonly DependencyProperty SelectedItemProperty = Dp.Reg<LookUpEditBase>("SelectedItem", typeof(object));
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(LookUpEditBase), new PropertyMetadata(-1, (d, e) => ((LookUpEditBase)d).RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, d))));
		public static readonly DependencyProperty ItemTemplateProperty = Dp.Reg<LookUpEditBase>("ItemTemplate", typeof(DataTemplate));
		public static readonly DependencyProperty ApplyItemTemplateToSelectedItemProperty = Dp.Reg<LookUpEditBase>("ApplyItemTemplateToSelectedItem", typeof(bool));
		public static readonly DependencyProperty StyleSettingsProperty = Dp.Reg<LookUpEditBase>("StyleSettings", typeof(BaseEditStyleSettings));
		public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(LookUpEditBase));

		public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
		public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
		public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
		public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
		public bool ApplyItemTemplateToSelectedItem { get => (bool)GetValue(ApplyItemTemplateToSelectedItemProperty); set => SetValue(ApplyItemTemplateToSelectedItemProperty, value); }
		public new BaseEditStyleSettings StyleSettings { get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty); set => SetValue(StyleSettingsProperty, value); }
		public ListItemCollection Items { get; } = new ListItemCollection();
		public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
		public bool AutoComplete { get; set; }
		public bool ShowSizeGrip { get; set; }

		/// <summary>
		/// Here SelectAll copies every entry of Items, not ItemsSource, into SelectedItems, unlike
		/// DevExpress, where SelectAll selects the editor's text and SelectAllItems selects the
		/// items.
		/// </summary>
		public override void SelectAll()
		{
			SelectedItems.Clear();
			foreach (var item in Items) SelectedItems.Add(item);
		}

		public event RoutedEventHandler SelectedIndexChanged { add => AddHandler(SelectedIndexChangedEvent, value); remove => RemoveHandler(SelectedIndexChangedEvent, value); }

		public IEnumerable GetItemsSource() => ItemsSource as IEnumerable;
	}

	public class ListItemCollection : ObservableCollection<object>
	{
		public void AddRange(object[] items) { foreach (object item in items) Add(item); }
	}

	public class ComboBoxEdit : LookUpEditBase
	{
		public void SelectAllItems() => SelectAll();
		/// <summary>
		/// PopupContentSelectionChanged is never raised in this stub, unlike DevExpress.
		/// </summary>
		public event SelectionChangedEventHandler PopupContentSelectionChanged;
	}

	public class DateEdit : PopupBaseEdit
	{
		public PopupFooterButtons PopupFooterButtons { get; set; }
		/// <summary>
		/// DateTime is a separate value here and is not kept in step with EditValue, unlike
		/// DevExpress, where DateTime mirrors the edit value.
		/// </summary>
		public static readonly DependencyProperty DateTimeProperty = Dp.Reg<DateEdit>("DateTime", typeof(DateTime));
		public DateTime DateTime { get => (DateTime)GetValue(DateTimeProperty); set => SetValue(DateTimeProperty, value); }
	}

	public class SpinEdit : TextEdit
	{
		/// <summary>
		/// MinValue and MaxValue are only stored in this stub and never limit EditValue or Value,
		/// unlike DevExpress, which keeps the value within that range.
		/// </summary>
		public static readonly DependencyProperty MinValueProperty = Dp.Reg<SpinEdit>("MinValue", typeof(decimal?));
		public static readonly DependencyProperty MaxValueProperty = Dp.Reg<SpinEdit>("MaxValue", typeof(decimal?));
		public decimal? MinValue { get => (decimal?)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
		public decimal? MaxValue { get => (decimal?)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
		public decimal Value { get => EditValue == null ? 0m : System.Convert.ToDecimal(EditValue); set => EditValue = value; }
		public bool IsFloatValue { get; set; }
	}

	public class PasswordBoxEdit : TextEdit
	{
		public char PasswordChar { get; set; } = '*';
	}

	public class CheckEdit : BaseEdit
	{
		public static readonly DependencyProperty IsCheckedProperty = Dp.Reg<CheckEdit>("IsChecked", typeof(bool?), (d, e) => ((CheckEdit)d).OnIsCheckedChanged((bool?)e.NewValue));
		public static readonly DependencyProperty ContentProperty = Dp.Reg<CheckEdit>("Content", typeof(object));

		public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
		public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		public bool IsThreeState { get; set; }

		public event RoutedEventHandler Checked;
		public event RoutedEventHandler Unchecked;

		void OnIsCheckedChanged(bool? value)
		{
			EditValue = value;
			if (value == true) Checked?.Invoke(this, new RoutedEventArgs());
			else if (value == false) Unchecked?.Invoke(this, new RoutedEventArgs());
		}
	}

	[ContentProperty("Items")]
	public class ListBoxEdit : BaseEdit
	{
		public static readonly DependencyProperty ItemsSourceProperty = Dp.Reg<ListBoxEdit>("ItemsSource", typeof(IEnumerable));
		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
		public string DisplayMember { get; set; }
		public SelectionMode SelectionMode { get; set; }
		public int SelectedIndex { get; set; } = -1;
		public object SelectedItem { get; set; }
		public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
		/// <summary>
		/// SelectedIndex, SelectedItem and SelectedItems are plain values here, and
		/// SelectedIndexChanged is never raised, unlike DevExpress, which updates them and raises
		/// the event when the selection changes.
		/// </summary>
		public event RoutedEventHandler SelectedIndexChanged;
	}

	public class ImageEdit : BaseEdit
	{
		public ImageSource Source { get; set; }
		public Stretch Stretch { get; set; } = Stretch.Uniform;
		public ControlTemplate MenuTemplate { get; set; }
		public bool ShowMenu { get; set; } = true;
		public ShowMenuMode ShowMenuMode { get; set; }
		public ShowLoadDialogOnClickMode ShowLoadDialogOnClickMode { get; set; }
	}

	public class RangeBaseEdit : BaseEdit
	{
		public static readonly DependencyProperty MinimumProperty = Dp.Reg<RangeBaseEdit>("Minimum", typeof(double));
		public static readonly DependencyProperty MaximumProperty = Dp.Reg<RangeBaseEdit>("Maximum", typeof(double));
		public static readonly DependencyProperty ValueProperty = Dp.Reg<RangeBaseEdit>("Value", typeof(double));
	}

	public class ProgressBarEdit : RangeBaseEdit
	{
		public static readonly DependencyProperty IsPercentProperty = Dp.Reg<ProgressBarEdit>("IsPercent", typeof(bool));
	}
}
