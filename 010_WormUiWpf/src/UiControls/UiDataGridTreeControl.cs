/*
 * A tree-shaped data grid built on a DevExpress tree list view and extending the shared grid base.
 * The constructor calls CreateContent, which binds the data context as the items source, hooks
 * mouse and key handlers, and loads the toolbar. CreateGridView builds the UnTreeListView from the
 * UiDataGrid settings, where the key and parent field names define the hierarchy, and attaches the
 * editor, unbound-column and cell-appearance handlers. Dragging records is gated:
 * AllowEditingChanged turns it on only when editing is allowed on a drop-enabled view, a
 * DragDropHelper start turns it off, and a drop is accepted only where the target accepts the
 * dragged lines as children.
 */
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.UiControls
{
    #region DataGridRecordsControl
    public sealed class UiDataGridTreeControl : UiDataGridControlBase
    {
        public UiDataGridTreeControl(UiDataGrid uiDataGrid, object itemSource, bool isPreview, UiView uiView) : base(uiDataGrid,
            itemSource, isPreview, uiView)
        {
            this.CreateContent();
        }
        public UnTreeListView TreeListView
        {
            get
            {
                // The as-cast yields null for any view that is not an UnTreeListView;
                // CreateGridView below always builds one.
                return this.GridView as UnTreeListView;
            }
        }
        public override GridColumnEx FocusedColumn
        {
            get
            {
                // Null when no column is current or the current column is not a GridColumnEx.
                return this.GridControl.CurrentColumn as GridColumnEx;
            }
        }
        public override bool ShowAutoFilterRow
        {
            get
            {
                return this.TreeListView.ShowAutoFilterRow;
            }
            set
            {
                this.TreeListView.ShowAutoFilterRow = value;
            }
        }
        /// <summary>
        /// Write-only: the base chooses the position and it is forwarded to the tree view.
        /// </summary>
        protected override NewItemRowPosition NewItemRowPosition
        {
            set
            {
                this.TreeListView.NewItemRowPosition = value;
            }
        }
        public override bool IsActiveEditor
        {
            get
            {
                return this.TreeListView.ActiveEditor != null;
            }
        }
        private TreeListDataProvider TreeListDataProvider
        {
            get
            {
                // The data provider is read through TypeHelper by member name; GetEvaluatorContext
                // uses it to look up nodes by row handle.
                return (TreeListDataProvider)TypeHelper.GetMemberValue(
                        this.TreeListView, "TreeListDataProvider");
            }
        }

        protected override Func<String, ExpressionEvaluator> CreateEvaluator
        {
            get
            {
                return delegate (String criteria)
                    {
                        Exception ex;
                        // Converts the criteria text to a CriteriaOperator; the exception from the
                        // out parameter is not examined here.
                        return this.GridControl.DataController.CreateExpressionEvaluator((CriteriaOperator)criteria, true, out ex);
                    };
            }
        }

        protected override Func<RowHandle, object> GetEvaluatorContext
        {
            get
            {
                return delegate (RowHandle rowHandle)
                {
                    // Expressions are evaluated against the tree node for the handle rather than
                    // against the row object.
                    return this.TreeListDataProvider.GetNodeByRowHandle(rowHandle.Value);
                };
            }
        }

        public override void SetRowSelected(Int32 visibleIndex)
        {
            base.SetRowSelected(visibleIndex);
            // The base works with the visible index; this maps it to a row handle so the override
            // below can expand the row's ancestors.
            Int32 rowHandle = this.GridControl.GetRowHandleByVisibleIndex(visibleIndex);
            this.SetRowSelectedByRowHandle(rowHandle);
        }
        internal protected override void SetRowSelectedByRowHandle(Int32 rowHandle)
        {
            // Walks from the row's parent up to the root and expands each level so the selected
            // row is shown; the row's own expansion is left as it is, and a handle with no node
            // skips the loop.
            for (var node = this.TreeListView.GetNodeByRowHandle(rowHandle)?.ParentNode; node != null; node = node.ParentNode)
                node.IsExpanded = true;
            base.SetRowSelectedByRowHandle(rowHandle);
        }
        public override Int32[] GetSelectedRowHandles()
        {
            return this.GridControl.GetSelectedRowHandles();
        }
        public override IList GetAllFilteredAndSortedRows()
        {
            // Returns the bound source list itself, so order and contents follow the source, not
            // the view's filter or sort; null when the source is not an IList.
            return this.ItemsSource as IList;
        }
        internal protected override void DeleteItems()
        {
            base.DeleteItems();
            // After the delete, the row that now has focus is selected again, and its ancestors
            // are expanded.
            this.SetRowSelectedByRowHandle(this.TreeListView.FocusedRowHandle);
        }
        protected override void AddPropertyChangeEvents()
        {
            base.AddPropertyChangeEvents();
            {
                // Each of these three registrations has a matching RemoveValueChanged in
                // RemovePropertyChangeEvents with the same property, owner type, view and handler;
                // they must stay paired for removal to match.
                DependencyPropertyDescriptor.
                    FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowAutoFilterRowProperty, typeof(TreeListView)).
                    AddValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
            {
                DependencyPropertyDescriptor.
                   FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowVerticalLinesProperty, typeof(TreeListView)).
                   AddValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
            {
                DependencyPropertyDescriptor.
                   FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowHorizontalLinesProperty, typeof(TreeListView)).
                   AddValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
        }
        protected override void RemovePropertyChangeEvents()
        {
            base.RemovePropertyChangeEvents();
            {
                DependencyPropertyDescriptor.
                    FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowAutoFilterRowProperty, typeof(TreeListView)).
                    RemoveValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
            {
                DependencyPropertyDescriptor.
                   FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowVerticalLinesProperty, typeof(TreeListView)).
                   RemoveValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
            {
                DependencyPropertyDescriptor.
                   FromProperty(DevExpress.Xpf.Grid.TreeListView.ShowHorizontalLinesProperty, typeof(TreeListView)).
                   RemoveValueChanged(this.DataGrid.View, this.OnGridPropertyChange);
            }
        }
        public override void CreateContent()
        {
            base.CreateContent();

            // The control's DataContext becomes the grid's items source.
            this.SetItemSource(this.DataContext);

            this.DataGrid.MouseDoubleClick += this.DataGridMouseDoubleClick;
            this.DataGrid.KeyDown += this.DataGridOnKeyDown;
            this.DataGrid.KeyUp += this.DataGridKeyUp;

            this.LoadBars();
        }
        public override void ExpandAllGroups()
        {
            this.TreeListView.ExpandAllNodes();
        }

        public override void LoadBars()
        {
            // Buttons are added in order: edit, preview, feature and attachment when enabled, base
            // buttons, then expand and collapse.
            this.CreateEditButtons();

            this.CreatePreviewButton();

            if (this.IsFeatureable)
            {
                this.CreateFeatureButton();
            }

            if (this.IsAttachable)
            {
                this.CreateAttachmentButton();
            }

            base.LoadBars();

            // The expand and collapse actions are bound to the TreeListView instance that exists
            // at this point.
            this.UiBarManager.AddButton("Rozwiń", CategoryName,
            new Action(this.TreeListView.ExpandAllNodes), "treeListExpand", "Rozwiń wszystko");
            this.UiBarManager.AddButton("Zwiń", CategoryName,
            new Action(this.TreeListView.CollapseAllNodes), "treeListCollapse", "Zwiń wszystko");

            this.TreeListView.CustomUnboundColumnData += this.DataGridTreeViewCustomUnboundColumnData;
            this.TreeListView.ShownEditor += this.TreeListViewShownEditor;
            this.TreeListView.HiddenEditor += this.TreeListViewHiddenEditor;

            this.CreateRowsSummary();

            // Print appears only when the template allows it and the logged user has executable
            // PRINT rights.
            if (this.UiDataGridTemplate.AllowPrint && Session.LoggedUser.HasAccess(SystemPermission.PRINT, AccessRights.IsExecutable))
            {
                this.UiBarManager.AddButton("Drukuj", CategoryName, new Action(this.Print), "print");
            }
        }
        protected override void CreateRowsSummary()
        {
            BarItem summaryBar = this.SummaryBar;
            // Without a summary bar no counter is kept.
            if (summaryBar == null) return;
            // The visible-row count is refreshed each time the current item changes.
            this.GridControl.CurrentItemChanged += delegate
            {
                summaryBar.Content = "Elementy widoczne: " + this.VisibleRowCount.ToString();
            };
        }

        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();
            // Copies the view's current display state back into the templates, so changes made in
            // the UI are kept.
            this.UiGridTemplate.ShowTotalSummary = this.TreeListView.ShowTotalSummary;
            this.UiGridTemplate.ShowAutoFilterRow = this.TreeListView.ShowAutoFilterRow;
            this.UiGridTemplate.ShowCriteriaInAutoFilterRow = this.TreeListView.ShowCriteriaInAutoFilterRow;
            this.UiGridTemplate.ShowVerticalLines = this.TreeListView.ShowVerticalLines;
            this.UiGridTemplate.ShowHorizontalLines = this.TreeListView.ShowHorizontalLines;
            this.UiDataGridTemplate.AutoWidth = this.TreeListView.AutoWidth;
        }
        protected override void SetupCreateNewRow()
        {
            this.TreeListView.AddingNewNode += delegate (object sender, TreeListAddingNewEventArgs args)
            {
                // Each node added through the view gets a fresh object of the grid's item type.
                args.NewObject = this.CreateItem(this.ItemType);
            };
            this.TreeListView.InitNewNode += delegate (object sender, TreeListNodeEventArgs args)
            {
                var piName = this.UiDataGridTemplate.OnAdd;
                // When the template names no OnAdd property, new nodes are left as created.
                if (String.IsNullOrEmpty(piName)) return;

                UiControlCore.TryCopyObjectPropertyValue(piName, args.Row, this.DataContext);
            };
        }

        protected override GridDataViewBase CreateGridView(UiDataGrid uiDataGrid, GridAutoPopulate dataGrid)
        {
            // Rows link into the tree by KeyFieldName and ParentFieldName: a row becomes the child
            // of the row whose key equals its parent value.
            var view = new UnTreeListView(this)
            {
                ShowAutoFilterRow = uiDataGrid.ShowAutoFilterRow,
                ShowIndicator = uiDataGrid.ShowIndicator,
                UseEvenRowBackground = uiDataGrid.UseEvenRowBackground,
                ShowTotalSummary = uiDataGrid.ShowTotalSummary,
                ShowVerticalLines = uiDataGrid.ShowVerticalLines,
                ShowHorizontalLines = uiDataGrid.ShowHorizontalLines,
                KeyFieldName = uiDataGrid.KeyField,
                ParentFieldName = uiDataGrid.ParentField,
                AutoWidth = uiDataGrid.AutoWidth,
                AutoExpandAllNodes = uiDataGrid.ExpandGroupsOnLoad
            };



            dataGrid.SelectionMode =
                uiDataGrid.MultiRowsSelect ? MultiSelectMode.MultipleRow : MultiSelectMode.Row;

            // Without inline editing, navigation is set to None, so cells take no focus for
            // in-place editing; with it, editor buttons show only on the focused row.
            if (uiDataGrid.EditInline == false)
            {
                view.NavigationStyle = GridViewNavigationStyle.None;
            }
            else
            {
                view.EditorButtonShowMode = EditorButtonShowMode.ShowForFocusedRow;
            }

            // Drag-and-drop handling is set up only when the grid requests tree drag and drop.
            if (uiDataGrid.AllowTreeDragDrop)
            {
                this.InitDragDrop(view);
            }
            view.CustomUnboundColumnData += this.DataGridTreeViewCustomUnboundColumnData;
            view.ShownEditor += this.TreeListViewShownEditor;
            view.HiddenEditor += this.TreeListViewHiddenEditor;
            view.ShowingEditor += this.TreeListViewOnShowingEditor;
            view.CustomCellAppearance += this.ViewOnCustomCellAppearance;

            return view;
        }

        private void TreeListViewOnShowingEditor(object sender, TreeListShowingEditorEventArgs e)
        {
            // The auto-filter row stays editable so filtering still works; every other row refuses
            // an editor while the control is read-only.
            if (e.RowHandle == DataControlBase.AutoFilterRowHandle)
            {
                return;
            }
            e.Cancel = this.IsReadOnly;
        }

        private void TreeListViewHiddenEditor(object sender, TreeListEditorEventArgs e)
        {
            // Closing an editor posts its value.
            this.PostEditor();
        }

        private void TreeListViewShownEditor(object sender, TreeListEditorEventArgs e)
        {
            // A handler is attached to each editor as it is shown, so every value change updates
            // the binding at once instead of waiting for focus to leave.
            e.Editor.EditValueChanged += delegate (object se, DevExpress.Xpf.Editors.EditValueChangedEventArgs a)
            {
                UpdateBindingByMoveFocus(se);
            };
        }
        private void DataGridTreeViewCustomUnboundColumnData(object sender, TreeListUnboundColumnDataEventArgs e)
        {
            // When the progress is cancelled the cell value is left unset.
            if (Factory.Progress.Cancel)
                return;
            GridColumnEx column = e.Column as GridColumnEx;
            if (column == null) return;
            // The row object is fetched by the node's row handle and the column computes the
            // unbound value from it.
            var row = this.DataGrid.GetRow(e.Node.RowHandle);
            column.CustomUnboundData(row, column, e);
        }
        internal protected override void AllowEditingChanged(Boolean isEditing)
        {
            // Dragging rows is permitted when editing is allowed on a tree set up for drag and drop.
            this.AllowDragDropRecords(isEditing && this.TreeListView.AllowDrop);
        }
        private Boolean AllowDragDropRecords(Boolean allow)
        {
            // Returns the value just assigned.
            return this.TreeListView.AllowDragDrop = allow;
        }

        private void InitDragDrop(TreeListView treeView)
        {
            treeView.AllowDrop = true;
            // Dropping is enabled, but dragging starts off; AllowEditingChanged turns it on once
            // editing is allowed.
            treeView.AllowDragDrop = false;
            treeView.ShowDragDropHint = true;
            treeView.ShowTargetInfoInDragDropHint = true;
            // Dragging is not offered while the data is sorted.
            treeView.AllowSortedDataDragDrop = false;

            // This flag is shared by both handlers so the DragDropHelper events are added once per
            // load and removed on unload, even when Loaded fires several times.
            bool isLoaded = false;
            this.Loaded += (s, e) =>
            {
                if (isLoaded)
                    return;
                isLoaded = true;

                DragDropHelper.DragDropStart += this.DragDropHelperOnDragDropStart;
                DragDropHelper.DragDropEnd += this.DragDropHelperOnDragDropEnd;
            };
            this.Unloaded += (s, e) =>
            {
                if (!isLoaded)
                    return;
                isLoaded = false;

                DragDropHelper.DragDropStart -= this.DragDropHelperOnDragDropStart;
                DragDropHelper.DragDropEnd -= this.DragDropHelperOnDragDropEnd;
            };
            treeView.DragRecordOver += (sender, args) =>
            {
                var val = (RecordDragDropData)args.Data.GetData(typeof(RecordDragDropData));
                // Without record data the event is left unhandled.
                if (val == null) return;
                // Cast is lazy: records are converted when CanBeParentOf enumerates them, and one
                // that is not an ITreeLine throws at that point.
                var dob = ((IEnumerable<object>)val.Records).Cast<ITreeLine>();

                Boolean succeed;
                ITreeLine targetObject;
                // A drop is accepted only onto an ITreeLine target that agrees to become parent of
                // all dragged records; anything else is handled here and shows no move effect.
                succeed = ((targetObject = args.TargetRecord as ITreeLine) != null &&
                           targetObject.CanBeParentOf(dob).Succeed);

                args.Handled = true;
                args.Effects = succeed ? DragDropEffects.Move : DragDropEffects.None;
            };
        }

        private void DragDropHelperOnDragDropStart(object sender, EventArgs args)
        {
            // Runs on the control's dispatcher and turns record dragging off while any drag
            // reported by DragDropHelper is in progress.
            this.Dispatcher.Invoke(() => this.AllowDragDropRecords(false));
        }

        private void DragDropHelperOnDragDropEnd(object sender, EventArgs args)
        {
            // When the drag ends, dragging is restored according to whether the view allows
            // editing.
            this.Dispatcher.Invoke(() => this.AllowDragDropRecords(TreeListView.AllowEditing));
        }
    }
    #endregion
}
