using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using System.Windows.Threading;
using System.Windows.Markup;

namespace Worm.Ui.Wpf.Controls
{
	[DefaultProperty("Items")]
	[ContentProperty("Items")]
	public class AutoGrid : Panel
	{
		/// <summary>
		/// Gets or sets the vertical margin between the cells.
		/// </summary>
		public double CellVMarg { get; set; } = 4;

		/// <summary>
		/// Gets or sets the horizontal margin between the cells.
		/// </summary>
		public double CellHMarg { get; set; } = 8;

		/// <summary>
		/// Gets or sets the horizontal margin between a cell's label and its content.
		/// </summary>
		public double LabelHMarg { get; set; } = 4;

		private bool _valid = true;
		private Grid _grid;
		private int _columns = 1;
		private double _maxColumnWidth = 500;

		///<summary>
		/// Initializes a new instance of the <see cref="AutoGrid" /> class.
		///</summary>
		public AutoGrid()
		{
			// Create a default collection for Items
			Items = new ObservableCollection<FrameworkElement>();
			Items.CollectionChanged += _items_CollectionChanged;
			DefinitionItems.CollectionChanged += _definitionItems_CollectionChanged;
			this.SizeChanged += (s,e) => {
				this.EnsureWidth();
			} ;

		}

		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		public Orientation Orientation { get; set; }

		/// <summary>
		/// Gets a collection of FrameworkElements within this AutoGrid.
		/// </summary>
		public ObservableCollection<FrameworkElement> Items { get; }

		/// <summary>Editors laid out as items, labelled by FieldHeader, editing ElementSource's FieldName.</summary>
		public ObservableCollection<FrameworkElement> DefinitionItems { get; } = new ObservableCollection<FrameworkElement>();

		public static readonly DependencyProperty ElementSourceProperty = DependencyProperty.Register("ElementSource", typeof(object), typeof(AutoGrid));
		public object ElementSource { get => GetValue(ElementSourceProperty); set => SetValue(ElementSourceProperty, value); }

		/// <summary>Makes the definition editors that set no IsReadOnly of their own read-only.</summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(AutoGrid));
		public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }

