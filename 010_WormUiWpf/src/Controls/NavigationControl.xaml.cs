/*
 * Builds a navigation pane of grouped view and report entries from NavigationGroup.Load and keeps
 * it in step with local inserts and deletes reported by the NavigationItem table adapter. A mouse
 * press or F2 records the entry under the pointer in _currentNavBarItem, and the context-menu
 * handlers for rename, copy, delete, description and favourites act on that entry. Renaming swaps
 * the entry's content for an InPlaceEdit and sets IsEditNameMode, which blocks opening, copying
 * and deleting until the edit is saved or cancelled. Searching moves matching entries into a
 * temporary group, and ResetSearchResult moves them back in their Index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.NavBar;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    public partial class NavigationControl
    {
        /// <summary>
        /// Name of the temporary search-result group, used to find it, skip it when hiding groups,
        /// and remove it again.
        /// </summary>
        private const string SearchGroupName = "Search_Group";
        /// <summary>
        /// Filled by LoadNavBarItems; Favorites and OpenView(string) read it, so they need
        /// LoadNavBarItems to have run first.
        /// </summary>
        private ICollection<NavigationGroup> _categories;
        /// <summary>
        /// The entry that menu and key handlers act on. It is null when the last press or F2 was
        /// not over an entry.
        /// </summary>
        private NavBarItemEx _currentNavBarItem;
        private bool _isEditNameMode;
        /// <summary>
        /// The loaded group named "Ulubione", or null when no such group was loaded.
        /// </summary>
        private NavigationGroup Favorites => _categories.FirstOrDefault(c => c.Name == "Ulubione");

        public NavigationControl()
        {
            InitializeComponent();
            paneView.KeyDown += PaneViewOnKeyDown;
            paneView.PreviewMouseDown += PaneViewOnMouseDown;
            // Only local changes (IsRemote false) are mirrored: an insert adds an entry and a
            // delete removes one, while any other operation is ignored.
            NavigationItem.Adapter.ObjectChanged += delegate(TableAdapter sender, ObjectChangedEventArgs e)
            {
                if (e.IsRemote) return;
                switch (e.Operation)
                {
                    case OperationType.Insert:
                        AddNavBarItem((NavigationItem)e.DbObject);
                        return;
                    case OperationType.Delete:
                        RemoveNavBarItem((NavigationItem)e.DbObject);
                        return;
                }
            };
        }

        /// <summary>
        /// Leaving edit mode gives focus back to the control and then to the pane, so F2 and other
        /// keys reach PaneViewOnKeyDown again.
        /// </summary>
        private bool IsEditNameMode
        {
            get => _isEditNameMode;
            set
            {
                _isEditNameMode = value;
                if (value) return;
                Focus();
                paneView.Focus();
            }
        }

        private static WindowHost WindowHost => WindowHost.Instance;

        /// <summary>
        /// Editing needs Execute access to the entry's permission, a container that is not
        /// internal, and a container view that is not currently loaded in WindowHost. It reads
        /// _currentNavBarItem, so callers check that for null first.
        /// </summary>
        private bool CanEditTemplate => Worm.Authentication.Session.LoggedUser.HasTemplateAccess(_currentNavBarItem.PermissionId, AccessRights.Execute) && (!_currentNavBarItem.Container.IsInternal && (!WindowHost.ViewLoaded(_currentNavBarItem.Container.Name)));

        private void PaneViewOnKeyDown(object sender, KeyEventArgs e)
        {
            // F2 uses the entry under the mouse rather than the last clicked one; any other key
            // goes to the control's own key handling.
            if (e.Key == Key.F2)
            {
                _currentNavBarItem = GetItemOverMouse();
                if (_currentNavBarItem == null) return;
                if (CanEditTemplate) EditItemName();
            }
            else OnKeyDown(e);
        }

        private void AddNavBarItem(NavigationItem navItem)
        {
            if (navItem.Group == null) return;
            // Dispatcher.Invoke runs the change synchronously on the control's thread, so the
            // adapter event can arrive from any thread.
            Dispatcher.Invoke(() =>
            {
                var groupName = navItem.Group.Name;
                var navigationBarItem = GetNavBarItem(navItem, groupName);
                // The group is created on first use, so an item whose group name is new gets a new
                // group.
                GetOrCreateCategory(groupName).Items.Add(navigationBarItem);
            });
        }

        private void RemoveNavBarItem(NavigationItem navItem)
        {
            if (navItem.Group == null) return;
            Dispatcher.Invoke(() =>
            {
                var groupName = navItem.Group.Name;
                var group = GetCategory(groupName);
                // The entry is matched by reference to the same NavigationItem. If the group or
                // the entry is missing, nothing is removed.
                var navItemEx = group?.Items.OfType<NavBarItemEx>().FirstOrDefault(it => it.Item == navItem);
                if (navItemEx != null) group.Items.Remove(navItemEx);
            });
        }

        private void PaneViewOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The cast gives null when the press is not over a NavBarItemEx, and
            // PopupInfo_OnOpening then cancels the menu.
            _currentNavBarItem = paneView.GetNavBarItem(e) as NavBarItemEx;
        }

        private void BtnCreateItemCopy_OnItemClick(object sender, ItemClickEventArgs e)
        {
            if (_currentNavBarItem == null || IsEditNameMode) return;
            _currentNavBarItem.ClearCache();
            var container = _currentNavBarItem.Container;
            var group = _currentNavBarItem.Group;
            UiContainer copy = null;
            Result result;
            // Reports are copied with UiTemplate.CopyReportContainer and kept only if their
            // default view saves; other containers use CopyContainer. In both cases an entry is
            // added to the source group only on a successful save, and a failure is logged
            // instead.
            if (container.IsReport)
            {
                var reportCopy = UiTemplate.CopyReportContainer(container);
                result = TemplateHelper.SaveDefaultView(reportCopy);
                if (result.Succeed) copy = reportCopy;
            }
            else
            {
                copy = container.CopyContainer();
                result = TemplateHelper.SaveDefaultView(copy);
            }
            if (result.Succeed)
            {
                NavBarItemEx item = CreateNavBarItem(copy, group.Header.ToString());
                group.Items.Add(item);
            }
            else
            {
                Log.Add(result, false, true, false);
            }
            // The template cache is cleared whether the save succeeded or failed.
            TemplateProvider.CurrentProvider.ClearTemplateCache();
        }

        /// <summary>
        /// Wraps a newly created NavigationItem for the named group; returns null if the
        /// NavBarItemEx constructor throws.
        /// </summary>
        public static NavBarItemEx CreateNavBarItem(UiContainer container, string groupName) => GetNavBarItem(NavigationItem.Create(container, groupName), groupName);

        private void SearchBoxSearch(object sender, SearchBoxControlEventArgs args)
        {
            // Each search first restores the previous result and removes the old search group.
            // Empty text stops here and leaves the restored pane.
            ResetSearchResult();
            if (string.IsNullOrEmpty(args.SearchText)) return;
            var searchGroup = new NavBarGroup
            {
                Header = "Wyniki wyszukiwania",
                Name = SearchGroupName
            };
            if (navBarControl.Groups.FirstOrDefault(g => g.Name == SearchGroupName) == null) navBarControl.Groups.Add(searchGroup);
            foreach (var group in navBarControl.Groups.Where(g => g.Name != SearchGroupName))
            {
                group.IsExpanded = false;
                group.IsVisible = false;
            }
            searchGroup.IsExpanded = true;
            // Entries in the group whose header is "Ulubione" are left out, so favourites never
            // appear in results.
            var items = navBarControl.Groups.Where(g => g.Header.ToString() != "Ulubione").SelectMany(g => g.Items).OfType<NavBarItemEx>().ToArray();

            // Case-insensitive substring test using the invariant culture. For example, "port"
            // matches "Sales Report" because IndexOf returns 7 rather than -1, while a caption
            // without it is hidden.
            foreach (var item in items.Where(i => ((string)i.Content).IndexOf(args.SearchText, StringComparison.InvariantCultureIgnoreCase) == -1)) item.IsVisible = false;
            // Matches move in alphabetical order of caption, so the result list is sorted. Their
            // own groups lose them until ResetSearchResult runs.
            foreach (var item in items.Where(i => i.IsVisible).OrderBy(i => i.Content))
            {
                item.Group.Items.Remove(item);
                searchGroup.Items.Add(item);
            }
            navBarControl.ActiveGroup = searchGroup;
        }

        private void ResetSearchResult()
        {
            var searchGroup = navBarControl.Groups.FirstOrDefault(g => g.Name == SearchGroupName);
            if (searchGroup != null)
            {
                // Each entry goes back to the group whose header equals its GroupName. An entry
                // with no such group stays in the search group and is removed along with it.
                foreach (var item in searchGroup.Items.OfType<NavBarItemEx>().OrderBy(i => i.Index))
                {
                    var parentGroup = navBarControl.Groups.FirstOrDefault(g => (string)g.Header == item.GroupName);
                    if (parentGroup == null) continue;
                    searchGroup.Items.Remove(item);
                    parentGroup.Items.Add(item);
                }
                navBarControl.Groups.Remove(searchGroup);
            }
            // Every group is rebuilt in Index order because Add placed the returned entries at the
            // end. Then all groups and entries hidden by the search are shown again.
            foreach (var group in navBarControl.Groups)
            {
                group.IsVisible = true;
                var items = group.Items.OfType<NavBarItemEx>().OrderBy(i => i.Index).ToArray();
                group.Items.Clear();
                foreach (var item in items) group.Items.Add(item);
                foreach (var item in group.Items) ((NavBarItemEx) item).IsVisible = true;
            }
            var firstGroup = navBarControl.Groups.FirstOrDefault();
            // The first group becomes active again in place of the search group.
            if (firstGroup != null) navBarControl.ActiveGroup = firstGroup;
        }

        public void LoadNavBarItems()
        {
            // Groups are looked up by header, so an existing group with the same header is reused
            // rather than created twice.
            _categories = NavigationGroup.Load();
            foreach (var catItem in _categories)
            {
                var categoryItem = GetOrCreateCategory(catItem.Name);
                foreach (var navItem in catItem.Children.Select(child => GetNavBarItem(child, catItem.Name))) categoryItem.Items.Add(navItem);
            }

            // Each user view whose container is a menu also gets a toolbar button in WindowHost.
            foreach (var uiContainer in ResourceTemplateProvider.Instance.UserViews.Where(uv => uv.Container.IsMenu).Select(uv => uv.Container))
                LoadMenuFromContainer(uiContainer);
        }

        /// <summary>
        /// Any exception from the constructor is caught and null is returned.
        /// </summary>
        private static NavBarItemEx GetNavBarItem(NavigationItem item, string groupName)
        {
            try
            {
                return new NavBarItemEx(item, groupName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void LoadMenuFromContainer(UiContainer uiContainer)
        {
            // The template is read when the button is clicked. Integrated containers open a form
            // by id, qualified with Assembly when it is set: assembly "Sales" and template
            // "Invoice" give "Sales.Invoice". List containers open a list view, and other types do
            // nothing.
            var toolBtn = UiBarManager.CreateButton(uiContainer.Text, "const", delegate
            {
                var template = uiContainer.UiTemplate;
                switch (template.GetContainer(uiContainer.View).ContainerType)
                {
                    case UiContainerType.Integrated:
                    {
                        var id = string.IsNullOrEmpty(uiContainer.Assembly) ? template.Name : $"{uiContainer.Assembly}.{template.Name}";
                        WindowHost.LoadForm(id);
                        break;
                    }
                    case UiContainerType.List:
                        WindowHost.OpenListView(template.Name, uiContainer.View);
                        break;
                }
            });
            toolBtn.Name = uiContainer.Name;
            // Any existing button with the same name is replaced, so loading again does not
            // duplicate buttons.
            var oldItem = WindowHost.ToolButtons.FirstOrDefault(tb => tb.Name == toolBtn.Name);
            if (oldItem != null) WindowHost.ToolButtons.Remove(oldItem);
            WindowHost.ToolButtons.Add(toolBtn);
        }

        private NavBarGroup GetOrCreateCategory(string category)
        {
            var customCategory = GetCategory(category);
            if (customCategory != null) return customCategory;
            // Spaces are stripped to build the name and image key. For example, "My Reports" gives
            // "MyReports" for the resource image and "MyReports.png" as the file fallback. Lookup
            // still uses the unchanged header.
            var categoryUniqueName = category.Replace(" ", "");
            var group = new NavBarGroup
            {
                Name = categoryUniqueName.GetUniqueName(),
                Header = category,
                ImageSource = (ImageSource)WpfProvider.GetResImage(categoryUniqueName) ?? WpfProvider.GetFileImage(categoryUniqueName + ".png")
            };
            navBarControl.Groups.Add(group);
            return group;
        }

        /// <summary>
        /// Exact, case-sensitive match on header text; returns the first match or null.
        /// </summary>
        private NavBarGroup GetCategory(string category) => navBarControl.Groups.FirstOrDefault(navgroup => navgroup.Header.ToString() == category);

        private void BtnEditName_OnItemClick(object sender, ItemClickEventArgs e) => EditItemName();

        /// <summary>
        /// Replaces the entry's content with an InPlaceEdit. Return or loss of focus saves, and
        /// Escape restores the caption. The Loaded handler gives the editor keyboard focus once it
        /// is in the visual tree.
        /// </summary>
        private void EditItemName()
        {
            if (_currentNavBarItem == null || IsEditNameMode) return;
            IsEditNameMode = true;
            var edit = new InPlaceEdit(_currentNavBarItem);
            edit.KeyDown += InplaceEditOnKeyDown;
            edit.LostFocus += delegate(object se, RoutedEventArgs e)
            {
                // Focus events raised on the editor itself are ignored, as are any after edit mode
                // has ended, so a save or cancel is not followed by a second save.
                if (e.OriginalSource == se || (!IsEditNameMode)) return;
                if (!(se is InPlaceEdit inPlaceEdit)) return;
                SaveItemName(inPlaceEdit);
            };
            edit.Loaded += delegate(object se, RoutedEventArgs e) { Keyboard.Focus(se as UIElement); };
            _currentNavBarItem.Content = edit;
        }

        /// <summary>
        /// Hit-tests at the current mouse position and walks up to the enclosing NavBarItemEx;
        /// returns null if there is none.
        /// </summary>
        private NavBarItemEx GetItemOverMouse() => WpfProvider.FindAncestor<NavBarItemEx>(VisualTreeHelper.HitTest(navBarControl, Mouse.GetPosition(navBarControl)).VisualHit as FrameworkElement);

        private void InplaceEditOnKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is InPlaceEdit edit)) return;
            switch (e.Key)
            {
                case Key.Return:
                    SaveItemName(edit);
                    break;
                case Key.Escape:
                    // Puts back the caption the editor held and ends edit mode without saving
                    // anything.
                    edit.NavBarItem.Content = edit.Caption;
                    IsEditNameMode = false;
                    break;
                default:
                    OnKeyDown(e);
                    break;
            }
        }

        private void SaveItemName(InPlaceEdit edit)
        {
            var navBarItem = edit.NavBarItem;
            navBarItem.ClearCache();
            var uiContainer = navBarItem.Container;
            var oldUiContainerName = uiContainer.ObjectName;
            var newText = edit.Text;
            // For reports the new text is checked with UiHelper.ReportExists. On failure the error
            // is logged, edit mode stays on and nothing changes; on success its Data becomes the
            // user view name.
            if (uiContainer.IsReport)
            {
                var result = UiHelper.ReportExists(newText);
                if (result.Fail)
                {
                    Log.Add(result);
                    return;
                }
                navBarItem.Item.UserView.Name = result.Data.ToString();
            }
            uiContainer.Text = newText;
            navBarItem.Content = newText;
            // ObjectName was captured before these updates because, for reports, the loop below
            // replaces it. The old name is still needed to load the custom views.
            TemplateHelper.SaveDefaultView(uiContainer);
            navBarItem.Item.SetName(newText);
            // Loads custom views by the old object name and rewrites only those whose deserialized
            // container has the same Name. Each rewritten view gets the new text and, for reports,
            // the new view name.
            foreach (var view in UserView.Load(oldUiContainerName, TemplateViewType.Custom))
            {
                var container = TemplateProvider.DeserializeContainer(view.Content, view.Name);
                if (string.Equals(container.Name, uiContainer.Name, StringComparison.CurrentCulture))
                {
                    container.Text = uiContainer.Text;
                    if (uiContainer.IsReport) view.Name = container.ObjectName = uiContainer.ObjectName = navBarItem.Item.UserView.Name;
                    view.Content = TemplateProvider.SerializeContainer(container);
                    view.Save();
                }
            }
            IsEditNameMode = false;
        }

        private void PopupInfo_OnOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // No recorded entry means the press was not over an entry, so the menu is not shown.
            if (_currentNavBarItem == null)
            {
                e.Cancel = true;
                return;
            }
            if (!(sender is PopupMenu popup)) return;
            var barItems = popup.ItemLinks;
            var itemName = barItems.OfType<BarStaticItemLink>().FirstOrDefault(it => it.BarItemName == "bsiTemplateName");
            var btnAddToFavorites = barItems.OfType<BarButtonItemLink>().FirstOrDefault(it => it.BarItemName == "btnAddToFavorites");
            var btnEditName = barItems.OfType<BarButtonItemLink>().FirstOrDefault(it => it.BarItemName == "btnEditName");
            var btnCreateItemCopy = barItems.OfType<BarButtonItemLink>().FirstOrDefault(it => it.BarItemName == "btnCreateItemCopy");
            var btnReportDescription = barItems.OfType<BarButtonItemLink>().FirstOrDefault(it => it.BarItemName == "btnReportDescription");
            var btnDelete = barItems.OfType<BarButtonItemLink>().FirstOrDefault(it => it.BarItemName == "btnDelete");
            var uiContainer = _currentNavBarItem.Container;
            // If any of these links is missing, the menu opens unchanged; the favourites link is
            // optional.
            if (btnEditName == null || btnCreateItemCopy == null || itemName == null || btnReportDescription == null || btnDelete == null) return;
            // Delete and description are shown only for reports. Delete, rename and copy are
            // enabled only when CanEditTemplate allows.
            btnDelete.IsVisible = btnReportDescription.IsVisible = uiContainer.IsReport;
            btnDelete.IsEnabled = btnEditName.IsEnabled = btnCreateItemCopy.IsEnabled = CanEditTemplate;
            btnCreateItemCopy.Item.Content = $"Skopiuj {(uiContainer.IsReport ? "szablon" : "widok")}";
            if (btnAddToFavorites?.Item != null) SetFavoriteButton(btnAddToFavorites);
            // Inside the "Ulubione" group, rename, copy and delete are hidden, overriding the
            // report visibility set above.
            btnEditName.IsVisible = btnCreateItemCopy.IsVisible = btnDelete.IsVisible = _currentNavBarItem.GroupName != "Ulubione";
            var fi = itemName.Item;
            var objectName = uiContainer.ObjectName;
            // The menu header shows the container's ObjectName in a TextBlock at most 200 units
            // wide, with the full name as its tooltip.
            FrameworkElementFactory tfac = new FrameworkElementFactory(typeof(TextBlock));
            tfac.SetValue(TextBlock.TextProperty, uiContainer.ObjectName);
            tfac.SetValue(MarginProperty, new Thickness(2));
            tfac.SetValue(MaxWidthProperty, 200.0);
            fi.ContentTemplate = new DataTemplate { VisualTree = tfac };
            fi.ToolTip = objectName;
        }

        private void SetFavoriteButton(BarButtonItemLink button)
        {
            if (_currentNavBarItem.GroupName == "Ulubione")
            {
                button.Item.Content = "Usuń z ulubionych";
                button.Item.Glyph = (ImageSource)WpfProvider.GetResImage("delete") ?? WpfProvider.GetFileImage("delete.png");
            }
            else
            {
                button.Item.Content = "Do ulubionych";
                button.Item.Glyph = (ImageSource)WpfProvider.GetResImage("folder") ?? WpfProvider.GetFileImage("folder.png");
            }
        }

        private void PaneView_OnItemSelecting(object sender, NavBarItemSelectingEventArgs e)
        {
            // In start-page design mode, selection proceeds as usual. Otherwise the selection is
            // cancelled whenever OpenView returns true.
            if (WindowHost.IsStartDesign) return;
            var item = e.NewItem as NavBarItemEx;
            if (!OpenView(item)) return;
            e.Cancel = true;
        }

        public bool OpenView(string name)
        {
            // Takes the first loaded item whose name matches, ignoring case, and returns false
            // when none does.
            var navigationItem = _categories.SelectMany(navGrp => navGrp.Children).FirstOrDefault(navItem => string.Equals(name, navItem.Name, StringComparison.CurrentCultureIgnoreCase));
            return navigationItem != null && OpenView(new NavBarItemEx(navigationItem, null));
        }

        private bool OpenView(NavBarItemEx navBarItem)
        {
            if (navBarItem == null || IsEditNameMode) return false;
            // Any one of administration view rights, the entry's permission or the container's
            // permission is enough to open it.
            var hasAdminRights = Worm.Authentication.Session.LoggedUser.HasAccess(SystemPermission.Administration, AccessRights.View);
            var hasMenuRights = Worm.Authentication.Session.LoggedUser.HasAccess(navBarItem.PermissionId, AccessRights.View);
            var hasContainerRights = Worm.Authentication.Session.LoggedUser.HasAccess(navBarItem.Container.Permission, AccessRights.View);
            if (!(hasAdminRights || hasMenuRights || hasContainerRights)) return false;
            var container = navBarItem.Container;
            // A failed container load is logged instead of opened, and the method still returns
            // true.
            if (container.LoadResult.Fail) Log.Add(container.LoadResult);
            else WindowHost.LoadView(navBarItem.Name, container.Name);
            return true;
        }

        private void PaneView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Used only in start-page design mode; adds the entry under the mouse, which may be
            // null, to the start page.
            if (!WindowHost.IsStartDesign) return;
            var itemNav = GetItemOverMouse();
            WindowHost.Instance._startPage.AddItem(itemNav);
        }

        private void BtnReportDescription_OnItemClick(object sender, ItemClickEventArgs ev)
        {
            // Each click creates a new description window for the current container. Closing it is
            // cancelled and the window is only hidden.
            var win = new UiBaseWindow("SettingsWindow") { WindowStyle = WindowStyle.ToolWindow, Content = new DescriptionEditControl(_currentNavBarItem.Container, true), Title = "Opis(tylko do odczytu)", Topmost = true };
            win.Closing += delegate(object se, System.ComponentModel.CancelEventArgs e)
            {
                e.Cancel = true;
                ((Window)se).Visibility = Visibility.Hidden;
            };
            win.Show();
        }

        private void BtnDelete_OnItemClick(object sender, ItemClickEventArgs e)
        {
            if (_currentNavBarItem == null || IsEditNameMode) return;
            // After confirmation, every UserView whose ViewName equals the container name is
            // deleted. The entry is then removed from its group and the template cache is cleared.
            if (UiMessageBox.Show($"Czy chcesz usunąć '{_currentNavBarItem.Container.Text}'?", "Czy usunąć?", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            var viewName = _currentNavBarItem.Container.Name;
            DbObject<UserView>.Where(uv => uv.ViewName == viewName).Delete();
            _currentNavBarItem.Group.Items.Remove(_currentNavBarItem);
            TemplateProvider.CurrentProvider.ClearTemplateCache();
        }

        private void BtnAddToFavorites_OnItemClick(object sender, ItemClickEventArgs e)
        {
            // The same button toggles: it removes the entry when it sits in the "Ulubione" group
            // and adds it otherwise.
            if (_currentNavBarItem.GroupName == "Ulubione") DeleteFavorite(_currentNavBarItem.Item);
            else AddFavorite(_currentNavBarItem.Item);
        }

        private void DeleteFavorite(NavigationItem item)
        {
            // Only a failed result is logged by CheckResult. If the item is not a favourite,
            // nothing is removed.
            var result = new Result();
            if (IsItemFavorite(item))
            {
                Favorites.Children.Remove(item);
                _currentNavBarItem.Group.Items.Remove(_currentNavBarItem);
                result = item.Delete();
            }
            CheckResult(result);
        }

        private void AddFavorite(NavigationItem item)
        {
            // Favourites are matched by Name, so a second item with the same name is not added.
            // The new item keeps the name and view and belongs to the logged user. It is shown at
            // once and saved afterwards, and a failed save is only logged.
            if (IsItemFavorite(item)) return;
            var nav = new NavigationItem { Name = item.Name, ViewName = item.ViewName, UserId = Worm.Authentication.Session.LoggedUser.Id };
            Favorites.Children.Add(nav);
            var categoryItem = GetOrCreateCategory("Ulubione");
            var navigationBarItem = GetNavBarItem(nav, Favorites.Name);
            categoryItem.Items.Add(navigationBarItem);
            CheckResult(nav.Save());
        }

        /// <summary>
        /// Returns false when no favourites group exists.
        /// </summary>
        private bool IsItemFavorite(NavigationItem item) => Favorites?.Children.Any(ch => ch.Name == item.Name) == true;

        private static void CheckResult(Result result)
        {
            if (result.Fail) Log.Add(result, false, true, false);
        }
    }
}
