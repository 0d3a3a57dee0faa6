/*
 * A table view tied to its owning UiDataGridTableBaseControl, which holds the settings and print
 * data the view reads and writes. It can block header-click sorting through the control's
 * template. It turns user wildcards in auto-filter text into Like or Contains criteria. It removes
 * a column from the grid once the column has been moved to the column chooser. It passes the print
 * properties straight through to the control's UiGrid, and through IGridView it supplies extra
 * context menu buttons for GridMenuCustomization.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    public class CustomAutoFilterTableView : TableView, IPrintableParamControl, IGridView
    {
        private const char AnyCharWildcardAnsi89 = '*';
        private const char AnyCharWildcardAnsi92 = '%';
        private const char OneCharWildcardAnsi89 = '?';
        private const char OneCharWildcardAnsi92 = '_';
        /// <summary>
        /// Matches the wildcard only outside a bracket group: the lookahead rejects a match when a
        /// ']' follows before any '['. For example, the '*' in "a*b" matches, but the one in "[*]"
        /// does not.
        /// </summary>
        private const string ReplaceTemplate = @"[{0}](?![^\[]*\])";
        private static readonly Regex anyWildcardRegex = new Regex(string.Format(ReplaceTemplate, AnyCharWildcardAnsi89));
        private static readonly Regex oneWildcardRegex = new Regex(string.Format(ReplaceTemplate, OneCharWildcardAnsi89));
        private readonly UiDataGridTableBaseControl _uiDataGridControl;

        public CustomAutoFilterTableView(UiDataGridTableBaseControl uiDataGridControl)
        {
            _uiDataGridControl = uiDataGridControl;
            UseLightweightTemplates = UseLightweightTemplates.Row | UseLightweightTemplates.GroupRow | UseLightweightTemplates.NewItemRow;
        }

        protected override void OnColumnHeaderClick(ColumnBase column, bool isShift, bool isCtrl)
        {
            // Returning before the base call leaves the current sorting unchanged.
            if (_uiDataGridControl.UiGridTemplate.DisableSortOnColumHeaderClick)
                return;
            base.OnColumnHeaderClick(column, isShift, isCtrl);
        }

        /// <summary>
        /// Converts '*' to '%' and '?' to '_' outside brackets, then counts '%' to choose the
        /// criteria. A '%' typed directly by the user counts as well.
        /// </summary>
        protected override CriteriaOperator CreateAutoFilterCriteria(string fieldName, AutoFilterCondition condition, object value)
        {
            BinaryOperator LikeBinaryOperator(string strValue)
            {
                return new BinaryOperator(fieldName, strValue, BinaryOperatorType.Like);
            }

            var strValue = anyWildcardRegex.Replace(value.ToString(), AnyCharWildcardAnsi92.ToString());
            strValue = oneWildcardRegex.Replace(strValue, OneCharWildcardAnsi92.ToString());
            switch (strValue.Count(c => c == AnyCharWildcardAnsi92))
            {
                case 0:
                    // With no '%' the untouched original value goes to the default auto-filter, so
                    // a lone '_' wildcard is handled there.
                    return base.CreateAutoFilterCriteria(fieldName, condition, value);
                case 1:
                    // A single leading '%' becomes Contains on the rest: "*abc" gives "%abc",
                    // which becomes Contains(field, "abc"). A '%' anywhere else, as in "ab*",
                    // gives Like "ab%".
                    if (strValue[0] == AnyCharWildcardAnsi92)
                        return new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(fieldName), strValue.Substring(1));
                    else return LikeBinaryOperator(strValue);
                default:
                    return LikeBinaryOperator(strValue);
            }
        }

        protected override void BeforeMoveColumnToChooser(BaseColumn column, HeaderPresenterType sourceType)
        {
            base.BeforeMoveColumnToChooser(column, sourceType);
            // The removal is queued at ContextIdle so that it runs only after the base move and
            // the current layout work have finished.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(() => Grid.Columns.Remove((GridColumn)column)));
        }

        public bool PrintReportName
        {
            get { return _uiDataGridControl.UiGrid.PrintReportName; }
            set { _uiDataGridControl.UiGrid.PrintReportName = value; }
        }

        public bool PrintParameters
        {
            get { return _uiDataGridControl.UiGrid.PrintParameters; }
            set { _uiDataGridControl.UiGrid.PrintParameters = value; }
        }

        public bool PrintColumnsFilters
        {
            get { return _uiDataGridControl.UiGrid.PrintColumnsFilters; }
            set { _uiDataGridControl.UiGrid.PrintColumnsFilters = value; }
        }

        /// <summary>
        /// True only when the annotation text is neither null nor empty.
        /// </summary>
        public bool PrintAnnotation => !string.IsNullOrEmpty(_uiDataGridControl.UiGrid.PrintAnnotation);

        public string Annotation
        {
            get { return _uiDataGridControl.UiGrid.PrintAnnotation; }
            set { _uiDataGridControl.UiGrid.PrintAnnotation = value; }
        }
        
        public string ReportNameText => _uiDataGridControl.PrintReportText;

        public string PrintParametersText => _uiDataGridControl.PrintParametersText;

        public string PrintColumnsFiltersText
        {
            get
            {
                // The "Filtry: " prefix is added only when there are filters; otherwise an empty
                // string is returned, never null.
                var columnsFilters = _uiDataGridControl.PrintColumnsFiltersText;
                if(!string.IsNullOrEmpty(columnsFilters))
                    return "Filtry: " + columnsFilters;
                return "";
            }
        }

        public System.Collections.Generic.IEnumerable<IBarManagerControllerAction> CreateColumnMenuButtons(GridColumnEx column)
        {
            // The column menu gets no buttons from this view.
            yield break;
        }

        public System.Collections.Generic.IEnumerable<IBarManagerControllerAction> CreateRowMenuButtons(GridColumnEx column)
        {
            // Delete is offered only when the control and its adapter are both writable and the
            // template allows removal.
            if (!_uiDataGridControl.IsReadOnly && !_uiDataGridControl.IsAdapterReadOnly && _uiDataGridControl.UiGridTemplate.AllowRemove)
            {
                yield return UiBarManager.CreateButton("Usuń", column.UiDataGrid.CategoryName, () => column.UiDataGrid.DeleteItems(), "delPosition");
            }
        }
    }
}
