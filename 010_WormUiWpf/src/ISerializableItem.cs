namespace Worm.Ui.Wpf
{
    /// <summary>A layout item whose state is kept under its name.</summary>
    public interface ISerializableItem
    {
        string Name { get; }
    }
}
