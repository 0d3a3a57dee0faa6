/*
 * Options panel that binds a gauge grid's data table to combo boxes and edits that grid's analog
 * gauge live. InitOptionTab reads the grid's DataContext as a DataTable. It fills the min, max and
 * current combos with the numeric columns, and the model, type and circle-type combos from
 * GaugeDictionary. It restores their selections from the grid's template and only then attaches
 * the change handlers. Handlers push values read from the table's first row into the gauge.
 * Changing the gauge or circle type rebuilds the gauge through ChangeGaugeType, carrying over
 * model, values and percent setting. All state lives in the wrapped grid and its template.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Core;
using Worm.Ui.Core.UiElements;
using Worm.Ui.Wpf.UiControls.UiGauge;

// ReSharper disable once CheckNamespace
namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    ///     Interaction logic for GaugeFieldChooserControl.xaml
    /// </summary>
    /// 
    public partial class GaugeFieldChooserControl
    {
        #region Constructor
        private UiGaugeGridControlBase _uiGaugeGrid;
        /// <summary>
        /// InitOptionTab runs right after the XAML parts are built and reads the grid's
        /// DataContext, template and gauge; a non-table DataContext stops it early, leaving the
        /// combos empty and no handlers attached.
        /// </summary>
        public GaugeFieldChooserControl(UiGaugeGridControlBase gaugeGrid)
        {
            InitializeComponent();
            _uiGaugeGrid = gaugeGrid;
            InitOptionTab();
        }
        #endregion

        #region Option Tab
        /// <summary>
        /// Set once from the grid's DataContext; every value lookup reads only its first row.
        /// </summary>
        private DataTable Table { get; set; }

        /// <summary>
        /// True only for a circular gauge whose type is not ColorRange; a linear gauge gives false.
        /// </summary>
        private bool IsNotColorCircle =>
            _uiGaugeGrid.AnalogGauge is CircularGauge && ((CircularGauge)_uiGaugeGrid.AnalogGauge).CircularGaugeType != CircularGaugeType.ColorRange;

        //Options for gauge
        private void InitOptionTab()
        {
            //Init tab
            cbMinValue.ItemsSource = null;
            //Get data from grid
            Table = _uiGaugeGrid.DataContext as DataTable;
            //Exit if no data
            if(Table == null) return;
            //Set Value comboboxes
            SetComboBoxes();
            //Percent status
            cbShowPercent.IsChecked = _uiGaugeGrid.AnalogGauge.ShowPercent;
            //State of show percent
            cbShowPercent.EditValueChanged += (sender, args) =>
            {
                // Flips the gauge's flag instead of reading the check box, then rebuilds the label
                // format and value so the percent mode shows.
                _uiGaugeGrid.AnalogGauge.ShowPercent = !_uiGaugeGrid.AnalogGauge.ShowPercent;
                SetPercentageMode();
            };
            //Label position
            lbePostion.SelectedIndex = (int)_uiGaugeGrid.UiGaugeTemplate.LabelPostion;
            //Change label position
            lbePostion.SelectedIndexChanged += (sender, args) =>
            {
                // Index 0 maps to InsideBar and any other index to NearBar; the initial index is
                // the enum value cast to int, so the list order follows the enum order.
                var edit = (ListBoxEdit)sender;
                _uiGaugeGrid.ChangeLabelPosition(edit.SelectedIndex == 0
                                                    ? LabelPostion.InsideBar
                                                    : LabelPostion.NearBar);
            };
            //Change Title
            teTitle.EditValueChanged += (sender, args) =>
            {
                // This handler is attached before the title text is assigned below, unlike the
                // percent and position handlers, which are attached after their initial values.
                _uiGaugeGrid.Title.Content = ((TextEdit)sender).Text;
            };
            //Set UiGauge Title
            teTitle.Text = _uiGaugeGrid.UiGaugeTemplate.Title ?? Table.ToString();
            //Set current value color
            SetCurrentValueColor();
        }

        /// <summary>
        /// Picks AliceBlue on a dark gauge background and Black otherwise, so the value label stays
        /// readable.
        /// </summary>
        private void SetCurrentValueColor()
        {
            var color = _uiGaugeGrid.AnalogGauge.IsDarkBackground() ? Brushes.AliceBlue : Brushes.Black;
            _uiGaugeGrid.AnalogGauge.SetCustomLaberColor(color);
        }
        private void SetPercentageMode()
        {
            _uiGaugeGrid.AnalogGauge.SetLabelFormat();
            _uiGaugeGrid.AnalogGauge.SetCustomLaberValue();
        }
        //Fill comboboxes with data
        private void SetComboBoxes()
        {
            //Columns with numeric datatype only - set comboboxes
            var columns = Table.Columns.OfType<DataColumn>().Where(c => TypeHelper.IsNumeric(c.DataType)).ToArray();
            //Set comboboxes
            cbMinValue.ItemsSource = columns;
            // One column array backs all three combos, so min, max and current may all point at
            // the same column.
            cbMinValue.DisplayMember = "ColumnName";
            cbMaxValue.ItemsSource = columns;
            cbMaxValue.DisplayMember = "ColumnName";
            cbCurrentValue.ItemsSource = columns;
            cbCurrentValue.DisplayMember = "ColumnName";
            //Set value from template
            var startColumn = _uiGaugeGrid.UiGaugeTemplate.StartColumn;
            var endColumn = _uiGaugeGrid.UiGaugeTemplate.EndColumn;
            var currentColumn = _uiGaugeGrid.UiGaugeTemplate.CurrentColumn;
            // A template column name that matches none of the numeric columns selects null,
            // leaving that combo empty.
            if (startColumn != null)
                cbMinValue.SelectedItem = columns.FirstOrDefault(c => c.ColumnName == startColumn);
            if (endColumn != null)
                cbMaxValue.SelectedItem = columns.FirstOrDefault(c => c.ColumnName == endColumn);
            if (currentColumn != null)
                cbCurrentValue.SelectedItem = columns.FirstOrDefault(c => c.ColumnName == currentColumn);

            //Model
            cbGaugeModel.ItemsSource = GaugeDictionary.Model;
            cbGaugeModel.DisplayMember = "Value";
            cbGaugeModel.ValueMember = "Key";
            cbGaugeModel.SelectedItem = GaugeDictionary.Model.FirstOrDefault(m => m.Key == _uiGaugeGrid.UiGaugeTemplate.GaugeModel);
            // Model choice is disabled only for a ColorRange circular gauge.
            gbGaugeModel.IsEnabled = _uiGaugeGrid.AnalogGauge is LinearGauge || IsNotColorCircle;

            //Type
            cbGaugeType.ItemsSource = GaugeDictionary.Type;
            cbGaugeType.DisplayMember = "Value";
            cbGaugeType.ValueMember = "Key";
            cbGaugeType.SelectedItem = GaugeDictionary.Type.FirstOrDefault(t => t.Key == _uiGaugeGrid.UiGaugeTemplate.GaugeType);

            //Circle Type
            cbCircleType.ItemsSource = GaugeDictionary.CircularType;
            cbCircleType.DisplayMember = "Value";
            cbCircleType.ValueMember = "Key";
            cbCircleType.SelectedItem = GaugeDictionary.CircularType.FirstOrDefault(ct => ct.Key == _uiGaugeGrid.UiGaugeTemplate.CircularGaugeType);
            // Circle type applies only to circular gauges; the selections above are all set before
            // SetComboBoxesEvents, so restoring them does not push values into the gauge.
            gbCircleType.IsEnabled = _uiGaugeGrid.AnalogGauge is CircularGauge;

            //Events
            SetComboBoxesEvents();
        }
        //Set events for comboboxes
        private void SetComboBoxesEvents()
        {
            //Set Min value
            cbMinValue.SelectedIndexChanged += (sender, args) =>
            {
                // Example: if the chosen column holds 10 in the first row, the gauge minimum
                // becomes 10; an empty table or no selection gives 0.
                _uiGaugeGrid.AnalogGauge.SetMinValue(GetValueFromColumn(sender));
            };
            //Set Max value
            cbMaxValue.SelectedIndexChanged += (sender, args) =>
            {
                _uiGaugeGrid.AnalogGauge.SetMaxValue(GetValueFromColumn(sender));
                // A new maximum changes the percent base, so the label is reformatted; a
                // ColorRange circle also gets its range bar corrected.
                SetPercentageMode();
                if (
                    _uiGaugeGrid.AnalogGauge is CircularGauge && !IsNotColorCircle
                )
                    ((CircularGauge)_uiGaugeGrid.AnalogGauge).CorrectRangeBar(); //Range status
            };
            //Set Current value
            cbCurrentValue.SelectedIndexChanged += (sender, args) =>
            {
                // The label value is refreshed after the needle value so it shows the new number.
                var value = GetValueFromColumn(sender);
                _uiGaugeGrid.AnalogGauge.SetCurrentValue(value);
                _uiGaugeGrid.AnalogGauge.SetCustomLaberValue();
            };

            //Gauge Displays
            cbGaugeModel.SelectedIndexChanged += (sender, args) =>
            {
                // The label color is re-evaluated against the gauge once its new model is set.
                SetGaugeModel(sender);
                SetCurrentValueColor();
            };
            //Gauge Color
            cbGaugeType.SelectedIndexChanged += (sender, args) =>
            {
                SetGaugeType(sender);
            };
            //Circle type
            cbCircleType.SelectedIndexChanged += (sender, args) =>
            {
                SetCircleType(sender);
            };
        }
        //Set Circle type
        private void SetCircleType(object sender)
        {
            // Looks the circular type up by the combo's display text, stores it in the template,
            // and rebuilds the gauge as circular even when it was linear.
            var cbox = (ComboBoxEdit)sender;
            //Circle type
            var ct = GaugeDictionary.CircularType.FirstOrDefault(m => m.Value == cbox.Text);
            //Save circular type to item
            _uiGaugeGrid.UiGaugeTemplate.CircularGaugeType = ct.Key;
            ChangeGaugeType(AnalogGaugeType.Circular);
        }
        //Set Gauge type
        private void SetGaugeType(object sender)
        {
            // Maps the selected display text back to its AnalogGaugeType key.
            var cbox = (ComboBoxEdit)sender;
            //Color
            var gt = GaugeDictionary.Type.FirstOrDefault(m => m.Value == cbox.Text);
            ChangeGaugeType(gt.Key);
        }
        /// <summary>
        /// Model, combo values and the percent flag are captured from the old gauge before it is
        /// replaced, since the new gauge is built from the template and these values. A type other
        /// than Circular or Linear keeps the old gauge but still restores the model and refreshes.
        /// </summary>
        private void ChangeGaugeType(AnalogGaugeType newType)
        {
            //Get saved model
            var model = _uiGaugeGrid.AnalogGauge.GetModel();
            //Get current values
            var minValue = GetValueFromColumn(cbMinValue);
            var maxValue = GetValueFromColumn(cbMaxValue);
            var currentValue = GetValueFromColumn(cbCurrentValue);
            //Recreate analog gauge
            _uiGaugeGrid.UiGaugeTemplate.ShowPercent = _uiGaugeGrid.AnalogGauge.ShowPercent;
            //Create new analog gauge
            switch (newType)
            {
                case AnalogGaugeType.Circular:
                    // The circle-type group is enabled only while the gauge is circular.
                    _uiGaugeGrid.AnalogGauge = new CircularGauge(_uiGaugeGrid.UiGaugeTemplate, DataContext, minValue, maxValue, currentValue);
                    gbCircleType.IsEnabled = true;

                    break;
                case AnalogGaugeType.Linear:
                    // A linear gauge gets a fixed base width of 180.
                    _uiGaugeGrid.AnalogGauge = new LinearGauge(_uiGaugeGrid.UiGaugeTemplate, DataContext, minValue, maxValue, currentValue) { BaseGauge = { Width = 180 } };
                    gbCircleType.IsEnabled = false;
                    break;
            }
            //Restore model
            _uiGaugeGrid.AnalogGauge.SetModel(model);
            //Restore Value
            _uiGaugeGrid.AnalogGauge.SetCustomLaberValue();
            //Actual visualibility of percent
            cbShowPercent.IsChecked = _uiGaugeGrid.UiGaugeTemplate.ShowPercent;
            // Recomputed because the new gauge type decides whether model choice applies.
            gbGaugeModel.IsEnabled = _uiGaugeGrid.AnalogGauge is LinearGauge || IsNotColorCircle;
            //Set current value color
            SetCurrentValueColor();
            //Refresh Gauge
            _uiGaugeGrid.Refresh();
        }

        //Get values from comboboxes
        private double GetValueFromColumn(object sender)
        {
            //If no data - Exit
            if(Table.Rows.Count == 0) return 0;
            // The combo items are the DataColumn objects placed there by SetComboBoxes.
            var column = (DataColumn)((ComboBoxEdit)sender).SelectedItem;
            // Only row 0 is read; a null column or DBNull gives 0, otherwise the cell's text is
            // parsed, e.g. 42 becomes "42" then 42.0.
            return column == null || Table.Rows[0].IsNull(column) ? 0 : Convert.ToDouble(Table.Rows[0][column].ToString());
        }

        //Set gauge design
        private void SetGaugeModel(object sender)
        {
            var cbox = (ComboBoxEdit)sender;
            //Displays
            var gm = GaugeDictionary.Model.FirstOrDefault(m => m.Value == cbox.Text);
            // The first model whose display text equals the combo text is applied.
            _uiGaugeGrid.AnalogGauge.SetModel(gm.Key);
        }
        #endregion

    }
}
