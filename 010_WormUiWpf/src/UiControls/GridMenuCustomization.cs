/*
 * Builds the context menus of the owner grid. CreateEmptyAreaMenu attaches a view-settings menu to
 * the grid itself. GridViewOnShowGridMenu adds items to DevExpress column-header and row-cell
 * menus. Column menus can get a recalculate-feature button, group expand and collapse buttons,
 * buttons supplied by the view, a replace button and a settings button. Cell menus get the view's
 * row buttons, copy-to-clipboard, replace and settings. Expand and collapse use GetDataRowHandles,
 * which collects group row handles at one group level, including those inside collapsed groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Worm.Features;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using FeatureDefinition = Worm.Ui.Core.FeatureDefinition;

namespace Worm.Ui.Wpf.UiControls
{
    internal sealed class GridMenuCustomization
    {
        private readonly UiDataGridControlBase _owner;

        public GridMenuCustomization(UiDataGridControlBase owner)
        {
            _owner = owner;
        }

        private GridControl GridControl => _owner.GridControl;

        internal void CreateEmptyAreaMenu()
        {
            // When the view cannot be modified, no menu is attached to the empty area.
            if (!_owner.CanModifyView)
                return;
            var popup = new PopupMenu();
            popup.Items.Add(CreateSettingsButton());
            BarManager.SetDXContextMenu(GridControl, popup);
        }

        internal void GridViewOnShowGridMenu(object sender, GridMenuEventArgs e)
        {
            var column = e.MenuInfo.Column as GridColumnEx;
            // Only GridColumnEx columns get extra items; the default menu is left as it is for any
            // other column.
            if (column == null)
                return;
            var gridView = sender as IGridView;
            switch (e.MenuType)
            {
                case GridMenuType.Column:
                    e.Customizations.Add(new BarItemSeparator());
                    FeatureDefinition featDef = column.FeatureDefinition;
                    // Recalculation is offered only for features that have a setter but no getter.
                    if (featDef != null && featDef.HasSetMethod && !featDef.HasGetMethod)
                        e.Customizations.Add(CreateCalculateFeatButton(column, featDef));

                    // Expand and collapse appear only when the clicked header sits in the group
                    // panel.
                    if (_owner.GridView.CalcHitInfo(e.TargetElement as DependencyObject).InGroupColumn)
                    {
                        e.Customizations.Add(CreateExpandButton(column));
                        e.Customizations.Add(CreateColapseButton(column));
                    }

                    AddButtons(e, gridView?.CreateColumnMenuButtons(column));
                    CreateButtons(e, column);
                    break;
                case GridMenuType.RowCell:
                    AddButtons(e, gridView?.CreateRowMenuButtons(column));
                    e.Customizations.Add(new BarItemSeparator());
                    e.Customizations.Add(CreateCopyCellValueButton());
                    CreateButtons(e, column);
                    break;
            }
        }

        private void AddButtons(GridMenuEventArgs e, IEnumerable<IBarManagerControllerAction> buttons)
        {
            // Any() and foreach each enumerate the sequence, so a lazy sequence runs twice. The
            // separator is added only when at least one button exists.
            if(buttons==null || !buttons.Any())
                return;
            e.Customizations.Add(new BarItemSeparator());
            foreach (var button in buttons)
            {
                e.Customizations.Add(button);
            }
        }

        private void CreateButtons(GridMenuEventArgs e, GridColumnEx column)
        {
            // Replace needs a writable owner, an item type that implements IDbObject, and a
            // settable column; a null column fails the check.
            if (!_owner.IsReadOnly && typeof(IDbObject).IsAssignableFrom(_owner.ItemType) && column?.IsSettable == true)
            {
                e.Customizations.Add(CreateReplaceButton(column));
            }

            if (!_owner.CanModifyView)
                return;

            e.Customizations.Add(new BarItemSeparator());
            e.Customizations.Add(CreateSettingsButton());
        }


        private BarButtonItem CreateCopyCellValueButton()
        {
            var barButtonItem = UiBarManager.CreateButton(
                "Kopiuj zawartość komórki",
                _owner.CategoryName,
                () => {},
                "copyToClipboard");
            // The action passed above is empty; the copy happens here because the clicked cell's
            // column is read from the item's GridCellMenuInfo DataContext. The value comes from
            // the focused row, and null is copied as an empty string.
            barButtonItem.ItemClick += (sender, e) =>
            {
                var cellInfo = (GridCellMenuInfo)e.Item.DataContext;
                System.Windows.Clipboard.SetDataObject(GridControl.GetCellValue(GridControl.View.FocusedRowHandle, cellInfo.Column as GridColumn)?.ToString() ?? "");
            };
            return barButtonItem;
        }

        private BarButtonItem CreateReplaceButton(GridColumnEx column)
        {
            return UiBarManager.CreateButton("Zamień wartość...", _owner.CategoryName, () =>
            {
                var window = new FindReplaceColumnWindow(_owner)
                {
                    Owner = _owner.ParentForm,
                    Column = column
                };
                window.ShowDialog();
            }, "edit");
        }

        private BarButtonItem CreateCalculateFeatButton(GridColumnEx column, FeatureDefinition featDef)
        {
            var bbiCalc = new BarButtonItem
            {
                Name = "bitCalculate",
                Content = "Przelicz cechę"
            };
            bbiCalc.ItemClick += (send, ea) =>
            {
                // A column error stops the loop, ends the data update and closes the wait window.
                WaitWindow.BeginLongOperation("Przeliczanie cechy");
                GridControl.BeginDataUpdate();
                var result = new Result();
                // The rows are copied into an array, so index i is also the list index that
                // RefreshRow is given below.
                var values = _owner.ItemsSource.Cast<object>().ToArray();
                for (var i = 0; i < values.Length; i++)
                {
                    if (column.HasError)
                    {
                        GridControl.EndDataUpdate();
                        WaitWindow.EndLongOperation();
                        return;
                    }

                    var row = values[i];
                    // For example, row 5 of 20 gives 0.25, which P0 shows as 25 %.
                    WaitWindow.SetMessage($"Przeliczanie cechy {i / (float)values.Length:P0}");
                    IFeaturable obj = column.GetFeatureContextObject(row);
                    try
                    {
                        featDef.SetScriptValue(obj, null);
                    }
                    catch (WormException ex)
                    {
                        // Errors add up in one result. Once it fails, the column is given that
                        // result on this and every later pass.
                        result.Append(ex.Result);
                    }
                    if (result.Fail)
                        column.SetError(result);
                    _owner.DataGrid.RefreshRow(_owner.DataGrid.GetRowHandleByListIndex(i));
                }
                GridControl.EndDataUpdate();
                WaitWindow.EndLongOperation();
            };
            return bbiCalc;
        }

        private BarButtonItem CreateColapseButton(GridColumnEx column)
        {
            var bbiCollapse = new BarButtonItem
            {
                Name = "bitCollapse",
                Content = "Zwiń poziom",
                Glyph = WpfProvider.GetResImage("treeListCollapse")
            };
            bbiCollapse.ItemClick += (send, ea) =>
            {
                GridControl.BeginInit();
                // Distinct ensures that each group handle is collapsed only once. BeginInit and
                // EndInit bracket the changes.
                foreach (int handle in GetDataRowHandles(column.GroupIndex, false).Distinct())
                {
                    GridControl.DataController.CollapseRow(handle);
                }
                GridControl.EndInit();
            };
            return bbiCollapse;
        }

        private BarButtonItem CreateExpandButton(GridColumnEx column)
        {
            var bbiExpand = new BarButtonItem
            {
                Name = "bitExpand",
                Content = "Rozwiń poziom",
                Glyph = WpfProvider.GetResImage("treeListExpand")
            };
            bbiExpand.ItemClick += (send, ea) =>
            {
                GridControl.BeginInit();
                foreach (int handle in GetDataRowHandles(column.GroupIndex, false).Distinct())
                {
                    GridControl.ExpandGroupRow(handle);
                }
                GridControl.EndInit();
            };
            return bbiExpand;
        }

        private BarButtonItem CreateSettingsButton()
        {
            return UiBarManager.CreateButton("Właściwości widoku", _owner.CategoryName, () =>
            {
                UiViewUserControl.ShowSettingsWindow(_owner.TableSettings, $"Właściwości widoku {_owner.GridCaption}");
            }, "columnChooser");
        }


        /// <summary>
        /// Looks through the child group rows of a group, adding handles at the target level (and
        /// lower levels when includeParent is set). It goes deeper only while the child's level is
        /// still below the target. Data rows are skipped.
        /// </summary>
        private IEnumerable<int> GetDataRowHandlesInGroup(int groupRowHandle, int level, bool includeParent)
        {
            var rowHandles = new List<int>();
            for (var i = 0; i < GridControl.GetChildRowCount(groupRowHandle); i++)
            {
                int childRowHandle = GridControl.GetChildRowHandle(groupRowHandle, i);
                if (!GridControl.IsGroupRowHandle(childRowHandle))
                    continue;
                var rowLevel = AddRowHandleIfLessOrEqualLevel(rowHandles, level, includeParent, childRowHandle);
                if (rowLevel < level)
                {
                    rowHandles.AddRange(GetDataRowHandlesInGroup(childRowHandle, level, includeParent));
                }
            }
            return rowHandles;
        }

        /// <summary>
        /// Adds the handle when its level equals the target, or when it is below the target and
        /// includeParent is set. With target 1, a level-1 row is always added and a level-0 row
        /// only with includeParent. It returns the level so the caller can decide whether to go
        /// deeper.
        /// </summary>
        private int AddRowHandleIfLessOrEqualLevel(List<int> rowHandles, int level, bool includeParent, int rowHandle)
        {
            int rowLevel = GridControl.GetRowLevelByRowHandle(rowHandle);
            if (includeParent && rowLevel < level)
            {
                rowHandles.Add(rowHandle);
            }
            if (rowLevel == level)
            {
                rowHandles.Add(rowHandle);
            }
            return rowLevel;
        }

        /// <summary>
        /// Walks the visible group rows. Children of expanded groups are visible themselves, so
        /// only collapsed groups are searched recursively. For example, with two grouping columns
        /// and target level 1, a collapsed level-0 group still contributes its hidden level-1
        /// groups.
        /// </summary>
        private IEnumerable<int> GetDataRowHandles(int level, bool includeParent)
        {
            var rowHandles = new List<int>();
            for (int i = 0; i < GridControl.VisibleRowCount; i++)
            {
                int rowHandle = GridControl.GetRowHandleByVisibleIndex(i);
                if (!GridControl.IsGroupRowHandle(rowHandle))
                    continue;

                var rowLevel = AddRowHandleIfLessOrEqualLevel(rowHandles, level, includeParent, rowHandle);
                if (rowLevel < level && !GridControl.IsGroupRowExpanded(rowHandle))
                {
                    rowHandles.AddRange(GetDataRowHandlesInGroup(rowHandle, level, includeParent));
                }
            }
            return rowHandles;
        }
    }
}
