/*
 * Supports a property tree whose item headers are StackPanels of three TextBlocks, holding the
 * text before a match, the match, and the text after it. Filtering walks the tree, splits each
 * header around the first case-insensitive match, and hides non-matching leaves. Children are
 * filtered before their parent so the parent can react to their visibility. The class also formats
 * type names and checks whether a node may be added. It includes tree-list drag-and-drop helpers
 * and a comparer that treats properties with the same name as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Worm.Core;

namespace Worm.Ui.Wpf.Helpers
{
    public static class TreeViewHelper
    {
        public static string GetHeaderText(StackPanel panel)
        {
            if (panel == null)
                return "";
            // Assumes at least three TextBlocks in the header, and fewer throw on indexing.
            // Joining all three restores the full name even while a match is highlighted.
            TextBlock[] headerTextBlocks = GetHeaderTextBlocks(panel);
            TextBlock mainHeader = headerTextBlocks[0];
            TextBlock matchesHeader = headerTextBlocks[1];
            TextBlock remainder = headerTextBlocks[2];
            return mainHeader.Text + matchesHeader.Text + remainder.Text;
        }

        public static string GetTreeViewElementTypeName(Type type, string prefix = "Typ: ")
        {
            // For example, Nullable<Int32> becomes "Typ: Int32?".
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                Type genericArgType = type.GetGenericArguments().First();
                return prefix + genericArgType.Name + "?";
            }
            if (type.IsGenericType)
            {
                Type genericDefinitionType = type.GetGenericTypeDefinition();
                // Only the first type argument is shown. The length minus two passed to Truncate
                // strips a two-character arity suffix, so List`1 with String becomes "Typ:
                // List<String>".
                Type genericArgType = type.GetGenericArguments().First();
                return prefix
                       + genericDefinitionType.Name.Truncate(genericDefinitionType.Name.Length - 2)
                       + "<" + genericArgType.Name + ">";
            }
            return prefix + type.Name;
        }

        public static void FilterProperties(TreeViewItemEx root,
            IEnumerable<TreeViewItemEx> properties, string filterText)
        {
            foreach (TreeViewItemEx item in properties)
            {
                // Children are filtered before their parent, because FilterElement hides a
                // non-matching parent only when all of its children are already collapsed.
                // Recursion continues only through items at level 1 or below.
                if (item.HasItems && item.Level <= 1 && !item.IsSystem)
                {
                    item.IsExpanded = true;
                    IEnumerable<TreeViewItemEx> castedItems = item.Items.OfType<TreeViewItemEx>();
                    FilterProperties(root, castedItems, filterText);
                    FilterElement(root, filterText, item);
                }
                else
                {
                    if (item.IsSystem)
                    {
                        item.IsExpanded = true;
                        // System items are expanded and only their direct children are filtered,
                        // without recursion.
                        foreach (TreeViewItemEx systemChildren in item.Items)
                            FilterElement(root, filterText, systemChildren);
                    }
                    FilterElement(root, filterText, item);
                }
            }
        }

        private static void FilterElement(TreeViewItemEx root, string filterText, TreeViewItemEx item)
        {
            // A header that is not a StackPanel throws an InvalidCastException here.
            var itemHeader = (StackPanel) item.Header;
            TextBlock[] headerTextBlocks = GetHeaderTextBlocks(itemHeader);
            // The name is rebuilt from all three blocks, so a split left by an earlier filter pass
            // does not lose text.
            string itemName = string.Join("", GetHeaderElementsStrings(itemHeader));

            // An empty filter restores the whole name into the first block and collapses this item
            // and every top-level item of the root.
            if (string.IsNullOrEmpty(filterText))
            {
                headerTextBlocks[0].Text = itemName;
                headerTextBlocks[1].Text =
                    headerTextBlocks[2].Text =
                        null;
                item.IsExpanded = false;
                item.Visibility = Visibility.Visible;
                foreach (TreeViewItemEx rootItem in root.Items)
                    rootItem.IsExpanded = false;
                return;
            }
            // For example, name "CustomerName" with filter "name" gives index 8, so the blocks
            // become "Customer", "Name" and "".
            int matchIndex = itemName.IndexOf(filterText, StringComparison.InvariantCultureIgnoreCase);
            if (matchIndex > -1)
            {
                headerTextBlocks[0].Text = itemName.Substring(0, matchIndex);
                headerTextBlocks[1].Text = itemName.Substring(matchIndex, filterText.Length);
                int previewMatchEnd = (matchIndex + filterText.Length);
                headerTextBlocks[2].Text = itemName.Substring(previewMatchEnd, itemName.Length - previewMatchEnd);
            }

            if (matchIndex >= 0)
                item.Visibility = Visibility.Visible;
            else
            {
                headerTextBlocks[0].Text = itemName;
                headerTextBlocks[1].Text =
                    headerTextBlocks[2].Text =
                        null;

                // A leaf is hidden when it does not match, while a parent is hidden only if every
                // one of its tree children is collapsed. Otherwise the parent's visibility stays
                // as it was.
                if (!item.HasItems)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (item.Items.OfType<TreeViewItemEx>().All(i => i.Visibility == Visibility.Collapsed))
                        item.Visibility = Visibility.Collapsed;
                }
            }
        }


        #region  Test

        private static IEnumerable<string> GetHeaderElementsStrings(StackPanel itemHeader)
        {
            // The result is lazy, and string.Join above consumes it.
            return GetHeaderTextBlocks(itemHeader).Select(headerTextBlock => headerTextBlock.Text);
        }

        private static TextBlock[] GetHeaderTextBlocks(StackPanel panel)
        {
            return panel.Children.OfType<TextBlock>().ToArray();
        }
        #endregion
        #region DragDrop TreeList

        public static DataObject CreateDataObject(TreeListNode node)
        {
            var data = new DataObject();
            // Stores a single node under the TreeListNode type key, unlike the array key used by
            // the tree-list drag in DragDropHelper.
            data.SetData(typeof(TreeListNode), node);
            return data;
        }

        public static ITableViewHitInfo CalcHitInfo(DataViewBase treeList, RoutedEventArgs e)
        {
            // An OriginalSource that is not a DependencyObject is passed on as null.
            return ((ITableView) treeList).CalcHitInfo(e.OriginalSource as DependencyObject);
        }

        #endregion

        public static FrameworkElement GetNodeFromPoint(TreeListView treeList, DragEventArgs e)
        {
            Point dropPoint = e.GetPosition(treeList);
            // Hit-tests at the drop position relative to the view and maps the hit element to its
            // cell element. When nothing is hit, the result is null.
            var dropTarget = (treeList.InputHitTest(dropPoint) as DependencyObject);
            if (dropTarget != null)
                return treeList.GetCellElementByTreeElement(dropTarget);
            return null;
        }

        public static Result CanAdd(TreeViewItemEx selNode, string errorFormat)
        {
            // Errors are accumulated rather than stopping at the first, so a node can report both.
            // errorFormat must contain a {0} placeholder.
            var result = new Result();
            if (selNode.IsSystem)
                result.AddError(string.Format(errorFormat, $"Pozycja 'Systemowe'"));
            // String implements IEnumerable, so it is excluded explicitly to avoid treating text
            // as a collection.
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(selNode.Type) 
                && !typeof(string).IsAssignableFrom(selNode.Type))
                result.AddError(string.Format(errorFormat, "Kolekcja"));
            return result;
        }
    }

    /// <summary>
    /// Equality is by property name alone, so same-named properties from different types compare
    /// equal.
    /// </summary>
    public class ExceptComparer : IEqualityComparer<PropertyInfo>
    {
        public bool Equals(PropertyInfo x, PropertyInfo y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(PropertyInfo obj)
        {
            // The same hash for every property keeps hashing consistent with name equality, and
            // hashed set operations then decide every pair through Equals.
            return 0;
        }
    }
}
