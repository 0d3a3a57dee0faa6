/*
 * Contract for a control that accepts fields dragged from a tree view, exposing the WPF drag and
 * mouse events, drop handling and checks for adding fields.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Core;
using Worm.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.LayoutControl;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.Forms
{
    public interface IPropertyDropalbeControl
    {
        /// <summary>
        /// Write-only, so callers can switch field dropping on or off but cannot read the setting
        /// back through this interface.
        /// </summary>
        bool AllowFieldDrop { set; }
        Type ItemType { get; set; }
        DataTable SourceDataTable { get; }

        event DragEventHandler Drop;

        event DragEventHandler DragOver;

        event DragEventHandler DragLeave;

        event DragEventHandler DragEnter;

        event MouseButtonEventHandler MouseUp;

        void OnFieldChooserDrop(DragEventArgs dragEventArgs);

        bool CanDrop(DragEventArgs dragEventArgs);

        Point GetPosition(DragEventArgs dragEventArgs);

        /// <summary>
        /// Both AddField and CanAdd take a TreeViewItemEx, whose Type, Binding and FullName
        /// describe the member behind the node, and report through a Result.
        /// </summary>
        Result AddField(TreeViewItemEx selNode);

        void FieldChooserDoDragDrop(TreeView tvObjTree);

        string GetDragInfoText(string currentText, DragEventArgs dragEventArgs);

        /// <summary>
        /// Paired with SubscribeDropEvents so the drop handlers can be detached and attached again.
        /// </summary>
        void UnsubscribeDropEvents();

        void SubscribeDropEvents();

        Result CanAdd(TreeViewItemEx selNode);
    }
}
