// Stand-in for DevExpress Editors.Settings (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Editors.Settings
{
	public interface IDefaultEditorViewInfo { }

	public class BaseEditSettings : DXFrameworkContentElement
	{
		/// <summary>
		/// DisplayTextConverter is never applied to an editor in this stub, unlike DevExpress,
		/// which uses it to convert the displayed text.
		/// </summary>
		public IValueConverter DisplayTextConverter { get; set; }
		public BaseEditStyleSettings StyleSettings { get; set; }

		internal virtual BaseEdit CreateEditorInstance() => new TextEdit();

		protected virtual void AssignToEditCore(IBaseEdit edit) { }

		public virtual IBaseEdit CreateEditor(bool assignEditorSettings, IDefaultEditorViewInfo defaultViewInfo, Helpers.EditorOptimizationMode optimizationMode)
		{
			var edit = CreateEditorInstance();
			if (assignEditorSettings) AssignToEditCore(edit);
			return edit;
		}
	}

	public class TextEditSettings : BaseEditSettings
	{
		/// <summary>
		/// Only the mask settings reach the editor here. HorizontalContentAlignment,
		/// AllowSpinOnMouseWheel, NullValue and NullText are stored but not copied, unlike
		/// DevExpress, which passes its settings on to the editor it creates.
		/// </summary>
		protected override void AssignToEditCore(IBaseEdit edit)
		{
			if (edit is TextEditBase t) { t.MaskType = MaskType; t.Mask = Mask; t.MaskUseAsDisplayFormat = MaskUseAsDisplayFormat; }
		}

		public MaskType MaskType { get; set; }
		public string Mask { get; set; }
		public bool MaskUseAsDisplayFormat { get; set; }
		public EditSettingsHorizontalAlignment HorizontalContentAlignment { get; set; }
		public bool AllowSpinOnMouseWheel { get; set; } = true;
		public object NullValue { get; set; }
		public string NullText { get; set; }
	}

	public enum EditSettingsHorizontalAlignment { Default, Left, Right, Center, Stretch }

	public class ButtonEditSettings : TextEditSettings
	{
		internal override BaseEdit CreateEditorInstance() => new ButtonEdit();

		protected override void AssignToEditCore(IBaseEdit edit)
		{
			base.AssignToEditCore(edit);
			if (edit is ButtonEdit b) {
				b.IsTextEditable = IsTextEditable;
				b.AllowDefaultButton = AllowDefaultButton;
				foreach (var button in Buttons) b.Buttons.Add(button);
				if (DefaultButtonClick != null) b.DefaultButtonClick += DefaultButtonClick;
			}
		}

		public bool? IsTextEditable { get; set; } = true;
		public bool AllowDefaultButton { get; set; } = true;
		public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();
		public event RoutedEventHandler DefaultButtonClick;
	}

	public class PopupBaseEditSettings : ButtonEditSettings { }

	public class LookUpEditSettingsBase : PopupBaseEditSettings
	{
		protected override void AssignToEditCore(IBaseEdit edit)
		{
			base.AssignToEditCore(edit);
			if (edit is LookUpEditBase l) { l.ItemsSource = ItemsSource; l.DisplayMember = DisplayMember; l.ValueMember = ValueMember; }
		}

		public static readonly DependencyProperty ItemsSourceProperty = Dp.Reg<LookUpEditSettingsBase>("ItemsSource", typeof(object));
		public static readonly DependencyProperty DisplayMemberProperty = Dp.Reg<LookUpEditSettingsBase>("DisplayMember", typeof(string));
		public static readonly DependencyProperty ValueMemberProperty = Dp.Reg<LookUpEditSettingsBase>("ValueMember", typeof(string));

		public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
		public string ValueMember { get => (string)GetValue(ValueMemberProperty); set => SetValue(ValueMemberProperty, value); }
	}

	public class ComboBoxEditSettings : LookUpEditSettingsBase
	{
		internal override BaseEdit CreateEditorInstance() => new ComboBoxEdit();
	}

	public class DateEditSettings : PopupBaseEditSettings
	{
		internal override BaseEdit CreateEditorInstance() => new DateEdit();
	}

	public class CheckEditSettings : BaseEditSettings
	{
		internal override BaseEdit CreateEditorInstance() => new CheckEdit();
	}

	public class ImageEditSettings : BaseEditSettings
	{
		public double MaxWidth { get; set; } = double.PositiveInfinity;
		public bool ShowMenu { get; set; } = true;
		public System.Windows.Media.Stretch Stretch { get; set; } = System.Windows.Media.Stretch.Uniform;
		internal override BaseEdit CreateEditorInstance() => new ImageEdit { MaxWidth = MaxWidth, ShowMenu = ShowMenu, Stretch = Stretch };
	}
}
