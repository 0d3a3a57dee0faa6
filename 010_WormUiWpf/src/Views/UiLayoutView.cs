/*
 * Hosts an editable start-page layout: a UiLayoutControl built from a UiLayout template inside a
 * bar manager with Save and Cancel buttons. The bars stay hidden until IsCustomization is switched
 * on, which also puts the layout control in place of the empty-page label. SaveView converts the
 * live layout groups back into the template and stores it. CancelEdit rebuilds the content from
 * the template, dropping unsaved changes made in the control. The template is shared state, and
 * AddItem changes it directly, so an added item survives a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.LayoutControl;
using LayoutGroup = DevExpress.Xpf.LayoutControl.LayoutGroup;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Views
{
    public sealed class UiLayoutView : UiView
    {
        private readonly UiLayout _uiLayout;
        private UiLayoutControl _layoutControl;
        private UiBarManager _barManager;
        private bool _loaded;

        public UiLayoutView(UiLayout uiLayout)
        {
            _uiLayout = uiLayout;
            Content = CreateContent(uiLayout);
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs its hookup only on the first Loaded, since Loaded can fire again when the view is
        /// re-parented or re-shown.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_loaded)
                return;
            var docPanel = WpfProvider.FindAncestor<NotMergableDocumentPanel>(this);
            var layoutManager = LayoutItemsHelper.GetDockLayoutManager(docPanel);
            layoutManager.DockItemClosing -= (senderIc, e) => OnPanelClosing(e, docPanel);
            layoutManager.DockItemClosing += (senderIc, e) => OnPanelClosing(e, docPanel);
            _loaded = true;
        }

        /// <summary>
        /// Reacts only when the closing item is this view's own document panel. Closing it during
        /// customization discards the edits.
        /// </summary>
        private void OnPanelClosing(ItemCancelEventArgs eDc, NotMergableDocumentPanel docPanel)
        {
            if (eDc.Item != docPanel)
                return;
            if (IsCustomization)
                CancelEdit();
        }

        private UiBarManager CreateContent(UiLayout uiLayout)
        {
            _layoutControl = new UiLayoutControl(uiLayout, this);
            _barManager = CreateBarManager();

            return _barManager;
        }

        private UiBarManager CreateBarManager()
        {
            // An empty template shows a centred hint label instead of the layout control, until
            // customization swaps the control back in.
            var uiBarManager = new UiBarManager
            {
                Child = _uiLayout.Items.Any()
                    ? (UIElement)_layoutControl
                    : new Label
                    {
                        Content = "Na stronie startowej możesz umieścić ulubione raporty",
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
            };
            uiBarManager.AddButton("Zapisz", "Czynności", SaveView, "save", "Zapisuje zmainy w ekranie startowym");
            uiBarManager.AddButton("Anuluj edycję", "Czynności", CancelEdit, "saveExit",
                "Anuluje edycję ekarnu startowego");

            // Save and Cancel appear only while customizing. The IsCustomization setter toggles
            // the same bars.
            foreach (var bar in uiBarManager.Bars)
                bar.Visible = false;
            return uiBarManager;
        }

        private void CancelEdit()
        {
            WindowHost.Instance.IsStartDesign = false;
            // Rebuilding replaces both the layout control and the bar manager, so customization
            // ends and bars are hidden again.
            Content = CreateContent(_uiLayout);
        }

        private void SaveView()
        {
            // The template's items are cleared and rebuilt from the live top-level LayoutGroup
            // children, so the saved order follows the on-screen order.
            _uiLayout.Items.Clear();
            _uiLayout.Orientation = _layoutControl.Orientation == Orientation.Horizontal ? UiOrientation.Horizontal : UiOrientation.Verticall;
            var groupControls = _layoutControl.Children.OfType<LayoutGroup>();

            _uiLayout.Items.AddRange(SetGroups(groupControls));

            TemplateHelper.SaveUserTemplate(_uiLayout, _uiLayout.Name, this.ParentForm);
            WindowHost.Instance.IsStartDesign = false;
        }

        /// <summary>
        /// Lazily converts each control to a template group, recursing into nested LayoutGroups.
        /// When nested groups exist, the template's children are replaced by the converted groups
        /// alone; otherwise the template's children are kept as they are.
        /// </summary>
        private IEnumerable<UiLayoutGroup> SetGroups(IEnumerable<LayoutGroup> groupControls)
        {
            foreach (var item in groupControls)
            {
                UiLayoutGroup group;
                group = CreateLayoutGroup(item);
                var groups = item.Children.OfType<LayoutGroup>().ToArray();
                if (groups.Any())
                {
                    group.Children.Clear();
                    foreach (var lgroup in SetGroups(groups))
                        group.Children.Add(lgroup);
                }

                yield return group;
            }
        }

        private static UiLayoutGroup CreateLayoutGroup(LayoutGroup groupControl)
        {
            // A UiLayoutGroupControl reuses its own template object, so the edited values are
            // written onto it. Any other LayoutGroup gets a new template.
            var group = groupControl is UiLayoutGroupControl
                ? ((UiLayoutGroupControl)groupControl).Template
                : new UiLayoutGroup();
            // DisplayText and the header-changed notice are updated only when the header differs
            // from the group's Text.
            if (groupControl.Header != null && group.Text != groupControl.Header.ToString())
            {
                group.DisplayText = groupControl.Header.ToString();
                group.OnHeaderChanged(group);
            }

            // The view is matched by enum name. If parsing fails, the default GroupBoxView value
            // is stored.
            Enum.TryParse(groupControl.View.ToString(), out GroupBoxView view);
            group.View = view;
            group.HorizontalAlignment = groupControl.HorizontalAlignment.HAlignment();
            group.VerticalAlignment = groupControl.VerticalAlignment.VAlignment();
            group.Orientation = groupControl.Orientation == Orientation.Horizontal
                ? UiOrientation.Horizontal
                : UiOrientation.Verticall;
            // Sizes are stored as strings, with unset sizes as "NaN". ToString uses the current
            // culture, so 250.5 becomes "250,5" under a comma-decimal culture.
            group.Width = double.IsNaN(groupControl.Width) ? "NaN" : groupControl.Width.ToString();
            group.Height = double.IsNaN(groupControl.Height) ? "NaN" : groupControl.Height.ToString();
            return @group;
        }

        public bool IsCustomization
        {
            get => _layoutControl.IsCustomization;
            set
            {
                // Entering customization on an empty page replaces the hint label with the layout
                // control.
                if (_barManager.Child != _layoutControl)
                    _barManager.Child = _layoutControl;

                _layoutControl.IsCustomization = value;

                foreach (var bar in this._barManager.Bars)
                    bar.Visible = value;

                OnPropertyChanged(nameof(IsCustomization));
            }
        }

        /// <summary>
        /// Appends a simple group with one view control for the item's container to the template,
        /// then adds the first created control to the live layout.
        /// </summary>
        public void AddItem(NavBarItemEx item)
        {
            var container = item.Container;
            UiLayoutGroup uiElement;
            uiElement = new UiLayoutGroup {Text = container.Text, View = GroupBoxView.Simple};
            uiElement.Children.Add(new UiViewControl { Name = container.Name, FullViewName = container.Name });
            _uiLayout.Items.Add(uiElement);
            var element = CreateUserControls(uiElement, true).FirstOrDefault();
            if (element != null)
                this._layoutControl.Children.Add(element);
        }
    }
}
