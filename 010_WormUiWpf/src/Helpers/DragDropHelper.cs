/*
 * Wraps WPF drag-and-drop so that the static DragDropStart and DragDropEnd events fire around
 * every drag started through this class. The tree-list overload starts a drag from a mouse-move
 * event. It packs the selected nodes and their source view into a DataObject, then hands it to the
 * general overload. The caller's ref flag and callback track the drag state across calls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;

 
namespace Worm.Ui.Wpf.Helpers
{
	public static class DragDropHelper
	{
		// 	https://www.devexpress.com/Support/Center/Question/Details/T376753/dragging-dropping-treelistnodes-between-treelistviews-or-gridviews

		public static event DragDropEvent DragDropStart;

		public static event DragDropEvent DragDropEnd;

		/// <summary>
		/// Main DoDragDrop
		/// </summary>
		/// <param name="dragSource"></param>
		/// <param name="data"></param>
		/// <param name="allowedEffects"></param>
		public static void DoDragDrop(System.Windows.DependencyObject dragSource, object data, DragDropEffects allowedEffects)
		{
			// The static class has no instance, so handlers receive a null sender.
			OnDragDropStart();

			// This call blocks until the drop completes or is cancelled, so DragDropEnd is raised
			// only after the whole operation ends.
			System.Windows.DragDrop.DoDragDrop(dragSource, data, allowedEffects);

			OnDragDropEnd();
		}
		
		
		/// <summary>
		/// do drag drop for tree list using this methed
		/// </summary>
		/// <param name="treeListView"></param>
		/// <param name="e"></param>
		/// <param name="startPosition"></param>
		/// <param name="isTreeListDragStarted"></param>
		/// <param name="isTreeListDraging"></param>
		public static void DoDragDrop(
			TreeListView treeListView,
			MouseEventArgs e,
			System.Windows.Point startPosition,
			ref bool isTreeListDragStarted,
			Action<bool> isTreeListDraging)
		{
			var grid = treeListView.DataControl;

			var draggedToPoint = e.GetPosition(grid);
			// Only vertical movement is measured, so a purely horizontal move never starts a drag.
			if (Math.Abs(startPosition.Y - draggedToPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
			{
				return;
			}

			if (!isTreeListDragStarted)
			{
				return;
			}
			// Clearing the caller's flag means one mouse-down arms one drag, and later mouse moves
			// return early until the caller sets it again.
			isTreeListDragStarted = false;

			var draggedNodes = treeListView.GetSelectedRows()
				.Select(inf => inf.Node)
				.ToArray();

			if (draggedNodes.Length == 0)
			{
				return;
			}
			var data = new DataObject();
			// Keyed by the array type, so drop handlers can read the nodes back with
			// GetData(typeof(TreeListNode[])).
			data.SetData(typeof(TreeListNode[]), draggedNodes);
			// Lets a drop target identify which view the nodes came from.
			data.SetData("dragSource", treeListView);

			// The callback brackets the blocking drag, so the caller sees true for exactly as long
			// as the drag runs.
			isTreeListDraging(true);

			DoDragDrop(
				treeListView,
				data,
				DragDropEffects.Move
			);

			isTreeListDraging(false);
		}
		
		
		
		private static void OnDragDropStart()
		{
			DragDropStart?.Invoke(null, EventArgs.Empty);            
		}

		private static void OnDragDropEnd()
		{
			DragDropEnd?.Invoke(null, EventArgs.Empty);            
		}
	}
}
