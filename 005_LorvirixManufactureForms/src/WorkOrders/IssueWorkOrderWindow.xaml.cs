using System.Collections.Generic;
using System.Windows;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Ui.Wpf;

namespace Lorvirix.Manufacture.Forms.WorkOrders
{
    /// <summary>
    /// Settles the given work-order BOM lines: the quantities to issue can be corrected, and the
    /// inputs and/or outputs are issued by IssueModel into the caller's result.
    /// </summary>
    public partial class IssueWorkOrderWindow : UiBaseWindow
    {
        private readonly IssueModel _model;

        public IssueWorkOrderWindow(IEnumerable<object> bomLines, Result result) : base("IssueWorkOrderWindow")
        {
            _model = new IssueModel(bomLines, result) {Input = true, Output = true};
            InitializeComponent();
            DataContext = _model;
        }

        private void BtnIssue_Click(object sender, RoutedEventArgs e)
        {
            // The outcome stays in the caller's result, which decides on the refresh.
            _model.DoIssue.Execute(null);
            DialogResult = true;
        }
    }
}
