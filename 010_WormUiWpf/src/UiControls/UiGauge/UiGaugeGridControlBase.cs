/*
 * Builds a gauge view from the first row of a DataTable data context. It reads the start, end and
 * current values from the columns named in the UiGaugeAnalog template, creates a circular or
 * linear gauge and docks it with a title inside a rounded border. That border sits in a grid
 * hosted by a UiBarManager. A context menu on the gauge opens a settings window built around a
 * GaugeFieldChooserControl. SaveView copies that chooser's fields and the gauge's model back into
 * the template, then saves the user template. SetItemSource is the only place the chooser is
 * created, so it must run before the menu is used or SetUiTemplateProperties is called.
 */
using DevExpress.Xpf.Core;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Worm.Ui.Core.Events;
using Worm.Ui.Core.UiElements;
using Worm.Ui.Wpf.Controls;
using Worm.Ui.Wpf.Helpers;
using Worm.Ui.Wpf.Views;

namespace Worm.Ui.Wpf.UiControls.UiGauge
{
    public abstract class UiGaugeGridControlBase : UiGridControl
    {
        #region Fields
        /// <summary>
        /// Set by CreateUiGauge; the switch there assigns it only for the Circular and Linear gauge
        /// types.
        /// </summary>
        public IGauge AnalogGauge;

        GaugeFieldChooserControl _gaugeFieldChooser;
        DockPanel _dockPanel;
        #endregion

        #region Properties
        public UiGaugeAnalog UiGaugeTemplate { get { return ControlTemplate as UiGaugeAnalog; } }

        DataTable Table { get; set; }

        public Label Title { get; set; }

        #endregion

        #region Constructor
        protected UiGaugeGridControlBase(UiGaugeAnalog control, object dataContext, bool isPreview, UiView uiView = null) : base(control, dataContext, isPreview, uiView)
        {
        }
        public override void CreateContent()
        {
            base.CreateContent();
            this.Content = CreateContentGrid();
        }
        /// <summary>
        /// Title is added to the dock panel before the gauge, so the gauge is always child 1;
        /// Refresh depends on that index.
        /// </summary>
        private UiBarManager CreateContentGrid()
        {
            Grid grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            UIElement uiElGauge = CreateUiGauge();
            Border border = new Border()
            {
                CornerRadius = new CornerRadius(8),
                Background = Brushes.LightSlateGray,
                Effect = new DevExpress.Xpf.Core.DropFadeTransitionEffect()
            };

            Title = new Label()
            {
                Content = UiGaugeTemplate.Title,
                FontSize = 28,
                Foreground = Brushes.AliceBlue,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(5)
            };

            _dockPanel = new DockPanel();
            _dockPanel.Children.Add(Title);
            // Sets the title's dock side; LabelPostion values other than Top and Bootom leave
            // DockPanel's default.
            ChangeLabelPosition(UiGaugeTemplate.LabelPostion);
            _dockPanel.Children.Add(uiElGauge);
            DockPanel.SetDock(uiElGauge, Dock.Bottom);

            border.Child = _dockPanel;
            grid.Children.Add(border);
            // An existing bar manager is reused, so calling CreateContent again only replaces its
            // child grid.
            if (UiBarManager == null)
            {
                UiBarManager = new UiBarManager();
            }

            UiBarManager.Child = grid;
            return UiBarManager;
        }

        private UIElement CreateUiGauge()
        {
            // Table must be set before GetColumnValue runs, because every value is read from it.
            Table = this.DataContext as DataTable;
            double min = GetColumnValue(UiGaugeTemplate.StartColumn), max = GetColumnValue(UiGaugeTemplate.EndColumn), curr = GetColumnValue(UiGaugeTemplate.CurrentColumn);

            switch (UiGaugeTemplate.GaugeType)
            {
                case AnalogGaugeType.Circular:
                    AnalogGauge = new CircularGauge(UiGaugeTemplate, DataContext, min, max, curr);
                    break;
                case AnalogGaugeType.Linear:
                    // The nested initializer reads the Gauge property and sets its Width to 180.
                    AnalogGauge = new LinearGauge(UiGaugeTemplate, DataContext, min, max, curr)
                    {
                        Gauge = { Width = 180 }
                    };
                    break;
            }

            AnalogGauge.SetModel(UiGaugeTemplate.GaugeModel);
            return AnalogGauge.BaseGauge;
        }

        /// <summary>
        /// Detaches the gauge (child 1), gives it a fresh context menu and re-adds the same
        /// instance after the title. BeginInit and EndInit batch the change into one layout pass.
        /// </summary>
        public override void Refresh()
        {
            _dockPanel.BeginInit();
            _dockPanel.Children.RemoveAt(1);
            AnalogGauge.BaseGauge.ContextMenu = CreateContextMenu();
            _dockPanel.Children.Add(AnalogGauge.BaseGauge);
            _dockPanel.EndInit();
        }
        #endregion

