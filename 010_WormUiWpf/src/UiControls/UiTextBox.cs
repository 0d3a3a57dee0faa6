/*
 * A text box whose editor selects all its text on entry and whose mask follows the bound type.
 * CreateUiTextBox builds a UiTextEdit through the base class and applies the template's mask,
 * while SetMask picks a mask for each binding type. UiTextEdit's SelectionCounter limits
 * select-all to the first mouse-capture changes, and losing focus resets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using Worm.Provider;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
	public class UiTextBoxControl : UiTextBoxControlBase
	{
		#region Properties

		private UiTextEdit UiTextBoxEdit => (UiTextEdit) _textBox;

		#endregion

		#region Constructors and destructors

		public UiTextBoxControl()
		{
		}

		public UiTextBoxControl(UiTextBox uiTextBox, object obj)
			: base(uiTextBox, obj)
		{
			Content = CreateUiTextBox();
		}

		#endregion

		#region Methods

		private UIElement CreateUiTextBox()
		{
			CreateUiTextBoxBase<UiTextEdit>();
			_textBox.LostFocus += TextBoxEditLostFocus;
			if (!string.IsNullOrEmpty(UiTextBoxTemplate.Mask))
			{
				UiTextBoxEdit.MaskUseAsDisplayFormat = true;
				UiTextBoxEdit.Mask = UiTextBoxTemplate.Mask;
			}
			return GetLabeledElement(_textBox, UiTextBoxTemplate);
		}

		/// <summary>
		/// Resetting the counter makes the next entry select all again. The view is refreshed only
		/// inside a floating window, queued at Render priority, so it runs after this handler
		/// returns.
		/// </summary>
		private void TextBoxEditLostFocus(object sender, RoutedEventArgs e)
		{
			UiTextBoxEdit.SelectionCounter = 0;
			if (View == null)
				return;
			if (WpfProvider.FindAncestor<UiFloatWindow>(((UiFormView)View).BarManager) == null)
				return;
			Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
			{
				View.Refresh();
			}));
		}

		/// <summary>
		/// Dates return early with their own mask and show the default not-null date as empty text.
		/// Numbers are right-aligned, with wheel and spin input turned off. With no mask, an
		/// integer type gets "N0" and other numeric types get "N" plus DefaultFloatPrecision, e.g.
		/// 2 gives "N2". Other types use a given mask as a regular expression; with no mask,
		/// nothing changes.
		/// </summary>
		protected override void SetMask(Type bindingType, string mask)
		{
			if (bindingType.Is<DateTime>())
			{
				UiTextBoxEdit.MaskUseAsDisplayFormat = true;
				UiTextBoxEdit.MaskType = MaskType.DateTimeAdvancingCaret;
				UiTextBoxEdit.Mask = string.IsNullOrEmpty(mask) ? "yyyy-MM-dd HH:mm:ss" : mask;
				UiTextBoxEdit.NullValue = DbProvider.DefaultNotNullDbDateTime;
				UiTextBoxEdit.NullText = "";
				return;
			}
			if (bindingType.IsNumericType())
			{
				UiTextBoxEdit.HorizontalContentAlignment = HorizontalAlignment.Right;
				UiTextBoxEdit.MaskUseAsDisplayFormat = true;
				UiTextBoxEdit.AllowSpinOnMouseWheel = false;
				UiTextBoxEdit.Spin += (se, e) => { e.Handled = true; };
				UiTextBoxEdit.MaskType = MaskType.Numeric;
				UiTextBoxEdit.Mask = string.IsNullOrEmpty(mask)
					? $"N{(bindingType.IsIntegerType() ? 0 : WormUiModule.Settings.DefaultFloatPrecision)}"
					: mask;
			}
			else if (bindingType.Is<TimeSpan>())
			{
				UiTextBoxEdit.MaskUseAsDisplayFormat = true;
				UiTextBoxEdit.MaskType = MaskType.TimeSpan;
				UiTextBoxEdit.Mask = string.IsNullOrEmpty(mask) ? "hh:mm:ss" : mask;
				UiTextBoxEdit.NullText = "";
			}
			else if (!string.IsNullOrEmpty(mask))
			{
				UiTextBoxEdit.MaskType = MaskType.RegEx;
				UiTextBoxEdit.Mask = mask;
			}
		}

		#endregion
	}

	public class UiTextEdit : TextEdit
	{
		/// <summary>
		/// Counts mouse-capture changes: at 0 or 1 the overrides select all, and from 2 on the
		/// caret moves normally. E.g. after two capture changes, later clicks stop selecting all
		/// until the control's focus-loss handler sets it back to 0.
		/// </summary>
		public int SelectionCounter = 0;

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);
			if (SelectionCounter > 1)
				return;
			SelectAll();
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			if (SelectionCounter > 1)
				return;
			SelectAll();
		}

		protected override void OnIsMouseCaptureWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			if (SelectionCounter > 1)
				return;
			SelectAll();
			SelectionCounter++;
		}
	}
}
