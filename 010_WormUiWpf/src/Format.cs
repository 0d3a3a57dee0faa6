namespace Worm.Ui.Wpf
{
    /// <summary>
    /// The cell format of the program's conditional formatting (colouring rules); the display
    /// format sets such as TimeSpanFormat derive from it.
    /// </summary>
    public class Format : DevExpress.Xpf.Core.ConditionalFormatting.Format
    {
    }
}