        #region Event
        public override UiBarManager GetBarManager()
        {
            return UiBarManager;
        }

        public override void LoadBars()
        {
            base.LoadBars();
            AnalogGauge.BaseGauge.ContextMenu = CreateContextMenu();
        }

        #endregion
        #region Methods

        private ContextMenu CreateContextMenu()
        {
            ContextMenu menu = new ContextMenu();
            MenuItem setting = new MenuItem() { Header = "Właściwości wskaźnika..." };
            setting.Click += (sender, args) => { UiViewUserControl.ShowSettingsWindow(_gaugeFieldChooser, "Właściwości"); };

            menu.Items.Add(setting);
            return menu;
        }

        public override void SaveView()
        {
            SetUiTemplateProperties();
            SaveTemplate();
        }

        public override void SetUiTemplateProperties()
        {
            base.SetUiTemplateProperties();

            if (AnalogGauge is CircularGauge)
            {
                CircularGauge gauge = (CircularGauge)AnalogGauge;
                // Round-trips the gauge's model by name through Enum.Parse, which throws if the
                // name is not a GaugeModel member.
                UiGaugeTemplate.GaugeModel = (GaugeModel)Enum.Parse(typeof(GaugeModel), gauge.GetModel().ToString());
                UiGaugeTemplate.GaugeType = AnalogGaugeType.Circular;
                UiGaugeTemplate.CircularGaugeType = gauge.CircularGaugeType;
            }
            if (AnalogGauge is LinearGauge)
            {
                LinearGauge gauge = (LinearGauge)AnalogGauge;
                UiGaugeTemplate.GaugeModel = (GaugeModel)Enum.Parse(typeof(GaugeModel), gauge.GetModel().ToString());
                UiGaugeTemplate.GaugeType = AnalogGaugeType.Linear;
            }

            UiGaugeTemplate.StartColumn = _gaugeFieldChooser.cbMinValue.Text;
            UiGaugeTemplate.EndColumn = _gaugeFieldChooser.cbMaxValue.Text;
            UiGaugeTemplate.CurrentColumn = _gaugeFieldChooser.cbCurrentValue.Text;
            UiGaugeTemplate.Title = _gaugeFieldChooser.teTitle.Text;
            // Casts the list's selected index directly, so the list order must match the
            // LabelPostion enum order.
            UiGaugeTemplate.LabelPostion = (LabelPostion)_gaugeFieldChooser.lbePostion.SelectedIndex;

            // IsChecked is a nullable bool; when it is null, the template keeps its previous
            // ShowPercent value.
            if (_gaugeFieldChooser.cbShowPercent.IsChecked != null)
            {
                UiGaugeTemplate.ShowPercent = _gaugeFieldChooser.cbShowPercent.IsChecked.Value;
            }
        }

        private void SaveTemplate()
        {
            bool success = TemplateHelper.SaveUserTemplate(UiGaugeTemplate.Container, UiGaugeTemplate.ViewName, ParentForm);
            // The non-short-circuit & has no effect here because the save has already run;
            // OnViewChangesSaved fires only for a window-hosted view whose save succeeded.
            if (IsWindowHost & success)
            {
                OnViewChangesSaved();
            }
        }

        protected internal virtual void SetItemSource()
        {
            _gaugeFieldChooser = new GaugeFieldChooserControl(this);
        }

        protected override void SetDataSource(System.Collections.IList dataSource)
        {
            AnalogGauge.BaseGauge.DataContext = dataSource;
        }

        /// <summary>
        /// Returns 0 when there is no table, the table has no rows, the column name is null or the
        /// first row's cell is DBNull. Otherwise the cell is converted to text and parsed in the
        /// current culture, so 12.5 prints as "12,5" under a comma culture and parses back to 12.5.
        /// Non-numeric text throws.
        /// </summary>
        private double GetColumnValue(string column)
        {
            if (Table == null || Table?.Rows.Count == 0 || column == null || Table.Rows[0].IsNull(column))
            {
                return 0;
            }

            return Convert.ToDouble(Table.Rows[0][column].ToString());

        }

        public void ChangeLabelPosition(LabelPostion postion)
        {
            switch (postion)
            {
                case LabelPostion.Top:
                    DockPanel.SetDock(Title, Dock.Top);
                    break;
                case LabelPostion.Bootom:
                    DockPanel.SetDock(Title, Dock.Bottom);
                    break;
            }
        }
        #endregion
    }
}
