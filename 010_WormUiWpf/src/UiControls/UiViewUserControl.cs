/*
 * Abstract base for data views that show objects of one type, with filters, a bar manager and a
 * save-view button. Subclasses supply content and data through the empty virtual hooks.
 * SetDataSource(filters) loads objects of ObjectType through UiHelper, hands them to the protected
 * overload, then raises FilterChanged. LoadBars adds the save-view button only for editable,
 * non-preview views; OnViewHasChanged and OnViewChangesSaved toggle its changed flag. Dispose
 * empties the bar manager, and ShowSettingsWindow keeps a hidden settings window per content
 * control and brings it back on later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Views;
using Binding = System.Windows.Data.Binding;
using UserControl = System.Windows.Controls.UserControl;

namespace Worm.Ui.Wpf.UiControls
{
    public abstract class UiViewUserControl : UiUserControl, IFilterableObject
    {
        /// <summary>
        /// Null when LoadBars skipped creating the button, which is why the change notifications
        /// check it first.
        /// </summary>
        protected SaveViewBarButtonItem SaveViewButton;
        private readonly Type _viewType;
        public delegate void FilterChangedEventHandler(UiViewUserControl userControl);
        private Type _objectType;
        private bool? _canModifyView;
        private ViewHolder _viewHolder;

        protected UiViewUserControl()
        {
        }

        protected UiViewUserControl(UiElement control, object dataContext, bool isPreview, UiView uiView = null) : base(control,
            dataContext)
        {
            // A unique name, passed as the category of the buttons this view adds to the bar
            // manager.
            CategoryName = StringExtension.GetUniqueName("category");
            IsPreviewMode = isPreview;
            if (uiView != null)
            {
                _viewType = uiView.GetType();
            }
        }

        public virtual object DataSource { get; set; }

        /// <summary>
        /// Zwraca ciąg zawierający warunki nałożone na wyświetlane dane.
        /// </summary>
        public virtual string PrintParametersText
        {
            get
            {
                // Two enabled filters give "Text1 Display1, Text2 Display2": each part is the
                // filter's UiFilter.Text, a space and its DisplayText, and disabled filters are
                // left out.
                return string.Join(", ",
                    Filters.Where(f => f.IsEnabled).Select(f => f.UiFilter.Text + " " + f.DisplayText).ToArray());
            }
        }

        public virtual UiBarManager UiBarManager { get; set; }

        /// <summary>
        /// Określa czy GridView jest hostowany w formatce.
        /// </summary>
        protected internal bool IsWindowHost => _viewType == null || _viewType != typeof(UiFormView);

        public Type ObjectType
        {
            // An explicitly set type takes precedence over the container's ObjectType.
            get { return _objectType ?? ControlTemplate.Container.ObjectType; }
            set { _objectType = value; }
        }

        public virtual IEnumerable<UiFilter> UiFilters => ControlTemplate.Container?.Filters;

        public ICollection<FilterBase> Filters { get; set; }

        public virtual bool CanModifyView
        {
            get
            {
                if (_isDesignMode)
                {
                    return true;
                }
                if (_canModifyView != null)
                {
                    return _canModifyView.Value;
                }
                var container = ControlTemplate.Container;
                // Computed once and then cached. A missing or internal container is never
                // modifiable. Otherwise, a permission of int.MinValue skips the check; any other
                // value requires the logged user to have edit access to that permission.
                _canModifyView = container != null && !container.IsInternal && 
                                 (container.Permission == int.MinValue || Session.LoggedUser.HasTemplateAccess(container.Permission, AccessRights.Edition));
                return _canModifyView.Value;
            }
        }

        /// <summary>
        /// A found ViewHolder is cached; a null result is looked up again on the next read.
        /// </summary>
        public ViewHolder ViewHolder => _viewHolder ?? (_viewHolder = this.GetLogicalParent<ViewHolder>());

        public virtual void LoadBars()
        {
            if (IsPreviewMode || !CanModifyView)
            {
                return;
            }
            CreateSaveViewButton();
        }

        protected void CreateSaveViewButton()
        {
            // UiBarManager must already be set when this runs.
            SaveViewButton = UiBarManager.AddButton<SaveViewBarButtonItem>("", CategoryName, SaveView, "saveView", "", null, BarItemDisplayMode.ContentAndGlyph, "Operacje użytkownika");
        }

        public virtual void SaveView()
        {
        }

        public void OnViewChangesSaved()
        {
            if (SaveViewButton != null)
            {
                SaveViewButton.IsChanged = false;
            }
        }

        public void OnViewHasChanged()
        {
            if (SaveViewButton != null)
            {
                SaveViewButton.IsChanged = true;
            }
        }

        public virtual void CreateContent() { }

        public virtual void SetUiTemplateProperties() { }

        public virtual void RefreshGrid() { }

        public virtual void ClearDataSource() { }

        public virtual void SetDataSource(ICollection<UiFilter> uiFilters)
        {
            var type = ObjectType;
            // Objects are selected by the type's Name and Namespace with the given filters, and
            // they are loaded before the overload receives them.
            var dbSet = UiHelper.SelectDbObjects(type.Name, uiFilters, type.Namespace).Load();
            SetDataSource(dbSet);
            OnFilterChanged(this);
        }

        protected virtual void SetDataSource(IList source) { }

        public override void Dispose()
        {
            base.Dispose();
            if (UiBarManager == null)
            {
                return;
            }
            // Sub-item links are cleared first, then the items, the bars and finally the event
            // subscriptions.
            UiBarManager.Items.OfType<BarSubItem>().ForEach(it => it.ItemLinks.Clear());
            UiBarManager.Items.Clear();
            UiBarManager.Bars.Clear();
            UiBarManager.UnsubscribeEvents();
        }

        protected internal static void ShowSettingsWindow(Control content, string caption)
        {
            // If the content already sits in a window, an earlier call created it; that window is
            // reactivated and unhidden instead of building a new one.
            var window = content.Parent as Window;
            if (window != null)
            {
                if (!window.IsActive)
                {
                    window.Activate();
                }
                if (window.Visibility == Visibility.Hidden)
                {
                    window.Visibility = Visibility.Visible;
                }
            }
            else
            {
                window = new UiBaseWindow("SettingsWindow");
                window.WindowStyle = WindowStyle.ToolWindow;
                window.Content = content;
                window.Title = caption;
                // Closing is cancelled and the window is only hidden, so the content keeps its
                // window as parent and the first branch finds it next time.
                window.Closing += (sender, e) =>
                {
                    e.Cancel = true;
                    ((Window) sender).Visibility = Visibility.Hidden;
                };
                window.Show();
            }
        }

        public event FilterChangedEventHandler FilterChanged;

        protected internal void ShowUnboundExpressionEditor(ExpressionEditorControl expressionEditorControl,
            DialogClosedDelegate closedHandler, Window owner)
        {
            new ExpressionEditorWindow(expressionEditorControl, owner, closedHandler).ShowDialog();
        }

        public virtual UiBarManager GetBarManager()
        {
            // Walks down through nested views. At each level it checks the view's own UiBarManager
            // first, then Content that is itself a bar manager, then Content that is another view.
            // It returns null when that chain ends.
            var parent = this;
            while (parent != null)
            {
                if (parent.UiBarManager != null)
                {
                    return parent.UiBarManager;
                }
                var manager = parent.Content as UiBarManager;
                if (manager != null)
                {
                    return manager;
                }
                parent = parent.Content as UiViewUserControl;
            }
            return null;
        }

        public virtual void SetFilterType(FilterBase preFilter) { }

        public void OnFilterChanged(UiViewUserControl userControl)
        {
            FilterChanged?.Invoke(userControl);
        }
    }
}
