// Stand-in for DevExpress Editors (commercial, not served): only the members this project uses.
using System;
using System.Windows;
using System.Linq;

namespace DevExpress.Xpf.Editors
{
	public enum GlyphKind { None, Regular, Cancel, Ellipsis, GotoEllipsis, Info, Minus, Next, Plus, Refresh, Right, Search, Edit }
	public enum MaskType { None, Numeric, DateTime, DateTimeAdvancingCaret, TimeSpan, RegEx }
	public enum PopupCloseMode { Normal, Cancel, Close }
	public enum EditMode { Standalone, InplaceInactive, InplaceActive }
	public enum InvalidValueBehavior { WaitForValidValue, AllowLeaveEditor }
	public enum PopupFooterButtons { None, OkCancel, Close }
	public enum ShowMenuMode { Always, Hover }
	public enum ShowLoadDialogOnClickMode { Default, Always, Empty, Never }

	public class ButtonInfo : FrameworkContentElement
	{
		public GlyphKind GlyphKind { get; set; }
		public object Content { get; set; }
		public System.Windows.Controls.ClickMode ClickMode { get; set; }
		/// <summary>
		/// Click is never raised in this stub, unlike DevExpress, which raises it when the button
		/// is pressed.
		/// </summary>
		public event RoutedEventHandler Click;
	}

	public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
	public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);
	public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);
	public delegate void ClosePopupEventHandler(object sender, ClosePopupEventArgs e);
	public delegate void SpinEventHandler(object sender, SpinEventArgs e);

	public class SpinEventArgs : RoutedEventArgs
	{
	}

	public class EditValueChangedEventArgs : RoutedEventArgs
	{
		public EditValueChangedEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
		public object OldValue { get; }
		public object NewValue { get; }
	}

	public class EditValueChangingEventArgs : EditValueChangedEventArgs
	{
		public EditValueChangingEventArgs(object oldValue, object newValue) : base(oldValue, newValue) { }
		public bool IsCancel { get; set; }
	}

	public class OpenPopupEventArgs : RoutedEventArgs
	{
		public bool Cancel { get; set; }
	}

	public class ClosePopupEventArgs : RoutedEventArgs
	{
		public ClosePopupEventArgs(PopupCloseMode closeMode, object editValue) { CloseMode = closeMode; EditValue = editValue; }
		public PopupCloseMode CloseMode { get; }
		public object EditValue { get; set; }
	}

	public class BaseEditStyleSettings : DependencyObject { }
	public class CheckedComboBoxStyleSettings : BaseEditStyleSettings { }
	public class EnumItemsSourceExtension : System.Windows.Markup.MarkupExtension
	{
		public Type EnumType { get; set; }
		/// <summary>
		/// Each item's text is the value's ToString here, and any display-name attributes on the
		/// enum members are ignored, unlike DevExpress, which reads them.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider) =>
			Enum.GetValues(EnumType).Cast<object>().Select(v => new DevExpress.Mvvm.EnumMemberInfo(v, v.ToString())).ToList();
	}

	public class DateEditNavigatorStyleSettings : BaseEditStyleSettings { }
	public class DateEditNavigatorWithTimePickerStyleSettings : DateEditNavigatorStyleSettings { }
	public class ImageEditToolButton : System.Windows.Controls.Button { }

	public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

	public class ValidationEventArgs : RoutedEventArgs
	{
		public ValidationEventArgs(object value) { Value = value; }
		public object Value { get; }
		public bool IsValid { get; set; } = true;
		public object ErrorContent { get; set; }
		public Validation.ErrorType ErrorType { get; set; } = Validation.ErrorType.Default;

		public void SetError(object errorContent)
		{
			IsValid = false;
			ErrorContent = errorContent;
		}
	}
}
