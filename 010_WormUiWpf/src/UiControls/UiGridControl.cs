/*
 * Base for grid-style view controls, adding named column layouts (sub views), a summary bar and
 * print and Excel export. A combo box in the user-operations bar lists UiGrid.SubViews and is
 * bound to CurrentView. Its save button captures the current layout through the derived
 * AddSubView(bool, UiGridView), and its delete button removes the selected layout. Setting
 * CurrentView writes the grid's DefaultView and lets the derived class apply it through
 * SetDefaultView. Export builds a sheet name from the template containers, writes an xlsx file and
 * offers to open it.
 */
namespace Worm.Ui.Wpf.UiControls
{
    using System;
    using System.Linq;
    using System.Windows;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core.Native;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Editors.Settings;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Printing;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;
    using Worm.Ui.Core;
    using Worm.Ui.Wpf.Forms;
    using Worm.Ui.Wpf.Helpers;
    using Worm.Ui.Wpf.Views;
    using DialogResult = System.Windows.Forms.DialogResult;

    abstract public class UiGridControl : UiViewUserControl
    {
        /// <summary>
        /// Created in CrateSubViewBar; the add and remove handlers that use it are only attached
        /// there.
        /// </summary>
        protected DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings _subViewEditSettings;

        protected UiGridControl()
        {
        }

        protected UiGridControl(UiElement control, object dataContext, bool isPreview, UiView uiView = null) :
            base(control, dataContext, isPreview, uiView)
        {
        }

        public System.Type ItemType { get; set; }

        abstract protected void SetDefaultView(UiGridView defaultView);

        public UiGrid UiGrid { get { return (UiGrid)ControlTemplate; } }

        DevExpress.Xpf.Bars.BarItem _summaryBar;

        /// <summary>
        /// Available only when the control is not hosted in a ParentForm; otherwise null, so the
        /// summary bar is left untouched. A null lookup is not cached and is retried on the next
        /// read.
        /// </summary>
        public BarItem SummaryBar
        {
            get
            {
                if (ParentForm == null)
                    return _summaryBar ?? (_summaryBar = ViewHolder?.navigationBarManager.Items["barEdit"]);
                else
                    return null;
            }
        }

        public System.Windows.Media.Brush SummaryBarForeground
        {
            get
            {
                return System.Windows.Media.Brushes.Gray;
            }
        }

        /// <summary>
        /// Empty by default; derived grids override it to supply the text bound in
        /// UpdateSummaryBarContent.
        /// </summary>
        public virtual string SummaryBarText
        {
            get { return ""; }
        }

        
        public UiGridView CurrentView
        {
            get { return UiGrid.DefaultView; }
            // Assigning the same view does nothing. Assigning null clears DefaultView without
            // calling SetDefaultView but still raises the change notification.
            set
            {
                if (UiGrid.DefaultView != value)
                {
                    UiGrid.DefaultView = value;
                    if (UiGrid.DefaultView != null)
                        SetDefaultView(UiGrid.DefaultView);
                    OnPropertyChanged(nameof(CurrentView));
                }
            }
        }

        public string PrintReportText
        {
            get
            {
                return "Raport: " + UiGrid.Container.Text;
            }
        }

        public override string PrintParametersText
        {
            get
            {
                // Inside an analysis report, the report's parameter text is used instead of this
                // control's own.
                var reportControl = this.Parent as UiAnalysisReportControl;
                return reportControl == null ? base.PrintParametersText : reportControl.PrintParametersText;
            }
        }

