/*
 * Tree list view that reads its print options from the owner control's grid template and builds
 * the context menu of a grid row. The column menu is always empty. The row menu depends on the
 * node focused when it is built: expand and collapse appear only for a node with children, and
 * delete appears only when neither the control nor its adapter is read-only and the template
 * allows removal.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// Tree view of a tree grid: the print settings come from the grid template, and the row menu
    /// offers expanding or collapsing the node and deleting the rows.
    /// </summary>
    public class UnTreeListView : TreeListView, IPrintableParamControl, IGridView
    {
        private readonly UiDataGridTreeControl _control;

        public UnTreeListView(UiDataGridTreeControl control)
        {
            _control = control;
        }

        public bool PrintReportName => _control.UiGrid.PrintReportName;
        public bool PrintParameters => _control.UiGrid.PrintParameters;
        public bool PrintColumnsFilters => _control.UiGrid.PrintColumnsFilters;
        /// <summary>
        /// The annotation is printed only when its text is non-empty.
        /// </summary>
        public bool PrintAnnotation => !string.IsNullOrEmpty(_control.UiGrid.PrintAnnotation);
        public string Annotation => _control.UiGrid.PrintAnnotation;
        public string ReportNameText => _control.PrintReportText;
        public string PrintParametersText => _control.PrintParametersText;

        /// <summary>
        /// Empty filter text gives an empty string, so the "Filtry:" label never prints alone.
        /// </summary>
        public string PrintColumnsFiltersText =>
            string.IsNullOrEmpty(_control.PrintColumnsFiltersText) ? "" : "Filtry: " + _control.PrintColumnsFiltersText;

        public IEnumerable<IBarManagerControllerAction> CreateColumnMenuButtons(GridColumnEx column)
        {
            yield break;
        }

        public IEnumerable<IBarManagerControllerAction> CreateRowMenuButtons(GridColumnEx column)
        {
            // The node is read once, so the buttons act on the node focused when the menu was
            // built.
            var node = GetNodeByRowHandle(FocusedRowHandle);
            if (node != null && node.Nodes.Count > 0)
            {
                yield return UiBarManager.CreateButton("Rozwiń gałąź", _control.CategoryName, node.ExpandAll, "treeListExpand");
                // Collapsing affects only this node; its child nodes keep their own expanded
                // state.
                yield return UiBarManager.CreateButton("Zwiń gałąź", _control.CategoryName, () => node.IsExpanded = false, "treeListCollapse");
            }
            if (!_control.IsReadOnly && !_control.IsAdapterReadOnly && _control.UiGridTemplate.AllowRemove)
                yield return UiBarManager.CreateButton("Usuń", _control.CategoryName, () => _control.DeleteItems(), "delPosition");
        }
    }
}