		/// <summary>Margin between the cells, both ways.</summary>
		public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register("Spacing", typeof(double), typeof(AutoGrid),
			new PropertyMetadata(4d, (d, e) => { var g = (AutoGrid)d; g.CellVMarg = g.CellHMarg = (double)e.NewValue; g.Invalidate(); }));
		public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(AutoGrid),
			new PropertyMetadata(new Thickness(), (d, e) => ((AutoGrid)d).Invalidate()));
		public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

		private void _definitionItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach(FrameworkElement item in e.OldItems ?? Array.Empty<FrameworkElement>())
			{
				Items.Remove(item);
			}
			foreach(FrameworkElement item in e.NewItems ?? Array.Empty<FrameworkElement>())
			{
				Items.Add(item);
			}
		}

		// Wired at layout, as XAML adds an editor before it sets its properties.
		private void Define(FrameworkElement item)
		{
			BindingOperations.SetBinding(item, ElementProperty, new Binding(nameof(ElementSource)) { Source = this });
			if(item is BaseEdit edit)
			{
				SetLabel(edit, edit.FieldHeader);
				if(!string.IsNullOrEmpty(edit.FieldName))
				{
					BindingOperations.SetBinding(edit, BaseEdit.EditValueProperty, new Binding(nameof(ElementSource) + "." + edit.FieldName) { Source = this, Mode = BindingMode.TwoWay });
				}
				if(edit.ReadLocalValue(BaseEdit.IsReadOnlyProperty) == DependencyProperty.UnsetValue)
				{
					BindingOperations.SetBinding(edit, BaseEdit.IsReadOnlyProperty, new Binding(nameof(IsReadOnly)) { Source = this });
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		public int Columns
		{
			get
			{
				return this._columns;
			}
			set
			{
				// Values below 1 are raised to 1, so row and index arithmetic never divides by
				// zero.
				if(value < 1)
				{
					value = 1;
				}

				// Set the number of columns if it changes
				if(this._columns == value)
				{
					return;
				}
				this._columns = value;

				// Since the number of columns changed, invalidate the layout
				this.Invalidate();

			}
		}
		
		/// <summary>
		/// Gets or sets the max column width.
		/// Used to calc number of columns.
		/// </summary>
		public double MaxColumnWidth
		{
			get
			{
				return this._maxColumnWidth;
			}
			set
			{
				this._maxColumnWidth= value;
				this.EnsureWidth();
			}
		}
		
		//  Private method to calculate the number of columns.
		private void EnsureWidth()
		{
			// Columns grow by one per full MaxColumnWidth; for example width 1100 with max 500
			// gives 1 + 2.2, truncated to 3.
			int cols = (int)(1 + this.ActualWidth / this.MaxColumnWidth);
			this.Columns = cols ;
		}

		#region Items collection handling

		/// <summary>
		/// Called when the collection of items changes.
		/// </summary>
		private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Do not need to process all types of notification events
			switch(e.Action)
			{
			// Items are added or removed, invalidate the layout
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Reset:
				this.Invalidate();
				break;
			default:
				// Replace and Move are not handled and throw, so Items must only be changed by
				// add, remove or clear.
				throw new ArgumentOutOfRangeException(e.Action.ToString());
			}
		}

		#endregion Items collection handling

		#region Layout handling

		/// <summary>
		/// Invalidates the current template.
		/// </summary>
		private void Invalidate()
		{
			// Ignore double invalidations
			if(!this._valid)
			{
				return;
			}
			this._valid = false;

			// Generate new template (not executed, but queued)
			this.Dispatcher?.BeginInvoke(new Action(this.GenerateItems), DispatcherPriority.Render, null);
		}

		/// <summary>
		/// Initializes the preceding grid.
		/// </summary>
		private void GenerateItems()
		{
			// Ignore double calls
			if(this._valid)
			{
				return;
			}
			// Set before rebuilding, so changes made during the rebuild queue another pass.
			this._valid = true;

			// Clear the grid
			this.ResetGrid();
			this._grid.Margin = this.Padding;

			// Divide the elements into columns
			for(int i = 0 ; i < this.Columns ; ++i)
			{
				// Insert a space between columns (not as first column)
				if(i > 0)
				{
					this._grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(this.CellHMarg),
					});
				}

				// Insert the column: Label | Space | Item
				this._grid.ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = GridLength.Auto,
				});
				this._grid.ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = new GridLength(this.LabelHMarg),
				});
				this._grid.ColumnDefinitions.Add(new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star),
				});
			}

			// Calculate the number of rows
			int rows = this.Items.Count / this.Columns + (this.Items.Count % this.Columns > 0 ? 1 : 0);

			// Divide the elements into rows
			for(int i = 0 ; i < rows ; ++i)
			{
				// Insert a space between rows (not as first row)
				if(i > 0)
				{
					this._grid.RowDefinitions.Add(new RowDefinition
					{
						Height = new GridLength(this.CellVMarg),
					});
				}

				// Insert the row
				this._grid.RowDefinitions.Add(new RowDefinition
				{
					Height = GridLength.Auto
				});
			}

			// Horizontal mode?
			bool modeHor = this.Orientation == Orientation.Horizontal;

			foreach(var item in this.DefinitionItems)
			{
				this.Define(item);
			}

			// Fill cells
			for(int i = 0 ; i < this.Items.Count ; ++i)
			{
				// Calculate row and column indices
				int row = 2 * (modeHor ? i / this.Columns : i % rows);
				int col = 4 * (modeHor ? i % this.Columns : i / rows);

				// Get elements
				var element = this.Items[i];

				// Insert the label
				var label = new Label
				{
					Content = GetLabel(element),
				};
				this.AddToGrid(label, row, col);

				// Insert the element
				this.AddToGrid(element, row, col+2);
			}
		}


		/// <summary>
		/// Adds an element to the grid at the given cell.
		/// </summary>
		private void AddToGrid(UIElement label, int row, int column )
		{
			Grid.SetRow(label, row);
			Grid.SetColumn(label, column);
			this._grid.Children.Add(label);
		}


		/// <summary>
		/// Initializes the preceding grid.
		/// </summary>
		private void ResetGrid()
		{
			if(this._grid == null)
			{
				// Initialize the grid panel
				this._grid = new Grid();
				// The grid is created once and becomes the only child; every rebuild clears and
				// refills it.
				this.Children.Add(this._grid);
			}

			// Clear existing definitions
			this._grid.Children.Clear();
			this._grid.ColumnDefinitions.Clear();
			this._grid.RowDefinitions.Clear();
		}

		#endregion Layout handling

		#region Container overrides

		/// <summary>
		/// Measures the children of a <see cref="AutoGrid"/>.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Before the first rebuild there is no grid, so the panel asks for no space.
			if(this._grid == null)
			{
				return new Size();
			}
			this._grid.Measure(availableSize);
			return this._grid.DesiredSize;
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines a size for a <see cref="AutoGrid"/>
		/// derived class.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			this._grid?.Arrange(new Rect(finalSize));
			return finalSize;
		}

		#endregion Container overrides

		#region Attached property: Label

		// Attached Label getter
		public static string GetLabel(DependencyObject element)
		{
			return (string) element.GetValue(LabelProperty);
		}

		// Attached Label setter
		public static void SetLabel(DependencyObject element, string value)
		{
			element.SetValue(LabelProperty, value);
		}

		// Attached dependency property
		public static readonly DependencyProperty LabelProperty = DependencyProperty.RegisterAttached("Label", typeof(string), typeof(AutoGrid), new PropertyMetadata(null));

		#endregion Attached property: Label

		/// <summary>The ElementSource a definition editor edits, for bindings inside its templates.</summary>
		public static object GetElement(DependencyObject element) => element.GetValue(ElementProperty);
		public static void SetElement(DependencyObject element, object value) => element.SetValue(ElementProperty, value);
		public static readonly DependencyProperty ElementProperty = DependencyProperty.RegisterAttached("Element", typeof(object), typeof(AutoGrid), new PropertyMetadata(null));
	}
}
