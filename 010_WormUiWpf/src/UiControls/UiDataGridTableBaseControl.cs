/*
 * Provides the table-view form of the data grid control. It builds a CustomAutoFilterTableView
 * from a UiDataGrid definition, and SetUiTemplateProperties and the Print* setters copy view
 * settings back into the template so they persist. It also adds print, preview, export and action
 * buttons, each gated by template flags or user rights. It supplies unbound column values, updates
 * the selection summary and evaluates row criteria through the data controller. The sealed query
 * subclass shows a report's DataTable result: it has no prefilter bar, its deletes do nothing, and
 * its filter is saved into the report definition.
 */
namespace Worm.Ui.Wpf.UiControls {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using DevExpress.Data;
    using DevExpress.Data.Filtering.Helpers;
    using DevExpress.Utils;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Data;
    using DevExpress.Xpf.Grid;

    using Worm.Authentication;
    using Worm.Ui.Core;
    using Worm.Ui.Core.Reports;
    using Worm.Ui.Wpf.Controls;
    using Worm.Ui.Wpf.Forms;
    using Worm.Ui.Wpf.Helpers;
    using Worm.Ui.Wpf.Reports;
    using Worm.Ui.Wpf.Views;

    public abstract class UiDataGridTableBaseControl : UiDataGridControlBase {
        protected UiDataGridTableBaseControl() { }

        protected UiDataGridTableBaseControl( UiDataGrid uiDataGrid, object itemSource, bool isPreview, UiView uiView )
            : base( uiDataGrid, itemSource, isPreview, uiView ) { }

        /// <summary>
        /// This is null when GridView is some other view type, and the members below dereference it
        /// directly.
        /// </summary>
        public CustomAutoFilterTableView TableView => this.GridView as CustomAutoFilterTableView;

        /// <inheritdoc />
        public override GridColumnEx FocusedColumn => this.GridControl.CurrentColumn as GridColumnEx;

        /// <inheritdoc />
        public override bool ShowAutoFilterRow {
            get => this.TableView.ShowAutoFilterRow;
            set => this.TableView.ShowAutoFilterRow = value;
        }

        /// <inheritdoc />
        public override string SummaryBarText {
            get {
                var selectedRows = this.SelectedRows.Count;
                // The Polish text reads roughly "visible items: N; selected: M" and counts the
                // visible rows and the selected rows.
                return $"Elementy widoczne: {this.DataGrid.VisibleRowCount}; zaznaczone: {selectedRows}";
            }
        }

        /// <summary>
        /// Each Print* setter writes both the live view and the template so the choice is saved,
        /// while the getter reads only the view.
        /// </summary>
        public bool PrintAllGroups {
            get => this.TableView.PrintAllGroups;
            set {
                this.TableView.PrintAllGroups = value;
                this.UiGridTemplate.PrintAllGroups = value;
            }
        }
        public bool PrintColumnHeaders {
            get => this.TableView.PrintColumnHeaders;
            set {
                this.TableView.PrintColumnHeaders = value;
                this.UiGridTemplate.PrintColumnHeaders = value;
            }
        }

        public bool PrintTotalSummary {
            get => this.TableView.PrintTotalSummary;
            set {
                this.TableView.PrintTotalSummary = value;
                this.UiGridTemplate.PrintTotalSummary = value;
            }
        }

        public bool PrintAutoWidth {
            get => this.TableView.PrintAutoWidth;
            set {
                this.TableView.PrintAutoWidth = value;
                this.UiGridTemplate.PrintAutoWidth = value;
            }
        }

        /// <summary>
        /// This property is write-only and forwards the position of the new-item row to the table
        /// view.
        /// </summary>
        protected override NewItemRowPosition NewItemRowPosition { set => this.TableView.NewItemRowPosition = value; }

        /// <inheritdoc />
        protected override void SetupCreateNewRow() {
            this.TableView.AddingNewRow += ( sender, args ) => {
                // New rows come from CreateItem for the grid's ItemType rather than from the
                // grid's own construction.
                args.NewObject = this.CreateItem( this.ItemType );
            };
        }

        /// <inheritdoc />
        protected override Func<string, ExpressionEvaluator> CreateEvaluator
            => criteria => this.GridControl.DataController.CreateExpressionEvaluator( criteria, true, out var error );

