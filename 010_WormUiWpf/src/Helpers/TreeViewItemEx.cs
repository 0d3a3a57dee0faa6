using System;
using System.Windows;
using System.Windows.Controls;

namespace Worm.Ui.Wpf.Helpers
{
    /// <summary>
    /// Uses the plain EventArgs, so handlers get no drag data.
    /// </summary>
    public delegate void DragDropEvent(object sender, EventArgs args);

    /// <summary>
    /// Main is 0 and is the default value.
    /// </summary>
    public enum TreeViewItemType
    {
        Main,
        Definition,
        Item,
        Extended
    }

    /// <summary>
    /// Node of a field tree: the member it stands for (FullName, its Type and the ParentType that
    /// declares it), its binding path from the root object and its depth.
    /// </summary>
    public class TreeViewItemEx : TreeViewItem
    {
        public Type Type { get; set; }
        public Type ParentType { get; set; }
        public string Binding { get; set; }
        public string FullName { get; set; }
        public TreeViewItemType ItemType { get; set; }
        public int Level { get; set; }
        public bool IsSystem { get; set; }
        public object ItemObject { get; set; }

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(TreeViewItemEx), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>Whether the node's check box (in its header) is checked.</summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }
}
