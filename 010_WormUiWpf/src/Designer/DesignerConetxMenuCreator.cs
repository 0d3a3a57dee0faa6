/*
 * Builds the designer's right-click menu for the kind of element selected, then opens it on the
 * preview's view content. Each menu item wraps a handler that reads the shared DesignPreview state
 * (focused element, focused placeholder, stored element, current panel) at click time. The handler
 * edits the layout model (UiContainer rows, columns and items) and then asks the preview to reload
 * its template. Grid edits keep positions consistent by shifting the Row or Column of every item
 * after an inserted or removed index. Cut puts the focused element in StoredElement, and paste
 * places it into the focused placeholder's cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;
using Worm.Ui.Wpf.Views;
using RowDefinition = Worm.Ui.Core.RowDefinition;
using ColumnDefinition = Worm.Ui.Core.ColumnDefinition;

namespace Worm.Ui.Wpf.Designer
{
    internal class DesignerConetxMenuCreator
    {
        /// <summary>
        /// Every menu handler reads and writes this preview's state, and every menu is attached to
        /// its ViewContent.
        /// </summary>
        private readonly DesignPreview _designPreview;

        public DesignerConetxMenuCreator(DesignPreview designPreview)
        {
            _designPreview = designPreview;
        }

        /// <summary>
        /// Rebuilds the menu for the given selection kind and opens it. SelectedElement.None
        /// matches no case, so for it nothing is rebuilt and no menu is opened.
        /// </summary>
        public void Init(SelectedElement selectElement)
        {
            switch (selectElement)
            {
                case SelectedElement.UiObject:
                    InitContextMenuForUiObject();
                    break;
                case SelectedElement.UiPanel:
                    InitContextMenuForUiPanel();
                    break;
                case SelectedElement.UiForm:
                    InitContextMenuForUiForm();
                    break;
                case SelectedElement.EmptyElement:
                    InitContextMenuForEmptyElement();
                    break;
            }
            // Setting IsOpen shows the menu that was just built right away.
            if (selectElement!=SelectedElement.None)
            {
                _designPreview.ViewContent.ContextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// Form-level menu: paste, then append a column at the right or a row at the bottom of the
        /// current panel. No index is passed, so no existing item moves.
        /// </summary>
        public void InitContextMenuForUiForm()
        {
            var contexMenu = CreateContextMenu();
            CreatePasteContextMenu(contexMenu);
            var menuItemAddColumn = CreateMenuItem("Dodaj kolumnę (z prawej)", iconName: "add", 
                () => { AddColumn(_designPreview.CurrentPanel); });
            contexMenu.Items.Add(menuItemAddColumn);

            var menuItemAddRow = CreateMenuItem("Dodaj wiersz (u dołu)", iconName: "add",
                () => { AddRow(_designPreview.CurrentPanel); });
            contexMenu.Items.Add(menuItemAddRow);
        }
        /// <summary>
        /// Grid commands are added only when a placeholder is focused; paste is always listed,
        /// though it may be disabled.
        /// </summary>
        public void InitContextMenuForEmptyElement()
        {
            var contexMenu = CreateContextMenu();
            CreatePasteContextMenu(contexMenu);
            if (_designPreview.FocusedPlaceholder != null)
            {
                CreateGridManagmentContexMenu(contexMenu, _designPreview.FocusedPlaceholder);
            }
        }
        /// <summary>
        /// Assigns a new ContextMenu on each call, so items from an earlier opening never
        /// accumulate.
        /// </summary>
        private ContextMenu CreateContextMenu()
        {
            var parent = _designPreview.ViewContent;
            parent.ContextMenu = new ContextMenu();
            return parent.ContextMenu;
        }
        /// <summary>
        /// Element menu: delete with confirmation, cut, grid commands for the element's cell, and
        /// permissions.
        /// </summary>
        public void InitContextMenuForUiObject()
        {
            var contexMenu = CreateContextMenu();
            var menuItemDelete = CreateMenuItem(header: "Usuń element", iconName: "delSelected",
                clickAction: () => RemoveSelectedElement());
            contexMenu.Items.Add(menuItemDelete);

            contexMenu.Items.Add(new Separator());
            
            // Cut removes the element without asking and keeps it for a later paste.
            MenuItem menuItemCut = CreateMenuItem(header: "Wytnij", clickAction: CutElement);
            contexMenu.Items.Add(menuItemCut);

            // The grid commands need a Placeholder, so the one sharing the element's row and
            // column stands in for the cell. If none is found, that section is skipped.
            var emptyElement = GetEmptyElement(_designPreview.FocusedElement);
            CreateGridManagmentContexMenu(contexMenu, emptyElement);

            contexMenu.Items.Add(new Separator());
            // The permissions entry appears only when the PropertyPermission table exists. It is
            // disabled when IsBindable is false at the moment the menu is built.
            if (DbObject<PropertyPermission>.Adapter.TableExists())
            {
                // The lambda reads FocusedElement when clicked, not when the menu is built.
                var menuItemProperties = CreateMenuItem("Uprawnienia", iconName: "properties",
                    clickAction: () => ShowPropertyPermission(_designPreview.FocusedElement),
                    isEnable: _designPreview.FocusedElement.IsBindable);
                contexMenu.Items.Add(menuItemProperties);
            }
        }
        /// <summary>
        /// Opens the permission editor modally, owned by the window that contains the preview, and
        /// blocks until it closes.
        /// </summary>
        private void ShowPropertyPermission(UiUserControl userControl)
        {
            var permissoinSetWindow = new PermissionSetWindow(userControl);
            permissoinSetWindow.Owner = WpfProvider.FindVisualParent<Window>(_designPreview.Parent);
            permissoinSetWindow.ShowDialog();
        }
        /// <summary>
        /// Paste is enabled only when an element is stored and a placeholder is focused; a
        /// separator always follows it.
        /// </summary>
        private void CreatePasteContextMenu(ContextMenu menu)
        {
            MenuItem menuItemPaste = CreateMenuItem(header: "Wklej", clickAction: PasteElement, isEnable:
                (_designPreview.StoredElement != null && _designPreview.FocusedPlaceholder != null));
            menu.Items.Add(menuItemPaste);
            menu.Items.Add(new Separator());
        }

        /// <summary>
        /// Adds insert, delete and size-editing items for the placeholder's cell. The row and
        /// column are read from the Grid attached properties now and captured by the click lambdas,
        /// so each command acts on the cell that was right-clicked. Nothing is added unless the
        /// placeholder's parent is a Grid.
        /// </summary>
        private void CreateGridManagmentContexMenu(ContextMenu menu, Placeholder element)
        {
            if (!(element?.Parent is Grid grid)) return;
                
            int rowToInsert = Grid.GetRow(element);
            int columnToInsert = Grid.GetColumn(element);

            menu.Items.Add(new Separator());

            MenuItem menuItemAddColumn = CreateMenuItem("Wstaw kolumnę", iconName: "add",
                () => { AddColumn(element.UiContainer, columnToInsert); });
            menu.Items.Add(menuItemAddColumn);

            MenuItem menuItemAddRow = CreateMenuItem("Wstaw wiersz", iconName: "add",
                () => { AddRow(element.UiContainer, rowToInsert); });
            menu.Items.Add(menuItemAddRow);
            menu.Items.Add(new Separator());

            // Delete is disabled while the grid has a single column (and, below, a single row), so
            // this menu cannot remove the last definition.
            MenuItem menuItemDeleteColumn = CreateMenuItem("Usuń kolumnę", iconName: "delete",
                () => { RemoveColumnOnClick(element, columnToInsert); }, grid.ColumnDefinitions.Count > 1);
            menu.Items.Add(menuItemDeleteColumn);

            MenuItem menuItemDeleteRow =
                CreateMenuItem("Usuń wiersz", iconName: "delete", () => { RemoveRowOnClick(element, rowToInsert); },
                    grid.RowDefinitions.Count > 1);
            menu.Items.Add(menuItemDeleteRow);

            menu.Items.Add(new Separator());
            // The size editors pair the WPF grid definition and the model definition at the same
            // index. Both lists must therefore have an entry at that index.
            menu.Items.Add(CreateMenuItem(new GridManagmentMenuHeader(grid.RowDefinitions[rowToInsert],
                    element.UiContainer.RowDefinitions[rowToInsert])));
            menu.Items.Add(CreateMenuItem(new GridManagmentMenuHeader(grid.ColumnDefinitions[columnToInsert],
                    element.UiContainer.ColumnDefinitions[columnToInsert])));
        }

        
        /// <summary>
        /// Inserts a row definition at the given index, or appends one when row is null. With an
        /// index, every item at or below it moves down one row: inserting at 2 turns an item in row
        /// 2 into row 3 and leaves row 1 as it is. Items are then re-sorted and the template is
        /// rebuilt from the model.
        /// </summary>
        private void AddRow(UiContainer container, int? row = null)
        {
            container.RowDefinitions.Insert(row ?? container.RowDefinitions.Count, new RowDefinition());
            if (row != null)
            {
                foreach (var item in container.Items.Where(i => i.Row >= row))
                {
                    item.Row++;
                }
            }
            DesignPreview.SortItems(container);
            _designPreview.ReloadTemplate();
        }

        /// <summary>
        /// Column counterpart of AddRow: inserting at 0 shifts every item one column right, while
        /// appending moves nothing.
        /// </summary>
        private void AddColumn(UiContainer container, int? column = null)
        {
            container.ColumnDefinitions.Insert(column ?? container.ColumnDefinitions.Count, new ColumnDefinition());
            if (column != null)
            {
                foreach (var item in container.Items.Where(i => i.Column >= column))
                {
                    item.Column++;
                }
            }
            DesignPreview.SortItems(container);
            _designPreview.ReloadTemplate();
        }
        /// <summary>
        /// Removes the row definition, deletes every item whose Row equals the index, then moves
        /// the items below it up one row. With rows 0 to 2 and row 1 removed, items in row 1 are
        /// dropped and items in row 2 become row 1.
        /// </summary>
        private void RemoveRowOnClick(Placeholder element,int row)
        {
            element.UiContainer.RowDefinitions.RemoveAt(row);
            var items = element.UiContainer.Items;
            // The matches are copied to an array first, so removing from Items does not change the
            // sequence being walked.
            foreach (var item in items.Where(i => i.Row == row).ToArray())
                items.Remove(item);
            foreach (var item in items.Where(i => i.Row > row))
                item.Row--;
            _designPreview.ReloadTemplate();
        }
        /// <summary>
        /// Column counterpart of RemoveRowOnClick, with the same delete-then-shift order.
        /// </summary>
        private void RemoveColumnOnClick(Placeholder element,int  column)
        {
            element.UiContainer.ColumnDefinitions.RemoveAt(column);
            var items = element.UiContainer.Items;
            foreach (var item in items.Where(i => i.Column == column).ToArray())
                items.Remove(item);
            foreach (var item in items.Where(i => i.Column > column))
                item.Column--;
            _designPreview.ReloadTemplate();
        }

        /// <summary>
        /// Tab menu: delete the current panel, or edit its row or column definitions in a dialog.
        /// </summary>
        public void InitContextMenuForUiPanel()
        {
            var contexMenu = CreateContextMenu();
            var menuItemDelTab = CreateMenuItem("Usuń zakładkę", "delTab", DeleteTab);
            contexMenu.Items.Add(menuItemDelTab);
            contexMenu.Items.Add(new Separator());

            //Menu Item Edytuj wiersze
            var menuItemEditRows = CreateMenuItem("Edytuj wiersze", "properties", ManageRows);
            contexMenu.Items.Add(menuItemEditRows);
            //Menu Item Edytuj kolumny
            var menuItemEditCols = CreateMenuItem("Edytuj kolumny", "properties", ManageColumns);
            contexMenu.Items.Add(menuItemEditCols);
        }

        /// <summary>
        /// Shared factory for every menu item. The header may be text or a header control. The icon
        /// is loaded from resources only for a non-empty name, and a click handler is attached only
        /// when an action is given.
        /// </summary>
        private static MenuItem CreateMenuItem(object header, string iconName = null, Action clickAction = null, bool isEnable = true)
        {
            var menuItem = new MenuItem { Header = header, IsEnabled = isEnable};
            if (!string.IsNullOrEmpty(iconName))
            {
                menuItem.Icon = new Image { Source = WpfProvider.GetResImage(iconName) };
            }

            if (clickAction != null)
            {
                menuItem.Click += (sender, e) => clickAction();
            }

            return menuItem;
        }
        /// <summary>
        /// Edits the current panel's rows in a GridCreator dialog. Only a confirmed dialog replaces
        /// the definitions. Either way, focus, the selection border and the dropped element are
        /// cleared afterwards.
        /// </summary>
        public void ManageRows()
        {
            if (_designPreview.CurrentPanel == null)
                return;
            GridCreator gridCreator = new GridCreator(DesignerItemType.Row, _designPreview.CurrentPanel.RowDefinitions);
            var result = gridCreator.ShowDialog();
            if (result != null && (bool)result)
            {
                _designPreview.CurrentPanel.RowDefinitions.Clear();
                foreach (var item in gridCreator.Items)
                {
                    // Two label values from the dialog are turned into the grid size strings "*"
                    // and "Auto"; any other value is used as given.
                    if (item.Value == "Dopasuj do siatki")
                        item.Value = "*";
                    if (item.Value == "Dopasuj do zawartości")
                        item.Value = "Auto";
                    _designPreview.CurrentPanel.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = item.Value
                    });
                }

                _designPreview.ReloadTemplate();
            }

            _designPreview.FocusedElement = null;
            _designPreview.Border.Visibility = Visibility.Hidden;
            _designPreview.DroppedElement = null;

            _designPreview.ViewContent.UpdateLayout();
        }
        /// <summary>
        /// Column counterpart of ManageRows. "result is true" is the same test as the null check
        /// plus cast used there.
        /// </summary>
        public void ManageColumns()
        {
            if (_designPreview.CurrentPanel == null)
                return;
            var gridCreator = new GridCreator(DesignerItemType.Column, _designPreview.CurrentPanel.ColumnDefinitions);
            var result = gridCreator.ShowDialog();
            if (result is true)
            {
                _designPreview.CurrentPanel.ColumnDefinitions.Clear();
                foreach (var item in gridCreator.Items)
                {
                    if (item.Value == "Dopasuj do siatki")
                        item.Value = "*";
                    if (item.Value == "Dopasuj do zawartości")
                        item.Value = "Auto";
                    _designPreview.CurrentPanel.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = item.Value
                    });
                }

                _designPreview.ReloadTemplate();
            }

            _designPreview.FocusedElement = null;
            _designPreview.Border.Visibility = Visibility.Hidden;
            _designPreview.DroppedElement = null;

            _designPreview.ViewContent.UpdateLayout();
        }
        /// <summary>
        /// Asks for confirmation, then removes the current panel from the form container. The last
        /// remaining panel is not removed; only the property grid's items source is cleared.
        /// Selection then returns to the first tab and the template is reloaded.
        /// </summary>
        private void DeleteTab()
        {
            if (UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczoną zakładkę?", "Potwierdź", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;

            var container = _designPreview.FormContainer;
            if (container == null) return;
            if (container.Items.Count == 1)
            {
                _designPreview.DesignPreviewProperties.gcProperties.ItemsSource = null;
            }
            else
            {
                container.Items.Remove(_designPreview.CurrentPanel);
            }

            _designPreview.SelectedTab = 0;
            _designPreview.ReloadTemplate();
        }
        private void PasteElement()
        {
            // The menu's enable check is repeated because the state is read again at click time.
            if (_designPreview.StoredElement == null || _designPreview.FocusedPlaceholder == null)
                return;

            int row = Grid.GetRow(_designPreview.FocusedPlaceholder);
            int column = Grid.GetColumn(_designPreview.FocusedPlaceholder);
            var grid = _designPreview.GetGridParent();
            if (grid == null) return;
            // For data grid and pivot grid controls, AskWhenRowIsInvalid can cancel the paste at
            // this row.
            if ((_designPreview.StoredElement is UiDataGridControlBase|| _designPreview.StoredElement is UiPivotGridControl) && _designPreview.AskWhenRowIsInvalid(row, grid)) return;
            // Both the WPF attached position and the model's Row and Column are set, so the live
            // grid and the template agree. The template goes into CurrentPanel's items.
            Grid.SetColumn(_designPreview.StoredElement, column);
            Grid.SetRow(_designPreview.StoredElement, row);
            _designPreview.CurrentPanel.Items.Add(_designPreview.StoredElement.ControlTemplate);
            _designPreview.StoredElement.ControlTemplate.Column = column;
            _designPreview.StoredElement.ControlTemplate.Row = row;

            // The pasted element becomes focused and the stored one is cleared, which disables
            // paste until the next cut. The reload receives the element's name.
            _designPreview.FocusedElement = _designPreview.StoredElement;
            _designPreview.StoredElement = null;
            _designPreview.ReloadTemplate(_designPreview.FocusedElement.Name);
        }
        /// <summary>
        /// Finds the Placeholder in the same cell as the focused element within the preview's grid
        /// parent, or returns null if there is no grid or no such placeholder. An element with no
        /// explicit position counts as row 0, column 0, the attached properties' default.
        /// </summary>
        private Placeholder GetEmptyElement(UIElement focusedElement)
        {
            int row = Grid.GetRow(focusedElement);
            int col = Grid.GetColumn(focusedElement);
            var parentGrid = _designPreview.GetGridParent();
            if (parentGrid == null)
                return null;

            return parentGrid.Children.OfType<Placeholder>()
                .FirstOrDefault(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == col);
        }

        private void CutElement()
        {
            // The form view itself cannot be cut.
            if (_designPreview.FocusedElement == null || _designPreview.FocusedElement is UiFormView) return;

            _designPreview.StoredElement = _designPreview.FocusedElement;
            _designPreview.DroppedElement = null;
            RemoveSelectedElement(true);
            // Focus is also cleared here because RemoveSelectedElement can return early and leave
            // it set.
            _designPreview.FocusedElement = null;
        }

        /// <summary>
        /// Removes the focused element from the visual grid and from its model container, asking
        /// first unless bypassMessage is true. The form view itself is never removed.
        /// </summary>
        private void RemoveSelectedElement(bool bypassMessage = false)
        {
            if (_designPreview.FocusedElement == null || _designPreview.FocusedElement is UiFormView) return;
            if (!bypassMessage && UiMessageBox.Show("Czy na pewno chcesz usunąć zaznaczony element?", "Potwierdź",MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return;
            (_designPreview.FocusedElement.Parent as Grid)?.Children.Remove(_designPreview.FocusedElement);
            // When the template has no container, the element leaves only the visual tree, and
            // focus and border state stay as they were.
            var controlContainer = _designPreview.FocusedElement.ControlTemplate.Container;
            if (controlContainer == null) return;
            controlContainer.Items.Remove(_designPreview.FocusedElement.ControlTemplate);
            _designPreview.FocusedElement = null;
            _designPreview.Border.Visibility = Visibility.Hidden;
            _designPreview.DroppedElement = null;
        }
    }
}
