/*
 * Hosts a DevExpress pivot grid and an optional chart in one view, both configured from a
 * UiPivotGrid template. CreateContent builds the layout, the grid and the chart.
 * CreatePivotGridField turns each template Field into a grid field, restoring its summary, unbound
 * expression and filter values. SetUiTemplateProperties reverses this by rebuilding the template
 * from the grid's current state, and SaveView then persists it through TemplateHelper. Change
 * watchers on the grid and on each field report edits through OnViewHasChanged, and Dispose
 * detaches them for the fields still in the grid. Fields dragged from a tree of properties are
 * dropped into whichever pivot area is under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.PivotGrid.Internal;
using DevExpress.XtraPivotGrid.Data;
using DevExpress.XtraPivotGrid.Selection;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Core;
using Worm.Scripting;
using Worm.Ui.Core;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.CustomEditors;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls
{
  /// <summary>
  /// Abstract base for pivot views. Subclasses can override SourceDataTable, GetFieldDataType,
  /// SetItemSource and CreatePreFilters.
  /// </summary>
  public abstract class UiPivotGridBaseControl : UiGridControl, IPropertyDropalbeControl, IUnboundFildControl
  {
    #region Fields declarations
    /// <summary>
    /// Assigned in CreateUiPivotGrid during CreateContent. Nearly every member dereferences it, so
    /// they must not run before CreateContent.
    /// </summary>
    protected PrintablePivotGrid PivotGrid;
    /// <summary>
    /// Rebuilt on each SetItemSource call. The view-properties button reads it only when clicked,
    /// and Dispose closes its host window.
    /// </summary>
    PivotFieldChooserControl _pivotFieldChooser;
    /// <summary>
    /// Scratch field from AddTempField that the unbound-expression editor works on until
    /// RemoveTempField takes it out of Fields.
    /// </summary>
    PivotGridField _tmpField;
    /// <summary>
    /// Its checked state follows ChartVisible. It stays null in preview mode, so ChartVisible then
    /// skips syncing it and the combo box.
    /// </summary>
    BarCheckItem _showChartBarButtonItem;
    /// <summary>
    /// Group that wraps the chart. ChartVisible adds it to or removes it from _layout, and reports
    /// visibility from whether it has a parent.
    /// </summary>
    LayoutGroup _chartLayout;
    /// <summary>
    /// Vertical layout that holds the pivot group, outside preview mode, and the chart group while
    /// the chart is shown.
    /// </summary>
    LayoutControl _layout;
    /// <summary>
    /// Combo box of series types created by LoadChartBar. It is shown only while the chart is
    /// visible.
    /// </summary>
    BarEditItem _chartTypesBarItem;
    #endregion

    #region ctor
    /// <summary>
    /// Builds nothing itself. The grid, chart and bars appear only after CreateContent and
    /// LoadBars.
    /// </summary>
    protected UiPivotGridBaseControl( Core.UiPivotGrid uiPivotGrid, object obj, bool isPreview, UiView uiView )
      : base( uiPivotGrid, obj, isPreview, uiView )
    {
    }
    #endregion

    #region SetDataSource
    /// <summary>
    /// Reads and writes the grid's DataSource directly, without the BeginUpdate/BeginInit wrapping
    /// that SetDataSource adds.
    /// </summary>
    public override object Value
    {
      get
      {
        return PivotGridControl.DataSource;
      }
      set
      {
        PivotGridControl.DataSource = value;
      }
    }
    #endregion

    #region UiPivotGridTemplate
    public UiPivotGrid UiPivotGridTemplate
    {
      get { return ControlTemplate as UiPivotGrid; }
    }
    #endregion

    #region PivotGridControl
    public PivotGridControl PivotGridControl
    {
      get { return PivotGrid; }
    }
    #endregion

    #region ChartControl
    public ChartControl ChartControl { get; set; }
    #endregion

    #region SourceDataTable
    /// <summary>
    /// Always null at this level; a subclass may override it to expose a table.
    /// </summary>
    public virtual DataTable SourceDataTable
    {
      get { return null; }
    }
    #endregion

    #region Fields
    public PivotGridFieldCollection Fields
    {
      get { return PivotGrid.Fields; }
    }
    #endregion

    #region DataSource
    public override object DataSource
    {
      get { return PivotGridControl.DataSource; }
    }
    #endregion

    #region UiPivotTemplate
    /// <summary>
    /// Same cast as UiPivotGridTemplate. Both are null when ControlTemplate is not a UiPivotGrid.
    /// </summary>
    UiPivotGrid UiPivotTemplate
    {
      get { return ControlTemplate as UiPivotGrid; }
    }
    #endregion

    #region SummaryBarText
    /// <summary>
    /// Empty for zero or one selected cell. Otherwise it gives the count and the sum of the values.
    /// Example: cells holding 2.5, null and the text "abc" give count 3 and sum 2.5.
    /// </summary>
    public override string SummaryBarText
    {
      get
      {
        ReadOnlyCells selectedCells = PivotGrid.MultiSelection.SelectedCells;
        // Every selected cell value goes through Convert.ToDecimal; a null cell value, or one that
        // cannot be converted, counts as zero. The sum is worked out before the count
        // check, so it runs even when the result is thrown away.
        var sum = selectedCells.Sum( cell => ToDecimalOrZero( PivotGrid.GetCellValue( cell.X, cell.Y ) ) );

        if (selectedCells.Count <= 1)
        {
          return "";
        }

        return string.Format( "Zaznaczone komórki:{0}; suma:{1}", selectedCells.Count, sum );
      }
    }

    /// <summary>
    /// Catches only format and cast failures. An OverflowException, for a value beyond decimal
    /// range, is not caught here and reaches the caller.
    /// </summary>
    static decimal ToDecimalOrZero( object value )
    {
      try
      {
        return Convert.ToDecimal( value );
      }
      catch (FormatException)
      {
        return 0;
      }
      catch (InvalidCastException)
      {
        return 0;
      }
    }
    #endregion

    #region ChartDiagram
    /// <summary>
    /// Get returns the type of the first series in the current diagram. With no diagram or no
    /// series it returns ChartFactory.DefaultSeriesType. SaveChart stores this type's Name, and the
    /// combo box's ValueMember is the Key of ChartFactory.SeriesTypes.
    /// </summary>
    public Type ChartDiagram
    {
      get
      {
        var diagram = ChartControl.Diagram;

        if (diagram is null)
        {
          return ChartFactory.DefaultSeriesType;
        }

        return diagram.Series.FirstOrDefault()?.GetType() ?? ChartFactory.DefaultSeriesType;
      }
      set
      {
        // Replaces the whole diagram and passes false where ChartVisible passes the template's
        // ShowPointLabels.
        ChartControl.Diagram = ChartFactory.GenerateDiagram( value, false );

        SetChartShowZeroLevel();
      }
    }

    /// <summary>
    /// Must run after the diagram is replaced. It pushes the template's ShowZeroLevel onto the new
    /// Y axis, which is a no-op for non-XY diagrams. It then raises ChartDiagram2D so the auto-fit
    /// menu item recomputes IsEnabled.
    /// </summary>
    void SetChartShowZeroLevel()
    {
      ChartDiagramShowZeroLevel = UiPivotGridTemplate.Chart.ShowZeroLevel;

      OnPropertyChanged( "ChartDiagram2D" );
    }
    #endregion

    #region ChartVisible
    /// <summary>
    /// Showing attaches the chart to the pivot grid's ChartDataSource and rebuilds the diagram from
    /// the template. Hiding detaches the binding and removes the chart group.
    /// </summary>
    public bool ChartVisible
    {
      get { return _chartLayout.Parent != null; }
      set
      {
        // Found before any change. It is used only when hiding, to drop any ElementSizer that sits
        // in the layout with the chart group.
        ElementSizer sizer = _layout.Children.OfType<ElementSizer>().FirstOrDefault();

        if (value)
        {
          _layout.Children.Add( _chartLayout );

          if (_showChartBarButtonItem != null && _chartTypesBarItem != null)
            _showChartBarButtonItem.IsChecked = _chartTypesBarItem.IsVisible = true;

          ChartControl.SetBinding( ChartControl.DataSourceProperty, new Binding { Source = PivotGrid, Path = new PropertyPath( "ChartDataSource" ) } );
          // Each handler is removed before it is added, so showing the chart repeatedly leaves
          // only one subscription.
          ChartControl.BoundDataChanged -= ChartControlOnBoundDataChanged;
          ChartControl.BoundDataChanged += ChartControlOnBoundDataChanged;
          // Hiding does not detach this handler, but the remove-then-add pair here still keeps it
          // at one subscription.
          ChartControl.CustomDrawSeriesPoint -= ChartControlOnCustomDrawSeriesPoint;
          ChartControl.CustomDrawSeriesPoint += ChartControlOnCustomDrawSeriesPoint;

          Core.UiChart uiChart = UiPivotGridTemplate.Chart;
          // Resolves the saved SeriesType name against the factory's series types by Type.Name. An
          // empty or unknown name falls back to DefaultSeriesType.
          ChartControl.Diagram = ChartFactory.GenerateDiagram( ChartFactory.SeriesTypes.Select( st => st.Key ).FirstOrDefault( t => t.Name == uiChart.SeriesType ) ?? ChartFactory.DefaultSeriesType, uiChart.ShowPointLabels );
          ChartControl.Diagram.SeriesTemplate.LabelsVisibility = uiChart.ShowPointLabels;

          // Refreshes the combo box bound to ChartDiagram so it shows the newly built series type.
          OnPropertyChanged( "ChartDiagram" );

          SetChartShowZeroLevel();
        }
        else
        {
          if (sizer != null)
            _layout.Children.Remove( sizer );
          // Stops the chart from pulling pivot data while it is not displayed.
          BindingOperations.ClearBinding( ChartControl, ChartControl.DataSourceProperty );
          ChartControl.BoundDataChanged -= ChartControlOnBoundDataChanged;
          _layout.Children.Remove( _chartLayout );

          if (_showChartBarButtonItem != null && _chartTypesBarItem != null)
            _showChartBarButtonItem.IsChecked = _chartTypesBarItem.IsVisible = false;
        }
      }
    }

    /// <summary>
    /// Appends the series item's "legendText" member, read by name, on a second line under each
    /// point label. A null value adds only the line break, and a non-string value makes the cast
    /// throw.
    /// </summary>
    void ChartControlOnCustomDrawSeriesPoint( object sender, CustomDrawSeriesPointEventArgs e )
    {
      object legendText = TypeHelper.GetMemberValue( e.Series.Item, "legendText" );
      e.LabelText += "\n" + (string)legendText;
    }
    #endregion

    #region CreateContent
    /// <summary>
    /// Order matters: base setup first, then CreateContentGrid, which creates PivotGrid, then the
    /// settings that need the grid.
    /// </summary>
    public override void CreateContent()
    {
      base.CreateContent();

      Content = CreateContentGrid();

      // Lets users drag fields into the hidden list. Each such move reaches OnCollectionChanged.
      PivotGrid.AllowHideFields = AllowHideFieldsType.Always;
      PivotGrid.HiddenFields.CollectionChanged += OnCollectionChanged;
      AddPivotPropertyChangeEvents();
    }
    #endregion

    #region OnCollectionChanged
    /// <summary>
    /// Reacts only to additions to HiddenFields and looks only at the first added PivotGridField.
    /// </summary>
    void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if (e.Action != NotifyCollectionChangedAction.Add)
      {
        return;
      }

      PivotGridField field = e.NewItems.OfType<PivotGridField>().FirstOrDefault();

      if (field is null)
      {
        return;
      }

      // No prompt when Fields already holds this same field marked not visible.
      if (Fields.Any( f => !f.Visible && Equals( f, field ) ))
      {
        return;
      }

      // Yes removes the field from the grid entirely. No leaves it in the hidden list.
      var result = UiMessageBox.Show( "Czy usunąć wybrane pole? Tak - Usuń, Nie - Ukryj", "Czy usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Question );

      if (result == MessageBoxResult.Yes)
      {
        Fields.Remove( field );
      }
    }
    #endregion

    #region GetFieldDataType
    /// <summary>
    /// Unbound fields get their CLR type from the unbound column type. Bound fields resolve the
    /// binding path on objType, through FeatureHelper for feature bindings or by walking nested
    /// properties otherwise.
    /// </summary>
    protected internal virtual Type GetFieldDataType( Type objType, PivotGridField field )
    {
      if (field.UnboundType != FieldUnboundColumnType.Bound)
      {
        return GetUnboundColumnDataType( field.UnboundType );
      }
      return UiHelper.IsFeatureBinding( field.FieldName ) ? FeatureHelper.GetPropertyTypeByName( field.FieldName, objType ) : UiControlCore.GetNestedPropertyType( field.FieldName, objType );
    }

    /// <summary>
    /// Object, Bound and any other value all map to typeof(object).
    /// </summary>
    protected static Type GetUnboundColumnDataType( FieldUnboundColumnType unboundType )
    {
      switch (unboundType)
      {
        case FieldUnboundColumnType.Boolean:
          return typeof( bool );
        case FieldUnboundColumnType.DateTime:
          return typeof( DateTime );
        case FieldUnboundColumnType.Integer:
          return typeof( int );
        case FieldUnboundColumnType.Decimal:
          return typeof( decimal );
        case FieldUnboundColumnType.String:
          return typeof( string );
        default:
          return typeof( object );
      }
    }
    #endregion

    #region PivotCaption
    /// <summary>
    /// Inside a tab container the tab's text names the pivot; otherwise the template caption does.
    /// It is used in the settings window title.
    /// </summary>
    string PivotCaption
    {
      get
      {
        Core.UiContainerType containerType = UiPivotTemplate.Container.ContainerType;
        return containerType == UiContainerType.DynamicTabItem || containerType == UiContainerType.TabItem ? UiPivotTemplate.Container.Text : UiPivotTemplate.Caption;
      }
    }
    #endregion

    #region LoadBars
    /// <summary>
    /// Adds the bars in a fixed order: the view-properties menu entries, export, a separator, the
    /// base bars, another separator, expand/collapse, the chart controls, print, and then the
    /// prefilters.
    /// </summary>
    public override void LoadBars()
    {
      if (CanModifyView)
      {
        // The factory is called once per menu, so each of the three header menus gets its own
        // button instance.
        Func<BarButtonItem> func = () => UiBarManager.CreateButton( "Właściwości widoku", CategoryName,
                                                                     () => UiViewUserControl.ShowSettingsWindow( _pivotFieldChooser, "Właściwości widoku " + PivotCaption ), "columnChooser", null, null, false );
        PivotGrid.HeaderAreaMenuCustomizations.Add( func() );
        PivotGrid.FieldValueMenuCustomizations.Add( func() );
        PivotGrid.HeaderMenuCustomizations.Add( func() );
      }

      if (UiPivotGridTemplate.AllowExportToExcel)
      {
        UiBarManager.AddButton( "Eksportuj", CategoryName, ExportToExcel, "excelExport", "Eksportuje aktualny widok do arkusza Excel" );
      }
      UiBarManager.AddSeparator( "Operacje użytkownika" );

      base.LoadBars();

      UiBarManager.AddSeparator( "Operacje użytkownika" );

      if (!IsPreviewMode)
      {
        UiBarManager.AddButton( "Rozwiń", CategoryName, () =>
        {
          PivotGrid.ExpandAllRows();
          // Recording the state lets SaveView persist it and SetItemSource reapply it on the next
          // load.
          UiPivotTemplate.AllRowsExpanded = true;
        }, "treeListExpand", "Rozwiń wszystko" );
        UiBarManager.AddButton( "Zwiń", CategoryName, () =>
        {
          PivotGrid.CollapseAllRows();
          UiPivotTemplate.AllRowsExpanded = false;
        }, "treeListCollapse", "Zwiń wszystko" );
      }

      LoadChartBar();

      // Printing needs both the template flag and read access to PrintForms for the logged-in
      // user.
      if (UiPivotGridTemplate.AllowPrint && Session.LoggedUser.HasAccess( SystemPermission.PrintForms, AccessRights.Read ))
      {
        UiBarManager.AddButton( "Drukuj", CategoryName, Print, "print" );
      }

      if (!_isDesignMode)
      {
        CreatePreFilters();
      }
    }

    /// <summary>
    /// The combo box lists ChartFactory.SeriesTypes by display text, with the type as value, and
    /// its EditValue is bound to ChartDiagram.
    /// </summary>
    void LoadChartBar()
    {
      _chartTypesBarItem = new BarEditItem
                           {
                             EditSettings = new ComboBoxEditSettings
                                            {
                                              ItemsSource = ChartFactory.SeriesTypes, DisplayMember = "Value.DisplayText", ValueMember = "Key", IsTextEditable = false
                                            },
                             Name = StringExtension.GetUniqueName( "Wykres" )
                           };
      _chartTypesBarItem.SetBinding( BarEditItem.EditValueProperty, new Binding { Source = this, Path = new PropertyPath( "ChartDiagram" ) } );

      if (!IsPreviewMode)
      {
        // The check button toggles ChartVisible. Preview mode gets no toggle.
        _showChartBarButtonItem = UiBarManager.AddCheckButton( "Wykres", CategoryName, () => ChartVisible = !ChartVisible, "chart", "Pokaż/ukryj wykres" );
      }
      UiBarManager.Items.Add( _chartTypesBarItem );

      // The combo box is linked only into a bar with this exact caption. Without one it is
      // registered but shown nowhere.
      BarItemLinkHolderBase operationsBar = UiBarManager.Bars.FirstOrDefault( b => b.Caption == "Operacje użytkownika" );
      operationsBar?.ItemLinks.Add( new BarEditItemLink { BarItemName = _chartTypesBarItem.Name, BarItemDisplayMode = BarItemDisplayMode.Default } );
    }

    public virtual void CreatePreFilters()
    {
      UiPreFilters.CreatePreFilters( this );
    }

    /// <summary>
    /// The options dialog comes first, and cancelling it stops here. The preview uses a printable
    /// copy of the grid and the template's PageSetup.
    /// </summary>
    void Print()
    {
      var options = new PivotGridPrintOptionsWindow( this ) { Title = "Opcje podglądu", ButOkText = "Podgląd" };

      if (options.ShowDialog() != true)
      {
        return;
      }

      PrintHelper.ShowPrintPreviewDialog( CreatePrintableControl( PivotGrid ), UiPivotGridTemplate.PageSetup, Window as Window );
    }
    #endregion

    #region CreatePivotGrid
    /// <summary>
    /// Builds and configures the grid from the template and creates its fields. It returns the grid
    /// so CreateContentGrid can place it.
    /// </summary>
    public UIElement CreateUiPivotGrid()
    {
      PivotGrid = UiControlCore.CreateUiControl<PrintablePivotGrid>( UiPivotGridTemplate, DataContext );
      PivotGrid.UiPivotControl = this;
      PivotGrid.Tag = UiPivotGridTemplate;
      PivotGrid.Name = "pivotGrid";
      PivotGrid.ShowBorder = false;
      PivotGrid.RowTreeWidth = UiPivotGridTemplate.RowTreeWidth;
      PivotGrid.RowTreeHeight = UiPivotGridTemplate.RowTreeHeight;
      PivotGrid.RowTreeOffset = UiPivotGridTemplate.RowTreeOffset;
      // Totals locations are copied by enum name. If TryParse fails, the grid gets the enum's
      // default value.
      Enum.TryParse( UiPivotGridTemplate.FieldRowTotalsLocation.ToString(), out FieldRowTotalsLocation rowTotalsLocation );
      PivotGrid.RowTotalsLocation = rowTotalsLocation;
      Enum.TryParse( UiPivotGridTemplate.FieldColumnTotalsLocation.ToString(), out FieldColumnTotalsLocation columnTotalsLocation );
      PivotGrid.ColumnTotalsLocation = columnTotalsLocation;
      PivotGrid.CellSelectionChanged += PivotGridOnCellSelectionChanged;
      PivotGrid.AllowPrefilter = CanModifyView;
      // Parses the template's own name into UiFieldUnboundExpressionMode and then casts by numeric
      // value, so the two enums must share numbering.
      PivotGrid.DataFieldUnboundExpressionMode = (UnboundExpressionMode)Enum.Parse( typeof( UiFieldUnboundExpressionMode ), UiPivotGridTemplate.FieldUnboundExpressionMode.ToString() );
      // Columns of the grid's default view take priority over the template's Fields. Fields
      // without property permission are skipped by CreatePivotGridField.
      var fields = (UiGrid.DefaultView?.Columns.Cast<Field>() ?? UiPivotGridTemplate.Fields);
      foreach (Field uiField in fields)
      {
        CreatePivotGridField( uiField );
      }

      // Runs after every field exists, because sort-by links are resolved by name among the
      // created fields.
      SetSortByFields();

      PivotGrid.ShowColumnGrandTotals = UiPivotGridTemplate.ShowColumnGrandTotals;
      PivotGrid.ShowColumnTotals = UiPivotGridTemplate.ShowColumnTotals;
      PivotGrid.ShowRowTotals = UiPivotGridTemplate.ShowRowTotals;
      PivotGrid.ShowRowGrandTotals = UiPivotGridTemplate.ShowRowGrandTotals;
      PivotGrid.PrefilterString = UiPivotGridTemplate.PivotFilter;
      PivotGrid.CopyToClipboardWithFieldValues = true;
      PivotGrid.FixedRowHeaders = UiPivotGridTemplate.FixedRowHeaders;
      PivotGrid.ShowOnlyAvailableFilterItems = UiPivotGridTemplate.FilterInteractionMode == FilterInteractionMode.Simple;
      SetPrintProperties();
      return PivotGrid;
    }

    /// <summary>
    /// Each print setter writes to both the grid and the template, so choices made in the options
    /// window survive SaveView.
    /// </summary>
    public bool PrintColumnHeaders
    {
      get { return PivotGridControl.PrintColumnHeaders; }
      set { PivotGridControl.PrintColumnHeaders = value;
        UiPivotGridTemplate.PrintColumnHeaders = value;
      }
    }

    public bool PrintRowHeaders
    {
      get { return PivotGridControl.PrintRowHeaders; }
      set { PivotGridControl.PrintRowHeaders = value;
        UiPivotGridTemplate.PrintRowHeaders = value;

      }
    }

    public bool PrintDataHeaders
    {
      get { return PivotGridControl.PrintDataHeaders; }
      set { PivotGridControl.PrintDataHeaders = value;
        UiPivotGridTemplate.PrintDataHeaders = value;

      }
    }

    public bool PrintFilterHeaders
    {
      get { return PivotGridControl.PrintFilterHeaders; }
      set { PivotGridControl.PrintFilterHeaders = value;
        UiPivotGridTemplate.PrintFilterHeaders = value;

      }
    }

    public bool PrintHeadersOnEveryPage
    {
      get { return PivotGridControl.PrintHeadersOnEveryPage; }
      set { PivotGridControl.PrintHeadersOnEveryPage = value;
        UiPivotGridTemplate.PrintHeadersOnEveryPage = value;
        
      }
    }

    public bool PrintHorzLines
    {
      get { return PivotGridControl.PrintHorzLines; }
      set { PivotGridControl.PrintHorzLines = value;
        UiPivotGridTemplate.PrintHorzLines = value;
      }
    }

    public bool PrintVertLines
    {
      get { return PivotGridControl.PrintVertLines; }
      set { PivotGridControl.PrintVertLines = value;
        UiPivotGridTemplate.PrintVertLines = value;
      }
    }

    public bool PrintUnusedFilterFields
    {
      get { return PivotGridControl.PrintUnusedFilterFields; }
      set { PivotGridControl.PrintUnusedFilterFields = value;
        UiPivotGridTemplate.PrintUnusedFilterFields = value;
      }
    }

    /// <summary>
    /// Reads and writes the always-show-zero flag on the Y axis range. It is false when the diagram
    /// is not an XYDiagram2D, and the setter then changes nothing and raises no notification.
    /// </summary>
    public bool ChartDiagramShowZeroLevel
    {
      get
      {
        var diagram2D = ChartDiagram2D;
        return diagram2D != null && AxisY2D.GetAlwaysShowZeroLevel(diagram2D.AxisY.ActualVisualRange);
      }
      set
      {
        var diagram2D = ChartDiagram2D;
        if (diagram2D != null)
        {
          AxisY2D.SetAlwaysShowZeroLevel(diagram2D.AxisY.ActualVisualRange, value);
          UiPivotGridTemplate.Chart.ShowZeroLevel = value;
          OnPropertyChanged("ChartDiagramShowZeroLevel");
          
        }
      }
    }
    #endregion

    #region ChartDiagram2D
    public XYDiagram2D ChartDiagram2D
    {
      get { return ChartControl.Diagram as XYDiagram2D; }
    }
    #endregion

    #region PrintColumnsFilters
    /// <summary>
    /// Example: a Region field filtered to A and B plus a Year field filtered to one value gives
    /// "Region=A, B; Year=…". It is empty when no field is filtered.
    /// </summary>
    public string PrintColumnsFiltersText
    {
      get
      {
        return string.Join( "; ", Fields.Where( f => f.IsFiltered ).Select( f => f.Caption + "=" + string.Join( ", ", f.FilterValues.Values ) ) );
      }
    }
    #endregion

    #region SetPrintProperties
    /// <summary>
    /// Template-to-grid counterpart of the Print* setters, applied once when the grid is created.
    /// </summary>
    void SetPrintProperties()
    {
      PivotGridControl.PrintColumnHeaders = UiPivotGridTemplate.PrintColumnHeaders;
      PivotGridControl.PrintRowHeaders = UiPivotGridTemplate.PrintRowHeaders;
      PivotGridControl.PrintDataHeaders = UiPivotGridTemplate.PrintDataHeaders;
      PivotGridControl.PrintFilterHeaders = UiPivotGridTemplate.PrintFilterHeaders;
      PivotGridControl.PrintHeadersOnEveryPage = UiPivotGridTemplate.PrintHeadersOnEveryPage;
      PivotGridControl.PrintHorzLines = UiPivotGridTemplate.PrintHorzLines;
      PivotGridControl.PrintVertLines = UiPivotGridTemplate.PrintVertLines;
      PivotGridControl.PrintUnusedFilterFields = UiPivotGridTemplate.PrintUnusedFilterFields;
    }
    #endregion

    #region CreateChartControl
    /// <summary>
    /// Needs PivotGrid to exist already, because it sets the grid's Chart* options.
    /// CreateContentGrid therefore calls it after CreateUiPivotGrid.
    /// </summary>
    ChartControl CreateChartControl()
    {
      UiChart uiChart = UiPivotGridTemplate.Chart;
      ChartControl = UiControlCore.CreateUiControl<ChartControl>( uiChart, DataContext );
      ChartControl.Legend = new Legend
                            {
                              ReverseItems = true,
                              MarkerMode = LegendMarkerMode.CheckBoxAndMarker,
                              Visibility = uiChart.ShowLegend ? Visibility.Visible : Visibility.Collapsed
                            };

      PivotGrid.ChartProvideDataByColumns = uiChart.ProvideDataByColumns;
      PivotGrid.ChartSelectionOnly = uiChart.SelectionOnly;
      // The template's row-totals flag feeds column grand totals and vice versa. SaveChart maps
      // them back the same crossed way, so a save-and-load round trip keeps them.
      PivotGrid.ChartProvideColumnGrandTotals = uiChart.ShowChartRowTotals;
      PivotGrid.ChartProvideRowGrandTotals = uiChart.ShowChartColumnTotals;

      ChartControl.ContextMenu = CreateChartContextMenu();
      
      return ChartControl;
    }

    /// <summary>
    /// Each checkable item is bound straight to a chart, grid or control property, so no click
    /// handlers are needed except for the copy item.
    /// </summary>
    ContextMenu CreateChartContextMenu()
    {
      var contextMenu = new ContextMenu();

      var miShowAll = new MenuItem { Header = "Pokazuj etykiety wartości", IsCheckable = true };
      miShowAll.SetBinding( MenuItem.IsCheckedProperty, new Binding( "Diagram.SeriesTemplate.Label.Visible" ) { Source = ChartControl } );
      contextMenu.Items.Add( miShowAll );

      var miSelOnly = new MenuItem { Header = "Tylko dla zaznaczonych", IsCheckable = true };
      miSelOnly.SetBinding( MenuItem.IsCheckedProperty, new Binding( "ChartSelectionOnly" ) { Source = PivotGridControl } );
      contextMenu.Items.Add( miSelOnly );

      var miProvideDataByColumns = new MenuItem { Header = "Serie na podstawie kolumn", IsCheckable = true };
      miProvideDataByColumns.SetBinding( MenuItem.IsCheckedProperty, new Binding( "ChartProvideDataByColumns" ) { Source = PivotGridControl } );
      contextMenu.Items.Add( miProvideDataByColumns );

      var miShowLegend = new MenuItem { Header = "Pokaż legendę", IsCheckable = true };
      // The converter maps Visibility to the check state, so unchecking collapses the legend.
      miShowLegend.SetBinding( MenuItem.IsCheckedProperty, new Binding( "Legend.Visibility" ) { Source = ChartControl, Converter = UiBooleanToVisibilityConverter.Instance } );
      contextMenu.Items.Add( miShowLegend );

      var miAutoFit = new MenuItem { Header = "Automatyczne dopasowanie", IsCheckable = true };
      // Checked means the zero level is not forced, which is the inverse of
      // ChartDiagramShowZeroLevel.
      miAutoFit.SetBinding( MenuItem.IsCheckedProperty, new Binding( "ChartDiagramShowZeroLevel" ) { Source = this, Converter = InverseBooleanConverter.Instance } );
      // Enabled only while an XY 2D diagram exists. This relies on the ChartDiagram2D notification
      // raised by SetChartShowZeroLevel.
      miAutoFit.SetBinding( IsEnabledProperty, new Binding( "ChartDiagram2D" ) { Source = this, Converter = NullToBooleanConverter.Instance } );
      
      contextMenu.Items.Add( miAutoFit );

      var miCopyToClipboard = new MenuItem { Header = "Kopiuj do schowka" };
      miCopyToClipboard.Click += CbCopyToClipboardOnClick;
      contextMenu.Items.Add( miCopyToClipboard );

      return contextMenu;
    }

    /// <summary>
    /// Renders the chart at three times its size and DPI, so the image keeps its logical size at
    /// higher detail. Example: 400.7 by 300 units truncates to 400, giving 1200 by 900 pixels at
    /// 288 DPI.
    /// </summary>
    void CbCopyToClipboardOnClick( object sender, RoutedEventArgs routedEventArgs )
    {
      var vb = new VisualBrush( ChartControl );
      var drawingVisual = new DrawingVisual();
      DrawingContext context = drawingVisual.RenderOpen();
      context.DrawRectangle( vb, null, new Rect( 0.0, 0.0, ChartControl.ActualWidth, ChartControl.ActualHeight ) );
      context.Close();
      var bmp = new RenderTargetBitmap( (int)ChartControl.ActualWidth * 3, (int)ChartControl.ActualHeight * 3, 96 * 3, 96 * 3, PixelFormats.Pbgra32 );
      bmp.Render( drawingVisual );

      Clipboard.SetImage( BitmapFrame.Create( bmp ) );
    }
    #endregion

    #region ChartControlOnBoundDataChanged
    /// <summary>
    /// After each data rebind, simple 2D and 3D diagrams are passed to ChartFactory.ConfigurePie.
    /// </summary>
    void ChartControlOnBoundDataChanged( object sender, RoutedEventArgs routedEventArgs )
    {      
      if (ChartControl.Diagram is SimpleDiagram2D)
      {
        ChartFactory.ConfigurePie( ChartControl );
      }

      if (ChartControl.Diagram is SimpleDiagram3D)
      {
        ChartFactory.ConfigurePie( ChartControl );
      }
    }
    #endregion

    #region PivotGridOnCellSelectionChanged
    /// <summary>
    /// Lets the summary bar recompute SummaryBarText for the new selection.
    /// </summary>
    void PivotGridOnCellSelectionChanged( object sender, RoutedEventArgs e )
    {
      UpdateSummaryBarContent();
    }
    #endregion

    #region SetItemSource
    /// <summary>
    /// Derives ItemType from the element type of the data source, or null without data.
    /// CreatePivotGridField checks permissions against this type, so only fields created afterwards
    /// are filtered by it.
    /// </summary>
    protected internal virtual void SetItemSource()
    {
      object dataSource = PivotGridControl.DataSource;
      ItemType = dataSource != null ? UiHelper.GetGenericObjectType( dataSource ) : null;

      _pivotFieldChooser = new PivotFieldChooserControl( this );

      if (!UiPivotGridTemplate.AllRowsExpanded)
      {
        PivotGrid.CollapseAllRows();
      }
      // Runs after the collapse, so the saved widths apply to the layout the user will see.
      SetColumnsWidths();
    }
    #endregion

    /// <summary>
    /// Applies ColumnsWidths[i] to the i-th last-level column item, in the order SaveColumnsWidths
    /// wrote them. Missing items are skipped, and columns beyond the list keep their widths.
    /// </summary>
    void SetColumnsWidths()
    {
      PivotVisualItems visualItems = DevExpress.Xpf.PivotGrid.PivotGridControl.GetData( PivotGrid ).VisualItems;
      for (var i = 0; i < UiPivotGridTemplate.ColumnsWidths.Count; i++)
      {
        PivotFieldValueItem lastLevelItem = visualItems.GetLastLevelItem( true, i );
        if (lastLevelItem != null)
        {
          Size itemSize = visualItems.CellSizeProvider.GetLastLevelItemSize( lastLevelItem );
          itemSize.Width = UiPivotGridTemplate.ColumnsWidths[i];
          visualItems.CellSizeProvider.SetItemSize( lastLevelItem, itemSize );
        }
      }
    }


    /// <summary>
    /// Walks the template's Fields, not the default view's columns. A link is set only when both
    /// the field and its sort-by field are found by Name.
    /// </summary>
    void SetSortByFields()
    {
      foreach (Field uiField in UiPivotGridTemplate.Fields)
      {
        PivotGridField pivotField = Fields.FirstOrDefault( f => f.Name == uiField.Name );

        if (pivotField != null && !string.IsNullOrEmpty( uiField.SortByField ))
        {
          PivotGridField sortByField = Fields.FirstOrDefault( f => f.Name == uiField.SortByField );

          if (sortByField != null)
          {
            pivotField.SortByField = sortByField;
          }
        }
      }
    }

    #region ReloadData
    public void ReloadData()
    {
      PivotGrid.ReloadData();
    }
    #endregion

    #region ExportToExcel
    void ExportToExcel()
    {
      var options = new PivotGridPrintOptionsWindow( this );

      if (options.ShowDialog() != true)
      {
        return;
      }

      ExportToExcel( CreatePrintableControl( PivotGrid ) );
    }
    #endregion

    #region SaveView
    /// <summary>
    /// Refreshes the template from the grid before saving, so the saved template reflects the
    /// current layout.
    /// </summary>
    public override void SaveView()
    {
      SetUiTemplateProperties();
      SaveTemplate();
    }

    /// <summary>
    /// Rebuilds the template's field list from the grid in AreaIndex order. Totals, prefilter,
    /// column widths and chart options are copied along with it.
    /// </summary>
    public override void SetUiTemplateProperties()
    {
      base.SetUiTemplateProperties();

      // OrderBy is stable. Fields from different areas that share an AreaIndex keep their
      // collection order, for example row 0, data 0, then column 1. It is evaluated lazily in the
      // loop below, after Clear.
      IOrderedEnumerable<PivotGridField> pivotFields = Fields.OrderBy( c => c.AreaIndex );

      UiPivotGridTemplate.Fields.Clear();

      UiPivotGridTemplate.ShowColumnTotals = PivotGrid.ShowColumnTotals;
      UiPivotGridTemplate.ShowColumnGrandTotals = PivotGrid.ShowColumnGrandTotals;
      UiPivotGridTemplate.ShowRowTotals = PivotGrid.ShowRowTotals;
      UiPivotGridTemplate.ShowRowGrandTotals = PivotGrid.ShowRowGrandTotals;
      UiPivotGridTemplate.RowTreeWidth = PivotGrid.RowTreeWidth;
      UiPivotGridTemplate.RowTreeHeight = PivotGrid.RowTreeHeight;
      UiPivotGridTemplate.RowTreeOffset = PivotGrid.RowTreeOffset;
      // Enum.Parse throws unless the grid's enum names also exist in the matching Ui enums.
      UiPivotGridTemplate.FieldRowTotalsLocation = (Core.UiFieldRowTotalsLocation)Enum.Parse( typeof( Core.UiFieldRowTotalsLocation ), PivotGrid.RowTotalsLocation.ToString() );
      UiPivotGridTemplate.FieldColumnTotalsLocation = (Core.UiFieldColumnTotalsLocation)Enum.Parse( typeof( Core.UiFieldColumnTotalsLocation ), PivotGrid.ColumnTotalsLocation.ToString() );
      UiPivotGridTemplate.FieldUnboundExpressionMode = (Core.UiFieldUnboundExpressionMode)Enum.Parse( typeof( Core.UiFieldUnboundExpressionMode ), PivotGrid.DataFieldUnboundExpressionMode.ToString() );

      // Every grid field must be a LazyFilterPivotGridField, as CreatePivotGridField produces; the
      // cast throws otherwise.
      foreach (LazyFilterPivotGridField field in pivotFields.Cast<LazyFilterPivotGridField>())
      {
        Field uiField = SetFieldProperties( field );
        UiPivotGridTemplate.Fields.Add( uiField );
      }

      UiPivotGridTemplate.PivotFilter = PivotGrid.PrefilterString;

      SaveColumnsWidths();
      SaveChart();
    }

    /// <summary>
    /// Reuses the Field the grid field was built from, so its other settings survive, and
    /// overwrites its layout values. The same instance may therefore be shared by the template and
    /// views. With setFilters false, existing filters are cleared and none are written.
    /// </summary>
    Field SetFieldProperties( LazyFilterPivotGridField pivotField, bool setFilters = true )
    {
      Field uiField = pivotField.UiField ?? new Field();

      uiField.AreaIndex = pivotField.AreaIndex;
      uiField.Text = pivotField.Caption;
      uiField.Name = pivotField.Name;
      uiField.Binding = pivotField.FieldName;
      uiField.SortOrder = (UiSortOrder)Enum.Parse( typeof( UiSortOrder ), pivotField.SortOrder.ToString() );
      uiField.GroupInterval = (UiGroupInterval)Enum.Parse( typeof( UiGroupInterval ), pivotField.GroupInterval.ToString() );
      uiField.AllowedAreas = pivotField.AllowedAreas;
      uiField.Area = (UiFieldArea)Enum.Parse( typeof( UiFieldArea ), pivotField.Area.ToString() );
      uiField.FormatString = pivotField.CellFormat;
      uiField.SortByField = pivotField.SortByField?.Name;
      uiField.SummaryType = pivotField.SummaryType.ToString();
      uiField.SummaryDisplayType = pivotField.SummaryDisplayType.ToString();
      uiField.Width = pivotField.Width;
      uiField.Height = pivotField.Height;
      uiField.IsHidden = !pivotField.Visible;
      uiField.ShowTotals = pivotField.ShowTotals;

      uiField.Filters.Clear();

      if (setFilters && pivotField.FilterValues.HasFilter)
      {
        SetFieldFilter( uiField, pivotField );
      }

      SaveUnboundParameters( uiField, pivotField );
      return uiField;
    }

    /// <summary>
    /// Stores the included values when there are any, otherwise the excluded ones. Each value is
    /// kept as text plus its type's FullName, and CreatePivotGridField parses them back.
    /// </summary>
    static void SetFieldFilter( Field uiField, PivotGridField pivotGridField )
    {
      uiField.FilterType = pivotGridField.FilterValues.ValuesIncluded.Any() ? PivotFilterType.Included : PivotFilterType.Excluded;

      foreach (object val in uiField.FilterType == PivotFilterType.Included ? pivotGridField.FilterValues.ValuesIncluded : pivotGridField.FilterValues.ValuesExcluded)
      {
        Type valueType = val.GetType();
        if (valueType == typeof( DateTime ))
        {
          // A DateTime is stored as its tick count, and CreatePivotGridField rebuilds the date
          // from those ticks.
          var filter = new PivotFilter( ((DateTime)val).Ticks.ToString(), valueType.FullName );
          uiField.Filters.Add( filter );
        }
        else
        {
          var filter = new PivotFilter( val.ToString(), valueType.FullName );
          uiField.Filters.Add( filter );
        }
      }
    }

    /// <summary>
    /// Records the chart state that ChartVisible and CreateChartControl read back on the next load.
    /// SeriesType is the type's short Name, which ChartVisible matches by Name.
    /// </summary>
    void SaveChart()
    {
      UiChart uiChart = UiPivotGridTemplate.Chart;
      uiChart.Visible = ChartVisible;
      uiChart.ProvideDataByColumns = PivotGrid.ChartProvideDataByColumns;
      uiChart.SelectionOnly = PivotGrid.ChartSelectionOnly;
      uiChart.SeriesType = ChartDiagram.Name;
      uiChart.ShowLegend = ChartControl.Legend.Visibility == Visibility.Visible;

      Diagram diagram = ChartControl.Diagram;

      if (diagram != null)
      {
        uiChart.ShowPointLabels = diagram.SeriesTemplate.LabelsVisibility;
      }

      uiChart.ShowChartRowTotals = PivotGrid.ChartProvideColumnGrandTotals;
      uiChart.ShowChartColumnTotals = PivotGrid.ChartProvideRowGrandTotals;
    }

    /// <summary>
    /// Replaces the saved list with the current last-level column widths, truncated to whole units.
    /// </summary>
    void SaveColumnsWidths()
    {
      PivotVisualItems visualItems = DevExpress.Xpf.PivotGrid.PivotGridControl.GetData( PivotGrid ).VisualItems;
      UiPivotGridTemplate.ColumnsWidths.Clear();
      for (var i = 0; i < visualItems.GetLastLevelItemCount( true ); i++)
      {
        PivotFieldValueItem lastLevelItem = visualItems.GetLastLevelItem( true, i );
        if (lastLevelItem != null)
        {
          Size itemSize = visualItems.CellSizeProvider.GetLastLevelItemSize( lastLevelItem );
          UiPivotGridTemplate.ColumnsWidths.Add( (int)itemSize.Width );
        }
      }
    }

    /// <summary>
    /// UnboundType is written only when an expression exists. Otherwise a reused Field keeps its
    /// earlier UnboundType.
    /// </summary>
    void SaveUnboundParameters( Field field, PivotGridField pivotGridField )
    {
      field.UnboundExpression = pivotGridField.UnboundExpression;
      if (string.IsNullOrEmpty( pivotGridField.UnboundExpression )) return;
      field.UnboundType = pivotGridField.UnboundType.ToString();
    }

    /// <summary>
    /// Notifies listeners only when hosted in a window and the save succeeded.
    /// </summary>
    public void SaveTemplate()
    {
      bool saved = TemplateHelper.SaveUserTemplate( UiPivotGridTemplate.Container, UiPivotGridTemplate.ViewName, ParentForm );
      if (IsWindowHost && saved)
      {
        OnViewChangesSaved();
      }
    }
    #endregion

    #region SetDataSource
    /// <summary>
    /// Wraps the assignment in update and init batches so the grid can defer recalculating until
    /// both have ended.
    /// </summary>
    protected override void SetDataSource( System.Collections.IList dataSource )
    {
      PivotGrid.BeginUpdate();
      PivotGrid.BeginInit();
      PivotGrid.DataSource = dataSource;
      PivotGrid.EndInit();
      PivotGrid.EndUpdate();
    }
    #endregion

    #region CreatePivotGridField
    /// <summary>
    /// Returns null, and adds nothing, when the bound property has no rights for ItemType outside
    /// design mode. Callers test for null before adding the Field to the template. Each created
    /// field is added to the grid and watched for changes.
    /// </summary>
    public LazyFilterPivotGridField CreatePivotGridField( Field field )
    {
      if (!_isDesignMode && ItemType != null && !string.IsNullOrEmpty( field.Binding ))
      {
        PropertyRights permission = PropertyPermission.Get( ItemType, field.Binding );
        if (permission == PropertyRights.None)
        {
          return null;
        }
      }

      var pivotField = new LazyFilterPivotGridField( field );

      if (UiPivotGridTemplate.AllowCellEditing)
      {
        pivotField.CellTemplate = ResourceHelper.PivotGridCellTemplate;
      }

      if (field.IsImage)
      {
        pivotField.ValueTemplate = ResourceHelper.PivotGridCellImageTemplate;
      }

      // If the saved text does not parse, the field keeps its default summary type.
      if (Enum.TryParse( field.SummaryType, out FieldSummaryType summaryType ))
      {
        pivotField.SummaryType = summaryType;
      }

      if (!string.IsNullOrEmpty( field.UnboundExpression ))
      {
        pivotField.UnboundExpression = field.UnboundExpression;
        pivotField.AllowUnboundExpressionEditor = CanModifyView;
        // An unknown or empty unbound type name falls back to Object.
        pivotField.UnboundType = Enum.TryParse( field.UnboundType, out FieldUnboundColumnType ubType ) ? ubType : FieldUnboundColumnType.Object;
      }

      if (Enum.TryParse( field.SummaryDisplayType, out FieldSummaryDisplayType summaryDisplayType ))
      {
        pivotField.SummaryDisplayType = summaryDisplayType;
      }

      if (field.Filters.Any())
      {
        // Filter type is parsed by name, and the default is used if parsing fails.
        Enum.TryParse( field.FilterType.ToString(), out FieldFilterType filterType );
        pivotField.FilterValues.FilterType = filterType;

        foreach (PivotFilter filter in field.Filters)
        {
          // Each saved value is converted back to the type named when SetFieldFilter stored it.
          Type type = UiHelper.ResolveType( filter.Type );
          if (type == typeof( DateTime ))
          {
            object ticks = TypeHelper.ChangeType( filter.Value, typeof( long ), null );
            var dateVal = new DateTime( (long)ticks );
            pivotField.FilterValues.Add( dateVal );
          }
          else
          {
            // Non-date values use ChangeTypeOrDefault, so a value that fails to convert adds the
            // type's default instead.
            object val = TypeHelper.ChangeTypeOrDefault( filter.Value, type );
            pivotField.FilterValues.Add( val );
          }
        }
      }

      PivotGrid.Fields.Add( pivotField );
      AddFieldPropertyChangeEvents( pivotField );
      return pivotField;
    }
    #endregion

    #region Events settings
    /// <summary>
    /// Any change to these grid properties marks the view as changed.
    /// RemovePivotPropertyChangeEvents detaches the same set on Dispose.
    /// </summary>
    void AddPivotPropertyChangeEvents()
    {
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowColumnTotalsProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowRowTotalsProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowColumnGrandTotalsProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowRowGrandTotalsProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ColumnTotalsLocationProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.RowTotalsLocationProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.DataFieldUnboundExpressionModeProperty, typeof( PivotGridControl ) ).AddValueChanged( PivotGrid, OnPivotPropertyChange );
    }

    void RemovePivotPropertyChangeEvents()
    {
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowColumnTotalsProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowRowTotalsProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowColumnGrandTotalsProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ShowRowGrandTotalsProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.ColumnTotalsLocationProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.RowTotalsLocationProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridControl.DataFieldUnboundExpressionModeProperty, typeof( PivotGridControl ) ).RemoveValueChanged( PivotGrid, OnPivotPropertyChange );
    }

    void OnPivotPropertyChange( object sender, EventArgs e )
    {
      OnViewHasChanged();
    }

    /// <summary>
    /// Edits to these field properties mark the view as changed. The list must match
    /// RemoveFieldPropertyChangeEvents.
    /// </summary>
    void AddFieldPropertyChangeEvents( PivotGridField pivotField )
    {
      DependencyPropertyDescriptor.FromProperty( PivotGridField.CellFormatProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.GroupIntervalProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.SummaryDisplayTypeProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.SummaryTypeProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.VisibleProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.CaptionProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.WidthProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.AreaProperty, typeof( PivotGridField ) ).AddValueChanged( pivotField, OnFieldPropertyChange );
    }

    void RemoveFieldPropertyChangeEvents( PivotGridField pivotField )
    {
      DependencyPropertyDescriptor.FromProperty( PivotGridField.CellFormatProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.GroupIntervalProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.SummaryDisplayTypeProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.SummaryTypeProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.VisibleProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.CaptionProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.WidthProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
      DependencyPropertyDescriptor.FromProperty( PivotGridField.AreaProperty, typeof( PivotGridField ) ).RemoveValueChanged( pivotField, OnFieldPropertyChange );
    }

    void OnFieldPropertyChange( object sender, EventArgs e )
    {
      OnViewHasChanged();
    }
    #endregion

    #region CreateContentGrid
    /// <summary>
    /// Creates the pivot grid before the chart, because CreateChartControl configures the grid. The
    /// chart group is not added to _layout here; ChartVisible does that. In preview mode the pivot
    /// group is not added either.
    /// </summary>
    UiBarManager CreateContentGrid()
    {
      var grid = new Grid();
      grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );


      UIElement pivotGrid = CreateUiPivotGrid();

      var pivotLayout = new LayoutGroup();
      pivotLayout.Children.Add( pivotGrid );

      var chartContainer = new Grid();
      var chartControl = CreateChartControl();
      _chartLayout = new LayoutGroup();
      // A read-only text box in a transparent popup layered over the chart.
      var popup = new Popup
                  {
                    AllowsTransparency = true,
                    Child = new TextEdit { IsReadOnly = true }
                  };

      chartContainer.Children.Add( chartControl );
      LayoutControl.SetAllowVerticalSizing( _chartLayout, true );
      chartContainer.Children.Add( popup );

      _chartLayout.Children.Add( chartContainer );

      _layout = new LayoutControl
                {
                  AllowItemSizing = true,
                  StretchContentHorizontally = true,
                  StretchContentVertically = true,
                  Padding = new Thickness( 2 ),
                  Orientation = Orientation.Vertical,
                  Name = "layout"
                };

      if (!IsPreviewMode)
      {
        _layout.Children.Add( pivotLayout );
      }

      grid.Children.Add( _layout );

      // Reuses a bar manager that already exists and only replaces its child.
      if (UiBarManager is null)
      {
        UiBarManager = new UiBarManager();
      }

      UiBarManager.Child = grid;

      return UiBarManager;
    }

    public override UiBarManager GetBarManager()
    {
      return UiBarManager;
    }

    /// <summary>
    /// Offers every FieldUnboundColumnType name, including Bound and Object, as choices for unbound
    /// columns.
    /// </summary>
    public IEnumerable<string> GetUnboundNames()
    {
      return Enum.GetNames( typeof( FieldUnboundColumnType ) );
    }

    /// <summary>
    /// Creates a placeholder grid field that is not added to the template, so the expression editor
    /// has a field to work on.
    /// </summary>
    public DXFrameworkContentElement AddTempField()
    {
      _tmpField = CreatePivotGridField( new Field { Binding = "newTmpUnboundColumn" } );
      return _tmpField;
    }

    /// <summary>
    /// Builds the binding from the header's letters and digits. Example: "Net value %" becomes
    /// "Unbound_Netvalue". The Field is added to the template only when the grid accepted it.
    /// </summary>
    public void AddNewUnboundColumn( string fieldHeader, string expression, string unboundTypeName )
    {
      var field = new Field {
                              Text = fieldHeader,
                              Name = StringExtension.GetUniqueName("field"),
                              UnboundExpression = expression,
                              UnboundType = unboundTypeName,
                              Binding = "Unbound_" + new string( fieldHeader.Where( char.IsLetterOrDigit ).ToArray() ),
                              AllowedAreas = UiAllowedAreas.All
                            };
      if (CreatePivotGridField( field ) != null)
        UiPivotGridTemplate.Fields.Add( field );
    }

    public void RemoveTempField()
    {
      Fields.Remove( _tmpField );
    }

    /// <summary>
    /// Edits the given field, or the temp field when none is given. The expression is written back
    /// only when the dialog returns true.
    /// </summary>
    public void ShowUnboundExpressionEditor( Window owner, DXFrameworkContentElement field = null )
    {
      PivotGridField pivotField = (PivotGridField)field ?? _tmpField;

      var ctrl = new ExpressionEditorControl( pivotField.GetInternalField() );
      DialogClosedDelegate callBack = dialogResult =>
                                      {
                                        if (dialogResult.GetValueOrDefault())
                                        {
                                          pivotField.UnboundExpression = ctrl.Expression;
                                        }
                                      };
      ShowUnboundExpressionEditor( ctrl, callBack, owner );
    }

    public string GetTempFieldExpression()
    {
      return _tmpField?.UnboundExpression;
    }


    #endregion

    #region AllowFieldDrop
    /// <summary>
    /// Sets AllowDrop on both this control and the grid.
    /// </summary>
    public bool AllowFieldDrop
    {
      set { AllowDrop = PivotGridControl.AllowDrop = value; }
    }

    /// <summary>
    /// Accepts a drop only on the filter, row, data or column area and only when the payload is a
    /// Field. The new field takes the area under the cursor and the AreaIndex of the header it
    /// landed on.
    /// </summary>
    public void OnFieldChooserDrop( DragEventArgs e )
    {
      DropFieldInfo dropInfo = GetPivotHitInfo( e );

      if (dropInfo is null) return;

      if (dropInfo.DropArea != FieldArea.FilterArea && dropInfo.DropArea != FieldArea.RowArea && dropInfo.DropArea != FieldArea.DataArea && dropInfo.DropArea != FieldArea.ColumnArea)
      {
        return;
      }

      if (!(e.Data.GetData( typeof( Field ) ) is Field field))
      {
        return;
      }

      WaitWindow.BeginLongOperation( "Trwa dodawanie pola do widoku.", false );

      switch (dropInfo.DropArea)
      {
        case FieldArea.FilterArea:
          field.Area = UiFieldArea.FilterArea;
          break;
        case FieldArea.DataArea:
          field.Area = UiFieldArea.DataArea;
          break;
        case FieldArea.RowArea:
          field.Area = UiFieldArea.RowArea;
          break;
        case FieldArea.ColumnArea:
          field.Area = UiFieldArea.ColumnArea;
          break;
      }

      if (dropInfo.Field != null)
      {
        field.AreaIndex = dropInfo.Field.AreaIndex;
      }

      // The Field joins the template and the view is marked changed only if the grid created the
      // field.
      if (CreatePivotGridField( field ) != null)
      {
        UiPivotGridTemplate.Fields.Add( field );
        OnViewHasChanged();
      }

      WaitWindow.EndLongOperation();
    }

    /// <summary>
    /// Same area check as OnFieldChooserDrop, plus a non-empty Name. FieldChooserDoDragDrop leaves
    /// Name empty for collection-typed nodes, so those can never be dropped.
    /// </summary>
    public bool CanDrop( DragEventArgs e )
    {
      DropFieldInfo info = GetPivotHitInfo( e );

      if (info is null) return false;

      if (e.Data.GetData( typeof( Field ) ) is Field field)
      {
        if (info.DropArea == FieldArea.FilterArea || info.DropArea == FieldArea.RowArea || info.DropArea == FieldArea.DataArea || info.DropArea == FieldArea.ColumnArea)
        {
          return !String.IsNullOrEmpty( field.Name );
        }
      }

      return false;
    }

    /// <summary>
    /// Hit-tests at the point and stops at the first visual whose layout or visual ancestor is a
    /// FieldHeaders panel. It returns null if none is found.
    /// </summary>
    public FieldHeaders TryToFindFieldHeaders( UiPivotGridBaseControl pivotGridControl, Point point )
    {
      FieldHeaders fieldHeaders = null;

      VisualTreeHelper.HitTest( pivotGridControl, null, r =>
                                                        {
                                                          fieldHeaders = DevExpress.Xpf.Core.Native.LayoutHelper.FindLayoutOrVisualParentObject<FieldHeaders>( r.VisualHit as FrameworkElement );
                                                          if (fieldHeaders != null)
                                                            return HitTestResultBehavior.Stop;
                                                          return HitTestResultBehavior.Continue;
                                                        }, new PointHitTestParameters( point ) );

      return fieldHeaders;
    }

    /// <summary>
    /// A hit on a field header gives that field's area and the field itself. A hit inside a header
    /// panel gives the panel's area with no field. Anything else gives null.
    /// </summary>
    DropFieldInfo GetPivotHitInfo( DragEventArgs e )
    {
      Point position = e.GetPosition( this );

      HitTestResult hi = VisualTreeHelper.HitTest( this, position );

      FieldArea area;
      PivotGridField pivotField = FieldHeaderBase.GetField( hi.VisualHit );
      if (pivotField != null)
      {
        area = pivotField.Area;
      }
      else
      {
        FieldHeaders headers = TryToFindFieldHeaders( this, position );
        if (headers is null)
        {
          return null;
        }
        area = (FieldArea)headers.ActualArea;
      }
      return new DropFieldInfo( area, pivotField );
    }

    public Point GetPosition( DragEventArgs a )
    {
      return a.GetPosition( PivotGridControl );
    }

    /// <summary>
    /// Always returns a new Result and adds no field.
    /// </summary>
    public Result AddField( TreeViewItemEx selNode )
    {
      return new Result();
    }

    /// <summary>
    /// Starts a drag carrying a new Field built from the selected tree node. Strings count as
    /// non-collections, so they get a unique Name.
    /// </summary>
    public void FieldChooserDoDragDrop( TreeView tvObjTree )
    {
      string uniqueName = StringExtension.GetUniqueName("fld");
      if (!(tvObjTree.SelectedItem is TreeViewItemEx selObj))
      {
        return;
      }

      bool notGenerictype = !typeof( System.Collections.IEnumerable ).IsAssignableFrom( selObj.Type ) || typeof( string ).IsAssignableFrom( selObj.Type );

      // The caption is the header text before the first '['. Example: "Amount[decimal]" becomes
      // "Amount".
      var field = new Field
                  {
                    Name = notGenerictype ? uniqueName : "", Binding = selObj.Binding, Text = TreeViewHelper.GetHeaderText( (StackPanel)selObj.Header ).Split( '[' ).First(), AllowedAreas = UiAllowedAreas.All, Width = 120
                  };

      if (UiHelper.IsFloatType( selObj.Type ))
      {
        // Example: a default float precision of 2 gives format "n2".
        field.FormatString = string.Format( "n{0}", Core.WormUiModule.Settings.DefaultFloatPrecision );
      }

      DragDropHelper.DoDragDrop( tvObjTree, field, DragDropEffects.Move );
    }

    /// <summary>
    /// Keeps the text before the first line break and appends the drop area line. Example:
    /// "Amount\nObszar - Dane" keeps "Amount". A break at position 0 keeps the whole text.
    /// </summary>
    public string GetDragInfoText( string currentText, DragEventArgs a )
    {
      DropFieldInfo hi = GetPivotHitInfo( a );

      int nlIndex = currentText.IndexOf( '\n' );
      string leftPart = nlIndex > 0 ? currentText.Remove( nlIndex ) : currentText;
      return leftPart + "\nObszar - " + GetDropAreaText( hi?.DropArea );
    }

    /// <summary>
    /// A null area, or one outside the four drop areas, gets the fallback label.
    /// </summary>
    static string GetDropAreaText( FieldArea? dropArea )
    {
      if (dropArea.HasValue)
      {
        switch (dropArea.Value)
        {
          case FieldArea.ColumnArea:
            return "Kolumny";
          case FieldArea.RowArea:
            return "Wiersze";
          case FieldArea.DataArea:
            return "Dane";
          case FieldArea.FilterArea:
            return "Filtry";

        }
      }
      return "Niedostępne";
    }
    #endregion

    /// <summary>
    /// Detaches the grid watchers and the watchers of fields still in Fields. If the field chooser
    /// sits in a UiBaseWindow, that window stores its state and closes.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      RemovePivotPropertyChangeEvents();
      Fields.ForEach( RemoveFieldPropertyChangeEvents );

      if (!(_pivotFieldChooser?.Parent is UiBaseWindow fieldChooserWindow))
      {
        return;
      }

      fieldChooserWindow.State.Store();
      fieldChooserWindow.Close();
    }


    public void UnsubscribeDropEvents()
    {
    }

    public void SubscribeDropEvents()
    {
    }

    /// <summary>
    /// Rebuilds all grid fields from the given view's columns. The prefilter comes from
    /// UiGrid.DefaultView.
    /// </summary>
    protected override void SetDefaultView( UiGridView defaultView )
    {
      PivotGrid.Fields.Clear();
      PivotGrid.PrefilterString = UiGrid.DefaultView.GridFilter;
      foreach (Field uiField in defaultView.Columns.Cast<Field>())
      {
        CreatePivotGridField( uiField );
      }
    }

    /// <summary>
    /// Replaces the view's columns with the grid's current fields, reusing their Field objects. The
    /// grid prefilter is copied only when saveFilters is true.
    /// </summary>
    public override bool AddSubView( bool saveFilters, UiGridView uiGridView )
    {
      uiGridView.Columns.Clear();
      foreach (LazyFilterPivotGridField lazyField in Fields.Cast<LazyFilterPivotGridField>())
      {
        Field field = SetFieldProperties( lazyField, saveFilters );
        if (saveFilters)
        {
          uiGridView.GridFilter = PivotGrid.PrefilterString;
        }
        uiGridView.Columns.Add( field );
      }
      return true;
    }
	    #region IPropertyDropalbeControl Members

    /// <summary>
    /// The explicit interface events forward to this control's own routed drag and mouse events.
    /// </summary>
    event DragEventHandler IPropertyDropalbeControl.Drop
    {
      add { Drop += value; }
      remove { Drop -= value; }
    }

    event DragEventHandler IPropertyDropalbeControl.DragOver
    {
      add { DragOver += value; }
      remove { DragOver -= value; }
    }

    event DragEventHandler IPropertyDropalbeControl.DragLeave
    {
      add { DragLeave += value; }
      remove { DragLeave -= value; }
    }

    event DragEventHandler IPropertyDropalbeControl.DragEnter
    {
      add { DragEnter += value; }
      remove { DragEnter -= value; }
    }

    event System.Windows.Input.MouseButtonEventHandler IPropertyDropalbeControl.MouseUp
    {
      add { MouseUp += value; }
      remove { MouseUp -= value; }
    }

    #endregion
  }
}
