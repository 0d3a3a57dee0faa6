using DevExpress.Xpf.Data;

namespace Worm.Ui.Wpf.UiControls
{
    /// <summary>The data provider of the program's grids, knowing the grid it serves.</summary>
    public class UiGridDataProvider : DataProviderBase
    {
        public UiGridDataProvider(GridAutoPopulate grid) : base(grid)
        {
            Grid = grid;
        }

        public GridAutoPopulate Grid { get; }
    }
}
