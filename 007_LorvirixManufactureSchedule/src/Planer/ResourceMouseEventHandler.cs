namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// Delegate for handlers of mouse events on a resource row.
    /// </summary>
    public delegate void ResourceMouseEventHandler(object sender, ResourceMouseEventArgs e);
}
