namespace Worm.Ui.Wpf
{
    /// <summary>Base of the display format sets (e.g. TimeSpanFormat).</summary>
    internal class Format
    {
    }
}