        /// <summary>
        /// Save-button handler. It asks for a name, prefilled with the current view's name, and
        /// confirms overwriting a layout with that name. It then lets the derived class fill the
        /// view and selects that view.
        /// </summary>
        protected void AddSubView(object sender, System.Windows.RoutedEventArgs e)
        {
            NewViewNameWindow addViewWindow = new NewViewNameWindow();
            if (!string.IsNullOrEmpty(CurrentView?.Name))
                addViewWindow.ViewName = CurrentView.Name;
            
            if (addViewWindow.ShowDialog() == true)
            {
                string viewName = addViewWindow.ViewName;
                var oldView = UiGrid.SubViews.FirstOrDefault(v => v.Name == viewName);
                if (oldView != null)
                    if (UiMessageBox.Show("Czy nadpisać istniejący układ kolumn " + viewName + "?",
                            "Czy nadpisać?", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                        return;

                // A same-named view is reused and refilled in place, so only a genuinely new view
                // is appended to the list.
                var newView =  oldView ?? new UiGridView { Name = viewName };

                // A false result abandons the save before the list or the current view changes.
                if (!AddSubView(addViewWindow.SaveFilters, newView))
                    return;

                if (oldView == null)
                    UiGrid.SubViews.Add(newView);
                CurrentView = newView;
                // Setting null first makes the combo box re-read the list, because the same
                // collection instance is assigned again.
                _subViewEditSettings.ItemsSource = null;
                _subViewEditSettings.ItemsSource = UiGrid.SubViews;

                OnViewHasChanged();
            }
        }

        /// <summary>
        /// Derived grids copy the current layout, and optionally the filters, into uiGridView;
        /// returning false cancels the save.
        /// </summary>
        abstract public bool AddSubView(bool saveFilters, UiGridView uiGridView);


        public override void LoadBars()
        {
            base.LoadBars();

            // The layout selector appears only outside preview mode, when the view may be modified
            // and the grid allows sub views.
            if (!IsPreviewMode && CanModifyView && UiGrid.AllowSubViews)
                CrateSubViewBar();
        }
        
        /// <summary>
        /// Deletes the selected layout after confirmation. The list refresh and OnViewHasChanged
        /// run even when the user declines.
        /// </summary>
        void RemoveSubView(object sender, System.Windows.RoutedEventArgs e)
        {
            var del = CurrentView;
            if (del == null)
                return;
            if (UiMessageBox.Show("Czy usunąć układ kolumn " + del.Name + "?", 
                    "Czy usunąć?",  MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                UiGrid.SubViews.Remove(del);
                CurrentView = null;
            }
            _subViewEditSettings.ItemsSource = null;
            _subViewEditSettings.ItemsSource = UiGrid.SubViews;
            OnViewHasChanged();
        }

        /// <summary>
        /// Builds a non-editable combo box with save and delete buttons and registers it as a
        /// uniquely named bar item. It then links the item into the bar captioned "Operacje
        /// użytkownika". If no such bar exists, the item is registered but not shown.
        /// </summary>
        protected void CrateSubViewBar()
        {
            ButtonInfo CreateButtonInfo(string icon, string toolTip)
            {
                return new DevExpress.Xpf.Editors.ButtonInfo
                {
                    GlyphKind = GlyphKind.Regular,
                    Content = new System.Windows.Controls.Image
                    {
                        Source = WpfProvider.GetResImage(icon),
                        MaxHeight = 16,
                        Margin = new System.Windows.Thickness(2),
                        ToolTip = toolTip
                    }
                };
            }

            var saveButton = CreateButtonInfo("save", "Dodaj lub nadpisz układ kolumn");
            saveButton.Click += AddSubView;

            var removeButton = CreateButtonInfo("del", "Usuń układ kolumn");
            removeButton.Click += RemoveSubView;

            _subViewEditSettings = new DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings()
            {
                DisplayMember = nameof(UiGridView.Name),
                ItemsSource = UiGrid.SubViews
            };

            _subViewEditSettings.Buttons.Add(saveButton);
            _subViewEditSettings.Buttons.Add(removeButton);
            _subViewEditSettings.IsTextEditable = false;

            var subView = new BarEditItem
            {
                EditSettings = _subViewEditSettings,
                EditWidth = 150,
                Name = StringExtension.GetUniqueName("SubView"),
                Content = "Układy kolumn"
            };
            // Ties the combo box value to CurrentView on this control.
            subView.SetBinding(DevExpress.Xpf.Bars.BarEditItem.EditValueProperty,
                new System.Windows.Data.Binding(nameof(CurrentView)) { Source = this });
            UiBarManager.Items.Add(subView);

            var barLink = new DevExpress.Xpf.Bars.BarEditItemLink
            {
                BarItemName = subView.Name,
                BarItemDisplayMode = BarItemDisplayMode.Default
            };

            var bar = UiBarManager.Bars.FirstOrDefault(b => b.Caption == "Operacje użytkownika");
            if (bar != null)
                bar.ItemLinks.Add(barLink);

        }

        /// <summary>
        /// Replaces the summary bar's content with a TextBlock bound to SummaryBarText and
        /// SummaryBarForeground, so the shown text comes from the overridable property.
        /// </summary>
        protected void UpdateSummaryBarContent()
        {
            var summaryBar = SummaryBar;
            if (summaryBar == null)
                return;
            var dtf = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            dtf.SetBinding(System.Windows.Controls.TextBlock.ForegroundProperty,
                new System.Windows.Data.Binding()
                { Path = new System.Windows.PropertyPath(nameof(SummaryBarForeground)), Source = this });
            dtf.SetBinding(System.Windows.Controls.TextBlock.TextProperty,
                new System.Windows.Data.Binding()
                { Path = new System.Windows.PropertyPath(nameof(SummaryBarText)), Source = this });
            summaryBar.ContentTemplate = new System.Windows.DataTemplate { VisualTree = dtf };
        }

        public virtual Result CanAdd(TreeViewItemEx selNode)
        {
            return TreeViewHelper.CanAdd(selNode, "{0} nie może być użyta jak kolumna.");
        }

        /// <summary>
        /// The grid serves both as the printable content and as the data for the shared report
        /// header template.
        /// </summary>
        protected PrintableControlLink CreatePrintableControl(IPrintableParamControl grid)
        {
            var link = new PrintableControlLink(grid)
            {
                ReportHeaderData = grid,
                ReportHeaderTemplate = Worm.Ui.Wpf.Helpers.ResourceHelper.ReportHeaderTemplate
            };
            return link;
        }

        /// <summary>
        /// Exports to a user-chosen xlsx file while a wait window is shown, reports any export
        /// error, then offers to open the file.
        /// </summary>
        public void ExportToExcel(PrintableControlLink link)
        {
            var sheetName = GetSheetName();

            // The default name is the sheet name, an underscore and the database time formatted as
            // yyyyMMdd_HHmmss.
            var fileName = string.Format("{0}_{1:yyyyMMdd_HHmmss}", sheetName, Factory.DbNow);
            var sv = Worm.Ui.Wpf.Forms.FileDialog.Save("Pliki Excel|*.xlsx", fileName);

            if (sv.ShowDialog() != DialogResult.OK)
                return;

            WaitWindow.BeginLongOperation("Trwa eksportowanie do Excel", false);
            var xlsPath = sv.FileName;
            XlsxExportOptions options;
            try
            {
                options = new XlsxExportOptions
                {
                    TextExportMode = TextExportMode.Value,
                    ExportMode = XlsxExportMode.SingleFile,
                    SheetName = sheetName,
                };
                // Invoke on the current dispatcher runs the export synchronously on this thread.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    new System.Action(() => link.ExportToXlsx(xlsPath, options)));
            }
            catch (Exception e)
            {
                UiMessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached after success or after a reported failure, so the wait window closes in both
            // cases; the open prompt still follows a failed export.
            WaitWindow.EndLongOperation();

            if (UiMessageBox.Show("Czy chcesz otworzyć zapisany plik?",
                    "",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            try
            {
                // UseShellExecute opens the file with the application associated with its
                // extension.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(xlsPath) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                UiMessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// A grid that is itself the main container uses its own caption. Otherwise the main
        /// container's caption, formatted against the parent form's object when there is one, is
        /// joined to the grid's caption. Example: "Order" and "Lines" give "Order_Lines".
        /// </summary>
        string GetSheetName()
        {
            var mc = this.ControlTemplate.MainContainer;
            var c = this.ControlTemplate.Container;
            if (c == mc)
                return c.Text;

            var sheetName = mc.Text;

            var ctx = ParentForm?.UiViewContent?.Object;
            if (ctx != null)
                sheetName = TypeHelper.Format(ctx, sheetName);

            return sheetName + "_" + c.Text;
        }
    }
}
