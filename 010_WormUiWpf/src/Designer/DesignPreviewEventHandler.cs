/*
 * Declares a delegate for designer preview events that passes only the sender.
 */
namespace Worm.Ui.Wpf.Designer
{
    public delegate void DesignPreviewEventHandler(object sender);
}
