using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>
    /// The drop-down of a lookup editor: a grid (PART_GridControl) with the visible columns of
    /// the type's lookup or list view, or with no such view the editor's own Binding (sorted by
    /// the editor's OrderBy), and above it a choice of record type when the lookup offers several.
    /// </summary>
    public static class LookUpEditGridTemplate
    {
        public static ControlTemplate CreateLookUpEditTemplate(Type type, IEnumerable<Type> types, Action<Type> changeItemsSource, UiObject uiObject = null)
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var typeList = types?.ToList();
            if (typeList != null && typeList.Count > 1 && changeItemsSource != null)
            {
                var combo = new FrameworkElementFactory(typeof(ComboBox));
                combo.SetValue(DockPanel.DockProperty, Dock.Top);
                combo.SetValue(ItemsControl.ItemsSourceProperty, UiHelper.ResolveNames(typeList).ToList());
                combo.SetValue(ItemsControl.DisplayMemberPathProperty, "Value");
                combo.SetValue(Selector.SelectedValuePathProperty, "Key");
                combo.SetValue(Selector.SelectedValueProperty, type);
                combo.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((s, e) =>
                {
                    if (((ComboBox)s).SelectedValue is Type selected)
                        changeItemsSource(selected);
                }));
                root.AppendChild(combo);
            }

            var columns = type == null ? null : (UserView.GetLookupOrList(type)?.Items.OfType<UiDataGrid>().FirstOrDefault())?.Columns
                .Where(c => !c.IsHidden).OrderBy(c => c.VisibleIndex).ToList()
                ?? (string.IsNullOrEmpty(uiObject?.Binding) ? null : new List<Column> { new Column { Binding = uiObject.Binding, Text = uiObject.Text } });
            var grid = new FrameworkElementFactory(typeof(GridControl));
            grid.Name = "PART_GridControl";
            grid.SetValue(FrameworkElement.MinWidthProperty, 300.0);
            grid.SetValue(FrameworkElement.MinHeightProperty, 200.0);
                        grid.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((s, e) =>
            {
                var gridControl = (GridControl)s;
                if (!string.IsNullOrEmpty(uiObject?.OrderBy) && gridControl.SortInfo.Count == 0)
                    gridControl.SortInfo.Add(new GridSortInfo(uiObject.OrderBy, System.ComponentModel.ListSortDirection.Ascending));
                if (columns == null || gridControl.Columns.Count > 0)
                    return;
                foreach (var column in columns)
                    gridControl.Columns.Add(new GridColumn { FieldName = column.Binding, Header = column.Text ?? column.Binding, ReadOnly = true });
            }));
            root.AppendChild(grid);
            return new ControlTemplate { VisualTree = root };
        }
    }
}
