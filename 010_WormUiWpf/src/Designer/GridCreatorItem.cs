namespace Worm.Ui.Wpf.Designer
{
    /// <summary>One row height or column width in the grid creator ("*", "Auto" or a number).</summary>
    public class GridCreatorItem
    {
        public string Value { get; set; }
    }
}
