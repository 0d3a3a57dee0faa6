/*
 * Hosts a DevExpress rich text editor inside a labeled control, with a toolbar of font, color and
 * insert commands, and keeps the editor's HTML in step with a bound object. The constructor calls
 * CreateRichText, which builds the editor and toolbar, binds RichEditEx.HtmlTextEx to the path
 * named by the UiRichText template, and stacks the toolbar over the editor in a grid. The bound
 * value is copied into the editor's HtmlText once, at creation. After edits, one handler writes
 * HtmlText back to the source object and refreshes the binding target. _richEdit and _uiRichText
 * are set in CreateRichText, and SetBindings, the font-size item, the handler and IsReadOnly rely
 * on them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Office.UI;
using DevExpress.Xpf.RichEdit;
using DevExpress.Xpf.RichEdit.UI;
using DevExpress.XtraRichEdit;
using Worm.Features;
using Worm.Ui.Core;
using RowDefinition = System.Windows.Controls.RowDefinition;

namespace Worm.Ui.Wpf.UiControls
{
	public class UiRichTextControl : LabeledControl
	{
		#region Properties

		/// <summary>
		/// The editor created in CreateRichText; null until then, including after the parameterless
		/// constructor.
		/// </summary>
		private RichEditEx _richEdit;

		/// <summary>
		/// The template cast from UiLabeledControl; its Binding names the source property or
		/// feature that holds the HTML.
		/// </summary>
		private UiRichText _uiRichText;

		#endregion

		#region Constructors and destructors

		/// <summary>
		/// Leaves Content and both fields unset, so IsReadOnly and SetBindings must not be used
		/// before CreateRichText has run.
		/// </summary>
		public UiRichTextControl()
		{
		}

		public UiRichTextControl(UiRichText uiRichText, object context)
			: base(uiRichText, context)
		{
			Content = CreateRichText();
		}

		#endregion

		#region Methods

		/// <summary>
		/// The fields are assigned first because CreateFontBar hands _richEdit to the font-size
		/// settings and SetBindings binds to it. The binding is set before HtmlText is copied, so
		/// the copy sees the bound value. With readOnly true, the bar manager is built but never
		/// added to the grid, so no toolbar shows.
		/// </summary>
		internal UIElement CreateRichText(bool readOnly = false)
		{
			_uiRichText = (UiRichText)UiLabeledControl;
			_richEdit = CreateUiControl<RichEditEx>(_uiRichText, DataContext);
			_richEdit.ActiveViewType = RichEditViewType.Simple;

			var barManager = new BarManager {ToolbarGlyphSize = GlyphSize.Small};
			_richEdit.BarManager = barManager;
			// Both events go to the same handler, which is why its argument is typed object; any
			// content change, as well as leaving the editor, writes the HTML back.
			_richEdit.ContentChanged += RichEditOnLostFocus;
			_richEdit.LostFocus += RichEditOnLostFocus;

			CreateFontBar(_richEdit.BarManager);
			SetBindings();
			var barGrid = new Grid();
			// Row 0 sizes to the toolbar, and row 1 takes the remaining height for the editor.
			barGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(0, GridUnitType.Auto)});
			barGrid.RowDefinitions.Add(new RowDefinition());
			Grid.SetRow(_richEdit, 1);
			if (!readOnly)
				barGrid.Children.Add(barManager);
			barGrid.Children.Add(_richEdit);
			IsReadOnly = readOnly;
			// HtmlTextEx only holds the bound value and has no change callback, so later changes
			// to it do not alter the displayed text.
			_richEdit.HtmlText = _richEdit.HtmlTextEx;
			return GetLabeledElement(barGrid, _uiRichText);
		}

		/// <summary>
		/// Writes the editor's HtmlText straight to the source. With a feature binding on a
		/// featured object, it sets the feature at the index taken from the binding. Otherwise it
		/// uses reflection to set the property whose name equals the Binding string, and does
		/// nothing if there is no such property. UpdateTarget then reads the source back into
		/// HtmlTextEx. Returns early when the sender is not a RichEditEx or HtmlTextEx has no
		/// binding.
		/// </summary>
		private void RichEditOnLostFocus(object se, object routedEventArgs)
		{
			var richEdit = se as RichEditEx;
			var binding = richEdit?.GetBindingExpression(RichEditEx.HtmlTextProperty);
			if (binding == null)
				return;
			if (_uiRichText.Binding.IsFeatureBinding() && binding.DataItem.IsFeaturedObject())
			{
				if (!(binding.DataItem is IFeaturable featurable))
					return;
				// The ?. skips the write when the feature entry at that index is null.
				featurable.Features[_uiRichText.Binding.GetFeatureBindingIndex()]?.SetValue(richEdit.HtmlText);
			}
			else
				binding.DataItem.GetType().GetProperty(_uiRichText.Binding)?.SetValue(binding.DataItem, richEdit.HtmlText, null);
			binding.UpdateTarget();
		}

		public override bool IsReadOnly
		{
			// Only the setter is overridden; it needs _richEdit to exist.
			set => _richEdit.ReadOnly = value;
		}

		#endregion
		/// <summary>
		/// An empty Binding leaves HtmlTextEx unbound, so the change handler then returns at once.
		/// </summary>
		protected internal override void SetBindings(object dataContext = null)
		{
			base.SetBindings(dataContext);
			if(dataContext != null)
				_richEdit.DataContext = dataContext;
			if (!string.IsNullOrEmpty(_uiRichText.Binding))
				CheckSetterAndSetBinding(_richEdit, _uiRichText.Binding, RichEditEx.HtmlTextProperty);
		}

		/// <summary>
		/// Adds one link per name, in the given order, that points by BarItemName at an item in the
		/// bar manager. Each name has to match the Name of an item that CreateFontBar adds. T picks
		/// the link kind, which must suit the item type, e.g. BarEditItemLink for the two combo
		/// boxes.
		/// </summary>
		private void AddBarItemsLinks<T>(Bar bar, params string[] barButtonNames) where T : BarItemLink, new()
		{
			var readyLinks = barButtonNames.Select(barButtonName =>
			{
				var barItemLink = new T {BarItemName = barButtonName};
				return barItemLink;
			});
			foreach (var barItemLink in readyLinks)
				bar.ItemLinks.Add(barItemLink);
		}

		/// <summary>
		/// Button order on the single top bar comes from the order of these calls, not from the
		/// order in which the items are created.
		/// </summary>
		private void CreateBar(BarManager barManager)
		{
			var barFont = new Bar
			{
				Name = "barFont",
				DockInfo = new BarDockInfo { ContainerType = BarContainerType.Top },
				AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False
			};

			AddBarItemsLinks<BarEditItemLink>(barFont, "biFormatFontName", "biFormatFontSize");
			AddBarItemsLinks<BarButtonItemLink>(barFont, "biFormatIncreaseFontSize", "biFormatDecreaseFontSize", "biFormatClearFormatting");
			AddBarItemsLinks<BarCheckItemLink>(barFont, "biFormatFontBold", "biFormatFontItalic", "biFormatFontUnderline", "biFormatFontStrikeout", "biFormatFontSuperscript", "biFormatFontSubscript");
			AddBarItemsLinks<BarSplitButtonColorEditItemLink>(barFont, "biFormatFontBackColor", "biFormatFontForeColor");
			AddBarItemsLinks<BarButtonItemLink>(barFont, "biInsertTable", "biInsertSymbol", "biInsertPicture");
			barManager.Bars.Add(barFont);
		}

		/// <summary>
		/// Each item's Name matches a link name used in CreateBar. Every command binding is OneTime
		/// with a RichEditUICommand member as source, so it is read once when the binding takes
		/// effect.
		/// </summary>
		private void CreateFontBar(BarManager barManager)
		{
			CreateBar(barManager);
			var biFormatFontName = new BarEditItem
			{
				Name = "biFormatFontName",
				EditWidth = 150,
				EditSettings = new FontComboBoxEditSettings()
			};
			biFormatFontName.SetBinding(BarItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontName"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontName
			});
			barManager.Items.Add(biFormatFontName);

			var biFormatFontSize = new BarEditItem
			{
				Name = "biFormatFontSize",
				EditWidth = 50,
				EditSettings = new RichEditFontSizeComboBoxEditSettings {RichEditControl = _richEdit}
			};
			biFormatFontSize.SetBinding(BarItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontSize"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontSize
			});
			barManager.Items.Add(biFormatFontSize);

			var biFormatIncreaseFontSize = new BarButtonItem {Name = "biFormatIncreaseFontSize"};
			biFormatIncreaseFontSize.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatIncreaseFontSize"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatIncreaseFontSize
			});
			barManager.Items.Add(biFormatIncreaseFontSize);

			var biFormatDecreaseFontSize = new BarButtonItem {Name = "biFormatDecreaseFontSize"};
			biFormatDecreaseFontSize.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatDecreaseFontSize"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatDecreaseFontSize
			});
			barManager.Items.Add(biFormatDecreaseFontSize);

			var biFormatClearFormatting = new BarButtonItem {Name = "biFormatClearFormatting"};
			biFormatClearFormatting.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatClearFormatting"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatClearFormatting
			});
			barManager.Items.Add(biFormatClearFormatting);

			var biFormatFontBold = new BarCheckItem {Name = "biFormatFontBold"};
			biFormatFontBold.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontBold"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontBold
			});
			barManager.Items.Add(biFormatFontBold);

			var biFormatFontItalic = new BarCheckItem { Name = "biFormatFontItalic" };
			biFormatFontItalic.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontItalic"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontItalic
			});
			barManager.Items.Add(biFormatFontItalic);

			var biFormatFontUnderline = new BarCheckItem { Name = "biFormatFontUnderline" };
			biFormatFontUnderline.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontUnderline"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontUnderline
			});
			barManager.Items.Add(biFormatFontUnderline);

			var biFormatFontStrikeout = new BarCheckItem { Name = "biFormatFontStrikeout" };
			biFormatFontStrikeout.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontStrikeout"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontStrikeout
			});
			barManager.Items.Add(biFormatFontStrikeout);

			var biFormatFontSuperscript = new BarCheckItem { Name = "biFormatFontSuperscript" };
			biFormatFontSuperscript.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontSuperscript"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontSuperscript
			});
			barManager.Items.Add(biFormatFontSuperscript);

			var biFormatFontSubscript = new BarCheckItem { Name = "biFormatFontSubscript" };
			biFormatFontSubscript.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontSubscript"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontSubscript
			});
			barManager.Items.Add(biFormatFontSubscript);

			// The ColorEdit's EditValue is bound both ways to the item's EditValue, so a chip
			// picked in the popup becomes the item's value, and the item's value shows as the
			// selected chip.
			var biFormatFontBackColor = new BarSplitButtonColorEditItem {Name = "biFormatFontBackColor"};
			var cbFormatFontBackColor = new ColorEdit
			{
				ChipMargin = new Thickness(5),
				ChipSize = ChipSize.Large,
				ShowDefaultColorButton = false,
				ShowMoreColorsButton = false,
				ShowNoColorButton = true,
				Palettes = new CharactersBackgroundColorPaletteCollection()
			};
			cbFormatFontBackColor.SetBinding(BaseEdit.EditValueProperty, new Binding
			{
				Source = biFormatFontBackColor,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("EditValue")
			});
			biFormatFontBackColor.PopupControl = new PopupControlContainerInfo
			{
				Content = new UserControl {Content = cbFormatFontBackColor}
			};
			biFormatFontBackColor.SetBinding(BarItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontBackColor"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontBackColor
			});
			barManager.Items.Add(biFormatFontBackColor);

			var biFormatFontForeColor = new BarSplitButtonColorEditItem { Name = "biFormatFontForeColor" };
			var cbFormatFontForeColor = new ColorEdit
			{
				ChipMargin = new Thickness(5),
				ChipSize = ChipSize.Large,
				ShowDefaultColorButton = false,
				ShowMoreColorsButton = false,
				ShowNoColorButton = true,
				Palettes = new CharactersBackgroundColorPaletteCollection()
			};
			cbFormatFontForeColor.SetBinding(BaseEdit.EditValueProperty, new Binding
			{
				Source = biFormatFontForeColor,
				Mode = BindingMode.TwoWay,
				Path = new PropertyPath("EditValue")
			});
			biFormatFontForeColor.PopupControl = new PopupControlContainerInfo
			{
				Content = new UserControl { Content = cbFormatFontForeColor }
			};
			biFormatFontForeColor.SetBinding(BarItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("FormatFontForeColor"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.FormatFontForeColor
			});
			barManager.Items.Add(biFormatFontForeColor);

			var biInsertTable = new BarButtonItem { Name = "biInsertTable" };
			biInsertTable.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("InsertTable"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.InsertTable
			});
			barManager.Items.Add(biInsertTable);

			var biInsertSymbol = new BarButtonItem { Name = "biInsertSymbol" };
			biInsertSymbol.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("InsertSymbol"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.InsertSymbol
			});
			barManager.Items.Add(biInsertSymbol);

			var biInsertPicture = new BarButtonItem { Name = "biInsertPicture" };
			biInsertPicture.SetBinding(BarButtonItem.CommandProperty, new Binding
			{
				Path = new PropertyPath("InsertPicture"),
				Mode = BindingMode.OneTime,
				Source = RichEditUICommand.InsertPicture
			});
			barManager.Items.Add(biInsertPicture);
		}
	}

	/// <summary>
	/// Adds a bindable string property that carries the HTML, since the binding targets this
	/// property and not HtmlText.
	/// </summary>
	public class RichEditEx : RichEditControl
	{
		/// <summary>
		/// Registered under the name HtmlTextEx; both GetBindingExpression and
		/// CheckSetterAndSetBinding use this field as the key.
		/// </summary>
		public static DependencyProperty HtmlTextProperty = DependencyProperty.Register(nameof(HtmlTextEx), typeof(string), typeof(RichEditEx));

		public string HtmlTextEx
		{
			get => (string)GetValue(HtmlTextProperty);
			set => SetValue(HtmlTextProperty, value);
		}
	}
}