        /// <inheritdoc />
        protected override Func<RowHandle, object> GetEvaluatorContext => ( rowHandle ) => this.GridControl.DataController.GetListSourceRowIndex( rowHandle.Value );

        /// <inheritdoc />
        public override void CreateContent() {
            base.CreateContent();
            // The unbound-data handler and selection summary are attached only after the base
            // content has been built.
            this.DataGrid.CustomUnboundColumnData += DataGridCustomUnboundColumnData;
            CreateRowsSummary();
        }

        /// <inheritdoc />
        public override int[] GetSelectedRowHandles() { return this.GridControl.GetSelectedRowHandles(); }

        /// <inheritdoc />
        public override IList GetAllFilteredAndSortedRows() { return this.DataController.GetAllFilteredAndSortedRows(); }

        /// <summary>
        /// The handler is static and returns without setting a value when progress is cancelled,
        /// when the sender or column is not the expected type, or when no items source is bound.
        /// Otherwise it resolves the row object from its list index and hands it to the column's
        /// CustomUnboundData.
        /// </summary>
        public static void DataGridCustomUnboundColumnData( object sender, GridColumnDataEventArgs e ) {
            if ( Factory.Progress.Cancel ) {
                return;
            }

            var grid = sender as GridControl;
            var column = e.Column as GridColumnEx;
            if ( grid is null || column is null || grid.ItemsSource is null ) {
                return;
            }

            var row = grid.GetRowByListIndex( e.ListSourceRowIndex );
            column.CustomUnboundData( row, column, e );
        }

