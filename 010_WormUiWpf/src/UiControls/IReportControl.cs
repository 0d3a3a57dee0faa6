/*
 * Contract for a report control that exposes its data table and editable descriptions.
 */
using System.Data;

namespace Worm.Ui.Wpf.UiControls
{
    public interface IReportControl
    {
        DataTable DataTable { get; }

        string Description { get; set; }

        string ShortDescription { get; set; }
    }
}
