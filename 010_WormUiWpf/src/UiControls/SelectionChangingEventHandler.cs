/*
 * Declares the handler delegate for selection-changing events, which takes the sender and the
 * event arguments.
 */
namespace Worm.Ui.Wpf.UiControls
{
    public delegate void SelectionChangingEventHandler(object sender, SelectionChangingEventArgs e);
}
