using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;
using Worm.Ui.Wpf.Forms;

namespace Lorvirix.Manufacture.Forms.Routing
{
    /// <summary>
    /// Schedules routing lines of one work center on a chosen machine of that center: the lines
    /// follow one another from the start date, each taking its norm's time for the quantity to do.
    /// </summary>
    public partial class AddRoutingLineToScheduleWindow : UiBaseWindow
    {
        private readonly List<RoutingLine> _routingLines;

        public AddRoutingLineToScheduleWindow(List<RoutingLine> routingLines) : base("AddRoutingLineToScheduleWindow")
        {
            _routingLines = routingLines;
            InitializeComponent();
            var workCenterId = routingLines.First().WorkCenterId ?? 0;
            cmbMachine.ItemsSource = Machine.Where(m => m.WorkCenterId == workCenterId).Load();
            cmbMachine.SelectedIndex = 0;
            dateStart.DateTime = DateTime.Now;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var result = new Result();
            if (!(cmbMachine.SelectedItem is Machine machine))
            {
                UiResultWindow.ShowDialog(result.AddError("Wybierz maszynę."));
                return;
            }

            var startDate = dateStart.DateTime;
            foreach (var line in _routingLines)
            {
                // The time still to do comes from the line's norm for the quantity not yet issued.
                line.ToDoLaborTime = line.Norms.FirstOrDefault()?.GetLaborTime(line.ToDoLaborQty, true) ?? TimeSpan.Zero;
                line.AddToSchedule(machine, startDate);
                result.Append(line.Save());
                startDate += line.ToDoLaborTime;
            }

            // Lines saved before a failure stay scheduled, so the caller refreshes in any case.
            if (result.HasMessages)
                UiResultWindow.ShowDialog(result);
            DialogResult = true;
        }
    }
}
