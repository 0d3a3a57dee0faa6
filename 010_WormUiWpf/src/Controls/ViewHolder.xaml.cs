/*
 * Hosts one UiView inside a docked document panel and builds the toolbar around it: category and
 * view dropdowns that mirror the host's navigation bar groups, a windows menu, tools menus and
 * buttons that hand off to the shared WindowHost singleton. SetView swaps the grid content and
 * updates the panel caption, while FillNavigationBar fills the category dropdown first, because
 * the view dropdown is built from whichever category button is current. The windows and tools
 * menus are rebuilt each time they pop up. Dispose tears down the bar manager and detaches the
 * hosted view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using Worm.Ui.Core;
using Worm.Authentication;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Bars;
using System.Windows.Media.Imaging;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.Views;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Controls
{
    public partial class ViewHolder : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Makes OnLoaded insert the add-new-view buttons once, since WPF raises Loaded again
        /// whenever the control is re-attached to the visual tree.
        /// </summary>
        private bool _firstLoaded = false;

        public ViewHolder()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Name = "vh".GetUniqueName();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_firstLoaded)
            {
                return;
            }
            AddNewViewButtons(bsSettings);
            _firstLoaded = true;
        }

        private static void AddNewViewButtons(BarSubItem barSubItem)
        {
            // Users without read access to view template editing get no add buttons. Both buttons
            // are inserted at index 0, so when business objects are used bAddNewView ends up above
            // bAddNewReportView.
            if (!Session.LoggedUser.HasAccess(SystemPermission.EditViewTemplate, AccessRights.Read))
            {
                return;
            }
            barSubItem.ItemLinks.Insert(0, new BarSubItemLink() { BarItemName = "bAddNewReportView", BarItemDisplayMode = BarItemDisplayMode.Default });
            if (WindowHost.UseBusinessObjects)
            {
                barSubItem.ItemLinks.Insert(0, new BarSubItemLink() { BarItemName = "bAddNewView", BarItemDisplayMode = BarItemDisplayMode.Default });
            }
        }

        /// <summary>
        /// First UiView child of the content grid; SetView keeps at most one there, and the result
        /// is null after the grid is cleared.
        /// </summary>
        public UiView View => grdContent.Children.OfType<UiView>().FirstOrDefault();

        public bool IsObjectView
        {
            get
            {
                if (View is UiListView listView)
                {
                    // A list view counts as an object view only if every inner user control can
                    // modify the view; with no user controls All returns true.
                    return listView.ViewUserControls.All(vc => vc.CanModifyView);
                }
                // Any other view counts unless it is a report, custom or layout view; no view
                // gives false.
                return View != null && !(View is UiReportView) && !(View is UiCustomView) && !(View is UiLayoutView);
            }
        }

        /// <summary>
        /// Walks up the visual tree and yields null when the holder is not inside such a panel,
        /// which is why SetView checks it.
        /// </summary>
        public NotMergableDocumentPanel DocumentPanel => WpfProvider.FindAncestor<NotMergableDocumentPanel>(this);

        public bool IsStartPage => View is UiLayoutView;

        private static WindowHost WindowHost => WindowHost.Instance;

        internal void SetView(UiView uiView, string caption = null, BitmapSource captionImage = null)
        {
            // BeginInit/EndInit batch the content swap and caption changes into one initialization
            // pass.
            BeginInit();
            if (DocumentPanel != null && uiView.Container != null)
            {
                DocumentPanel.Name = uiView.Container.Name;
            }
            grdContent.Children.Clear();
            grdContent.Children.Add(uiView);
            // Caption, image and the IsObjectView notification are only set when a caption is
            // given; without one, bindings on IsObjectView are not told about the new view.
            if (DocumentPanel != null && !string.IsNullOrEmpty(caption))
            {
                DocumentPanel.Caption = caption;
                DocumentPanel.CaptionImage = captionImage;
                OnPropertyChanged(nameof(IsObjectView));
            }
            EndInit();
        }

        public void FillNavigationBar(UiContainer container = null, bool clear = false)
        {
            // Category choice example: a container whose Category is empty shows the fixed
            // fallback text, and with no container the header of the host's first nav group is
            // used.
            var holdContainer = container != null;
            if (clear)
            {
                bsCategories.ItemLinks.Clear();
            }
            var navGroup = WindowHost.NavBar.Groups.FirstOrDefault();
            // If the host nav bar has no groups, no category buttons are built and the current
            // category item is left unchanged.
            if (navGroup != null)
            {
                var currentCategory = holdContainer ? (!string.IsNullOrEmpty(container.Category) ? container.Category : "Brak kategorii") : navGroup.Header.ToString();
                InitNavGroupsButton(currentCategory);
            }
            InitNavItemsButtons(holdContainer ? container.Text : null);
        }

        private void InitNavGroupsButton(string currentCategory)
        {
            bsCategories.Content = currentCategory;
            foreach (var group in WindowHost.NavBar.Groups)
            {
                var btn = new NavGroupButton(bsCategories, group);
                btn.ItemClick += NavGroupClick;
                // The current category is matched by comparing header strings, so it is marked
                // only if the text equals a group header exactly.
                if (group.Header.ToString() == currentCategory)
                {
                    bsCategories.CurrentCategoryItem = btn;
                }
                bsCategories.ItemLinks.Add(btn);
            }
        }

        private void NavGroupClick(object sender, ItemClickEventArgs itemClickEventArgs)
        {
            if (!(sender is NavGroupButton btn))
            {
                return;
            }
            // Shows the clicked group's header as the dropdown caption before rebuilding the view
            // list for that group.
            btn.Parent.Content = btn.NavBarGroup.Header;
            bsCategories.CurrentCategoryItem = btn;
            InitNavItemsButtons();
            (bsCategoryItems.Links[0].LinkControl as IPopupOwner)?.ShowPopup();
        }

        private void InitNavItemsButtons(string currentView = null)
        {
            // The list is cleared and rebuilt; the add-new-view buttons go in first, then one
            // NavButton per item of the current category is appended after them.
            bsCategoryItems.ItemLinks.Clear();
            AddNewViewButtons(bsCategoryItems);
            if (bsCategories.CurrentCategoryItem != null)
            {
                foreach (var btn in bsCategories.CurrentCategoryItem.NavBarGroup.Items.Cast<NavBarItemEx>().Select(itemEx => new NavButton(itemEx)))
                {
                    btn.ItemClick += NavItemClick;
                    bsCategoryItems.ItemLinks.Add(btn);
                }
            }
            // A tab character is shown instead of an empty caption when no view is named.
            bsCategoryItems.Content = string.IsNullOrEmpty(currentView) ? "\t" : currentView;
        }

        private void NavItemClick(object sender, RoutedEventArgs e)
        {
            // The cast assumes the sender implements INavItem; this handler is attached only to
            // NavButton instances.
            var item = (INavItem)sender;
            bsCategoryItems.Content = item.Content;
            // The old view's user controls are disposed before the new view is requested. If
            // GetUiView returns null, the holder stays empty.
            ClearCurrentView();
            WaitWindow.BeginLongOperation("Ładowanie widoku");
            var container = item.Container;
            var uiView = WindowHost.GetUiView(container, DocumentPanel);
            if (uiView != null)
            {
                SetView(uiView, container.Text);
            }
            WaitWindow.EndLongOperation();
        }

        public void ClearCurrentView()
        {
            var uiView = View;
            // Only UiViewUserControl instances that are direct children of LayoutRootContent are
            // disposed.
            uiView?.LayoutRootContent.Children.OfType<UiViewUserControl>().ForEach(uc => uc.Dispose());
            grdContent.Children.Clear();
        }

        public void ClearContent()
        {
            // Unlike ClearCurrentView, this also empties the bar items, the bar links and the
            // outer grid, leaving the holder with no toolbar.
            navigationBarManager.Items.Clear();
            navigationBar.ItemLinks.Clear();
            grdContent.Children.Clear();
            MainGrid.Children.Clear();
        }

        internal void HideNavigationBar()
        {
            navigationBar.Visible = false;
        }

        #region part:Global

        private void BAddNewGridViewItemClick(object sender, ItemClickEventArgs e)
        {
            // Each add handler passes a view type and container type; the pivot, print, grid and
            // gauge report kinds all share the PrintReport container type.
            WindowHost.AddNewView<UiDataGrid>(UiContainerType.GridView);
        }

        private void BAddNewPivotViewItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.AddNewView<UiPivotGrid>(UiContainerType.PivotView);
        }

        private void BAddNewPivotReportViewItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.AddNewView<UiPivotReport>(UiContainerType.PrintReport);
        }

        private void BAddNewPrintReportViewItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.AddNewView<UiPrintReport>(UiContainerType.PrintReport);
        }

        private void BAddNewGridReportViewItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.AddNewView<UiGridReport>(UiContainerType.PrintReport);
        }

        private void BAddNewGaugeReportViewItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.AddNewView<UiGaugeReport>(UiContainerType.PrintReport);
        }

        private void BbSyncTemplateOnItemClick(object sender, ItemClickEventArgs e)
        {
            var formDialog = new UiTemplateSyncWindow();
            // Once templates are synchronized, the whole host is reloaded. The window is shown
            // modeless.
            formDialog.TemplatesSynchronized += WindowHost.ReloadWindowHost;
            formDialog.Show();
        }

        private void BtnOpenNewTab_OnItemClick(object sender, ItemClickEventArgs e)
        {
            // Uses the bar link under the mouse rather than the sender, and does nothing if none
            // is found.
            var bil = GetBarItemLinkInfoOverMouse();
            if (bil == null)
            {
                return;
            }
            var item = (INavItem)bil.Item;
            WindowHost.LoadView(item.TemplateName, item.ContainerName, false);
        }

        #endregion part:Global


        #region part:INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion part:INotifyPropertyChanged implementation


        #region part: NavigationBarPopup contextMenu while choosing view

        private void NavigationBarPopupOnOpening(object sender, CancelEventArgs e)
        {
            var bil = GetBarItemLinkInfoOverMouse();
            // The context menu opens only when the mouse is over a NavButton, so it appears for
            // view entries alone.
            e.Cancel = !(bil?.Item is NavButton);
        }

        private static void ChildPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-click opens the element's context menu with the default reason value.
            ContextMenuManager.ShowElementContextMenu(sender, default(ContextMenuOpenReason));
        }

        #endregion part: NavigationBarPopup contextMenu while choosing view


        /**************************************************************************
         **************** wszystkie zamknij + przelaczanie miedzy oknami + start page
         **************************************************************************/

        #region part:WindowCloseAll

        private void BbWindowCloseAllOnItemClick(object sender, ItemClickEventArgs e)
        {
            WindowHost.CloseDocumentPanels();
        }

        #endregion part:WindowCloseAll

        #region part:Windows (switching between different windows)

        private void BsWindows_OnPopup(object sender, EventArgs e)
        {
            // The menu is rebuilt on each popup: existing check links are removed, then one button
            // is added per open view and per dock form.
            bsWindows.ItemLinks.OfType<BarCheckItemLink>().ToArray().ForEach(lk => bsWindows.ItemLinks.Remove(lk));
            foreach (var btn in bsWindows.ItemLinks.OfType<BarCheckItemLink>().Select(il => il.Item).Where(it => it != null).ToArray())
            {
                btn.Links.Clear();
                navigationBarManager.Items.Remove(btn);
            }
            var documentPanels = WindowHost.layoutManager.GetItems().OfType<NotMergableDocumentPanel>();
            var dialogPanes = WindowHost.layoutManager.GetItems().OfType<UiDockForm>();
            // Panels whose content is not a ViewHolder, that hold no view, or whose view has no
            // container are skipped.
            var views = documentPanels.Select(dc => dc.Content as ViewHolder).Where(vh => vh?.View != null)
                    .Select(viewHolder => viewHolder.View.Container)
                    .Where(uiContainer => uiContainer != null);
            foreach (var uiContainer in views)
            {
                AddWindowItemButton(uiContainer);
            }
            foreach (var pane in dialogPanes)
            {
                var container = pane.UiViewContent?.UiContainer;
                if (container != null)
                {
                    // Dock forms are listed under their window title instead of the container
                    // text.
                    AddWindowItemButton(container, pane.Title);
                }
            }
        }

        private void AddWindowItemButton(UiContainer uiContainer, string btnContent = null)
        {
            var wb = new BarButtonWindowItem
            {
                ViewName = uiContainer.Name,
                Name = uiContainer.Name,
                Content = string.IsNullOrEmpty(btnContent) ? uiContainer.Text : btnContent,
                CategoryName = "const"
            };
            wb.ItemClick += WindowItemBtnOnItemClick;
            // Each button stores the container name, which WindowItemBtnOnItemClick passes to the
            // host to bring that view forward.
            bsWindows.ItemLinks.Add(wb);
        }

        private void WindowItemBtnOnItemClick(object sender, ItemClickEventArgs itemClickEventArgs)
        {
            if (!(sender is BarButtonWindowItem btn))
            {
                return;
            }
            WindowHost.ViewLoaded(btn.ViewName);
        }

        #endregion part:Windows (switching between different windows)


        #region part:Tools---popup

        public void BsToolsOnPopup(object sender, EventArgs e)
        {
            BsToolsOnPopup(bsTools, WindowHost.ToolButtons);
        }

        public void BsAdminToolsOnPopup(object sender, EventArgs e)
        {
            BsToolsOnPopup(bsAdminTools, WindowHost.AdminToolButtons);
        }

        private void BsToolsOnPopup(BarSubItem barSubItem, IEnumerable<BarButtonItem> linkedButtons)
        {
            barSubItem.ItemLinks.Clear();
            foreach (var btn in barSubItem.ItemLinks.OfType<BarButtonItemLink>().Select(il => il.Item).Where(it => it != null).ToArray())
            {
                btn.Links.Clear();
                navigationBarManager.Items.Remove(btn);
            }
            // The host's shared button list is linked into the submenu on each popup, so the menu
            // shows whatever buttons the host holds at that moment.
            foreach (var bbi in linkedButtons)
            {
                barSubItem.ItemLinks.Add(bbi);
            }
        }

        #endregion part:Tools---popup

        public void Dispose()
        {
            // Bar manager items, bars and event subscriptions are cleared even when no view is
            // hosted. The view-specific cleanup below runs only when a view is present.
            navigationBarManager.Items.Clear();
            navigationBarManager.Bars.Clear();
            navigationBarManager.UnsubscribeEvents();
            var uiView = View;
            if (uiView == null)
            {
                return;
            }
            // The host is notified about the view before its Object is set to null and the content
            // is cleared.
            WindowHost.OnViewChanged(uiView);
            uiView.Object = null;
            ClearContent();
        }

        private void BbStartPage_OnClick(object sender, ItemClickEventArgs e)
        {
            // Nothing is done while the start page is already visible. After it is created, a
            // change notification lets bindings on StartPageVisible update.
            if (WindowHost.StartPageVisible)
            {
                return;
            }
            WindowHost.CreateStartView();
            WindowHost.OnPropertyChanged(nameof(WindowHost.StartPageVisible));
        }

        private void BbEditStart_OnItemClick(object sender, ItemClickEventArgs e)
        {
            // Each click switches the start page between design mode and normal mode.
            WindowHost.IsStartDesign = !WindowHost.IsStartDesign;
        }

        private void BcStart_OnPopup(object sender, EventArgs e)
        {
            // Re-evaluated on each popup, so editing is offered only while the start page is
            // visible.
            bbEditStart.IsEnabled = WindowHost.StartPageVisible;
        }
    }
}