        protected override void AddPropertyChangeEvents() {
            base.AddPropertyChangeEvents();
            // Watches three table-view properties so that changes reach OnGridPropertyChange.
            // RemovePropertyChangeEvents must detach the same three, because AddValueChanged keeps
            // a reference to the handler.
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowAutoFilterRowProperty, typeof( TableView ) )
                .AddValueChanged( this.DataGrid.View, OnGridPropertyChange );
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowVerticalLinesProperty, typeof( TableView ) ).AddValueChanged( this.DataGrid.View, OnGridPropertyChange );
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowHorizontalLinesProperty, typeof( TableView ) ).AddValueChanged( this.DataGrid.View, OnGridPropertyChange );
        }

        protected override void RemovePropertyChangeEvents() {
            base.RemovePropertyChangeEvents();
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowAutoFilterRowProperty, typeof( TableView ) )
                .RemoveValueChanged( this.DataGrid.View, OnGridPropertyChange );
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowVerticalLinesProperty, typeof( TableView ) ).RemoveValueChanged( this.DataGrid.View, OnGridPropertyChange );
            DependencyPropertyDescriptor.FromProperty( DevExpress.Xpf.Grid.TableView.ShowHorizontalLinesProperty, typeof( TableView ) )
                .RemoveValueChanged( this.DataGrid.View, OnGridPropertyChange );
        }

        protected override GridDataViewBase CreateGridView( UiDataGrid uiDataGrid, GridAutoPopulate dataGrid ) {
            // The template's enum is mapped to DevExpress's enum by name; a name that does not
            // parse leaves the default value of GroupSummaryDisplayMode.
            Enum.TryParse<GroupSummaryDisplayMode>( uiDataGrid.GroupSummaryDisplayMode.ToString(), out var displayMode );

            // The group panel is hidden in preview mode, and the filter editor is offered only
            // when the view may be modified.
            var tableView = new CustomAutoFilterTableView( this ) {
                ShowAutoFilterRow = uiDataGrid.ShowAutoFilterRow,
                ShowCriteriaInAutoFilterRow = uiDataGrid.ShowCriteriaInAutoFilterRow,
                ShowGroupPanel = uiDataGrid.ShowGroupPanel && !this.IsPreviewMode,
                ShowIndicator = uiDataGrid.ShowIndicator,
                UseEvenRowBackground = uiDataGrid.UseEvenRowBackground,
                ShowTotalSummary = uiDataGrid.ShowTotalSummary,
                ShowVerticalLines = uiDataGrid.ShowVerticalLines,
                ShowHorizontalLines = uiDataGrid.ShowHorizontalLines,
                UseAnimationWhenExpanding = false,
                GroupSummaryDisplayMode = displayMode,
                ShowGroupedColumns = uiDataGrid.ShowGroupedColumns,
                AutoWidth = uiDataGrid.AutoWidth,
                AllowFilterEditor = this.CanModifyView ? DefaultBoolean.True : DefaultBoolean.False,
                PrintColumnHeaders = uiDataGrid.PrintColumnHeaders,
                PrintAutoWidth = uiDataGrid.PrintAutoWidth,
                PrintAllGroups = uiDataGrid.PrintAllGroups,
                PrintTotalSummary = uiDataGrid.PrintTotalSummary
            };
            // Multi-row selection is enabled only when the definition allows selecting multiple
            // rows.
            dataGrid.SelectionMode = uiDataGrid.MultiRowsSelect ? MultiSelectMode.MultipleRow : MultiSelectMode.Row;
            // Group summaries aligned by columns need a matching group row template when printed.
            if ( uiDataGrid.GroupSummaryDisplayMode == UiGroupSummaryDisplayMode.AlignByColumns ) {
                tableView.PrintGroupRowTemplate = ResourceHelper.PrintGroupRowTemplate;
            }

            // Without inline editing, focus moves by whole row; with inline editing, editor
            // buttons appear only in the focused row.
            if ( !uiDataGrid.EditInline ) {
                tableView.NavigationStyle = GridViewNavigationStyle.Row;
            } else {
                tableView.EditorButtonShowMode = EditorButtonShowMode.ShowForFocusedRow;
            }

            tableView.CustomCellAppearance += ViewOnCustomCellAppearance;
            return tableView;
        }

        protected override void SetDetailView( DependencyObject view, UiDataGrid detailGrid ) { MasterDetailHelper.SetDetail( view, DetailGridDataTemplate.Generate( detailGrid ) ); }

        /// <summary>
        /// This mirrors CreateGridView in reverse, copying the view's current flags into the
        /// templates so the next build restores them.
        /// </summary>
        public override void SetUiTemplateProperties() {
            base.SetUiTemplateProperties();
            this.UiGridTemplate.ShowGroupPanel = this.TableView.ShowGroupPanel;
            this.UiGridTemplate.ShowTotalSummary = this.TableView.ShowTotalSummary;
            this.UiGridTemplate.ShowAutoFilterRow = this.TableView.ShowAutoFilterRow;
            this.UiGridTemplate.ShowCriteriaInAutoFilterRow = this.TableView.ShowCriteriaInAutoFilterRow;
            this.UiGridTemplate.ShowVerticalLines = this.TableView.ShowVerticalLines;
            this.UiGridTemplate.ShowHorizontalLines = this.TableView.ShowHorizontalLines;
            this.UiDataGridTemplate.AutoWidth = this.TableView.AutoWidth;
            this.UiDataGridTemplate.ShowGroupedColumns = this.TableView.ShowGroupedColumns;
            this.UiDataGridTemplate.ShowIndicator = this.TableView.ShowIndicator;
            this.UiDataGridTemplate.UseEvenRowBackground = this.TableView.UseEvenRowBackground;
        }

        /// <inheritdoc />
        public override void ExpandAllGroups() {
            this.GridControl.ExpandAllGroups();
        }

        public override void LoadBars() {
            base.LoadBars();
            // The print split button appears only when the template allows printing and the user
            // has the PRINT permission at Administration level. Its main action quick-prints the
            // first report, and its menu offers a form snapshot preview and print settings.
            if ( this.UiDataGridTemplate.AllowPrint && Session.LoggedUser.HasAccess( SystemPermission.PRINT, AccessRights.Administration ) ) {
                var actionEx = new ActionEx( () => { QuickPrint(); }, "Drukuj", "printView" );
                this.UiBarManager.AddSplitButton( actionEx,
                    GetRows,
                    "Operacje użytkownika",
                    new[] {
                        new ActionEx( PrintView, "Zrzut formularza", "" ),
                        new ActionEx( Print, "Ustawienia wydruków", "" )
                    },
                    null,
                    BarItemDisplayMode.ContentAndGlyph );
            }
            // The actions manager button appears only in a window host and only for users in a
            // system role.
            if ( this.IsWindowHost && Session.Current.User.IsInSystemRole ) {
                 this.UiBarManager.AddButton( caption: "Akcje",
                    category: CategoryName,
                    action: ShowActionCreator,
                    icon: "createEvent",
                    hint: "Otwiera okno zarządzania akcjami",
                    displayMode: BarItemDisplayMode.Default,
                    barName: "Operacje administracyjne" );
            }
        }

        /// <summary>
        /// Each report defined for the container's object gives one dropdown row with two actions.
        /// The first quick-prints that report by name. The second loads the report's view for the
        /// selected items, and shows it in a modal window when ShowInWindow is set.
        /// </summary>
        private IEnumerable<RowElement> GetRows() {
            var reports = this.ControlTemplate.Container.ObjectName.LoadPrints();
            return reports.Select( report => new RowElement( report.Name,
                new ActionEx[] {
                    new ActionEx( () => { QuickPrint( report.Name ); }, "Drukuj", "print" ),
                    new ActionEx( () => {
                        // Preview needs at least one selected row; otherwise an error is logged
                        // and nothing opens.
                        if ( this.DataGrid.SelectedItems.Count <= 0 ) {
                            Log.Add( new Result().AddError( "Najpierw zaznacz wiersz/wiersze." ), true, true );
                            return;
                        }
                        var documentPanel = WindowHost.Instance.LoadView(
                            report.Container?.UiTemplate?.Name,
                            report.Container?.Name, false,
                            report, this.DataGrid.SelectedItems );
                        if ( report.ShowInWindow ) {
                            WindowHost.DispatcherInvoke( () => new UiBaseWindow( report.Name ) {
                                Content = documentPanel,
                                Title = report.Name
                            }.ShowDialog() );
                        }
                    }, "Podgląd", "printView" )
                } ) );
        }

        protected void QuickPrint( string name = "" ) {
            if ( this.SelectedRows.Count > 0 ) {
                // The report list is loaded fresh on each call.
                var reports = this.ControlTemplate.Container.ObjectName.LoadPrints().ToArray();
                // An empty name picks the first report. If nothing matches or no reports exist,
                // report is null and only an error is logged.
                var report = GetReport( reports, name );
                if ( report is null ) {
                    Log.Add( new Result().AddError( "Brak zdefiniowanych wydruków." ), true, false );
                    return;
                }
                Log.Add( ReportHelper.QuickPrint(this.SelectedRows, report.Name, default, default, default, report.Container ), true, true );
                return;
            }
            // With no selected rows, nothing is printed and only an error is logged.
            Log.Add( new Result().AddError("Najpierw zaznacz wiersz/wiersze."), true, false );
        }

        /// <summary>
        /// The base print window gets the grid view and item type; the query control overrides this
        /// to pass its report definition.
        /// </summary>
        protected virtual UiPrintsWindow CreatePrintWindow() { return new UiPrintsWindow( this.GridView, default, this.ItemType ); }

        protected void PrintView() {
            var outputOptions = new TableViewOutputOptionsWindow( this ) {
                Title = "Opcje podglądu",
                ButOkText = "Podgląd"
            };
            // ShowDialog returns bool?, so only an explicit OK proceeds, and both cancel and close
            // skip the preview.
            if ( outputOptions.ShowDialog() == true ) {
                var printableControl = this.CreatePrintableControl( this.TableView );
                PrintHelper.ShowPrintPreviewDialog( printableControl, UiDataGridTemplate.PageSetup, this.Window as System.Windows.Window );
            }
        }

        /// <inheritdoc />
        protected sealed override void CreateRowsSummary() {
            this.GridControl.SelectionChanged += ( se, a ) => {
                // Selection changes are ignored during the first load, and the summary bar is
                // refreshed only inside a window host.
                if ( this._firstLoad ) return;
                TableViewOnSelectionChanged();
            };
        }

        private void TableViewOnSelectionChanged() {
            if ( !this.IsWindowHost ) {
                return;
            }
            UpdateSummaryBarContent();
        }

        public override void CreateGridExtensions() {
            // The export button is added only when the template allows exporting to Excel.
            if ( this.UiGridTemplate.AllowExportToExcel ) {
                this.UiBarManager.AddButton( caption: "Eksportuj",
                    category: CategoryName,
                    action: ExportToExcel,
                    icon: "excelExport",
                    hint: "Eksportuje aktualny widok do arkusza Excel",
                    displayMode: BarItemDisplayMode.ContentAndGlyph,
                    barName: "Operacje użytkownika" );
            }

            base.CreateGridExtensions();
        }

        protected void ExportToExcel() {
            var outputOptions = new TableViewOutputOptionsWindow( this );
            // If the options dialog is cancelled or closed, nothing is exported.
            if ( outputOptions.ShowDialog() != true ) {
                return;
            }

            ExportToExcel( this.CreatePrintableControl( this.TableView ) );
        }

        protected UiDbObjectReport GetReport( IEnumerable<UiDbObjectReport> reports, string name ) {
            // When a name is given, it must match exactly with case-sensitive string equality;
            // with no match the result is null.
            return !string.IsNullOrEmpty( name )
                ? reports.FirstOrDefault( x => x.Name == name )
                : reports.FirstOrDefault();
        }
    }

    /// <summary>
    /// Shows a report query's DataTable result. The constructor runs CreateContent itself, so the
    /// control is complete once constructed.
    /// </summary>
    public sealed class UiDataGridTableQueryControl : UiDataGridTableBaseControl, IReportControl {
        private readonly UiGridReport _uiGridReport;

        public UiDataGridTableQueryControl( UiGridReport uiDataGrid, object itemSource, bool isPreview )
            : base( uiDataGrid.UiDataGrid, itemSource, isPreview, null ) {
            this._uiGridReport = uiDataGrid;
            CreateContent();
        }

        /// <summary>
        /// When there is no data source, an empty row list is returned so callers never see null.
        /// </summary>
        public override object DataSource => base.DataSource ?? new List<System.Data.DataRow>();

        public System.Data.DataTable DataTable {
            // When DataContext is not a DataTable, each read returns a new empty table, not a
            // shared one.
            get => this.DataContext as System.Data.DataTable ?? new System.Data.DataTable();
        }

        public string Description {
            get => this._uiGridReport.ReportDescription;
            set => this._uiGridReport.ReportDescription = value;
        }

        public string ShortDescription {
            get => this._uiGridReport.ShortDescription;
            set => this._uiGridReport.ShortDescription = value;
        }

        /// <inheritdoc />
        public override void CreateContent() {
            base.CreateContent();
            // The argument is ignored by this class's SetItemSource, so null is passed.
            this.SetItemSource( null );
        }

        /// <inheritdoc />
        public override System.Data.DataTable SourceDataTable => this.DataTable;

        protected override void CreatePrefilterBar() { }

        /// <inheritdoc />
        protected override UiPrintsWindow CreatePrintWindow() { return new UiPrintsWindow( this.GridView, this._uiGridReport, null ); }

        /// <inheritdoc />
        protected override void Print() { CreatePrintWindow().ShowDialog(); }

#pragma warning disable CS0809
        /// <inheritdoc />
        protected internal override void DeleteItems() { }
#pragma warning restore CS0809

        /// <inheritdoc />
        protected internal override void SetItemSource( object itemsSource ) {
            // The grid is bound to the table's DefaultView whatever argument is passed in.
            // ItemType is set to DataTable because the rows have no entity class.
            this.ItemsSource = DataTable.DefaultView;
            this.ItemType = typeof( System.Data.DataTable );
            // Columns are loaded from the definition in preview mode, and they are generated from
            // the table when the template asks for automatic columns.
            if ( this.IsPreviewMode ) {
                this.LoadColumns();
            }

            if ( this.UiDataGridTemplate.AutoPopulateColumns ) {
                this.GridControl.PopulateColumns();
            }

            CreatePanelControls();
        }

        /// <inheritdoc />
        protected override bool IsSortOptimal() { return true; }

        /// <inheritdoc />
        protected override void SaveFilter() {
            // The filter string is stored in the first container item only if that item is a grid
            // report; an empty Items list makes First throw InvalidOperationException.
            if ( this.UiGridTemplate.Container.Items.First() is UiGridReport gridReport ) {
                gridReport.UiDataGrid.GridFilter = this.DataGrid.FilterString;
            }
        }
    }
}
