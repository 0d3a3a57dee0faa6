/*
 * Contract that builds bar manager menu actions for a given grid column, with one set for the
 * column menu and one for the row menu.
 */
using DevExpress.Xpf.Bars;
using System.Collections.Generic;

namespace Worm.Ui.Wpf.UiControls
{
    public interface IGridView
    {
        IEnumerable<IBarManagerControllerAction> CreateColumnMenuButtons(GridColumnEx column);

        IEnumerable<IBarManagerControllerAction> CreateRowMenuButtons(GridColumnEx column);
    }
}
