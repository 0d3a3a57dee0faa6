// Stand-in for DevExpress Grid tree list (commercial, not served): only the members this project uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid
{
	public class TreeListView : GridDataViewBase, ITableView
	{
		public static readonly DependencyProperty ShowAutoFilterRowProperty = Dp.Reg<TreeListView>("ShowAutoFilterRow", typeof(bool));
		public static readonly DependencyProperty ShowHorizontalLinesProperty = DependencyProperty.Register("ShowHorizontalLines", typeof(bool), typeof(TreeListView), new PropertyMetadata(true));
		public static readonly DependencyProperty ShowVerticalLinesProperty = DependencyProperty.Register("ShowVerticalLines", typeof(bool), typeof(TreeListView), new PropertyMetadata(true));

		public bool ShowAutoFilterRow { get => (bool)GetValue(ShowAutoFilterRowProperty); set => SetValue(ShowAutoFilterRowProperty, value); }
		public bool ShowHorizontalLines { get => (bool)GetValue(ShowHorizontalLinesProperty); set => SetValue(ShowHorizontalLinesProperty, value); }
		public bool ShowVerticalLines { get => (bool)GetValue(ShowVerticalLinesProperty); set => SetValue(ShowVerticalLinesProperty, value); }
		public bool AutoWidth { get; set; }
		public bool AllowDragDrop { get; set; }
		public bool AllowSortedDataDragDrop { get; set; }
		public bool ShowDragDropHint { get; set; }
		public bool ShowTargetInfoInDragDropHint { get; set; }
		public bool ShowNodeImages { get; set; }
		public TreeListNodeImageSelector NodeImageSelector { get; set; }
		TreeList.TreeListDataProvider _provider;
		TreeList.TreeListDataProvider TreeListDataProvider => _provider ?? (_provider = new TreeList.TreeListDataProvider(this));
		public string KeyFieldName { get; set; }
		public bool AutoExpandAllNodes { get; set; }
		public string ParentFieldName { get; set; }
		/// <summary>
		/// Nodes is filled only by callers here. KeyFieldName and ParentFieldName build nothing,
		/// whereas DevExpress builds the node tree from the bound rows with them.
		/// </summary>
		public TreeListNodeCollection Nodes { get; } = new TreeListNodeCollection(null);
		public TreeListNode FocusedNode => AllNodes().FirstOrDefault(n => n.RowHandle == FocusedRowHandle);

		public event RowDoubleClickEventHandler RowDoubleClick;
		public event TreeListDragRecordOverEventHandler DragRecordOver;
		public event TreeListDropRecordEventHandler DropRecord;
		public event TreeListShowingEditorEventHandler ShowingEditor;
		public event TreeListAddingNewEventHandler AddingNewNode;
		public event TreeListNodeEventHandler InitNewNode;
		public event TreeListEditorEventHandler ShownEditor;
		public event TreeListEditorEventHandler HiddenEditor;
		public event TreeListUnboundColumnDataEventHandler CustomUnboundColumnData;

		internal override void RaiseShownEditor(Editors.BaseEdit editor) => ShownEditor?.Invoke(this, new TreeListEditorEventArgs(editor, FocusedRowHandle));
		internal override void RaiseHiddenEditor(Editors.BaseEdit editor) => HiddenEditor?.Invoke(this, new TreeListEditorEventArgs(editor, FocusedRowHandle));

		IEnumerable<TreeListNode> AllNodes() => Nodes.SelectMany(n => new[] { n }.Concat(n.Descendants()));

		public TreeListNode GetNodeByRowHandle(int rowHandle) => AllNodes().FirstOrDefault(n => n.RowHandle == rowHandle);

		public void ExpandAllNodes() { foreach (var n in AllNodes()) n.IsExpanded = true; }
		public void CollapseAllNodes() { foreach (var n in AllNodes()) n.IsExpanded = false; }

		public TreeListRowInfo[] GetSelectedRows() =>
			DataControl == null ? new TreeListRowInfo[0] : AllNodes().Where(n => DataControl.SelectedItems.Contains(n.Content)).Select(n => new TreeListRowInfo(n)).ToArray();

		public FrameworkElement GetCellElementByTreeElement(DependencyObject d) => Core.Native.LayoutHelper.FindParentObject<FrameworkElement>(d);

	}

	public class TreeListRowInfo
	{
		public TreeListRowInfo(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}

	public class TreeListNode
	{
		static int _nextHandle;

		/// <summary>
		/// Each node takes its RowHandle once from a counter shared by all nodes in the process and
		/// keeps it. Handles therefore never reflect tree order or expansion. DevExpress assigns
		/// row handles by a node's position in the view.
		/// </summary>
		public TreeListNode() { Nodes = new TreeListNodeCollection(this); RowHandle = _nextHandle++; }
		public TreeListNode(object content) : this() { Content = content; }

		public object Content { get; set; }
		public int RowHandle { get; }
		public bool IsExpanded { get; set; }
		public TreeListNode ParentNode { get; internal set; }
		public TreeListNodeCollection Nodes { get; }

		public void ExpandAll()
		{
			IsExpanded = true;
			foreach (var n in Descendants()) n.IsExpanded = true;
		}

		internal IEnumerable<TreeListNode> Descendants() => Nodes.SelectMany(n => new[] { n }.Concat(n.Descendants()));
	}

	public class TreeListNodeCollection : ObservableCollection<TreeListNode>
	{
		readonly TreeListNode _owner;
		public TreeListNodeCollection(TreeListNode owner) { _owner = owner; }

		protected override void InsertItem(int index, TreeListNode item)
		{
			item.ParentNode = _owner;
			base.InsertItem(index, item);
		}
	}

	public abstract class TreeListNodeImageSelector
	{
		public abstract ImageSource Select(TreeList.TreeListRowData rowData);
	}

	public delegate void TreeListDragRecordOverEventHandler(object sender, DragRecordOverEventArgs e);
	public delegate void TreeListDropRecordEventHandler(object sender, DropRecordEventArgs e);
	public delegate void TreeListShowingEditorEventHandler(object sender, TreeListShowingEditorEventArgs e);
	public delegate void TreeListEditorEventHandler(object sender, TreeListEditorEventArgs e);
	public delegate void TreeListUnboundColumnDataEventHandler(object sender, TreeListUnboundColumnDataEventArgs e);

	public class TreeListShowingEditorEventArgs : RoutedEventArgs
	{
		public TreeListShowingEditorEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
		public bool Cancel { get; set; }
	}

	public class TreeListEditorEventArgs : EditorEventArgs
	{
		public TreeListEditorEventArgs(Editors.BaseEdit editor, int rowHandle) : base(editor, rowHandle) { }
	}

	public class TreeListUnboundColumnDataEventArgs : ColumnDataEventArgsBase
	{
		public TreeListUnboundColumnDataEventArgs(TreeListNode node, ColumnBase column, bool isGetData, object value) : base(column, isGetData, value) { Node = node; }
		public TreeListNode Node { get; }
	}
}
