/*
 * Declares a sender-only control event delegate and grid context contracts holding selected rows,
 * the items source and the current row; the form variant adds an IDataGrid and an IForm.
 */
using System.Collections.Generic;
using Worm.Ui.Core;
using Worm.Ui.Wpf.UiControls;

namespace Worm.Ui.Wpf.Views
{
    public delegate void UiControlEventHandler(object sender);

    public interface IGridContext
    {
        IEnumerable<object> SelectedRows { get; set; }
        IEnumerable<object> ItemsSource { get; set; }
        object Row { get; set; }
    }

    public interface IFormGridContext : IGridContext
    {
        IDataGrid Grid { get; set; }
        IForm Form { get; set; }
    }
}
