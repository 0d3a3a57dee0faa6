/*
 * Renders a template container into a WPF layout grid. FillControl sets the object as data
 * context, resolves the container and adds the controls that CreateUiElements places by each
 * element's row, column and span. CreateUserControls maps each element type to its control and
 * registers the controls, and form views also track their user controls and grids. The static
 * members find open forms and create or open the form of an object, reusing an open one unless a
 * dialog is requested. Refresh walks the visual tree, and Reload re-reads the grids of the
 * registered controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Forms;
using Worm.Ui.Wpf.UiControls;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;

namespace Worm.Ui.Wpf.Views
{
    /// <summary>
    /// A screen rendered from a UiContainer template: it turns the template's elements into
    /// controls (CreateUserControls), keeps the view controls it made and opens object forms.
    /// </summary>
    public class UiView : UiUserControl
    {
        /// <summary>
        /// The layout grid is the content from construction on, so FillControl only adds children
        /// to it.
        /// </summary>
        public UiView()
        {
            Content = LayoutRootContent;
        }

        #region static
        /// <summary>
        /// Null when no main window host exists.
        /// </summary>
        public static UiView CurrentView => WindowHost.Instance?.CurrentView;

        public static WpfProvider WpfProvider => WpfProvider.Instance;

        public static TemplateProvider TemplateProvider => TemplateProvider.CurrentProvider;

        /// <summary>The open object forms: form windows and forms floating in the main window.</summary>
        public static IEnumerable<IUiForm> Forms =>
            Application.Current.Windows.OfType<IUiForm>()
                .Concat(WindowHost.Instance?.layoutManager.GetItems().OfType<UiDockForm>().Where(f => !f.IsClosed) ?? Enumerable.Empty<IUiForm>());

        /// <summary>
        /// Child forms are left out, leaving only forms that were not opened as children.
        /// </summary>
        public static IEnumerable<UiForm> MainForms => Forms.OfType<UiForm>().Where(f => !f.IsChildForm);

        /// <summary>
        /// A form matches when either its source object or its current object equals obj; the first
        /// match wins.
        /// </summary>
        public static IUiForm GetFormByObject(object obj) =>
            Forms.FirstOrDefault(f => Equals(f.UiViewContent?.SourceObject, obj) || Equals(f.UiViewContent?.Object, obj));

        /// <summary>
        /// Builds the form of the object: a floating dock form when the main window hosts the
        /// program, a form window otherwise. Null when the user may not read the object's form.
        /// </summary>
        public static IUiForm CreateFormView(object obj) =>
            CreateFormView(obj, WindowHost.Instance?.IsLoaded == true);

        /// <summary>
        /// Builds the form of the object from the named form (or preview) template of its type,
        /// as a dock form or a form window; gridControl is the grid it was opened from.
        /// </summary>
        public static IUiForm CreateFormView(object obj, bool dockForm, UiDataGridControlBase gridControl = null, string formName = null, bool isPreview = false)
        {
            // A null object gets no form and shows no message.
            if (obj == null)
                return null;
            // A null container passes this check and goes on to the provider; only an existing
            // container without read permission stops here, after warning the user.
            var container = UserView.GetForm(UiHelper.GetGenericObjectType(obj), formName, isPreview);
            if (container != null && !container.CanRead)
            {
                UiMessageBox.Show("Brak uprawnień do podglądu obiektu.", "Uprawnienia", MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }
            // The form is created before the view because the view is built against the form's bar
            // manager.
            IUiForm form = dockForm ? new UiDockForm(obj, gridControl) : (IUiForm)new UiForm(obj, gridControl);
            var view = WpfProvider.CreateFormView(obj, form.BarManager, false, container);
            // The view is attached before the title is copied from it, so the title reflects the
            // built view.
            form.UiViewContent = view;
            form.Title = view.Title;
            return form;
        }

        /// <summary>
        /// Opens the object's form, or brings forward the one already open for it. A dialog form
        /// is a window owned by parent; refresh of the calling grid follows a save.
        /// </summary>
        public static IUiForm OpenFormView(object obj, UiDataGridControlBase gridControl = null, bool showDialog = false, Window parent = null, bool allowEdit = false) =>
            OpenFormView(obj, gridControl, null, showDialog, parent, allowEdit);

        /// <summary>As above; onAdd is the grid's OnAdd expression the new object's form runs.</summary>
        public static IUiForm OpenFormView(object obj, UiDataGridControlBase gridControl, string onAdd, bool showDialog, Window parent, bool allowEdit)
        {
            // A normal open reuses the form already showing this object; a dialog always gets a
            // new form, even when one is open.
            var opened = GetFormByObject(obj);
            if (opened != null && !showDialog)
            {
                opened.BringToFront();
                return opened;
            }
            // A dialog is always a form window; a dock form is used only for a normal open once
            // the main window is loaded.
            var form = CreateFormView(obj, !showDialog && WindowHost.Instance?.IsLoaded == true, gridControl);
            // A form refused for lack of read permission, or for a null object, ends the open
            // here.
            if (form == null)
                return null;
            form.AllowEdit = allowEdit;
            // The expression is kept on the view, so it is set only when the form has one.
            if (onAdd != null && form.UiViewContent != null)
                form.UiViewContent.OnAddExpression = onAdd;
            // The grid's ReloadData is passed as the callback; with no grid the callback is null
            // and nothing is reloaded.
            Action refresh = gridControl != null ? gridControl.ReloadData : (Action)null;
            if (showDialog)
                form.ShowDialog(parent ?? Application.Current.MainWindow, refresh);
            else
                form.Show(refresh);
            return form;
        }
        #endregion

        public string TemplateName { get; set; }
        public UiContainer Container { get; set; }
        public object Object { get; set; }
        public object SourceObject { get; set; }
        public bool DesignMode { get; set; }
        public Grid LayoutRootContent { get; } = new Grid();

        /// <summary>The property whose change caused the running Refresh.</summary>
        public string UpdateTriggerProperty { get; private set; }

        /// <summary>
        /// Filled by Register as controls are created; DataGridControl and Reload read it.
        /// </summary>
        public List<UiViewUserControl> ViewUserControls { get; } = new List<UiViewUserControl>();

        /// <summary>
        /// The first registered data grid, or null when the view has none.
        /// </summary>
        public UiDataGridControlBase DataGridControl => ViewUserControls.OfType<UiDataGridControlBase>().FirstOrDefault();

        /// <summary>
        /// The hosting WPF window, otherwise the floating window, or null when the view sits in
        /// neither.
        /// </summary>
        public new object Window => (object)WpfProvider.FindVisualParent<Window>(this) ?? WpfProvider.FindVisualParent<UiFloatWindow>(this);

        protected T FillControl<T>(object obj, UiContainer container) where T : UiView
        {
            // Object and SourceObject start as the same instance.
            Object = SourceObject = obj;
            DataContext = obj;
            // A container passed in wins over one already set, which wins over the one looked up
            // by TemplateName.
            Container = container ?? Container ?? UserView.GetContainter(TemplateName, null);
            // Without any container the view stays empty but is still returned.
            if (Container == null)
                return (T)this;
            foreach (var element in CreateUiElements(Container).Where(e => e != null))
                LayoutRootContent.Children.Add(element);
            return (T)this;
        }

        /// <summary>Lays out the container's visible elements in its rows and columns.</summary>
        public IEnumerable<FrameworkElement> CreateUiElements(UiContainer container)
        {
            if (container == null)
                yield break;
            // Hidden elements produce no control and are not registered.
            foreach (var element in container.Items.Where(e => !e.IsHidden))
            {
                // An element without a container is attached to this one, so CreateUserControls
                // can read that container's preview flag.
                if (element.Container == null)
                    element.Container = container;
                foreach (var control in CreateUserControls(element))
                {
                    Grid.SetRow(control, element.Row);
                    Grid.SetColumn(control, element.Column);
                    // A span of zero or less becomes 1, because a WPF grid accepts no column span
                    // below 1.
                    Grid.SetColumnSpan(control, Math.Max(1, element.ColumnSpan));
                    yield return control;
                }
            }
        }

        /// <summary>
        /// Makes the control of one template element (a container becomes a grid panel or a tab);
        /// controls that show data of the view are kept in ViewUserControls.
        /// </summary>
        public IEnumerable<FrameworkElement> CreateUserControls(UiElement element, bool isPreview = false)
        {
            // Object is preferred over DataContext as the data the controls bind to.
            var context = Object ?? DataContext;
            // Preview turns on when the caller asks or when the element's container is a preview;
            // it is never turned off here.
            isPreview |= element.Container?.IsPreview ?? false;
            FrameworkElement control;
            // Cases are tested top to bottom and the first matching type wins, so a case for a
            // derived element type must stay above any case for its base type.
            switch (element)
            {
                case UiLayout layout:
                    // A layout element yields a control only inside a layout view; anywhere else
                    // it produces nothing.
                    control = this is UiLayoutView lv ? new UiLayoutControl(layout, lv) : null;
                    break;
                case UiContainer container:
                    control = CreateContainer(container);
                    break;
                case UiLayoutGroup group:
                    control = new UiLayoutGroupControl(group, this);
                    break;
                case UiViewControl viewControl:
                    control = CreateViewControl(viewControl, isPreview);
                    break;
                case UiGridReport gridReport:
                    control = new UiGridReportControl(gridReport, context, isPreview);
                    break;
                case UiPivotReport pivotReport:
                    control = new UiPivotReportControl(pivotReport, context, isPreview);
                    break;
                case UiGaugeReport gaugeReport:
                    control = new UiGaugeReportControl(gaugeReport, context, isPreview);
                    break;
                case UiDbObjectReport dbObjectReport:
                    control = new UiDbObjectReportControl(dbObjectReport, context, isPreview);
                    break;
                // Any UiBasePrintReport not caught by an earlier case gets a query report control.
                case UiBasePrintReport printReport:
                    control = new UiQueryReportControl(printReport, context, isPreview);
                    break;
                case UiDataGrid dataGrid:
                    // A grid with a ParentField shows its rows as a tree; without one it shows
                    // them as a flat table.
                    control = string.IsNullOrEmpty(dataGrid.ParentField)
                        ? (FrameworkElement)new UiDataGridTableControl(dataGrid, context, isPreview, this)
                        : new UiDataGridTreeControl(dataGrid, context, isPreview, this);
                    break;
                case UiPivotGrid pivotGrid:
                    control = new UiPivotGridControl(pivotGrid, context, isPreview, this);
                    break;
                case UiMultiObject multiObject:
                    control = new UiMultiObjectControl(multiObject, context);
                    break;
                case UiReference reference:
                    control = new UiReferenceControl(reference, context);
                    break;
                case UiObject uiObject:
                    control = new UiObjectControl(uiObject, context);
                    break;
                case UiExpressionEditor expressionEditor:
                    control = new UiExpressionEditorControl(expressionEditor, context);
                    break;
                case UiTextBox textBox:
                    // A password text box gets a password control instead of a plain text box.
                    control = textBox.IsPassword ? (FrameworkElement)new UiPasswordBoxControl(textBox, context) : new UiTextBoxControl(textBox, context);
                    break;
                case UiLabel label:
                    control = new UiLabelControl(label, context);
                    break;
                case UiCheckBox checkBox:
                    control = new UiCheckBoxControl(checkBox, context);
                    break;
                case UiComboBox comboBox:
                    control = new UiComboBoxControl(comboBox, context);
                    break;
                case UiDateTimePicker dateTimePicker:
                    control = new UiDateTimePickerControl(dateTimePicker, context);
                    break;
                case UiDatePicker datePicker:
                    control = new UiDatePickerControl(datePicker, context);
                    break;
                case UiTimePicker timePicker:
                    control = new UiTimePickerControl(timePicker, context);
                    break;
                case UiImage image:
                    control = new UiImageControl(image, context);
                    break;
                case UiRichText richText:
                    control = new UiRichTextControl(richText, context);
                    break;
                case UiScriptEditor scriptEditor:
                    control = new UiScriptEditorControl(scriptEditor, context);
                    break;
                case UiScript script:
                    control = new UiScriptControl(script, context);
                    break;
                case UiAction action:
                    control = new UiActionControl(action, context);
                    break;
                case UitAction uitAction:
                    control = new UitActionControl(uitAction, context);
                    break;
                case UitControlTemplate uitControl:
                    control = new UitControl(uitControl, context);
                    break;
                case UiCustomControl customControl:
                    control = new UiCustomCtrl(customControl, context);
                    break;
                default:
                    // An unknown element type produces no control rather than failing.
                    control = null;
                    break;
            }
            if (control == null)
                yield break;
            // Registration happens as the caller enumerates, just before the control is yielded; a
            // control that is never enumerated is never registered.
            Register(control);
            yield return control;
        }

        private void Register(FrameworkElement control)
        {
            if (control is UiViewUserControl viewControl)
                ViewUserControls.Add(viewControl);
            // A form view also tracks every user control, and tracks its grids in a separate list.
            if (this is UiFormView formView && control is UiUserControl userControl)
            {
                formView.UiControls.Add(userControl);
                if (control is UiDataGridControlBase grid)
                    formView.Grids.Add(grid);
            }
        }

        /// <summary>A panel grid with the container's rows and columns; a tab container gives a tab.</summary>
        private FrameworkElement CreateContainer(UiContainer container)
        {
            var grid = new Grid();
            // Row heights and column widths come from the template's length text, parsed by the
            // provider.
            foreach (var row in container.RowDefinitions)
                grid.RowDefinitions.Add(new RowDefinition { Height = WpfProvider.ParseLength(row.Height) });
            foreach (var column in container.ColumnDefinitions)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = WpfProvider.ParseLength(column.Width) });
            // Children are built recursively through CreateUiElements, which also places them in
            // this grid's cells.
            foreach (var child in CreateUiElements(container))
                grid.Children.Add(child);

            // A tab container becomes a tab holding the panel grid; it gets no visual properties
            // from the container and no scroll viewer.
            if (container.ContainerType == UiContainerType.Tab && container is UiPanel panel)
            {
                var tabItem = new DXTabItem { Header = container.Text, Content = new ContentControl { Content = grid } };
                var tabControl = new UiTabItemControl(tabItem, panel) { DataContext = Object };
                // The Tag links the tab item back to its control.
                tabItem.Tag = tabControl;
                return tabControl;
            }
            UiUserControl.SetControlVisualProperties(grid, container);
            // Scrolling is vertical only; horizontal scrolling is disabled, so the content is laid
            // out to the available width.
            var scroll = new ScrollViewer
            {
                Content = grid,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            return new UiScrollableControl(scroll, container) { DataContext = Object };
        }

        /// <summary>A favourite view on the start page: the report of the named stored view.</summary>
        private FrameworkElement CreateViewControl(UiViewControl viewControl, bool isPreview)
        {
            // The full view name is used when present, otherwise the plain name.
            var name = string.IsNullOrEmpty(viewControl.FullViewName) ? viewControl.Name : viewControl.FullViewName;
            var view = UserView.LoadUserViews(null).FirstOrDefault(v => v.ViewName == name);
            // Only the first analysis report of the stored view is shown; a missing view or a view
            // without a report yields no control.
            var report = view?.Container.Items.FirstOrDefault(i => i is UiAnalysisReport);
            if (report == null)
                return null;
            // The report is attached to its own view's container, so CreateUserControls reads that
            // container's preview flag.
            report.Container = view.Container;
            // FirstOrDefault enumerates the iterator, which also registers the report control in
            // this view.
            return CreateUserControls(report, isPreview).FirstOrDefault();
        }

        /// <summary>Refreshes every control of the view.</summary>
        public override void Refresh()
        {
            Refresh(null);
        }

        /// <summary>Refreshes the controls after triggeredProperty changed (all of them for null).</summary>
        public override void Refresh(string triggeredProperty)
        {
            // Holds the property for the duration of the walk; the finally clears it even when a
            // control throws.
            UpdateTriggerProperty = triggeredProperty;
            try
            {
                // The view itself and nested views are skipped, and ToList takes a snapshot before
                // any control is refreshed.
                foreach (var control in WpfProvider.FindVisualChildren<UiUserControl>(this).Where(c => c != this && !(c is UiView)).ToList())
                {
                    // With no property every control does a full refresh; otherwise a control
                    // bound to that property is skipped and every other control receives the
                    // property name.
                    if (triggeredProperty == null)
                        control.Refresh();
                    else if (control.BindingPropertyName != triggeredProperty)
                        control.Refresh(triggeredProperty);
                }
            }
            finally
            {
                UpdateTriggerProperty = null;
            }
        }

        /// <summary>
        /// Virtual hook; by default it refreshes every control, like Refresh.
        /// </summary>
        public virtual void RefreshContent()
        {
            Refresh();
        }

        /// <summary>
        /// Virtual hook for refreshing one grid; by default the grid re-reads its data.
        /// </summary>
        public virtual void RefreshGrid(GridControl grid)
        {
            grid.RefreshData();
        }

        /// <summary>Reloads the data of the view's grids.</summary>
        public void Reload()
        {
            // Only registered view controls are reloaded, so a control created but never
            // enumerated is skipped.
            foreach (var control in ViewUserControls)
                control.RefreshGrid();
        }
    }
}
