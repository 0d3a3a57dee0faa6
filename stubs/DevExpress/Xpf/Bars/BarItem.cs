// Stand-in for DevExpress Bars (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
	public class BarItem : FrameworkContentElement, IBarManagerControllerAction, INotifyPropertyChanged
	{
		public static readonly DependencyProperty ContentProperty = Dp.Reg<BarItem>("Content", typeof(object));
		public static readonly DependencyProperty ContentTemplateProperty = Dp.Reg<BarItem>("ContentTemplate", typeof(DataTemplate));
		public static readonly DependencyProperty GlyphProperty = Dp.Reg<BarItem>("Glyph", typeof(ImageSource));
		public static readonly DependencyProperty HintProperty = Dp.Reg<BarItem>("Hint", typeof(object));
		public static readonly DependencyProperty CommandProperty = Dp.Reg<BarItem>("Command", typeof(ICommand));
		public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(BarItem), new PropertyMetadata(true));

		public BarItem() { Loaded += OnLoaded; }

		public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
		public ImageSource Glyph { get => (ImageSource)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
		public object Hint { get => GetValue(HintProperty); set => SetValue(HintProperty, value); }
		/// <summary>
		/// Only stored: nothing here executes the command, which DevExpress runs when the item is
		/// clicked.
		/// </summary>
		public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
		public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
		public string BarItemName { get => Name; set => Name = value; }
		public string CategoryName { get; set; }
		public BarManagerCategory Category { get; set; }
		public BarItemAlignment Alignment { get; set; }
		public BarItemDisplayMode BarItemDisplayMode { get; set; }
		/// <summary>
		/// Only stored: the gesture triggers nothing here, unlike DevExpress, where it activates
		/// the item.
		/// </summary>
		public KeyGesture KeyGesture { get; set; }
		public ObservableCollection<BarItemLink> Links { get; } = new ObservableCollection<BarItemLink>();

		/// <summary>
		/// Neither event is ever raised in this stub; DevExpress raises ItemClick when the item is
		/// clicked.
		/// </summary>
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler ItemDoubleClick;
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnLoaded(object sender, RoutedEventArgs e) { }

		protected void RaisePropertyChange(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
