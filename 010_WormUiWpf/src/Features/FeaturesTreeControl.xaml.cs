/*
 * Builds a tree of feature definitions for the host grid's item type. The tree is used to filter
 * the grid by feature value and to assign values by dragging grid rows onto tree nodes. The
 * constructor builds the tree and wires preview mouse events on the grid, plus drag, drop and
 * double-click events on the tree. A left press on a grid row arms a drag, and the next mouse move
 * launches it. FeatureTreeDrop saves or deletes Feature records and sets DropFinished, which tells
 * the grid to refresh the dragged rows. The add, delete and select-many buttons change
 * definitions, dictionaries or the header layout, then rebuild the whole tree through LoadTree.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;
using TreeView = System.Windows.Controls.TreeView;
using Worm.Ui.Wpf.Annotations;

#endregion

namespace Worm.Ui.Wpf.Features
{
    /// <summary>
    /// Interaction logic for FeaturesTreeControl.xaml
    /// </summary>
    public partial class FeaturesTreeControl : UserControl
    {
        /// <summary>
        /// The host grid. It supplies the item type, the selected rows, the filter string and the
        /// feature panel whose open state gates dragging.
        /// </summary>
        private readonly UiDataGridControlBase _dataGrid;

        [PublicAPI]
        public FeaturesTreeControl(UiDataGridControlBase dataGrid)
        {
            // Assigned before LoadTree because CreateFeatureTree reads _dataGrid.ItemType; moving
            // this line down would cause a null reference during construction.
            _dataGrid = dataGrid;
            InitializeComponent();
            LoadTree();
            // Preview events let this control see the press and the move before the grid handles
            // them.
            _dataGrid.PreviewMouseLeftButtonDown += DataGridPreviewMouseLeftButtonDown;
            _dataGrid.PreviewMouseMove += DataGridPreviewMouseMove;
            featureTree.Drop += FeatureTreeDrop;
            featureTree.DragOver += FeatureTreeDragOver;
            // DragEnter always reports no effect; DragOver then sets the real effect for the node
            // under the cursor.
            featureTree.DragEnter += (se, e) =>
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            };
            featureTree.MouseDoubleClick += FeatureTreeMouseDoubleClick;
        }

        /// <summary>
        /// Ф-ция обработки нажатия кнопок мыши в гриде
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging is armed only while the feature panel is open, and only when the press
            // lands on a row (row handle not negative).
            if (!IsOpen) return;
            if (_dataGrid.GetRowHandleByMouseEventArgs(e) < 0) return;
            DragStarted = true;
            // DropFinished is cleared here so the refresh after DoDragDrop reflects only the drag
            // that starts from this press.
            DropFinished = false;
        } //DataGridPreviewMouseLeftButtonDown

        [PublicAPI]
        public bool DropFinished { get; set; }

        [PublicAPI]
        public bool DragStarted { get; set; }

        [PublicAPI]
        public bool SelectMany { get; set; }

        /// <summary>
        /// True only when the grid has a feature panel and that panel is not closed.
        /// </summary>
        [PublicAPI]
        public bool IsOpen => _dataGrid._featurePanel != null && !_dataGrid._featurePanel.IsClosed;

        [PublicAPI]
        public TreeView FeatureTree => featureTree;

        /// <summary>
        /// Обработка инициализации перетаскивания строк в деревья признаков
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!DragStarted) return;
            // The flag is cleared on the first move, so one press launches at most one drag.
            DragStarted = false;
            // No drag starts while a cell editor is active on a focused column.
            if ((_dataGrid.FocusedColumn != null) && _dataGrid.IsActiveEditor) return;
            // A table view drags every selected row; any other view drags only the focused row.
            // The payload is a DbObject array, which FeatureTreeDrop reads back by that exact
            // type.
            var selectedObjs = _dataGrid.GridControl.View is TableView
                ? _dataGrid.SelectedRows.Cast<DbObject>().ToArray()
                : new[] {(DbObject)_dataGrid.FocusedRow};
            var draggedRow = _dataGrid.GetRowElementByMouseEventArgs(e);
            if (draggedRow == null) return;
            DragDropHelper.DoDragDrop(draggedRow, selectedObjs, DragDropEffects.Copy);
            // The refresh below runs only if FeatureTreeDrop has already set DropFinished by the
            // time DoDragDrop returns; a cancelled confirmation or a drop elsewhere leaves the
            // rows unrefreshed.
            if (!DropFinished) return;
            if (_dataGrid.GridView is TableView)
            {
                // Each selected row is refreshed so that changed feature values appear in the
                // grid.
                foreach (var rh in _dataGrid.GetSelectedRowHandles().OrderByDescending(rh => rh))
                    _dataGrid.GridControl.RefreshRow(rh);
            }
            var treeListView = _dataGrid.GridControl.View as TreeListView;
            if (treeListView != null)
            {
                // A tree list view refreshes only the focused row, matching the single object
                // dragged from such a view.
                _dataGrid.GridControl.RefreshRow(_dataGrid.GridView.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Создание дерева признаков для заданного типа данных dataType
        /// </summary>
        /// <returns></returns>
        public TreeViewItem CreateFeatureTree()
        {
            // Builds the root node, then adds one definition subtree for each FeatureDef that
            // targets the grid's item type, matched by Type or by assembly-qualified name, and is
            // of the SimpleSelectable kind.
            var dataType = _dataGrid.ItemType;
            var retVal = new TreeViewItemEx
            {
                Header = CreateHeader("Wszystkie", TreeViewItemType.Main),
                ItemType = TreeViewItemType.Main,
                IsExpanded = true
            };
            var dbSet =
                DbObject<FeatureDef>.Where(
                    fd =>
                        (fd.ObjectType == dataType || fd.ObjectTypeName == dataType.AssemblyQualifiedName) &&
                        fd.Kind == FeatureDefKind.SimpleSelectable).Load();
            // When the load yields null the method returns null, and LoadTree then adds that null
            // as the tree's only item.
            if (dbSet == null) return null;
            foreach (var featureDef in dbSet)
            {
                retVal.Items.Add(CreateFeatureDefItemTree(featureDef));
            }
            return retVal;
        }

        /// <summary>
        /// Создание дерева для отдельного признака def
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        private TreeViewItemEx CreateFeatureDefItemTree(FeatureDef def)
        {
            // The definition node gets the shortcut as both header and FullName. Its dictionary
            // values become Item nodes beneath it, and every node carries the FeatureDef in
            // ItemObject so that filtering and drops can reach the definition.
            var retVal= new TreeViewItemEx
            {
                Header = CreateHeader(def.Shortcut, TreeViewItemType.Definition),
                ItemType = TreeViewItemType.Definition,
                FullName = def.Shortcut,
                ItemObject = def,
                IsExpanded = true
            };
            foreach (var item in def.Dictionary.Items)
            {
                // A dotted value becomes a nested path. For example, "A.B" and "A.C" produce one
                // node "A" with children "B" and "C".
                if (item.ValueText.Contains('.'))
                {
                    var curPath = "";
                    var pathParts = item.ValueText.Split('.');
                    TreeViewItemEx lastPathItem = retVal;
                    foreach (var pp in pathParts)
                    {
                        var curppath = pp;
                        // The path grows segment by segment, so "A.B.C" yields FullNames "A",
                        // "A.B" and "A.B.C" on the three nested nodes. Filtering and drops use
                        // these full paths, not the header text.
                        curPath= pp.Equals(pathParts[0])?curppath:curPath + "." + curppath;
                        // An existing child is found by its header text, so values sharing a
                        // prefix reuse the same intermediate node instead of duplicating it.
                        var subItem =
                            lastPathItem.Items.Cast<TreeViewItemEx>().FirstOrDefault(
                                item0 => GetHeaderText(item0.Header) == curppath);
                        if (subItem==null)
                        {
                            subItem = new TreeViewItemEx
                            {
                                Header = CreateHeader(pp, TreeViewItemType.Item),
                                ItemType = TreeViewItemType.Item,
                                FullName = curPath,
                                ItemObject=def,
                                IsExpanded=true
                            };
                            lastPathItem.Items.Add(subItem);
                        }
                        lastPathItem = subItem;
                    }
                } else
                {
                    // A plain value is added only when no node at the definition level already
                    // shows that text, for example one created earlier as the first segment of a
                    // dotted value.
                    if (
                        !retVal.Items.Cast<TreeViewItemEx>()
                            .Any(item0 => GetHeaderText(item0.Header) == item.ValueText))
                        retVal.Items.Add(new TreeViewItemEx
                        {
                            Header = CreateHeader(item.ValueText, TreeViewItemType.Item),
                            ItemType = TreeViewItemType.Item,
                            FullName = item.ValueText,
                            ItemObject = def,
                            IsExpanded = true
                        });
                }
            }
            // Every definition ends with an extra item whose FullName is empty. Filtering treats
            // it as "empty or null", a drop onto it deletes the feature, and the add and delete
            // buttons ignore it.
            retVal.Items.Add(new TreeViewItemEx
            {
                Header = CreateHeader("<brak wartości>", TreeViewItemType.Item),
                ItemType = TreeViewItemType.Item,
                ItemObject = def,
                FullName = "",
                IsExpanded = true
            });
            return retVal;
        }

        /// <summary>
        /// Создание заголовка для дерева признаков
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object CreateHeader(string name, TreeViewItemType type)
        {
            // Every header is a horizontal StackPanel holding an optional checkbox, a 16×16 icon
            // and a TextBlock. GetHeaderText, IsChecked and GetTreeViewItemEx all rely on this
            // layout.
            var retVal = new StackPanel {Margin = new Thickness(0, 2, 0, 0)};
            ImageSource image;
            switch (type)
            {
                case TreeViewItemType.Definition:
                    image = WpfProvider.GetResImage("featureDef");
                    break;
                case TreeViewItemType.Item:
                    image = WpfProvider.GetResImage("feature");
                    break;
                default:
                    image = WpfProvider.GetResImage("mainFeature");
                    break;
            }
            retVal.Orientation = Orientation.Horizontal;
            // In select-many mode a checkbox is built for every node, but only Item nodes show it,
            // so only items can be checked.
            if (SelectMany)
            {
                var chkBox = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(2, 0, 0, 0)
                };
                // Checking and unchecking both rebuild the filter from the full set of checked
                // items.
                chkBox.Checked += TreeViewItemChecked;
                chkBox.Unchecked += TreeViewItemChecked;
                if (type == TreeViewItemType.Item) retVal.Children.Add(chkBox);
            }
            retVal.Children.Add(new Image {Source = image, Width = 16, Height = 16});
            retVal.Children.Add(new TextBlock
            {
                Text = name,
                Margin = new Thickness(2, 0, 0, 0)
            });
            return retVal;
        }

        private void TreeViewItemChecked(object sender, RoutedEventArgs e)
        {
            // Each toggle recomputes the whole filter expression, not just the change from the
            // item that was toggled.
            WaitWindow.BeginLongOperation("Zastosowanie grupowania", false);
            _dataGrid.FilterString = GetFiteringExpression();
            WaitWindow.EndLongOperation();
        }

        private static string GetHeaderText(object item)
        {
            // Returns an empty string when the header has no TextBlock; the cast assumes the
            // header is a StackPanel, as CreateHeader builds it.
            return ((StackPanel)item).Children.OfType<TextBlock>().FirstOrDefault()?.Text??"";
        }

        private void FeatureTreeMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            var tree = (TreeView)e.Source;
            // Ignores double-clicks when nothing is selected or the selection is not a
            // TreeViewItemEx.
            if (!(tree.SelectedItem is TreeViewItemEx)) return;
            var item = (TreeViewItemEx)tree.SelectedItem;
            switch (item.ItemType)
            {
                // The root node clears the filter, an Item applies the filter, and a Definition
                // node does nothing here.
                case TreeViewItemType.Main:
                    item.IsExpanded = true;
                    _dataGrid.FilterString = "";
                    break;
                case TreeViewItemType.Item:
                    item.IsExpanded = true;
                    WaitWindow.BeginLongOperation("Zastosowanie grupowania", false);
                    _dataGrid.FilterString = GetFiteringExpression();
                    WaitWindow.EndLongOperation();
                    break;
            }
        }

        /// <summary>
        /// Select-many mode ANDs one condition per checked definition; otherwise the single
        /// selected node is used. Literal quotes are doubled. The backslash before the inner
        /// closing bracket keeps "Features[X].Value" as one property path inside the square
        /// brackets.
        /// </summary>
        private string GetFiteringExpression()
        {
            if (SelectMany)
            {
                var retVal = "";
                // Walks the whole tree depth-first, so checked items at every nesting level take
                // part.
                var checkedItems = GetCheckedItems(featureTree.Items).ToArray();
                if (!checkedItems.Any()) return retVal;
                // Distinct definitions among the checked items; each one yields one parenthesised
                // group below.
                var featurDefs =
                    checkedItems.Where(item => item.ItemType == TreeViewItemType.Item && item.ItemObject != null)
                        .Select(it => (FeatureDef)it.ItemObject)
                        .Distinct()
                        .ToArray();
                foreach (var featureDef in featurDefs)
                {
                    // ReSharper disable once AccessToModifiedClosure
                    var defShortcut = featureDef.Shortcut;
                    var fd = checkedItems.Where(
                        item => (item.ItemType == TreeViewItemType.Item) && (((FeatureDef)item.ItemObject).Shortcut == defShortcut)).ToArray();
                    // Builds a quoted list with a trailing comma that is removed later. For
                    // example, checked items "A" and "B" under shortcut X give "'A','B',", and
                    // then "([Features[X\].Value] In ('A','B')) ".
                    var vals =
                        fd.Where(item => !string.IsNullOrEmpty(item.FullName))
                            .Aggregate("",
                                (current, item) => current + ("'" + item.FullName.Replace("'", "''") + "',"));
                    var curExpr = "";
                    if (!string.IsNullOrEmpty(vals))
                        curExpr += string.Format("[Features[{0}\\].Value] In ({1})", defShortcut, vals.Remove(vals.Length -1));
                    // A checked no-value item adds an "equals empty or is null" test, joined with
                    // Or when value tests already exist.
                    if (fd.Any(item => string.IsNullOrEmpty(item.FullName)))
                        curExpr += string.Format("{1} [{0}] = '' Or [{0}] Is Null",
                            "Features[" + defShortcut + "\\].Value", string.IsNullOrEmpty(curExpr) ? "" : "Or ");
                    // A definition with no resulting condition adds no group.
                    if (string.IsNullOrEmpty(curExpr)) continue;
                    retVal += "(" + curExpr + ") ";
                    // Groups are joined with And, so a row must satisfy each checked definition.
                    if (featurDefs.Any() && (featurDefs.Last() != featureDef)) retVal += " And ";

                }
                return retVal;
            }
            // Single mode: a valued node matches its exact value or any dotted descendant. For
            // example, "A" matches "A" and "A.B" through Like 'A.%'. The no-value node matches
            // empty or null.
            if (!(featureTree.SelectedItem is TreeViewItemEx)) return "";
            var selectedItem = (TreeViewItemEx)featureTree.SelectedItem;
            var selectedFeatureDef = (FeatureDef)selectedItem.ItemObject;
            if (!string.IsNullOrEmpty(selectedItem.FullName))
                return "([Features[" + selectedFeatureDef.Shortcut + "\\].Value] = '" + selectedItem.FullName.Replace("'", "''") +
                       "' Or [Features[" + selectedFeatureDef.Shortcut + "\\].Value] Like '" + selectedItem.FullName.Replace("'", "''") + ".%')";
            return string.Format("[{0}] = '' Or [{0}] Is Null ",
                "Features[" + selectedFeatureDef.Shortcut + "\\].Value");
        }

        /// <summary>
        /// Перезагрузка списка признаков
        /// </summary>
        public void LoadTree()
        {
            // Rebuilds every node, so expansion and checkbox states are not kept across reloads.
            featureTree.Items.Clear();
            featureTree.Items.Add(CreateFeatureTree());
        }

        public IEnumerable<TreeViewItemEx> GetCheckedItems(ItemCollection items)
        {
            // Yields lazily and depth-first, a parent before its children. Each element is cast to
            // TreeViewItemEx, so every tree item must be of that type.
            foreach (TreeViewItemEx treeItem in items)
            {
                if (IsChecked(treeItem.Header)) yield return treeItem;
                if (treeItem.Items.Count > 0)
                    foreach (var item1 in GetCheckedItems(treeItem.Items))
                        yield return item1;
            }
        }

        private static bool IsChecked(object header)
        {
            // Returns false when the header has no checkbox (outside select-many mode, or a
            // non-Item node) or when the checkbox is indeterminate.
            var chk = ((StackPanel)header).Children.OfType<CheckBox>().FirstOrDefault();
            if (chk != null)
                if (chk.IsChecked != null)
                    return chk.IsChecked.Value;
            return false;
        }

        private static void FeatureTreeDragOver(object sender, DragEventArgs e)
        {
            // Over anything other than a header's text or icon, the drop effect is None.
            if (GetTreeViewItemEx(e) == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            else
            {
                var item = GetTreeViewItemEx(e);
                // Only Item nodes accept a drop. The hovered node is selected and focused, which
                // shows the user the drop target.
                if (item.ItemType == TreeViewItemType.Item)
                {
                    e.Effects = DragDropEffects.Copy;
                    item.IsSelected = true;
                    item.Focus();
                }
                else e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void FeatureTreeDrop(object sender, DragEventArgs e)
        {
            var dest = GetTreeViewItemEx(e);
            // A drop is accepted only on an Item node; the null-conditional also rejects drops
            // that miss a header.
            if (dest?.ItemType != TreeViewItemType.Item) return;
            var featureDef = (FeatureDef)dest.ItemObject;
            var objs = (DbObject[])e.Data.GetData(typeof(DbObject[]));
            if (objs == null) return;
            // A valued target means set the value; the no-value target means remove the feature.
            // The confirmation text reflects which one applies.
            var msg = !string.IsNullOrEmpty(dest.FullName)
                ? string.Format("Zmiana cechy dla {0} elementów na {1}={2}{3}Czy zmienić?", objs.Length,
                    featureDef.Shortcut, dest.FullName, Environment.NewLine)
                : string.Format("Usunięcie cechy dla {0} elementów z definicji: {1}{2}Czy zmienić?",
                    objs.Length, featureDef.Shortcut, Environment.NewLine);
            if (UiMessageBox.Show(msg, "Informacja",
                MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes) return;
            var retVal = new Result();
            // For each dropped object, an existing Feature is fetched or a new one created for the
            // definition, and its value is set. It is then saved, or deleted when the target is
            // the no-value item. The results are added into one Result that is logged.
            retVal = objs.Select(item => Feature.GetOrCreate(featureDef, item).SetValue(dest.FullName))
                .Aggregate(retVal, (current, feature) => current + (!string.IsNullOrEmpty(dest.FullName)
                    ? feature.Save()
                    : feature.Delete()));
            Log.Add(retVal);
            // Set only after the user confirms and the features are processed;
            // DataGridPreviewMouseMove reads this flag to refresh rows.
            DropFinished = true;
        }

        private static TreeViewItemEx GetTreeViewItemEx(DragEventArgs e)
        {
            // Only a header's TextBlock or Image resolves to a node. A drop on the checkbox or the
            // blank row area returns null.
            if (!(e.Source is TextBlock) && !(e.Source is Image)) return null;
            var panel = e.Source is TextBlock
                ? (StackPanel)((TextBlock)e.Source).Parent
                : (StackPanel)((Image)e.Source).Parent;
            // The header StackPanel's Parent is the TreeViewItemEx that owns it.
            return (TreeViewItemEx)panel.Parent;
        }

        private void BtnAddGroupClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = (TreeViewItemEx)featureTree.SelectedItem;
            if (selectedItem == null) return;
            FeatureDef def = null;
            var featureNameTextEdit = new TextEdit {Width = 150};
            // The root node creates a new definition; a Definition node adds a top-level value; an
            // Item node adds a child value under its full path.
            switch (selectedItem.ItemType)
            {
                case TreeViewItemType.Main:
                    if (!WpfProvider.ShowNewItemWindow(featureNameTextEdit, "Nowa definicja cechy")) return;
                    if (string.IsNullOrEmpty(featureNameTextEdit.Text)) return;
                    // The new definition targets the grid's item type and string values, and is
                    // named by the entered text.
                    def = new FeatureDef(FeatureDefKind.SimpleSelectable, _dataGrid.ItemType, typeof(string),
                        featureNameTextEdit.Text);
                    if (def.Validate().Succeed)
                    {
                        var uniqueColName = StringExtension.GetUniqueName("col");
                        // A hidden, read-only grid column bound to the new feature's value is
                        // added to the template, and the default view is saved, only when the grid
                        // column could be created.
                        var uiColumn = new Worm.Ui.Core.Column
                        {
                            Binding = "Features[" + def.Shortcut + "].Value",
                            Text = def.Shortcut,
                            Width = 120,
                            IsReadonly = true,
                            IsHidden =true,
                            Name = uniqueColName
                        };
                        var gridColumn = _dataGrid.CreateGridControlColumn(uiColumn);
                        if (gridColumn != null)
                        {
                            _dataGrid.UiGridTemplate.Columns.Add(uiColumn);
                            TemplateHelper.SaveDefaultView(_dataGrid.UiGridTemplate.Container);
                        }
                    }
                    break;
                case TreeViewItemType.Definition:
                    def = (FeatureDef)selectedItem.ItemObject;
                    if (!WpfProvider.ShowNewItemWindow(featureNameTextEdit, "Nowa pozycja słownika")) return;
                    if (string.IsNullOrEmpty(featureNameTextEdit.Text)) return;
                    // The value is added only when no existing dictionary item has a value text
                    // equal to the entered text.
                    if (!def.Dictionary.Items.Contains(def.Dictionary.Items.FirstOrDefault(di => di.Value.ToString() == featureNameTextEdit.Text)))
                        def.Dictionary.AddItem(featureNameTextEdit.Text);
                    break;
                case TreeViewItemType.Item:
                    // The no-value item cannot have child values.
                    if (string.IsNullOrEmpty(selectedItem.FullName)) return;
                    def = (FeatureDef)selectedItem.ItemObject;
                    if (!WpfProvider.ShowNewItemWindow(featureNameTextEdit, "Nowa pozycja słownika")) return;
                    if (string.IsNullOrEmpty(featureNameTextEdit.Text)) return;
                    // The child value is stored as the parent's full path, a dot, and the entered
                    // text, which CreateFeatureDefItemTree later splits back into nested nodes.
                    if (!def.Dictionary.Items.Contains(def.Dictionary.Items.FirstOrDefault(di => (di.Value.ToString() == (selectedItem.FullName + "." + featureNameTextEdit.Text)))))
                        def.Dictionary.AddItem(selectedItem.FullName+"."+featureNameTextEdit.Text);
                    break;
            }
            if (def == null) return;
            // Saves the definition together with its dictionary changes, then rebuilds the tree so
            // the new node appears.
            Log.Add(def.Save());
            LoadTree();
        }

        private void BtnDeleteGroupClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = (TreeViewItemEx)featureTree.SelectedItem;
            if (selectedItem == null) return;
            // For the root node this yields null; no case below handles the root, so the method
            // only reloads the tree.
            var def = (FeatureDef)selectedItem.ItemObject;
            switch (selectedItem.ItemType)
            {
                case TreeViewItemType.Definition:
                    if (UiMessageBox.Show("Czy usunąć definicję cechy" + Environment.NewLine + "'" + def.Shortcut +
                                          "'?", "Usuwanie definicji cechy", MessageBoxButton.YesNo,
                        MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
                    
                    var res = def.Delete();
                    Log.Add(res);
                    // The grid column is removed only when deleting the definition succeeded.
                    if (res.Succeed) _dataGrid.RemoveFeatureColumnAndSave(def);
                    break;
                case TreeViewItemType.Item:
                    // The no-value item is not a dictionary entry, so there is nothing to delete
                    // for it.
                    if (string.IsNullOrEmpty(selectedItem.FullName)) return;
                    if (UiMessageBox.Show("Czy usunąć pozycję słownika" + Environment.NewLine + "'" + def.Shortcut + "." + selectedItem.FullName + "'?", "Usuwanie pozycji słownika", MessageBoxButton.YesNo,
                        MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
                    // Deleting a value also removes its dotted children.
                    var toDeleteItems = def.Dictionary.Items.Where(di => di.ValueText == selectedItem.FullName || StringExtension.Like(di.ValueText, selectedItem.FullName + ".%")).ToArray();
                    foreach (var item in toDeleteItems)
                    {
                        def.Dictionary.Items.Remove(item);
                    }
                    Log.Add(def.Save());
                    break;
            }
            LoadTree();
        }

        private void BtnSelectMany_OnClick(object sender, RoutedEventArgs e)
        {
            // Rebuilding the tree makes headers gain or lose their checkboxes; any earlier checks
            // are lost, and the current grid filter is not recomputed here.
            SelectMany = !SelectMany;
            LoadTree();

        }
    }
}
