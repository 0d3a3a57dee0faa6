/*
 * Builds an editing form for an object from a container template and applies per-property
 * permissions to its controls. FillForm is the entry point: SetContext first fixes the bound
 * object and DataContext, then the template's elements are created, tab containers are collected
 * into TabControl and the other non-grid containers go into the layout root. A single tab is
 * unwrapped into a plain panel outside design mode, while several tabs keep the tab control and
 * get visibility bindings. GlobalSettings.IsDesign is raised only while the controls are built and
 * permissions applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Views
{
    public class UiFormView : UiView
    {
        public UiContainer UiContainer;
        public readonly LazyTabControl TabControl = new LazyTabControl { Focusable = false };
        public readonly List<UiUserControl> UiControls = new List<UiUserControl>();

        internal List<UiDataGridControlBase> Grids = new List<UiDataGridControlBase>();
        public UiControls.UiBarManager BarManager;

        public string Title;

        public string OnAddExpression;

        public void AddItemToTabControl(DXTabItem item)
        {
            TabControl.Items.Add(item);
        }

        /// <summary>
        /// Returns this in every case, so callers can chain it. It returns early when no form
        /// template is found or when the template yields no tabs.
        /// </summary>
        public UiFormView FillForm(object obj, bool desingnMode = false, UiContainer uiContainer = null)
        {
            if (desingnMode)
            {
                DesignMode = true;
            }

            SetContext(obj);

            var isPreview = uiContainer?.IsPreview ?? false;

            // Outside design and preview, a database object gets SaveTemporary before the controls
            // bind to it.
            if (Object is DbObject && !DesignMode && !isPreview)
            {
                (Object as ITemporary)?.SaveTemporary();
            }

            Result result = new Result();

            // An explicit container wins over the form looked up for the object's runtime type.
            var form = uiContainer ?? UserView.GetForm(Object.GetType(), null, false);
            if (form == null)
                return this;
            UiContainer = form;

            this.ControlTemplate = form;
            Title = TypeHelper.Format(obj, form.Text);

            Log.Add(result, false, true, false);

            // Set only for the element creation and permission pass below, and reset to false
            // right after. An early return at a null form happens before it is raised.
            GlobalSettings.IsDesign = desingnMode;

            var elements = CreateUiElements(form);
            // Script controls are skipped. A tab container contributes its DXTabItem and goes no
            // further, and grid containers are never added to the layout root here.
            foreach (var item in elements.OfType<UiUserControl>().Where(item => !(item is UiScriptControl)))
            {
                if (item.ControlTemplate.GetUiElementType() == UiElementType.Container && ((UiContainer)item.ControlTemplate).ContainerType == UiContainerType.Tab)
                {
                    TabControl.Items.Add(((UiTabItemControl)item).Item);
                    continue;
                }

                if (item.ControlTemplate is UiContainer && ((UiContainer)item.ControlTemplate).ContainerType != UiContainerType.Grid)
                    LayoutRootContent.Children.Add(item);
            }

            foreach (var item in UiControls)
            {
                // Permissions apply only to bindable UiControl templates at run time. Show and
                // ShowAndHide leave the control as it is, Hide collapses it, and ReadOnly locks
                // its editor.
                if (item.IsBindable && !DesignMode && (item.ControlTemplate is UiControl))
                    switch (PropertyPermission.Get(item.ContextType, item.BindingPropertyName))
                    {
                        case PropertyRights.Show:
                            break;
                        case PropertyRights.ShowAndHide:
                            break;
                        case PropertyRights.Hide:
                            item.Visibility = Visibility.Collapsed;
                            break;
                        case PropertyRights.ReadOnly:
                            SetReadOnly(item);
                            break;
                    }
            }

            GlobalSettings.IsDesign = false;

            var count = TabControl.Items.Count;
            if (count <= 0)
                return this;

            // With exactly one tab and no design mode, the tab strip is dropped. For example, a
            // form with one "General" tab shows its content directly with an 8-unit margin.
            if (count == 1 && !DesignMode)
            {
                var dxTabItem = TabControl.Items.OfType<DXTabItem>().FirstOrDefault();
                if (dxTabItem == null)
                    return this;
                var tabForm = dxTabItem.Content as ContentControl;
                // The content must be detached from the tab item before it can be added to another
                // panel, because a WPF element can have only one logical parent.
                dxTabItem.Content = null;
                if (tabForm == null)
                    return this;
                tabForm.Margin = new System.Windows.Thickness(8);

                LayoutRootContent.Children.Add(tabForm);
                ((Grid) tabForm.Parent).Background = tabForm.Background;
            }
            else
            {
                SetPanelVisibleBinding();

                var appearanceBehavior = new TabItemAppearanceBehavior();
                System.Windows.Interactivity.Interaction.GetBehaviors(this.TabControl).Add(appearanceBehavior);

                LayoutRootContent.Children.Add(TabControl);
            }

            return this;
        }

        /// <summary>
        /// Each tab item's Tag must be its UiTabItemControl. A non-empty IsVisibleBinding becomes a
        /// path on the current DataContext, converted from boolean to Visibility. No binding is
        /// made in design mode.
        /// </summary>
        internal void SetPanelVisibleBinding()
        {
            foreach (var item in TabControl.Items)
            {
                string bindingName = ((UiTabItemControl)((DXTabItem)item).Tag).ControlTemplate.IsVisibleBinding;
                if (!DesignMode && !string.IsNullOrEmpty(bindingName))
                    ((DXTabItem)item).SetBinding(System.Windows.UIElement.VisibilityProperty, new System.Windows.Data.Binding(bindingName)
                    {
                        Source = this.DataContext,

                        Converter = UiBooleanToVisibilityConverter.Instance
                    });
            }
        }

        /// <summary>
        /// Object becomes a clone when the input is ICloneable, and the original is kept in
        /// SourceObject. DataContext is assigned before the collection case below, so for a
        /// collection the DataContext is the whole (cloned) collection while Object becomes its
        /// first element, cloned if possible.
        /// </summary>
        internal void SetContext(object obj)
        {
            Object = (obj as ICloneable)?.Clone() ?? obj;
            var extendable = Object as IPropertyExtendable;
            if (extendable != null)
                ExtendedObjectSet.ReLoad(extendable);

            SourceObject = obj;
            this.DataContext = Object;
            if (SourceObject is System.Collections.IEnumerable)
            {
                var enumerator = ((System.Collections.IEnumerable)obj).GetEnumerator();
                enumerator.MoveNext();
                Object = enumerator.Current is ICloneable
                    ? ((ICloneable)enumerator.Current).Clone()
                    : enumerator.Current;
            }
        }

        private static void SetReadOnly(UiUserControl userControl)
        {
            // The first BaseEdit in the control's visual tree decides the branch. Grid, rich-text
            // and combo handling runs only when no such editor is found.
            var editor = WpfProvider.FindVisualChildren<BaseEdit>(userControl.Content as DependencyObject).FirstOrDefault();


            UiDataGridControlBase grid = userControl as UiDataGridControlBase;
            UiRichTextControl memo = userControl as UiRichTextControl;
            UiComboBoxControl combo = userControl as UiComboBoxControl;
            if (editor != null)
            {
                editor.IsReadOnly = true;
                var buttonEdit = editor as ButtonEdit;
                // Only the ButtonEdit button with the Plus glyph is disabled. Other buttons stay
                // enabled.
                var button = buttonEdit is ButtonEdit
                    ? buttonEdit.Buttons.OfType<ButtonInfo>().FirstOrDefault(bt => bt.GlyphKind == DevExpress.Xpf.Editors.GlyphKind.Plus)
                    : null;
                if (button != null)
                {
                    button.IsEnabled = false;
                }

                if (userControl is UiTextBoxControlBase tb)
                    tb.TemplatedReadOnly = true;

            }
            else
            {
                if (grid != null)
                {
                    var view = grid.GridView;
                    view.AllowEditing = false;
                    // Turning off navigation as well as editing stops cell focus from moving
                    // inside the read-only grid.
                    view.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.None;
                }
                else if (memo != null)
                {
                    var edIt = WpfProvider.FindVisualChildren<RichEditEx>(userControl.Content as DependencyObject).FirstOrDefault();
                    if (edIt != null)
                        edIt.ReadOnly = true;
                }
                else if (combo != null)
                {
                    var edIt = WpfProvider.FindVisualChildren<System.Windows.Controls.ComboBox>(userControl.Content as DependencyObject).FirstOrDefault();
                    if (edIt != null)
                        edIt.IsEnabled = false;
                }
            }
        }

        public override void RefreshContent()
        {
            // Does nothing when the hosting window is not an IUiForm.
            var uiForm = Window as IUiForm;
            uiForm?.ReloadContent(true, false);
        }

        public IEnumerable<UiUserControl> GetUiControls(string binding)
        {
            // Matches the binding string exactly, so only controls whose template is a UiControl
            // with that binding are returned.
            return UiControls.Where(c => (c.ControlTemplate is UiControl && (c.ControlTemplate as UiControl).Binding == binding));
        }
    }
}
