/*
 * Delegate for handlers taking a resource and the mouse button pressed on it.
 */
namespace Lorvirix.Manufacture.Schedule.Planer
{
    public delegate void ResourceCheckerEventHandler(object sender, ResourceMouseEventArgs e);
}
